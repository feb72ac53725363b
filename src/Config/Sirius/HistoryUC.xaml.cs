using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Miviro.SiriusConfig.Config.Sirius
{
    /// <summary>
    /// Interaction logic for HistoryUC.xaml
    /// </summary>
    public partial class HistoryUC : UserControl
    {
        /// <summary>
        /// Read only in UserControl_Loaded to choose the bound collection and the visible filter
        /// controls. It has no change callback, so it must be set (as MainControl.xaml does) before
        /// the control loads.
        /// </summary>
        public static readonly DependencyProperty IsCurrentHistoryProperty =
          DependencyProperty.Register("IsCurrentHistory", typeof(bool), typeof(HistoryUC),
          new PropertyMetadata(true));

        public static readonly DependencyProperty DateTimeSelectionActiveProperty =
          DependencyProperty.Register("DateTimeSelectionActive", typeof(bool), typeof(HistoryUC),
          new UIPropertyMetadata(false));

        /// <summary>
        /// DateTime.Now in static metadata is evaluated once, when the type is first used. Both
        /// defaults are therefore that moment, not the creation time of each control.
        /// </summary>
        public static readonly DependencyProperty SinceDateTimeProperty =
          DependencyProperty.Register("SinceDateTime", typeof(DateTime), typeof(HistoryUC),
          new PropertyMetadata(DateTime.Now, new PropertyChangedCallback(dateTimeChanged)));

        public static readonly DependencyProperty ToDateTimeProperty =
          DependencyProperty.Register("ToDateTime", typeof(DateTime), typeof(HistoryUC),
          new PropertyMetadata(DateTime.Now, new PropertyChangedCallback(dateTimeChanged)));

        public static readonly DependencyProperty InputIsValidProperty =
          DependencyProperty.Register("InputIsValid", typeof(bool), typeof(HistoryUC),
          new UIPropertyMetadata(true));

        /// <summary>
        /// Reference to the configuration for use in the control. Is a dependency property
        /// so we can bind to it in the XAML file
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty =
          DependencyProperty.Register("Configuration", typeof(SiriusConfiguration), typeof(HistoryUC),
          new UIPropertyMetadata(null));

        /// <summary>
        /// Indicates, if the current history is displayed.
        /// If this is false, the archive filter controls will be displayed.
        /// </summary>
        public bool IsCurrentHistory
        {
            get => (bool)GetValue(IsCurrentHistoryProperty);
            set => SetValue(IsCurrentHistoryProperty, value);
        }

        public bool DateTimeSelectionActive
        {
            get => (bool)GetValue(DateTimeSelectionActiveProperty);
            set => SetValue(DateTimeSelectionActiveProperty, value);
        }

        /// <summary>
        /// Set this to date and time of the start of the archive
        /// </summary>
        public DateTime SinceDateTime
        {
            get => (DateTime)GetValue(SinceDateTimeProperty);
            set => SetValue(SinceDateTimeProperty, value);
        }

        // End of selected archive period date and time
        public DateTime ToDateTime
        {
            get => (DateTime)GetValue(ToDateTimeProperty);
            set => SetValue(ToDateTimeProperty, value);
        }

        // Called everytime one of the dates has changed
        private static void dateTimeChanged(DependencyObject obj,
          DependencyPropertyChangedEventArgs args)
        {
            // The callback is registered only on HistoryUC properties, so obj is always a
            // HistoryUC here.
            HistoryUC c = obj as HistoryUC;

            // Make sure, we don't select events in the future
            if (c.ToDateTime > DateTime.Now)
                c.ToDateTime = DateTime.Now;

            // Clamping ToDateTime re-enters this callback once. The clamped value is then not
            // later than Now, so the recursion stops, and ValidateInput runs twice in that case.
            c.ValidateInput();
        }

        // Indicates, that the filter settings of the archive are valid.
        // If this is false, we will not enable the "load archive" button
        public bool InputIsValid
        {
            get => (bool)GetValue(InputIsValidProperty);
            set => SetValue(InputIsValidProperty, value);
        }

        // Reference to the configuration
        public SiriusConfiguration Configuration
        {
            get => (SiriusConfiguration)GetValue(ConfigurationProperty);
            set => SetValue(ConfigurationProperty, value);
        }

        public HistoryUC()
        {
            InitializeComponent();
            Configuration = SiriusConfiguration.Instance;
            DataContext = this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // We are in current events mode
            if (IsCurrentHistory)
            {
                // Bind to the current history collection
                Binding b = new Binding
                {
                    Source = Configuration,
                    Path = new PropertyPath("CurrentHistory"),
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                // The grid binds by property path on Configuration rather than taking the
                // collection directly. It then follows a replaced collection if Configuration
                // reports a change of that property.
                _ = BindingOperations.SetBinding(historyDG, ItemsControl.ItemsSourceProperty, b);

                // Hide controls needed for archive mode
                ArchiveFilter.Visibility = Visibility.Collapsed;
                // This sets a local value on ArchiveFilter, which replaces its XAML Visibility
                // binding for the life of the control.
                FilteringTextBlock.Visibility = Visibility.Collapsed;
                FilteringTextBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Bind to the archive collection
                Binding b = new Binding
                {
                    Source = Configuration,
                    Path = new PropertyPath("Archive"),
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                _ = BindingOperations.SetBinding(historyDG, ItemsControl.ItemsSourceProperty, b);

                // Display controls needed for archive mode
                FilteringTextBlock.Visibility = Visibility.Visible;
                // ArchiveFilter is not touched here, so its visibility stays with the XAML binding
                // on IsCurrentHistory.
                FilteringTextBox.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// An open dialog with existence checks off lets the user type a new file name. An existing
        /// file is overwritten, not merged.
        /// </summary>
        private void btnExportEvents_Click(object sender, RoutedEventArgs e)
        {
            // Cancel any edit in progress in the grid
            DependencyObjectExtensions.CancelEditingDataGrid(historyDG);

            // Get path using standard win forms dialog
            using (System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog
            {
                AutoUpgradeEnabled = true,
                DefaultExt = "*.xlsx",
                Filter = "Office Open XML|*.xlsx",
                CheckFileExists = false,
                CheckPathExists = false,
                ShowHelp = false,
                Title = "Export do souboru"
            })
            {
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string fileName = fileDialog.FileName;
                    try
                    {
                        FileInfo f = new FileInfo(fileName);
                        if (f.Exists)
                        {
                            // ExcelPackage opens an existing file as a workbook, and adding a
                            // sheet whose name already exists would fail. Deleting first ensures a
                            // fresh workbook.
                            f.Delete();
                            // FileInfo caches Exists, so a new instance is created after the
                            // delete.
                            f = new FileInfo(fileName);
                        }

                        using OfficeOpenXml.ExcelPackage excel = new OfficeOpenXml.ExcelPackage(f);

                        if (IsCurrentHistory)
                        {
                            OfficeOpenXml.ExcelWorksheet ws = excel.Workbook.Worksheets.Add("Aktuální události");
                            // Same pattern as the grid's time column. It applies only where a cell
                            // holds a date value.
                            ws.Column(1).Style.Numberformat.Format = "dd.MM.yyyy HH:mm:ss";
                            ws.Column(1).Width = 20;
                            ws.Column(2).Width = 20;
                            ws.Column(3).Width = 50;
                            ws.Column(4).Width = 50;

                            ws.Cells[1, 1].Value = "Čas";
                            ws.Cells[1, 2].Value = "Pager";
                            ws.Cells[1, 3].Value = "Zdroj";
                            ws.Cells[1, 4].Value = "Událost";
                            // Row 1 holds the headers, so data starts at row 2. The export has no
                            // layer column, unlike the grid.
                            int rowInd = 2;

                            foreach (HistoryEvent item in Configuration.CurrentHistory)
                            {
                                ws.Cells[rowInd, 1].Value = item.EventTime;
                                ws.Cells[rowInd, 2].Value = item.EventPager;
                                ws.Cells[rowInd, 3].Value = item.EventSource;
                                ws.Cells[rowInd++, 4].Value = item.EventText;
                            }
                        }
                        else
                        {
                            OfficeOpenXml.ExcelWorksheet ws = excel.Workbook.Worksheets.Add("Historie událostí");
                            ws.Column(1).Style.Numberformat.Format = "dd.MM.yyyy HH:mm:ss";
                            ws.Column(1).Width = 20;
                            ws.Column(2).Width = 20;
                            ws.Column(3).Width = 50;
                            ws.Column(4).Width = 50;

                            ws.Cells[1, 1].Value = "Čas";
                            ws.Cells[1, 2].Value = "Pager";
                            ws.Cells[1, 3].Value = "Zdroj";
                            ws.Cells[1, 4].Value = "Událost";
                            int rowInd = 2;

                            foreach (HistoryEvent item in Configuration.Archive)
                            {
                                ws.Cells[rowInd, 1].Value = item.EventTime;
                                ws.Cells[rowInd, 2].Value = item.EventPager;
                                ws.Cells[rowInd, 3].Value = item.EventSource;
                                ws.Cells[rowInd++, 4].Value = item.EventText;
                            }
                        }

                        excel.Workbook.Properties.Title = "Historie událostí";
                        excel.Workbook.Properties.Author = "MIVIRO";
                        excel.Workbook.Properties.Comments = "";
                        excel.Workbook.Properties.Company = "MIVIRO, s.r.o.";
                        excel.Save();
                    }
                    catch (Exception ex)
                    {
                        // Any failure while deleting, building or saving is only shown to the
                        // user; nothing is rethrown.
                        _ = System.Windows.MessageBox.Show("Chyba při zápisu do xlsx: " + ex.Message, "/*/*", MessageBoxButton.OKCancel);
                    }

                    return;
                }
            }
        }

        private void btnLoadArchive_Click(object sender, RoutedEventArgs e)
        {
            DateTime minDateTime;
            DateTime maxDateTime;

            // User selected from-to, so we take selected date as filter range
            if (SelectFromTo.IsChecked == true)
            {
                // ToDateTime has already been clamped to now by dateTimeChanged.
                minDateTime = SinceDateTime;
                maxDateTime = ToDateTime;
            }
            else
            {
                // User selected last day/week/month, so current date becomes the end of the range
                maxDateTime = DateTime.Now;

                // Preset ranges count back from now, and any selected dates are ignored. AddMonths
                // clamps to the month's end, so 31 March gives the last day of February.
                if (SelectDay.IsChecked == true)
                    minDateTime = DateTime.Now.AddDays(-1);
                else if (SelectWeek.IsChecked == true)
                    minDateTime = DateTime.Now.AddDays(-7);
                else
                    minDateTime = DateTime.Now.AddMonths(-1);
            }

            // Empty filter text means no source filtering. Non-empty text is passed unparsed; it
            // is checked only by ValidateInput, which enables the button.
            Configuration.LoadArchive(!string.IsNullOrEmpty(FilteringTextBox.Text), FilteringTextBox.Text, minDateTime, maxDateTime);
        }

        private void FilteringTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateInput();
        }

        // After the dates have been modified or filter text has been modified,
        // we need to check, if it forms a valid selection. If not, we
        // must disable the button to start archive loading
        private void ValidateInput()
        {
            // Filter text must be empty or a ushort: "12" passes, while "-1" or "12a" fail.
            // MaxLength 4 keeps it at 9999 or below.
            if (!string.IsNullOrEmpty(FilteringTextBox.Text) &&
              !ushort.TryParse(FilteringTextBox.Text, out _))
            {
                InputIsValid = false;
                return;
            }

            // The date order matters only in from-to mode. Equal dates pass, since only Since > To
            // is rejected.
            if (SelectFromTo.IsChecked == true &&
              SinceDateTime > ToDateTime)
            {
                InputIsValid = false;
                return;
            }

            InputIsValid = true;
        }
    }
}
