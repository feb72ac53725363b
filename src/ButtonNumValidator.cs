/*
 * Rejects a button entry whose ButtonNumber occurs more than once in the collection given to the
 * constructor. WPF may pass the rule a BindingGroup, in which case its first item is checked, or
 * the ButtonDescription itself.
 */
using Miviro.SiriusConfig.Config;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace Miviro.SiriusConfig
{
    public class ButtonNumValidator : ValidationRule
    {
        /// <summary>
        /// Kept as a reference and enumerated again on every Validate call, so each check sees the
        /// list's current contents.
        /// </summary>
        private IEnumerable<ButtonDescription> ButtonDescriptions;

        public ButtonNumValidator(IEnumerable<ButtonDescription> buttonDescriptions)
        {
            ButtonDescriptions = buttonDescriptions;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            BindingGroup bindingGroup = value as BindingGroup;
            if (bindingGroup != null && bindingGroup.Items != null && bindingGroup.Items.Count > 0)
            {
                ButtonDescription editedDescription = bindingGroup.Items[0] as ButtonDescription;
                // The edited item is counted too when it is in the collection, so one match is
                // normal. For numbers 1, 2, 2 and an edited 2, the count is 2 and validation
                // fails.
                if (ButtonDescriptions.Count(x => x.ButtonNumber.Equals(editedDescription.ButtonNumber)) > 1)
                {
                    return new ValidationResult(false, "V seznamu je duplicita v číslech tlačítek.");
                }
            }
            else if (value is ButtonDescription editedDescription)
            {
                if (ButtonDescriptions.Count(x => x.ButtonNumber.Equals(editedDescription.ButtonNumber)) > 1)
                {
                    return new ValidationResult(false, "V seznamu je duplicita v číslech tlačítek.");
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}
