/*
 * Holds one button entry: its number, a surname and name, a 16-bit code, a button type and a
 * priority flag. The parameterless constructor leaves the strings null, the numbers zero and the
 * flag false.
 */
using System;

namespace Miviro.SiriusConfig.Config.Sirius
{
    public class ButtonDescription
    {
        public int ButtonNumber { get; set; }
        public string Surname { get; set; }
        public string Name { get; set; }
        public UInt16 Code { get; set; }
        public Enums.ButtonTypes ButtonType { get; set; }
        public bool Priority { get; set; }

        public ButtonDescription()
        {

        }
        /// <summary>
        /// Copies each argument into the property of the same role, without checks.
        /// </summary>
        public ButtonDescription(int button, string surname, string name, UInt16 code, Enums.ButtonTypes btnType, bool priority)
        {
            ButtonNumber = button;
            Surname = surname;
            Name = name;
            Code = code;
            ButtonType = btnType;
            Priority = priority;
        }

    }
}
