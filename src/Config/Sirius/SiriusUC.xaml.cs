/*
 * Shows the configuration in a WPF user control, with a grid of button descriptions that can be
 * edited, imported from an xlsx sheet and exported to one. The constructor binds the control to
 * the shared SiriusConfiguration.Instance, adds a row validator built on the current button
 * collection and watches that collection so new rows are blocked once MaxButtons is reached.
 * Import works on a copy and replaces Configuration.ButtonDescriptions only after every row is
 * read, then rebuilds the validator and the change handler for the new collection. Both import and
 * export store a row as number, surname, name, code and a flag byte, where bit 0 is priority and
 * bits 6–7 give the button type. Keyboard and edit handlers move focus to the next cell that
 * should be edited.
 */
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using Enums = Miviro.SiriusConfig.Enums;

namespace Miviro.SiriusConfig.Config.Sirius
{
    /// <summary>
    /// Interaction logic for SiriusUC.xaml
    /// </summary>
    public partial class SiriusUC : UserControl
    {
        #region Dependency property
        /// <summary>
        /// Registers Configuration with a null default; every change is passed to
        /// onConfigurationChanged, which moves the new value into the Main panel's DataContext.
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register("Configuration", typeof(SiriusConfiguration), typeof(SiriusUC),
            new UIPropertyMetadata(null, onConfigurationChanged));

