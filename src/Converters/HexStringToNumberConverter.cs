using System;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace Miviro.SiriusConfig.Converters
{
    /// <summary>
    /// Display converter that shows whole numbers as upper-case hex padded to at least four digits
    /// and parses hex text back to a number.
    /// </summary>
    public class HexStringToNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // X4 pads but never truncates, so 0x1A shows as "001A" and 0x12345 stays "12345".
            const string format = "X4";

            if (value is UInt64)
                return ((UInt64)value).ToString(format);

            if (value is Int64)
                return ((Int64)value).ToString(format);

            if (value is int)
                return ((int)value).ToString(format);

            if (value is UInt16)
                return ((UInt16)value).ToString(format);

            if (value is Byte)
                return ((Byte)value).ToString(format);

            // Unlisted types, such as uint or short, are passed through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            // Only the first run of hex digits is taken, so "0x1F" yields "0" and "1F zz" yields
            // "1F".
            Regex r = new Regex("[0-9a-fA-F]+");
            var text = r.Match(value.ToString()).Value;

            if (string.IsNullOrEmpty(text))
            {
                // Parameter "true" lets an empty field bind as null instead of zero, which is
                // then parsed below so that it takes the target's type.
                if (parameter != null && parameter.ToString().Equals("true"))
                    return null;

                text = "0";
            }

            if (targetType.FullName == "System.UInt64")
            {
                ulong output = 0;
                // On overflow TryParse fails and leaves output at 0.
                ulong.TryParse(text, System.Globalization.NumberStyles.HexNumber, culture, out output);
                return output;
            }
            else
            {
                // Every other target receives the Int64 converted to its own type, or to the
                // underlying type of a nullable one; a value out of its range throws, and the
                // binding keeps the old value.
                Int64 output = 0;
                Int64.TryParse(text, System.Globalization.NumberStyles.HexNumber, culture, out output);
                return System.Convert.ChangeType(output, Nullable.GetUnderlyingType(targetType) ?? targetType, culture);
            }
        }
    }
}
