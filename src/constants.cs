/*
 * Holds compile-time constants: mostly strings whose value repeats the member name, plus integer
 * limits in MaxCfgIndex and the nested ValidateTextBoxLenght class. Because they are const, their
 * values are copied into each referencing assembly at compile time, so changing one means
 * rebuilding those assemblies.
 */
namespace Miviro.SiriusConfig
{
    public class Constants
    {
        public const string SERIAL = "SERIAL";
        public const string slc = "SELECT";
        public const string PortPCO = "1501";
        public const string NameSXS26InDHCP = "SXS26";
        /// <summary>
        /// These interval and delay values are strings, not numbers, so any numeric use must parse
        /// them first.
        /// </summary>
        public const string MaintenanceIntervalMessagesActualCommunicationLAN = "4";// udrživací intervaly zpráv aktuální spojení LAN + záloha GPRS – 240s
        public const string DelayingStartOfCommunication = "0";
        public const string MaintenanceIntervalMessagesBackupCommunicationLAN = "120";//udrživací intervaly zpráv pro GPRS – 240s, pro LAN a SMS 120s
        public const string DelayLostConnection = "4"; // do 480
        public const string MaintenanceIntervalMessagesActualCommunicationGPRS = "12";// udrživací intervaly zpráv aktuální spojení LAN + záloha GPRS – 240s
        public const string MaintenanceIntervalMessagesBackupCommunicationGPRS = "240";//udrživací intervaly zpráv pro GPRS – 240s, pro LAN a SMS 120s
        public const string MaintenanceIntervalMessagesActualCommunicationSMS = "0";// udrživací intervaly 
        public const string MaintenanceIntervalMessagesBackupCommunicationSMS = "0";//udrživací intervaly

        public const string snPse = "W62DXNJV";
        public const string VERZE = "VERZE";
        public const string MODIFIKACE = "MODIFIKACE";
        public const string HESLO = "HESLO";
        public const string PIN = "PIN";
        public const string MACADDRESS = "MACADDRESS";
        public const string USEINTERNALMAC = "USEINTERNALMAC";
        public const string LANIPNET = "LANIPNET";
        public const string LANPORTNET = "LANPORTNET";
        public const string LANDHCP = "LANDHCP";
        public const string LANIPPCO = "LANIPPCO";
        public const string snLBo = "W77323Y2";
        public const string LANPORTPCO = "LANPORTPCO";
        public const string LANUDR = "LANUDR";
        public const string LANGATE = "LANGATE";
        public const string LANWAIT = "LANWAIT";
        public const string LANZALUDRZ = "LANZALUDRZ";
        public const string IDCISLO = "IDCISLO";

        public const string LANNETMASK = "LANNETMASK";
        public const string LANZTRATA = "LANZTRATA";
        public const string APN = "APN";
        public const string IPADR1 = "IPADR1";
        public const string OBJEKT1 = "OBJEKT1";
        public const string UDRZ = "UDRZ";
        public const string aa = "50026B7282B22400";
        public const string UDRO = "UDRO";
        public const string GPRSZALUDRZ = "GPRSZALUDRZ";
        public const string CISLO1 = "CISLO1";
        public const string SIT1 = "SIT1";
        public const string ADRESA1 = "ADRESA1";
        public const string TEST = "TEST";
        public const string SMSZALUDRZ = "SMSZALUDRZ"; 

        public const string snPse2 = "0026_B728_2B22_4005.";


        /// <summary>
        /// The leading plus sign is part of each value here, so these values differ from their
        /// member names.
        /// </summary>
        public const string DIN1 = "+DIN1";
        public const string DIN2 = "+DIN2";
        public const string DIN3 = "+DIN3";
        public const string DIN4 = "+DIN4";
        public const string DIN5 = "+DIN5";
        public const string DIN1B = "+DIN1B";
        public const string DIN2B = "+DIN2B";
        public const string DIN3B = "+DIN3B";
        public const string DIN4B = "+DIN4B";
        public const string VYSTUP1 = "+VYSTUP1";
        public const string VYSTUP2 = "+VYSTUP2";

        public const string PAPPRJM = "PAPPRJM";
        public const string PAPHESL = "PAPHESL";

