/*
 * Validation rule that accepts text parsing as an integer from 6 to 255. Unparsable or empty text
 * leaves input at 0 and is rejected with the range message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Miviro.SiriusConfig.Converters
{
    public class TextBox6To255Validator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int input;
            int.TryParse((string)value, out input);

            if (input > 5 && input < 256)
            {
                return ValidationResult.ValidResult;
            }
            else
            {
                return new ValidationResult(false, "Hodnota není v rozsahu 6-255");
            }
        }
    }
}
