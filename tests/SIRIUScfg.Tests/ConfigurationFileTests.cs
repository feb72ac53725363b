/*
 * Tests how the shared SiriusConfiguration writes and reads its text files: the configuration
 * file, a history file of one month, a history file with a bad line, and an archive spread over
 * several months. Each test fills the singleton or a fresh collection, saves through a FileStream
 * into a temporary file or the archive folder, and reads the result back. In finally it then
 * clears whatever it put into the singleton, so the next test starts empty.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Miviro.SiriusConfig;
using Miviro.SiriusConfig.Config;
using Miviro.SiriusConfig.Config.Sirius;
using ButtonDescription = Miviro.SiriusConfig.Config.ButtonDescription;
using Xunit;
using static Miviro.SiriusConfig.Enums;

namespace SIRIUScfg.Tests
{
    public class ConfigurationFileTests
    {
        private static SiriusConfiguration Config => SiriusConfiguration.Instance;

        [Fact]
        public void SaveConfigurationWritesEveryKeyAndButtonFlags()
        {
            // Starts from an empty configuration so that values or buttons left by another test
            // cannot appear in the expected lines.
            Config.Clear();
            Config.SerialNum = "1234";
            Config.PagerUserName = "Jan";
            Config.PagerUserSurname = "Novák";
            Config.PagerActiveTime = 10;
            Config.PagerVibrateTime = 2;
            Config.PagerBeepTime = 3;
            Config.PagerAlarmNotifyTime = 30;
            Config.PagerMaxNotifications = 5;
            Config.FeatureFlags = 7;
            // The buttons go in as 2, 1, 3 but are expected as TL.1, TL.2, TL.3, so the file
            // follows the sorted order of the collection. The last column is a flags byte, and the
            // expected values show it: Tl with priority gives 65 (0x41), Br without gives 128
            // (0x80), Orth with gives 193 (0xC1). So bit 0 is the priority and the top two bits
            // hold the button type.
            Config.ButtonDescriptions.AddSorted(new ButtonDescription(2, "Dvorak", "Petr", 300, ButtonTypes.Br, false));
            Config.ButtonDescriptions.AddSorted(new ButtonDescription(1, "Novak", "Jan", 12, ButtonTypes.Tl, true));
            Config.ButtonDescriptions.AddSorted(new ButtonDescription(3, "Cerny", "Ales", 65535, ButtonTypes.Orth, true));
            // GetTempFileName has already created an empty file, and FileMode.Create truncates it
            // for the save.
            string path = Path.GetTempFileName();
            try
            {
                Assert.True(Config.SaveConfiguration(new FileStream(path, FileMode.Create), FileTypes.TXT));
                // The file is read as code page 1250 so that "Novák" compares equal. Keys and
                // values are separated by "; " with a space, and each button line reads
                // "TL.number; surname; name; code; flags".
                Assert.Equal(new[]
                {
                    "SerialNum; 1234", "PagerUserName; Jan", "PagerUserSurname; Novák", "PagerActiveTime; 10",
                    "PagerVibrateTime; 2", "PagerBeepTime; 3", "PagerAlarmNotifyTime; 30", "PagerMaxNotifications; 5",
                    "FeatureFlags; 7", "TL.1; Novak; Jan; 12; 65", "TL.2; Dvorak; Petr; 300; 128", "TL.3; Cerny; Ales; 65535; 193"
                }, File.ReadAllLines(path, System.Text.Encoding.GetEncoding(1250)));
            }
            finally
            {
                // Runs even when an assertion failed, so neither the file nor the configuration
                // leaks into other tests.
                File.Delete(path);
                Config.Clear();
            }
        }

        [Fact]
        public void HistoryOfOneMonthIsSavedAndReadBackInAnyCulture()
        {
            // The culture is switched to en-US and restored in finally. The expected dd.MM.yyyy
            // line therefore shows that the date format does not come from the current culture.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // A fresh folder lets the file carry a fixed name without clashing with existing
            // files.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "hist_24_03.txt");
            try
            {
                Config.CurrentHistory.Clear();
                Config.CurrentHistory.AddSorted(new HistoryEvent(new DateTime(2024, 3, 13, 10, 5, 7), "12", "REM", "Alarm"));
                Config.CurrentHistory.AddSorted(new HistoryEvent(new DateTime(2024, 3, 1, 8, 0, 0), "12", "3", "Volani"));
                // This event is in April while the other two are in March, and it is expected to
                // be missing after the file is read back.
                Config.CurrentHistory.AddSorted(new HistoryEvent(new DateTime(2024, 4, 1, 8, 0, 0), "12", "3", "Duben"));
                Assert.True(Config.SaveHistory(new FileStream(path, FileMode.Create), FileTypes.TXT));
                // The first line holds the newest event, with its fields joined by ';' and no
                // spaces.
                Assert.Equal("13.03.2024 10:05:07;12;REM;Alarm", File.ReadAllLines(path)[0]);

                // The file is read into a new collection rather than CurrentHistory, so only what
                // the parser produced is compared. InvariantCulture keeps the comparison strings
                // the same in any culture.
                var events = new SortedObservableCollection<HistoryEvent>();
                Assert.True(TxtParserConfiguration.LoadHistory(new FileStream(path, FileMode.Open), events));
                Assert.Equal(new[] { "13.03.2024 10:05:07 12 REM Alarm", "01.03.2024 08:00:00 12 3 Volani" },
                    events.Select(x => $"{x.EventTime.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture)} {x.EventPager} {x.EventSource} {x.EventText}"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Directory.Delete(folder, true);
                Config.CurrentHistory.Clear();
            }
        }

        [Fact]
        public void LoadHistoryStopsAtABadLine()
        {
            string path = Path.GetTempFileName();
            // The lines are a good line, an empty line, a line whose date is in another format,
            // and a good line after it. The log message about '2024-03-02' shows that parsing got
            // past the empty line. Getting a single event back shows that reading stopped at the
            // bad line and the fourth line was never taken.
            File.WriteAllLines(path, new[] { "01.03.2024 08:00:00;12;3;Volani", "", "2024-03-02;12;3;Jinak", "02.03.2024 08:00:00;12;3;Dal" });
            try
            {
                var events = new SortedObservableCollection<HistoryEvent>();
                // The log is emptied so the Contains check sees only messages from this load.
                Config.Log = string.Empty;
                Assert.False(TxtParserConfiguration.LoadHistory(new FileStream(path, FileMode.Open), events));
                Assert.Single(events);
                Assert.Contains("klíč '2024-03-02'", Config.Log);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LoadArchiveReadsTheSpansMonthsAndFiltersBySource()
        {
            var months = new[] { new DateTime(2001, 1, 1), new DateTime(2001, 2, 1), new DateTime(2001, 3, 1) };
            // ArchiveMonths creates the archive folder and deletes these three month files at the
            // end.
            using var archive = new ArchiveMonths(months);
            try
            {
                // Against the span of 15 Feb to 10 Mar: "leden" and "pred" fall before it, "po"
                // falls after it, and "unor" and "brezen" fall inside. Only "brezen" has source
                // REM.
                Config.CurrentHistory.Clear();
                Config.CurrentHistory.AddSorted(new HistoryEvent(new DateTime(2001, 1, 20), "1", "12", "leden"));
                Config.CurrentHistory.AddSorted(new HistoryEvent(new DateTime(2001, 2, 10), "1", "12", "pred"));
                Config.CurrentHistory.AddSorted(new HistoryEvent(new DateTime(2001, 2, 20), "1", "12", "unor"));
                Config.CurrentHistory.AddSorted(new HistoryEvent(new DateTime(2001, 3, 5), "1", "REM", "brezen"));
                Config.CurrentHistory.AddSorted(new HistoryEvent(new DateTime(2001, 3, 20), "1", "12", "po"));
                foreach (var month in months)
                {
                    // Each month's file is written from the whole CurrentHistory, and the checks
                    // below expect one copy of each event in the span.
                    Config.SaveHistory(new FileStream(SiriusConfiguration.ArchiveFileName(month), FileMode.Create), FileTypes.TXT);
                }

                // With the filter off, both events in the span come back newest first, so 5 Mar
                // "brezen" comes before 20 Feb "unor".
                Config.LoadArchive(false, string.Empty, new DateTime(2001, 2, 15), new DateTime(2001, 3, 10));
                Assert.Equal(new[] { "brezen", "unor" }, Config.Archive.Select(x => x.EventText));

                // With the filter on and source "12", "brezen" is dropped because its source is
                // REM.
                Config.LoadArchive(true, "12", new DateTime(2001, 2, 15), new DateTime(2001, 3, 10));
                Assert.Equal(new[] { "unor" }, Config.Archive.Select(x => x.EventText));
            }
            finally
            {
                // Archive is cleared too, because LoadArchive filled it on the shared instance.
                Config.CurrentHistory.Clear();
                Config.Archive.Clear();
            }
        }
    }
}
