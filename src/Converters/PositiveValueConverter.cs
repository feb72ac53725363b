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

            // Only the first run of digits counts, so "-5" parses as 5 and "12a34" as 12. An
            // empty field counts as 0, boxed as the target's type below.
            Regex r = new Regex("[0-9]+");
            var text = r.Match(value.ToString()).Value;

            if (string.IsNullOrEmpty(text))
                text = "0";

            if (targetType.FullName == "System.UInt16")
            {
                uint output;
                // The text holds digits only, so TryParse fails only beyond uint range, which
                // clamps to 65535 as well.
                if (!uint.TryParse(text, out output) || output > UInt16.MaxValue)
                    return UInt16.MaxValue;

                return (UInt16)output;
            }
            else if (targetType.FullName == "System.Byte")
            {
                uint output;
                // Parsed as uint, so "300" clamps to 255 instead of failing byte's range.
                if (!uint.TryParse(text, out output) || output > Byte.MaxValue)
                    return Byte.MaxValue;

                return (Byte)output;
            }

            return 0;
        }
    }
}
