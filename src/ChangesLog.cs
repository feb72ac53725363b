/*
 * Supplies the release history that the About window shows: one constant string, newest version
 * first.
 */
namespace Miviro.SiriusConfig
{
    public class ChangesLog
    {
        /// <summary>
        /// Each line is three spaces, the version, a tab, the text, then CRLF.
        /// </summary>
        public const string log =
                "   1.0.3.743\tPodpora více talčítek na pager (až 255)." + "\r\n" +
                "   1.0.2.741\tÚprava ukládání konfiguračních položek do souboru." + "\r\n" +
                "   1.0.1.737\tUvolnění programu v produkční verzi." + "\r\n" +
                "   1.0.0.000\tUvolnění programu v beta verzi." + "\r\n";

    }
}