        /// <summary>
        /// Any sender that is not a SiriusUC is ignored, so only this control's Main panel ever
        /// gets the new value.
        /// </summary>
        private static void onConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SiriusUC uc)) return;
            uc.Main.DataContext = e.NewValue;
        }

        public SiriusConfiguration Configuration
        {
            get => GetValue(ConfigurationProperty) as SiriusConfiguration;
            set => SetValue(ConfigurationProperty, value);
        }
        #endregion Dependency property

        /// <summary>
        /// The control always starts on the shared SiriusConfiguration.Instance rather than on a
        /// value passed in from outside.
        /// </summary>
        public SiriusUC()
        {
            InitializeComponent();

            // Setting the property already runs onConfigurationChanged, so the next line only sets
            // the same DataContext again.
            Configuration = SiriusConfiguration.Instance;
            Main.DataContext = Configuration;
            // The grid's bindings are resolved against the control itself, so they have to go
            // through its Configuration property.
            buttonDescriptionsDG.DataContext = this;

            // Any open edit is cancelled and old rules are dropped before the validator is
            // attached. Without the Clear, a rule built on an earlier collection would stay
            // active.
            buttonDescriptionsDG.CancelEditingDataGrid();
            buttonDescriptionsDG.RowValidationRules.Clear();
            if (Configuration.ButtonDescriptions != null)
            {
                // The validator keeps the collection it is given, which is why the import code
                // builds a new one after replacing the list. It runs at ConvertedProposedValue, so
                // it sees the row's converted values before they are committed.
                ButtonNumValidator validationRule = new ButtonNumValidator(Configuration.ButtonDescriptions);
                validationRule.ValidationStep = ValidationStep.ConvertedProposedValue;
                buttonDescriptionsDG.RowValidationRules.Add(validationRule);
                Configuration.ButtonDescriptions.CollectionChanged += ButtonDescriptions_CollectionChanged;
            }
        }

        /// <summary>
        /// Enables or disables adding new rows based on the current count. For example, with
        /// MaxButtons 32 the add row disappears when the 32nd entry arrives and comes back after a
        /// removal.
        /// </summary>
        private void ButtonDescriptions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The change is queued at background priority instead of being applied inside the
            // collection notification, so the grid finishes handling the add or remove first.
            Dispatcher.BeginInvoke(new Action(() => 
            { 
                buttonDescriptionsDG.CanUserAddRows = Configuration.ButtonDescriptions.Count < Configuration.MaxButtons; 
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Sets both DataContexts again each time the control loads, so the bindings point at the
        /// configuration even if they were changed before then.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Main.DataContext = Configuration;
            buttonDescriptionsDG.DataContext = this;
        }

        /// <summary>
        /// Picks a button number for a row the grid is creating, so the user does not start with a
        /// duplicate.
        /// </summary>
        private void InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            if (Configuration.OldButtonDescription != null)
            {
                // The search starts just after OldButtonDescription and skips numbers already in
                // use. For example, if it is 3 and 4 and 5 exist, the new row gets 6.
                int i = Configuration.OldButtonDescription.ButtonNumber + 1;

                while (Configuration.ButtonDescriptions.FirstOrDefault(x => x.ButtonNumber == i) != null)
                    ++i;

                (e.NewItem as Config.ButtonDescription).ButtonNumber = i;
            } 
            else
            {
                // The first button of an empty list gets number 1.
                int i = Configuration.ButtonDescriptions.Select(x => x.ButtonNumber).DefaultIfEmpty(0).Max() + 1;

                (e.NewItem as Config.ButtonDescription).ButtonNumber = i;
            }
        }

        /// <summary>
        /// Only opens the button's context menu; its entries then choose between merging and
        /// overwriting.
        /// </summary>
        private void btnImportButtons_Click(object sender, RoutedEventArgs e)
        {
            btnImportButtons.ContextMenu.IsOpen = true;
        }

        private void btnAddButtons_Click(object sender, RoutedEventArgs e)
        {
            ImportButtons(false);
        }

        private void btnOverwriteButtons_Click(object sender, RoutedEventArgs e)
        {
            ImportButtons(true);
        }

        /// <summary>
        /// Reads an xlsx sheet into button descriptions. If overwrite is true the file replaces the
        /// list; if false the file is merged into a copy of the existing entries. Any early return
        /// leaves Configuration unchanged.
        /// </summary>
        private void ImportButtons(bool overwrite)
        {
            string filename = string.Empty;
            buttonDescriptionsDG.CancelEditingDataGrid();

            // A WinForms open dialog with the existence checks turned off, so the chosen path is
            // passed on without being checked; a missing or unreadable file ends in the catch
            // below.
            using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
            {
                dlg.AutoUpgradeEnabled = true;
                dlg.DefaultExt = "*.xlsx";
                dlg.Filter = "Office Open XML|*.xlsx";
                dlg.CheckFileExists = false;
                dlg.CheckPathExists = false;
                dlg.ShowHelp = false;
                dlg.Title = "Import ze souboru";

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filename = dlg.FileName;
                    try
                    {
                        // The new list is built apart from the live one, so a cancel or a parse
                        // error discards the whole import.
                        SortedObservableCollection<Config.ButtonDescription> buttons = new SortedObservableCollection<Config.ButtonDescription>();
                        if (!overwrite)
                        {
                            foreach (var item in Configuration.ButtonDescriptions)
                            {
                                // Each existing entry is copied into a new object, so merge
                                // conflicts resolved below change only the copy, not rows the grid
                                // is showing.
                                Config.ButtonDescription buttonItem = new Config.ButtonDescription(item.ButtonNumber, item.Surname, item.Name, item.Code, item.ButtonType, item.Priority);
                                buttons.Add(buttonItem);
                            }
                        }

                        using (ExcelPackage excel = new ExcelPackage(new FileInfo(filename)))
                        {
                            if (excel.Workbook.Worksheets.Count < 1)
                            {
                                MessageBox.Show("Soubor se nepodařilo načíst.", string.Empty, MessageBoxButton.OK);
                                return;
                            }
                            // Takes the worksheet at index 1. A sheet with no Dimension or fewer
                            // than two used columns is rejected as empty or unreadable.
                            ExcelWorksheet worksheet = excel.Workbook.Worksheets[1];

                            if (worksheet == null || worksheet.Dimension == null ||  worksheet.Dimension.End.Column < 2 || worksheet.Dimension.End.Row < 1)
                            {
                                MessageBox.Show("Soubor se nepodařilo načíst, nebo je prázdný", string.Empty, MessageBoxButton.OK);
                                return;
                            }

                            int buttonNumber;
                            string surname, name;
                            string value;
                            ushort code;
                            bool priority;
                            Config.ButtonDescription toAdd;

                            // Remembers the user's "to all" choice across rows, so the conflict
                            // dialog appears only until Yes to all or No to all is chosen.
                            int what = 0; // 0 - not selected, 1 - yes to all, 2 - no to all
                            // Data starts in row 1 with no header row, which matches what
                            // ExportButtons writes.
                            for (int row = 1; row <= worksheet.Dimension.End.Row; row++)
                            {
                                value = worksheet.Cells[row, 1].Value?.ToString() ?? string.Empty;
                                // One non-numeric button number stops the whole import, including
                                // rows that were already read.
                                if (!int.TryParse(value, out buttonNumber))
                                {
                                    MessageBox.Show($"Hodnotu {value} se nepodařilo převést na číslo tlačítka.", string.Empty, MessageBoxButton.OK);
                                    return;
                                }
                                surname = worksheet.Cells[row, 2].Value?.ToString() ?? string.Empty;
                                name = worksheet.Cells[row, 3].Value?.ToString() ?? string.Empty;
                                value = worksheet.Cells[row, 4].Value?.ToString() ?? string.Empty;
                                // A code that is missing, not numeric or outside 0–65535 becomes 0
                                // instead of stopping the import.
                                if (!ushort.TryParse(value, out code))
                                    code = 0;

                                value = worksheet.Cells[row, 5].Value?.ToString() ?? string.Empty;
                                byte flags = 0;
                                // byte.TryParse leaves flags at 0 when it fails, which means no
                                // priority and type Tl.
                                byte.TryParse(value, out flags);

                                // Bit 0 holds priority and the top two bits hold the type: 0x80
                                // means Br, 0xC0 means Orth, and 0x40 or 0x00 means Tl. For
                                // example, flags 193 (0xC1) gives priority true and type Orth.
                                priority = (flags & 0x1) > 0;
                                Enums.ButtonTypes buttonType = Enums.ButtonTypes.Tl;
                                if ((flags & 0xC0) == 0x80)
                                    buttonType = Enums.ButtonTypes.Br;
                                else if ((flags & 0xC0) == 0xC0)
                                    buttonType = Enums.ButtonTypes.Orth;

                                toAdd = new Config.ButtonDescription(buttonNumber, surname, name, code, buttonType, priority);

                                // In overwrite mode every row is added as it is read, without
                                // looking for an existing entry with the same number.
                                if (overwrite)
                                    buttons.Add(toAdd);
                                else
                                {
                                    // In merge mode the lookup runs against the list being built,
                                    // so an existing entry, or an earlier row of the file with the
                                    // same number, counts as the original.
                                    Config.ButtonDescription original = buttons.FirstOrDefault(x => x.ButtonNumber == buttonNumber);

                                    if (original == null)
                                        buttons.Add(toAdd);
                                    else
                                    {
                                        // Null surname or name is treated as empty, so it matches
                                        // a blank cell, which is also read as an empty string.
                                        string actSurname = original.Surname ?? string.Empty;
                                        string actName = original.Name ?? string.Empty;
                                        // Rows that match the existing entry in every field are
                                        // skipped without asking.
                                        if (actSurname.Equals(surname) && actName.Equals(name) && original.Code.Equals(code) && original.ButtonType.Equals(buttonType) && original.Priority.Equals(priority))
                                            continue;

                                        switch (what)
                                        {
                                            case 1: // yes to all
                                                original.Surname = surname;
                                                original.Name = name;
                                                original.Code = code;
                                                original.Priority = priority;
                                                original.ButtonType = buttonType;
                                                break;
                                            case 2: // no to all
                                                continue;
                                            default: // not selected - need to ask user
                                                // The dialog shows the old and the new values side
                                                // by side in the same field order, with priority
                                                // shown as a yes/no word and the type shown through
                                                // Enums.GetInfo.
                                                string message = $" U tlačítka č. {buttonNumber} se liší některý z parametrů. \r\n" +
                                                    $" Původní nastavení: \r\n" +
                                                    "     '" + $"{buttonNumber}' | '{actSurname}' | '{actName}' | '{original.Code}' | '{(original.Priority ? "Ano" : "Ne")}' | '{Enums.GetInfo(original.ButtonType)}' \r\n" +
                                                    " Nové nastavení: \r\n" +
                                                    "     '" + $"{buttonNumber}' | '{surname}' | '{name}' | '{code}' | '{(priority ? "Ano" : "Ne")}' | '{Enums.GetInfo(buttonType)}'  \r\n" +
                                                    " Nahradit původní nastavení novým?";
                                                switch (MessageBoxWpf.Show(message, "Rozdílná definice tlačítka", Enums.WPFMessageBoxButtons.YesNoYesAllNoAllCancel, Enums.WPFMessageBoxImage.Question, Enums.WPFMessageBoxResult.Yes))
                                                {
                                                    case Enums.WPFMessageBoxResult.Yes:
                                                        original.Surname = surname;
                                                        original.Name = name;
                                                        original.Code = code;
                                                        original.Priority = priority;
                                                        original.ButtonType = buttonType;
                                                        break;
                                                    case Enums.WPFMessageBoxResult.YesToAll:
                                                        original.Surname = surname;
                                                        original.Name = name;
                                                        original.Code = code;
                                                        original.Priority = priority;
                                                        original.ButtonType = buttonType;
                                                        what = 1;
                                                        break;
                                                    case Enums.WPFMessageBoxResult.NoToAll:
                                                        what = 2;
                                                        break;
                                                    // Cancel leaves the import without assigning the
                                                    // list being built, so all rows read before it are
                                                    // discarded.
                                                    case Enums.WPFMessageBoxResult.Cancel:
                                                        return;
                                                    // No, or any other result, keeps the original entry
                                                    // for this row only and asks again on the next
                                                    // conflict.
                                                    default:
                                                        break;
                                                }
                                                break;
                                        }

                                    }    
                                }
                            }
                        }

                        // The property is set to null before the new collection, so listeners see
                        // it pass through null before getting the new list.
                        Configuration.ButtonDescriptions = null;
                        Configuration.ButtonDescriptions = buttons;

                        // The validator and the count handler were tied to the old collection, so
                        // both are built again for the new one, in the same way as in the
                        // constructor.
                        buttonDescriptionsDG.RowValidationRules.Clear();
                        if (Configuration.ButtonDescriptions != null)
                        {
                            ButtonNumValidator validationRule = new ButtonNumValidator(Configuration.ButtonDescriptions);
                            validationRule.ValidationStep = ValidationStep.ConvertedProposedValue;
                            buttonDescriptionsDG.RowValidationRules.Add(validationRule);
                            Configuration.ButtonDescriptions.CollectionChanged += ButtonDescriptions_CollectionChanged;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from opening, reading or parsing is only reported, and the
                        // configuration keeps its previous list.
                        MessageBox.Show("Chyba při loadu z xlsx: " + ex.Message, string.Empty, MessageBoxButton.OKCancel);
                    }
                }
            }
        }

        private void btnExportButtons_Click(object sender, RoutedEventArgs e)
        {
            ExportButtons();
        }

        /// <summary>
        /// Writes the current button descriptions to an xlsx file, one row per entry, in the column
        /// layout ImportButtons reads.
        /// </summary>
        private void ExportButtons()
        {
            buttonDescriptionsDG.CancelEditingDataGrid();
            // An open dialog is used to pick the target; with CheckFileExists off, the user can
            // type a name that does not exist yet.
            using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
            {
                dlg.AutoUpgradeEnabled = true;
                dlg.DefaultExt = "*.xlsx";
                dlg.Filter = "Office Open XML|*.xlsx";
                dlg.CheckFileExists = false;
                dlg.CheckPathExists = false;
                dlg.ShowHelp = false;
                dlg.Title = "Export do souboru";

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string fname = dlg.FileName;
                    try
                    {
                        FileInfo fileInfo = new FileInfo(fname);
                        // An existing file is deleted so the package starts empty and does not
                        // keep old sheets. A new FileInfo is created after the delete, so the
                        // package gets a fresh state for the path instead of the one read before.
                        if (fileInfo.Exists)
                        {
                            fileInfo.Delete();
                            fileInfo = new FileInfo(fname);
                        }
                        using (ExcelPackage excel = new ExcelPackage(fileInfo))
                        {
                            ExcelWorksheet worksheet = excel.Workbook.Worksheets.Add("Seznam tlačítek");
                            int row = 1;
                            foreach (var item in Configuration.ButtonDescriptions)
                            {
                                worksheet.Cells[row, 1].Value = item.ButtonNumber;
                                worksheet.Cells[row, 2].Value = item.Surname;
                                worksheet.Cells[row, 3].Value = item.Name;
                                worksheet.Cells[row, 4].Value = item.Code;
                                // Encodes the flags the way import decodes them. Tl is written as
                                // 0x40, so a Br entry with priority is written as 129 (0x81) and
                                // an Orth entry without priority as 192 (0xC0).
                                byte flags = (byte)(item.Priority ? 0x1 : 0x0);

                                if (item.ButtonType == Enums.ButtonTypes.Tl)
                                    flags |= 0x40;
                                else if (item.ButtonType == Enums.ButtonTypes.Br)
                                    flags |= 0x80;
                                else if (item.ButtonType == Enums.ButtonTypes.Orth)
                                    flags |= 0xC0;

                                // The row counter is increased only on the last cell, so each
                                // entry fills columns 1–5 of a single row.
                                worksheet.Cells[row++, 5].Value = flags;
                            }
                            excel.Workbook.Properties.Title = "Seznam tlačítek";
                            excel.Workbook.Properties.Author = "MIVIRO";
                            excel.Workbook.Properties.Comments = "";
                            excel.Workbook.Properties.Company = "MIVIRO, s.r.o.";
                            excel.Save();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Chyba při zápisu do xlsx: " + ex.Message, string.Empty, MessageBoxButton.OKCancel);
                    }
                }
            }
        }

        /// <summary>
        /// Works as a toggle. While buttons are being received it only clears the flag; otherwise
        /// it sets the test to ReceiveButtons and calls Flash with null.
        /// </summary>
        private void getKey_Click(object sender, RoutedEventArgs e)
        {
            if (Configuration != null)
            {
                if (Configuration.ReceivingButtons)
                {
                    Configuration.ReceivingButtons = false;
                }
                else
                {
                    Configuration.testNum = Enums.Tests.ReceiveButtons;
                    Configuration.Flash(null);
                }
            }
        }

        /// <summary>
        /// Replaces Tab inside an edited cell: the key is marked handled, and the column at index 2
        /// of the selected row is put into edit mode with its TextBox focused.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(e.OriginalSource is DependencyObject dependencyObject)) return;
            var grid = dependencyObject.TryFindParent<DataGrid>();
            if (e.Key != Key.Tab) return;

            e.Handled = true;
            // The focus change is queued at background priority, so it runs after the grid has
            // finished handling the current key event.
            grid.Dispatcher.BeginInvoke(new Action(() =>
            {
                grid.CurrentCell = new DataGridCellInfo(grid.SelectedItem, grid.Columns[2]);
                grid.BeginEdit();
                (grid.CurrentCell.Column.GetCellContent(grid.CurrentItem) as ContentPresenter)?.GetVisualChild<TextBox>()?.Focus();
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// After a committed row edit, if the selected row is the last entry in Items, editing
        /// starts again in that entry's column at index 1, so entries can be typed one after
        /// another.
        /// </summary>
        private void buttonDescriptionsDG_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            var grid = (DataGrid)sender;
            if(e.EditAction == DataGridEditAction.Commit)
            {
                // This is deferred because the row is still ending its edit while this event runs;
                // doing it at once would clash with the commit that is still in progress.
                grid.Dispatcher.BeginInvoke(new Action(() =>
                {
                     if (grid.SelectedIndex == (grid.Items.Count - 1))
                     {
                         grid.CurrentCell = new DataGridCellInfo(grid.Items[grid.Items.Count - 1], grid.Columns[1]);
                         grid.BeginEdit();
                         (grid.CurrentCell.Column.GetCellContent(grid.CurrentItem) as ContentPresenter)?.GetVisualChild<TextBox>()?.Focus();
                     }
                }), DispatcherPriority.Background);
            }    
        }

    }
}
