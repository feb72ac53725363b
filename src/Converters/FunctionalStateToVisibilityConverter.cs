using System;
using System.Windows;
using System.Windows.Data;

namespace Miviro.SiriusConfig.Converters
{
    /// <summary>
    /// Shows an element when a bool state equals the parameter ("0" false, "1" true) and collapses
    /// it otherwise.
    /// </summary>
    public class FunctionalStateToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool wanted = parameter != null && parameter.ToString() != "0";
            return (value is bool state && state == wanted) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