        /// <summary>
        /// CISLO1 is declared further up, and with these the numbered keys run from CISLO1 to
        /// CISLO9.
        /// </summary>
        public const string CISLO2 = "CISLO2";
        public const string CISLO3 = "CISLO3";
        public const string CISLO4 = "CISLO4";
        public const string CISLO5 = "CISLO5";
        public const string CISLO6 = "CISLO6";
        public const string CISLO7 = "CISLO7";
        public const string CISLO8 = "CISLO8";
        public const string CISLO9 = "CISLO9";

        public const string C1S = "C1S";
        public const string C1I = "C1I";
        public const string C1O = "C1O";
        public const string C2S = "C2S";
        public const string C2I = "C2I";
        public const string C2O = "C2O";
        public const string C3S = "C3S";
        public const string C3I = "C3I";
        public const string C3O = "C3O";
        public const string C4S = "C4S";
        public const string C4I = "C4I";
        public const string C4O = "C4O";
        public const string C5S = "C5S";
        public const string C5I = "C5I";
        public const string C5O = "C5O";
        public const string C6S = "C6S";
        public const string C6I = "C6I";
        public const string C6O = "C6O";
        public const string C7S = "C7S";
        public const string C7I = "C7I";
        public const string C7O = "C7O";
        public const string C8S = "C8S";
        public const string C8I = "C8I";
        public const string C8O = "C8O";

        public const string snKoJ = "SBY58WVA";

        public const string snPap = "W61S7PHL";


        public const string snPap2 = "YKC3Q32956 3";


        public const string CIDOBJ = "CIDOBJ";
        public const string CIDZONE = "CIDZONE";
        public const string CIDTAB = "CIDTAB";
        public const string SENDSTAV = "SENDSTAV";

        /// <summary>
        /// The value of Attempts differs from its member name, so code comparing stored strings
        /// must use the value, not the name.
        /// </summary>
        public const string Attempts = "POKUSY";
        public const string snMja = "S4Y03787";
        public const string fr = "FROM";
        public const string PGMInputs = "PGMInputs";
        public const string PGMInputsBalanced = "PGMInputsBalanced";
        public const string ContinualInputs = "ContinualInputs";
        public const string ContinualInputsBalanced = "ContinualInputsBalanced";
        public const string DefaultInput = "DefaultInput";
        public const string PGMOutputs = "PGMOutputs";

        public const string SMSEvents = "SMSEvents";

        public const string SMSInputs = "SMSInputs";
        public const string SMSInputsBalanced = "SMSInputsBalanced";
        public const string SMSObjects = "SMSObjects";


        public const string CIDObjects = "CIDObjects";
        public const string CIDCodes = "CIDCodes";
        public const string CIDZones = "CIDZones";

        public const string snVSo = "W772YQJ4";
        public const string snVSo2 = "Z9A5XPW0";

        public const string NoSendInfo = "NoSendInfo"; // V buzzer módu hlásit „sirena není připojena“ v reakci na příkaz „ZAP“ (ne)

        /// <summary>
        /// As with Attempts, the value of Media differs from its member name.
        /// </summary>
        public const string Media = "PhysicalMedia";
        public const string DelayInput2 = "DelayInput2";
        public const string DelayInput3 = "DelayInput3";
        public const string snMja2 = "WD-WCAD16390770";
        public const string Win32 = "Win32_";
        public const string EnabledInputsBalanced = "EnabledInputsBalanced";
        public const string OutputsManaged = "OutputsManaged";
        
        public const string TESTTLFLINE = "TESTTLFLINE"; // test linky smyčkou
        /// <summary>
        /// SERIALNUM is another member whose value differs from its name.
        /// </summary>
        public const string SERIALNUM = "PRODUCT_NUMBER";
        /// <summary>
        /// The only integer at the top level of the class; every other top-level member is a
        /// string.
        /// </summary>
        public const int MaxCfgIndex = 1000;

        /// <summary>
        /// Nested, so callers write Constants.ValidateTextBoxLenght.PIN. That is distinct from
        /// Constants.PIN, which is the string key.
        /// </summary>
        public class ValidateTextBoxLenght
        {
            public const int InputOrOutputName = 10;
            public const int PhoneNumber = 12;
            public const int PIN = 8;
            public const int TelInf = 4;
            public const int TransNumber = 5;
            public const int Psw = 10;
        }

    }
}
