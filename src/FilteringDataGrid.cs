/*
 * Extends the WPF DataGrid with per-column filters that are typed into text boxes in the column
 * headers, plus a few mouse helpers. Typing in a header box stores the text under the column's
 * SortMemberPath in columnFilters. ApplyFilters then installs one predicate on the default
 * collection view; it reads each item's value along that path through cached reflection lookups
 * and tests the value against every non-empty filter. A filter starting with # or \ enters a
 * number or text mode whose prefix marks select negation, empty, prefix, case-sensitive or
 * comparison tests; a filter without a mode is a substring search. When no rows pass, the visible
 * columns are spread evenly, and their widths are restored once rows reappear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Miviro.SiriusConfig
{
    public class FilteringDataGrid : DataGrid
    {
        /// <summary>
        /// Maps a filter key, the column's property path possibly containing ~~, to its filter
        /// text. An empty value means no filter, and keys are never removed once added.
        /// </summary>
        private Dictionary<String, String> columnFilters;

        /// <summary>
        /// Reflection lookups keyed by property name plus the item type's GUID. A null PropertyInfo
        /// is stored as well, so a missing property is looked up only once; the cache is cleared
        /// whenever DataContext changes.
        /// </summary>
        private Dictionary<String, PropertyInfo> propertyCache;

        /// <summary>
        /// Every prefix mark. After a filter's = operator, remaining text that starts with any of
        /// these cancels the comparison, so "\==x" is not an equality test.
        /// </summary>
        public static List<String> Marks = new List<String>() { ComparisonOperatorEquality, ComparisonOperatorLess, ComparisonOperatorGreater, CrossMark, BackslashMark, ParagraphMark, ExclamationMark, TildeMark, CaretMark }; 

        /// <summary>
        /// Removed from a filter key before the key is split into a property path; the Code check
        /// further down compares the raw key, not the stripped one.
        /// </summary>
        public const string IgnoreMark = "~~";
        public const string ComparisonOperatorEquality = "=";
        public const string ComparisonOperatorLess = "<";
        public const string ComparisonOperatorGreater = ">";
        /// <summary>
        /// Starts number mode and is stripped first. A second # right after it makes the rest a
        /// plain substring search for text beginning with #.
        /// </summary>
        public const string CrossMark = "#";
        /// <summary>
        /// Starts text mode and is read after #; when both are given, number mode decides. A
        /// doubled \ searches for text beginning with \.
        /// </summary>
        public const string BackslashMark = "\\";
        /// <summary>
        /// In text mode it matches only empty values, or only non-empty ones when ! precedes it; in
        /// number mode it is stripped but not used.
        /// </summary>
        public const string ParagraphMark = "§";
        /// <summary>
        /// Negates the mode's test and is read only right after the mode mark, e.g. "\!abc" hides
        /// values containing abc.
        /// </summary>
        public const string ExclamationMark = "!";
        /// <summary>
        /// Makes text matching ordinal and case-sensitive. It is read after !, § and ^ and may
        /// itself be followed by ^.
        /// </summary>
        public const string TildeMark = "~";
        /// <summary>
        /// Tests the start of the value instead of containment, case-insensitively unless ~ is also
        /// given.
        /// </summary>
        public const string CaretMark = "^";

        /// <summary>
        /// Chosen from the &lt; &gt; = prefixes; LessOrEquality and GreaterOrEquality arise only
        /// when = follows &lt; or &gt;.
        /// </summary>
        private enum ComparisonOperatorEnum
        {
            Equality,
            Less,
            Greater,
            LessOrEquality,
            GreaterOrEquality,
        }

        /// <summary>
        /// Defaults to true in metadata, but the constructor sets it to false, so a new grid
        /// ignores case in SearchToShow; the ~ mark works independently of it.
        /// </summary>
        public static DependencyProperty IsFilteringCaseSensitiveProperty = DependencyProperty.Register("IsFilteringCaseSensitive", typeof(bool), typeof(FilteringDataGrid), new PropertyMetadata(true));

        public bool IsFilteringCaseSensitive
        {
            get { return (bool)GetValue(IsFilteringCaseSensitiveProperty); }
            set { SetValue(IsFilteringCaseSensitiveProperty, value); }
        }

        /// <summary>
        /// Whether the filter boxes show in the column headers.
        /// </summary>
        public static DependencyProperty FilteringVisibleColumnsProperty = DependencyProperty.Register("FilteringVisibleColumns", typeof(bool), typeof(FilteringDataGrid), new PropertyMetadata(true));

        public bool FilteringVisibleColumns
        {
            get { return (bool)GetValue(FilteringVisibleColumnsProperty); }
            set { SetValue(FilteringVisibleColumnsProperty, value); }
        }

        /// <summary>
        /// Raised with null event args for every CheckBox click anywhere inside the grid, including
        /// clicks the check box has already handled.
        /// </summary>
        public event EventHandler GridCheckBoxChanged;

        public FilteringDataGrid()
            : base()
        {
            IsFilteringCaseSensitive = false;

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            // If no entry is keyed filteringColumnHeader, ColumnHeaderStyle stays as it was.
            resourceDictionary.Source = new Uri("/SIRIUScfg;component/Themes/Generic.xaml", UriKind.Relative);

            foreach (DictionaryEntry de in resourceDictionary)
            {
                // Здесь пробегаем по константам из файла Generic.xaml
                if (de.Key.ToString() == "filteringColumnHeader")
                {
                    ColumnHeaderStyle = (Style)de.Value;
                    break;
                }
            }

            
            columnFilters = new Dictionary<string, string>();
            // handledEventsToo is true for these four, so the grid receives text, click and mouse
            // events even after a child has handled them.
            this.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(OnTextChanged), true);
            this.AddHandler(CheckBox.ClickEvent, new RoutedEventHandler(OnCheckBoxClick), true);
            this.AddHandler(FilteringDataGrid.MouseDownEvent, new MouseButtonEventHandler(OnMouseDownEvent), true);
            this.AddHandler(FilteringDataGrid.MouseUpEvent, new MouseButtonEventHandler(OnMouseUpEvent), true);
            // These two are plain subscriptions, so they run only for mouse events that no element
            // has marked handled.
            this.MouseDown += new MouseButtonEventHandler(cell_MouseDown);
            this.MouseUp += new MouseButtonEventHandler(cell_MouseUp);

            propertyCache = new Dictionary<String, PropertyInfo>();
            this.DataContextChanged += FilteringDataGrid_DataContextChanged;
            HorizontalGridLinesBrush = new SolidColorBrush(Colors.LightGray);
            VerticalGridLinesBrush = new SolidColorBrush(Colors.LightGray);
        }

        private void FilteringDataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            propertyCache.Clear();
        }

        /// <summary>
        /// Only text boxes inside a column header update filters. Red means some filter, not
        /// necessarily this one, has a mode prefix without a usable term, such as "#5" or a lone
        /// "\", or that the filters could not be applied to the view.
        /// </summary>
        private void OnTextChanged(Object sender, TextChangedEventArgs e)
        {
            // When OriginalSource is not a TextBox the cast gives null, GetParentObject returns
            // null for it, and nothing happens.
            TextBox changedTextBox = e.OriginalSource as TextBox;
            DataGridColumnHeader dataGridColumnHeader = FilteringDataGrid.TryFindParent<DataGridColumnHeader>(changedTextBox);
            if (dataGridColumnHeader != null)
            {
                UpdateFilter(changedTextBox, dataGridColumnHeader);
                if (ApplyFilters())
                {
                    changedTextBox.Foreground = Brushes.Black;
                }
                else
                {
                    changedTextBox.Foreground = Brushes.Red;
                }
            }
        }

        private void OnMouseDownEvent(object sender, MouseButtonEventArgs e)
        {
            DependencyObject? obj = e.OriginalSource as DependencyObject;
            // Only presses inside a column header go further. The search starts from the clicked
            // element's parent, so a press on the header box's inner parts finds the TextBox.
            if (TryFindParent<DataGridColumnHeader>(obj) == null)
            {
                return;
            }

            TextBox? targetTextBox = TryFindParent<TextBox>(obj);

            if (targetTextBox == null)
            {
                return;
            }
            if (sender is not null)
            {
                if (e.ChangedButton == MouseButton.Middle)
                {
                    // Shows the grid's item count taken from sender's Items; the tooltip stays
                    // open until OnMouseUpEvent clears it.
                    ToolTip toolTip = new ToolTip { Content = ((sender as DataGrid)!).Items.Count.ToString() };
                    ToolTip = toolTip;
                    toolTip.IsOpen = true;
                }

                if (e.ChangedButton == MouseButton.Right)
                {
                    if (targetTextBox != null)
                    {
                        // Any earlier menu is dropped and a fresh one is built on every right
                        // press; marking the event handled keeps the press from the plain mouse
                        // handlers.
                        targetTextBox.ContextMenu = null;
                        e.Handled = true;

                        // Создаем команду
                        RoutedCommand showCommand = new RoutedCommand("HelpCommand", typeof(FilteringDataGrid));
                        // The binding sits on the text box, so the help item, which targets the
                        // box, reaches ExecuteHelpCommand. The earlier menu's binding, the only
                        // other one the header box holds, is dropped so that they do not pile up.
                        CommandBinding showCommandBinding = new CommandBinding(showCommand, ExecuteHelpCommand);
                        targetTextBox.CommandBindings.Clear();
                        targetTextBox.CommandBindings.Add(showCommandBinding);

                        ContextMenu contextMenu = new ContextMenu();
                        // These items route the standard Cut, Copy, Paste and Delete commands to
                        // this header box, and the last item runs the help command bound above.
                        contextMenu.Items.Add(new MenuItem { Header = "Vyjmout", Command = ApplicationCommands.Cut, CommandTarget = targetTextBox });
                        contextMenu.Items.Add(new MenuItem { Header = "Kopírovat", Command = ApplicationCommands.Copy, CommandTarget = targetTextBox });
                        contextMenu.Items.Add(new MenuItem { Header = "Vložit", Command = ApplicationCommands.Paste, CommandTarget = targetTextBox });
                        contextMenu.Items.Add(new MenuItem { Header = "Odstranit", Command = ApplicationCommands.Delete, CommandTarget = targetTextBox });
                        contextMenu.Items.Add(new Separator());
                        contextMenu.Items.Add(new MenuItem { Header = "Nápověda", Command = showCommand, CommandTarget = targetTextBox });

                        targetTextBox.ContextMenu = contextMenu;
                    }
                }
            }

        }

        private void OnMouseUpEvent(object sender, MouseButtonEventArgs e)
        {
            // Closes whatever tooltip the grid holds, whichever handler opened it; without a
            // tooltip the release does nothing.
            if (e.ChangedButton == MouseButton.Middle || e.ChangedButton == MouseButton.Right)
            {
                ToolTip? toolTip = ToolTip as ToolTip;
                if (toolTip != null)
                {
                    toolTip.IsOpen = false;
                    ToolTip = null;
                }
            }
        }

        private void OnCheckBoxClick(object sender, RoutedEventArgs e)
        {
            if (GridCheckBoxChanged != null)
            {
                GridCheckBoxChanged(this, null);
            }
        }

        /// <summary>
        /// Sets or replaces the filter under a property-path key and refilters at once. A null or
        /// empty key is ignored, and an empty filterText acts as no filter.
        /// </summary>
        public void AddFilter(string columnBinding, string filterText)
        {
            if (!String.IsNullOrEmpty(columnBinding))
            {
                this.columnFilters[columnBinding] = filterText;
                this.ApplyFilters();
            }
        }

        /// <summary>
        /// Keeps the key but empties its text, which the predicate skips. The result of
        /// ApplyFilters is ignored here, so no box changes colour.
        /// </summary>
        public void RemoveFilter(string columnBinding)
        {
            if (!String.IsNullOrEmpty(columnBinding))
            {
                this.columnFilters[columnBinding] = string.Empty;
                this.ApplyFilters();
            }
        }

        public void SetFirstColumnNonFilterable()
        {
            SetColumnNonFilterable(0);
        }

        /// <summary>
        /// Loads a resource dictionary on each call and gives the column the header style stored
        /// under nofilteringColumnHeader. If that key is missing, or columnIndex is not below
        /// Columns.Count, nothing changes.
        /// </summary>
        public void SetColumnNonFilterable(int columnIndex)
        {
            Style? noFilteringStyle = null;
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("pack://application:,,,/SharedWPF;component/Themes/Generic.xaml");

            foreach (DictionaryEntry de in resourceDictionary)
            {
                // Здесь пробегаем по константам из файла Generic.xaml
                if (de.Key.ToString() == "nofilteringColumnHeader")
                {
                    noFilteringStyle = (Style)de.Value;
                    break;
                }
            }

            if (noFilteringStyle != null)
            {
                if ((Columns.Count > 0) && (columnIndex < Columns.Count))
                {
                    Columns[columnIndex].HeaderStyle = noFilteringStyle;
                }
            }
        }

        private void UpdateFilter(TextBox textBox, DataGridColumnHeader header)
        {
            // The column's SortMemberPath is the filter key, so a column without one cannot be
            // filtered from its header box; the same key names the property path the predicate
            // reads.
            String columnBinding = (header.Column.SortMemberPath != null) ? header.Column.SortMemberPath.ToString() : "";
            if (!String.IsNullOrEmpty(columnBinding))
            {
                this.columnFilters[columnBinding] = textBox.Text;
            }
        }

        /// <summary>
        /// Widths of the visible columns in column order, saved when filtering leaves no rows; an
        /// empty list means nothing is saved.
        /// </summary>
        List<DataGridLength> originalColsWidth = new List<DataGridLength>();

        public void RemoveAllFilters()
        {
            if (columnFilters != null)
            {
                // Loops over a copy of the keys because values are written during the loop; keys
                // stay, with empty text.
                foreach (String key in columnFilters.Keys.ToList())
                {
                    columnFilters[key] = String.Empty;
                }
            }
            this.ApplyFilters();
        }

        /// <summary>
        /// Returns false when some filter with a mode prefix has no usable test, or when assigning
        /// the predicate throws. Returns true when ItemsSource yields no view.
        /// </summary>
        private Boolean ApplyFilters()
        {
            // Captured by the predicate. Assigning Filter normally refreshes the view and runs the
            // predicate on each item before the return, so an incomplete filter clears this flag;
            // with no items nothing is checked and it stays true.
            bool isfilterTextComplete = true;

            ICollectionView collectionView = CollectionViewSource.GetDefaultView(this.ItemsSource);
            if (collectionView != null)
            {
                try
                {
                    // Each call replaces the predicate, which reads columnFilters live, so all
                    // filters combine with AND: one failing filter hides the item.
                    collectionView.Filter = (item) =>
                    {
                        Boolean showItem = true;
                        foreach (var filter in this.columnFilters)
                        {
                            if (!String.IsNullOrEmpty(filter.Value))
                            {
                                string columnKeyText = filter.Key.Replace(IgnoreMark, "");

                                string filterText = filter.Value;
                                bool onlyPerNumber = false;
                                // Marks are peeled off in a fixed order: #, \, then !, §, ^, ~
                                // with an optional ^, < or >, then =. The marks after \ count only
                                // once a mode mark was found; e.g. "\!^ab" gives text mode,
                                // negation, starts-with and the term ab.
                                if (filterText.StartsWith(CrossMark))
                                {
                                    onlyPerNumber = true;
                                    filterText = filterText.Remove(0, 1);
                                }

                                bool onlyForText = false;
                                if (filterText.StartsWith(BackslashMark))        // для эксклюзивного поиска текстовых колонок
                                {
                                    onlyForText = true;
                                    filterText = filterText.Remove(0, 1);
                                }

                                bool isNOT = false;
                                if ((onlyPerNumber || onlyForText) && filterText.StartsWith(ExclamationMark))
                                {
                                    isNOT = true;
                                    filterText = filterText.Remove(0, 1);
                                }

                                bool isEmpty = false;
                                if ((onlyPerNumber || onlyForText) && filterText.StartsWith(ParagraphMark))
                                {
                                    isEmpty = true;
                                    filterText = filterText.Remove(0, 1);
                                }

                                bool isStartsWith = false;
                                if ((onlyPerNumber || onlyForText) && filterText.StartsWith(CaretMark))
                                {
                                    isStartsWith = true;
                                    filterText = filterText.Remove(0, 1);
                                }

                                bool isCaseSensitive = false;
                                if ((onlyPerNumber || onlyForText) && filterText.StartsWith(TildeMark))
                                {
                                    isCaseSensitive = true;
                                    filterText = filterText.Remove(0, 1);
                                    if (filterText.StartsWith(CaretMark))
                                    {
                                        isStartsWith = true;
                                        filterText = filterText.Remove(0, 1);
                                    }
                                }

                                bool isComparisonOperator = false;                                
                                ComparisonOperatorEnum typeComparisonOperator = ComparisonOperatorEnum.Equality;
                                if ((onlyPerNumber || onlyForText) && filterText.StartsWith(ComparisonOperatorLess))
                                {
                                    isComparisonOperator = true;
                                    typeComparisonOperator = ComparisonOperatorEnum.Less;
                                    filterText = filterText.Remove(0, 1);
                                }

                                // > is checked after <, so "<>5" ends up as Greater with the term
                                // 5.
                                if ((onlyPerNumber || onlyForText) && filterText.StartsWith(ComparisonOperatorGreater))
                                {
                                    isComparisonOperator = true;
                                    typeComparisonOperator = ComparisonOperatorEnum.Greater;
                                    filterText = filterText.Remove(0, 1);
                                }

                                if ((onlyPerNumber || onlyForText) && filterText.StartsWith(ComparisonOperatorEquality))
                                {
                                    isComparisonOperator = true;
                                    // = upgrades a preceding < or > to <= or >=; e.g. "#>=10"
                                    // gives GreaterOrEquality with the term 10.
                                    typeComparisonOperator = typeComparisonOperator switch
                                    {
                                        ComparisonOperatorEnum.Less => ComparisonOperatorEnum.LessOrEquality,
                                        ComparisonOperatorEnum.Greater => ComparisonOperatorEnum.GreaterOrEquality,
                                        _ => ComparisonOperatorEnum.Equality,
                                    };
                                    filterText = filterText.Remove(0, 1);

                                    // проверка на прерывание шаблонного поиска, если после вводимого символа начинаются метки шаблонного поиска
                                    Marks.ForEach(mark =>
                                    {
                                        if (filterText.StartsWith(mark)) isComparisonOperator = false;
                                    });
                                }

                                // Dotted keys walk nested properties, e.g. "A.B" reads the item's
                                // A and then that value's B; a null A leaves the value null.
                                String[] keys = columnKeyText.Split('.');
                                var value = item;
                                foreach (var key in keys)
                                {
                                    value = value != null ? GetPropertyValue(value, key) : null;
                                }
                                // A missing property, like a null link in the path, yields null,
                                // so valueText is null and counts as an empty value below.
                                string? valueText = value != null ? value.ToString() : null;

                                // For the key Code, an integer value is matched in lowercase
                                // hexadecimal, e.g. 255 becomes "ff", so both search text and
                                // number comparisons see the hex form.
                                if (filter.Key == "Code" && !String.IsNullOrEmpty(valueText))
                                {
                                    int number;
                                    if (int.TryParse(valueText, out number)) valueText = number.ToString("x");
                                }

                                if (onlyPerNumber)
                                {
                                    // E.g. "#!>5" hides 7 and empty values but shows 3, and also
                                    // non-numeric text, because a failed parse makes the
                                    // comparison false.
                                    if (isNOT && (isComparisonOperator != false) && !String.IsNullOrEmpty(filterText))
                                    {
                                        showItem &= !String.IsNullOrEmpty(valueText) && !ComparisonOperatorByNumber(valueText, filterText, typeComparisonOperator);
                                    }
                                    else
                                    if (isComparisonOperator && !String.IsNullOrEmpty(filterText))
                                    {
                                        // Both sides must parse as double or the item is hidden;
                                        // e.g. "#<=10" shows 10 and 9.5 but not 10.5 or text.
                                        showItem &= ComparisonOperatorByNumber(valueText, filterText, typeComparisonOperator);
                                    }
                                    else
                                    if (filterText.StartsWith(CrossMark))
                                    {
                                        showItem &= this.SearchToShow(valueText, filterText);
                                    }
                                    else
                                    {
                                        // A number filter without an operator, such as "#5" or a
                                        // bare "#", is marked incomplete and does not change this
                                        // item's visibility.
                                        isfilterTextComplete = false;
                                    }
                                }
                                else
                                if (onlyForText)
                                {
                                    // Each negated case ends with continue, which skips the plain
                                    // tests below. If none applies, e.g. "\!" with nothing after
                                    // it, control falls through to those tests and ends as
                                    // incomplete.
                                    if (isNOT)
                                    {
                                        if (isEmpty)
                                        {
                                            showItem &= !String.IsNullOrEmpty(valueText);
                                            continue;
                                        }
                                        else
                                        if (isComparisonOperator && !String.IsNullOrEmpty(filterText))
                                        {
                                            showItem &= !ComparisonOperatorByString(valueText, filterText, typeComparisonOperator);
                                            continue;
                                        }
                                        else
                                        if (filterText.StartsWith(ExclamationMark))
                                        {                                           
                                            // A doubled ! makes the term start with !, so "\!!x"
                                            // hides values containing "!x"; empty values stay
                                            // shown.
                                            if (!String.IsNullOrEmpty(valueText))
                                            {
                                                showItem &= !this.SearchToShow(valueText, filterText);
                                            }

                                            continue;
                                        }
                                        else
                                        if (isStartsWith && !String.IsNullOrEmpty(filterText))
                                        {                                            
                                            // The negated prefix and containment tests keep empty
                                            // values, while the plain prefix and containment tests
                                            // further down hide them.
                                            if (!String.IsNullOrEmpty(valueText))
                                            {
                                                if (isCaseSensitive)
                                                {
                                                    showItem &= !valueText.StartsWith(filterText);
                                                }
                                                else
                                                {
                                                    showItem &= !valueText.ToLower().StartsWith(filterText.ToLower());
                                                }
                                            }

                                            continue;
                                        }
                                        else
                                        if (isCaseSensitive && !String.IsNullOrEmpty(filterText))
                                        {
                                            if (!String.IsNullOrEmpty(valueText))
                                            {
                                                // Ordinal, case-sensitive containment that skips
                                                // Shared.RemoveDiacritics, unlike SearchToShow.
                                                showItem &= !valueText.Contains(filterText);
                                            }

                                            continue;
                                        }
                                        else
                                        if (!String.IsNullOrEmpty(filterText))
                                        {
                                            showItem &= !this.SearchToShow(valueText, filterText);
                                            continue;
                                        }
                                    }
                                    
                                    // Plain text mode: "\§" shows only empty or missing values.
                                    if (isEmpty)
                                    {
                                        showItem &= String.IsNullOrEmpty(valueText);
                                    }
                                    else
                                    if (isComparisonOperator && !String.IsNullOrEmpty(filterText))
                                    {
                                        // The comparison is case-sensitive and uses
                                        // String.Compare; e.g. "\<b" shows "apple" and hides
                                        // "banana".
                                        showItem &= ComparisonOperatorByString(valueText, filterText, typeComparisonOperator);
                                    }
                                    else
                                    if (filterText.StartsWith(BackslashMark))
                                    {
                                        // Reached through a doubled \, such as "\\x", which
                                        // searches for the text "\x" itself.
                                        showItem &= this.SearchToShow(valueText, filterText);
                                    }
                                    else
                                    if (isStartsWith && !String.IsNullOrEmpty(filterText))
                                    {
                                        if (!String.IsNullOrEmpty(valueText))
                                        {
                                            if (isCaseSensitive)
                                            {
                                                showItem &= valueText.StartsWith(filterText);
                                            }
                                            else
                                            {
                                                showItem &= valueText.ToLower().StartsWith(filterText.ToLower());
                                            }
                                        }
                                        else
                                            showItem = false;
                                    }
                                    else
                                    if (isCaseSensitive && !String.IsNullOrEmpty(filterText))
                                    {
                                        if (!String.IsNullOrEmpty(valueText))
                                        {
                                            showItem &= valueText.Contains(filterText);
                                        }
                                        else
                                            showItem = false;
                                    }
                                    else
                                    {
                                        // Text mode needs one of its modifiers, so a plain "\abc"
                                        // is marked incomplete and does not filter.
                                        isfilterTextComplete = false;
                                    }
                                }
                                else
                                {
                                    // Without a mode mark the whole text, marks included, is a
                                    // substring search. Empty values never match, so any such
                                    // filter hides rows that have no value.
                                    showItem &= this.SearchToShow(valueText, filterText);
                                }
                            }
                        }
                        return showItem;
                    };
                }
                catch (Exception) { isfilterTextComplete = false; }

                // IsEmpty is read after the new predicate has refreshed the view. Widths are saved
                // only on the first empty result, so later empty results keep those saved widths.
                if (collectionView.IsEmpty)
                {
                    if (this.originalColsWidth.Count == 0)
                    {
                        // Counts visible columns whose header is null or has non-empty text; e.g.
                        // an ActualWidth of 600 with 3 such columns gives each visible column a
                        // width of 200.
                        int visibleColumnCount = Columns.Count(x => x.Visibility == Visibility.Visible && (x.Header == null || x.Header.ToString()!.Length > 0));
                        double newWidth = this.ActualWidth / visibleColumnCount;
                        foreach (DataGridColumn col in this.Columns)
                        {
                            if (col.Visibility == Visibility.Visible)
                            {
                                this.originalColsWidth.Add(col.Width);
                                col.Width = new DataGridLength(newWidth);
                            }
                        }
                    }
                }
                else
                {
                    // Saved widths are paired with the visible columns in order, so this assumes
                    // the same columns are visible as when the widths were saved.
                    if (this.originalColsWidth.Count > 0)
                    {
                        int colindex = 0;
                        foreach (DataGridColumn col in this.Columns)
                        {
                            if ((col.Visibility == Visibility.Visible) && (colindex < this.originalColsWidth.Count))
                            {
                                col.Width = this.originalColsWidth[colindex++];
                            }
                        }
                        this.originalColsWidth.Clear();
                    }
                }
            }

            return isfilterTextComplete;
        }

        private Boolean ComparisonOperatorByNumber(String? value = null, String? filter = null, ComparisonOperatorEnum typeOperator = ComparisonOperatorEnum.Equality)
        {
            // The single & makes both TryParse calls run. If either text is null or not a number
            // in the current culture, the result is false.
            if (double.TryParse(value, out double valueNumber) & double.TryParse(filter, out double filterNumber))
            {
                if ((typeOperator == ComparisonOperatorEnum.Equality) && (valueNumber == filterNumber)) return true;
                if ((typeOperator == ComparisonOperatorEnum.Less) && (valueNumber < filterNumber)) return true;
                if ((typeOperator == ComparisonOperatorEnum.Greater) && (valueNumber > filterNumber)) return true;
                if ((typeOperator == ComparisonOperatorEnum.LessOrEquality) && (valueNumber <= filterNumber)) return true;
                if ((typeOperator == ComparisonOperatorEnum.GreaterOrEquality) && (valueNumber >= filterNumber)) return true;
            }

            return false;
        }

        private Boolean ComparisonOperatorByString(String? value = null, String? filter = null, ComparisonOperatorEnum typeOperator = ComparisonOperatorEnum.Equality)
        {
            Boolean result = false;
            // A null or empty side gives false for every operator, so the negated comparison in
            // ApplyFilters shows empty values.
            if (String.IsNullOrEmpty(value) || String.IsNullOrEmpty(filter))
            {
                return result;
            }

            switch (typeOperator)
            {
                // Equality is ordinal, while the ordering tests use String.Compare; <= and >=
                // combine the two.
                case ComparisonOperatorEnum.Equality: result = value.Equals(filter); break;
                case ComparisonOperatorEnum.Less: result = String.Compare(value, filter) < 0; break;
                case ComparisonOperatorEnum.Greater: result = String.Compare(value, filter) > 0; break;
                case ComparisonOperatorEnum.LessOrEquality: result = (String.Compare(value, filter) < 0) || value.Equals(filter); break;
                case ComparisonOperatorEnum.GreaterOrEquality: result = (String.Compare(value, filter) > 0) || value.Equals(filter); break;
                default: break;
            }

            return result;
        }

        private Boolean SearchToShow(String? value = null, String? filter = null)
        {
            // An empty value or filter never matches. Both sides pass through
            // Shared.RemoveDiacritics, and case is ignored unless IsFilteringCaseSensitive is set.
            if ((!String.IsNullOrEmpty(value)) && (!String.IsNullOrEmpty(filter)))
            {
                value = Shared.RemoveDiacritics(value); // 20.04.2020
                filter = Shared.RemoveDiacritics(filter);

                if (IsFilteringCaseSensitive) // 20.04.2020
                {
                    return value.Contains(filter);
                }
                else
                {
                    return value.ToLower().Contains(filter.ToLower());
                }
            }

            return false;
        }

        private object GetPropertyValue(object item, string property)
        {
            object result = null;

            PropertyInfo propertyInfo = null;
            // Including the type's GUID keeps same-named properties of different item types apart.
            string cacheKey = property + "#" + item.GetType().GUID.ToString();
            if (propertyCache.ContainsKey(cacheKey))
            {
                propertyInfo = propertyCache[cacheKey];
            }
            else
            {
                // Type.GetProperty matches the exact public property name. A null result is cached
                // too, and the value then stays null.
                propertyInfo = item.GetType().GetProperty(property);
                propertyCache.Add(cacheKey, propertyInfo);
            }

            if (propertyInfo != null)
            {
                result = propertyInfo.GetValue(item, null);
            }

            return result;
        }

        /// <summary>
        /// Finds a parent of a given item on the visual tree.
        /// </summary>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="child">A direct or indirect child of the
        /// queried item.</param>
        /// <returns>The first parent item that matches the submitted
        /// type parameter. If not matching item can be found, a null
        /// reference is being returned.</returns>
        public static T? TryFindParent<T>(DependencyObject? child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = GetParentObject(child);

            //we've reached the end of the tree
            if (parentObject == null)
            {
                return null;
            }

            //check if the parent matches the type we're looking for
            T? parent = parentObject as T;
            // The search begins at the parent, so child itself is never returned even when it is a
            // T.
            if (parent != null)
            {
                return parent;
            }
            else
            {
                //use recursion to proceed with next level
                return TryFindParent<T>(parentObject);
            }
        }

        /// <summary>
        /// This method is an alternative to WPF's
        /// <see cref="VisualTreeHelper.GetParent"/> method, which also
        /// supports content elements. Keep in mind that for content element,
        /// this method falls back to the logical tree of the element!
        /// </summary>
        /// <param name="child">The item to be processed.</param>
        /// <returns>The submitted item's parent, if available. Otherwise
        /// null.</returns>
        public static DependencyObject? GetParentObject(DependencyObject? child)
        {
            if (child == null)
            {
                return null;
            }

            //handle content elements separately
            if (child is ContentElement contentElement)
            {
                // For content elements, ContentOperations.GetParent is tried first and the logical
                // Parent is the fallback.
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                {
                    return parent;
                }

                FrameworkContentElement? fce = contentElement as FrameworkContentElement;
                return fce != null ? fce.Parent : null;
            }

            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// A middle press on a TextBlock shows that block's text as the grid's tooltip.
        /// </summary>
        private void cell_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                if (e.MouseDevice.Target is TextBlock textBlock)
                {
                    ToolTip toolTip = new ToolTip { Content = textBlock.Text };
                    ToolTip = toolTip;
                    toolTip.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// OnMouseUpEvent may already have closed the tooltip; the null check turns this second
        /// attempt into a no-op.
        /// </summary>
        private void cell_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                ToolTip? toolTip = ToolTip as ToolTip;
                if (toolTip != null)
                {
                    toolTip.IsOpen = false;
                    ToolTip = null;
                }
            }
        }

        /// <summary>
        /// At most one help window per grid: set while the window is open and cleared by
        /// infoWindow_Closed.
        /// </summary>
        ClientInfo infoWindow;

        /// <summary>
        /// Opens the window on first use; otherwise restores it from minimized and activates it.
        /// InfoType is set on every call, after Show for a new window.
        /// </summary>
        private void ExecuteHelpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.infoWindow == null)
            {
                this.infoWindow = new ClientInfo();
                this.infoWindow.Closed += this.infoWindow_Closed;
                this.infoWindow.Show();
            }
            else
            {
                if (this.infoWindow.WindowState == WindowState.Minimized)
                {
                    this.infoWindow.WindowState = WindowState.Normal;
                }
                this.infoWindow.Activate();
            }
            this.infoWindow.InfoType = Enums.ClientInfoTypesEnum.FilteringDataGrid;
        }

        /// <summary>
        /// Unsubscribes and forgets the closed window, so the next help command creates a new one.
        /// </summary>
        private void infoWindow_Closed(object sender, EventArgs e)
        {
            if (this.infoWindow != null)
            {
                this.infoWindow.Closed -= this.infoWindow_Closed;
            }
            this.infoWindow = null;
        }
    }
}
