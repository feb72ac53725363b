using System;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace Miviro.SiriusConfig.Converters
{
    /// <summary>
    /// Display converter that shows a UInt16 of zero as an empty field and keeps only decimal
    /// digits on the way back.
    /// </summary>
    public class PositiveValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is UInt16)
            {
                var ivalue = (UInt16)value;
                if (ivalue > 0)
                    return ivalue.ToString();

                return string.Empty;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            // Only the first run of digits counts, so "-5" parses as 5 and "12a34" as 12.
            Regex r = new Regex("[0-9]+");
            var text = r.Match(value.ToString()).Value;

            if (string.IsNullOrEmpty(text))
                return 0;

            if (targetType.FullName == "System.UInt16")
            {
                uint output;
                // A digit run beyond uint range fails TryParse and leaves 0, rather than clamping
                // to 65535.
                uint.TryParse(text, out output);

                if (output > 65535)
                    return (UInt16)65535;

                // The value returned here is a boxed uint, not UInt16.
                return output;
            }
            else if (targetType.FullName == "System.Byte")
            {
                byte output;
                // Byte.TryParse fails above 255 and leaves output at 0, so "300" becomes 0.
                byte.TryParse(text, out output);

                if (output > 255)
                    return (Byte)255;

                return output;
            }

            return 0;
        }
    }
}
