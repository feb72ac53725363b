/*
 * Collects the enumerations and lookups shared by the windows, the configuration and the pager
 * protocol. The byte-valued DatagramType and Cmd carry the datagram type and command codes that
 * the transfers send and match in answers.
 */
using System.Collections.Generic;

namespace Miviro.SiriusConfig
{
    /// <summary>
    /// Enumerations shared by the windows, the configuration and the pager protocol.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// Set at the end of each transfer to Ok or Error.
        /// </summary>
        public enum CommunicationStatusEnum
        {
            Unknown,
            Ok,
            Error
        }

        public enum FileTypes
        {
            TXT
        }

        /// <summary>
        /// The operation that Flash(null) runs.
        /// </summary>
        public enum Tests
        {
            SetTime,
            PagerRestart,
            InitBootloader,
            ACUoff,
            DeleteFram,
            ReceiveButtons
        }

        /// <summary>
        /// In a button's flags byte, Tl is written as 0x40, Br as 0x80 and Orth as 0xC0.
        /// </summary>
        public enum ButtonTypes
        {
            Tl,
            Br,
            Orth
        }

        public enum WPFMessageBoxButtons
        {
            OK,
            OKCancel,
            YesNo,
            YesNoCancel,
            Cancel,
            YesNoYesAllNoAllCancel
        }

        public enum WPFMessageBoxImage
        {
            None,
            Error,
            Asterisk,
            Exclamation,
            Hand,
            Information,
            Question,
            Shield,
            Warning
        }

        public enum WPFMessageBoxResult
        {
            None,
            Yes,
            No,
            Ok,
            Cancel,
            YesToAll,
            NoToAll
        }

        public enum ClientInfoTypesEnum
        {
            Empty,
            FilteringDataGrid
        }

        public enum DatagramType : byte
        {
            unknown = 0x00,
            request = 0x01,
            response = 0x02,
            unsolicited = 0x03
        }

        /// <summary>
        /// The numeric value of each command is its code in the datagram, and an answer counts only
        /// when it names the same command.
        /// </summary>
        public enum Cmd : byte
        {
            undefined = 0x00,
            readInfo = 0x01,
            readParams = 0x02,
            writeParams = 0x03,
            readBtn = 0x04,
            writeBtn = 0x05,
            readEvents = 0x06,
            deleteEvents = 0x07,
            setTime = 0x08,
            restart = 0x09,
            bootloader = 0x0A,
            acuOff = 0x0B,
            deleteFram = 0x0C,
            setSerNum = 0x0D,
            receiveBtn = 0x0E
        }

        /// <summary>
        /// Its first entry is the default baud rate, and the port is opened with int.Parse of the
        /// chosen entry.
        /// </summary>
        public static List<string> SupportedBaudRates = new List<string> { "9600", "19200", "38400", "57600", "115200" };

        /// <summary>
        /// The button type's name for the user.
        /// </summary>
        public static string GetInfo(ButtonTypes buttonType)
        {
            // Only Br and Orth have their own names; every other value, which is Tl, gets the
            // general button name.
            switch (buttonType)
            {
                case ButtonTypes.Br:
                    return "Br";
                case ButtonTypes.Orth:
                    return "Orth";
                default:
                    return "Tlačítko";
            }
        }
    }
}
