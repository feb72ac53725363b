/*
 * Runs SiriusConfiguration's transfers against a SiriusPager on the other end of a socat pty pair
 * opened by PagerLine. Each test sets the pager's fields, starts a transfer on the shared Config
 * as a window would, and uses PagerLine.Run to wait until DeviceConnected is false again. It then
 * checks both the pager and Config. Record builds a button record in the pager's layout, and
 * Buttons fills Config with buttons of chosen numbers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Miviro.SiriusConfig;
using Miviro.SiriusConfig.Config;
using Miviro.SiriusConfig.Config.Sirius;
using SiriusPagerStub;
using Xunit;
using static Miviro.SiriusConfig.Enums;
using ButtonDescription = Miviro.SiriusConfig.Config.ButtonDescription;

namespace SIRIUScfg.Tests
{
    public class PagerTests
    {
        private static SiriusConfiguration Config => SiriusConfiguration.Instance;

        private static byte[] Record(int number, string surname, ushort code, byte flags)
        {
            // The record has 1 number byte, the surname and the name each padded to 10 ASCII
            // characters, the code low byte first, and the flags byte. That is 24 bytes, the size
            // the pager's writeBtn splits its items by.
            return new[] { (byte)number }.Concat(Encoding.ASCII.GetBytes(surname.PadRight(10) + "Jan".PadRight(10))).Concat(new[] { (byte)code, (byte)(code >> 8), flags }).ToArray();
        }

        private static void Buttons(params int[] numbers)
        {
            Config.Clear();
            foreach (int number in numbers)
                Config.ButtonDescriptions.AddSorted(new ButtonDescription(number, "Novak" + number, "Jan", (ushort)(100 + number), ButtonTypes.Br, number % 2 == 1));
        }

        [Fact]
        public void DownloadReadsEverythingAndArchivesTheEvents()
        {
            var months = new[] { new DateTime(2002, 5, 1), new DateTime(2002, 6, 1) };
            using var archive = new ArchiveMonths(months);
            // The May file already holds one line before the download. After the download the test
            // expects 6 lines: this one plus the five May events.
            File.WriteAllLines(SiriusConfiguration.ArchiveFileName(months[0]), new[] { "01.05.2002 07:00:00;1;9;Drive" });
            using var line = new PagerLine();
            try
            {
                // Six parameter bytes are followed by the user name and surname, 10 padded
                // characters each. Config is expected to trim them to "Petr" and "Svoboda".
                line.Pager.Params = new byte[] { 1, 2, 3, 4, 5, 6 }.Concat(Encoding.ASCII.GetBytes("Petr      Svoboda   ")).ToArray();
                // The pager answers readBtn with at most 10 records and readEvents with at most 8.
                // So the 13 buttons and 10 events each take more than one page. Flags 0xC1 are
                // expected to read back as Orth with priority.
                line.Pager.Buttons = Enumerable.Range(1, 13).Select(i => Record(i, "Novak" + i, (ushort)(1000 + i), 0xC1)).ToList();
                // Month 5 + i % 2 puts even i in May (2, 4, 6, 8, 10) and odd i in June. Event 1
                // has source 0xFFFF and is dated 1 June 08:00:01.
                line.Pager.Events = Enumerable.Range(1, 10).Select(i => SiriusPager.EventRecord(new DateTime(2002, 5 + i % 2, i, 8, 0, i), 1, i == 1 ? (ushort)0xFFFF : (ushort)i, "Volani " + i)).ToList();

                PagerLine.Run(Config.Download);

                Assert.Equal(CommunicationStatusEnum.Ok, Config.CommunicationStatus);
                Assert.Equal(0x5A17C0DEu, Config.ElectronicSerialNum);
                Assert.Equal("1", Config.SerialNum);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, new[] { Config.PagerActiveTime, Config.PagerVibrateTime, Config.PagerBeepTime, Config.PagerAlarmNotifyTime, Config.PagerMaxNotifications, Config.FeatureFlags });
                Assert.Equal("Petr Svoboda", Config.PagerUserName + " " + Config.PagerUserSurname);
                Assert.Equal(13, Config.ButtonDescriptions.Count);
                ButtonDescription last = Config.ButtonDescriptions.Last();
                Assert.Equal("13 Novak13 Jan 1013 Orth True", $"{last.ButtonNumber} {last.Surname} {last.Name} {last.Code} {last.ButtonType} {last.Priority}");
                HistoryEvent first = Config.CurrentHistory.Single(x => x.EventText == "Volani 1");
                // Source 0xFFFF is expected to show as "REM".
                Assert.Equal("01.06.2002 08:00:01 1 REM Volani 1", $"{first.EventTime:dd.MM.yyyy HH:mm:ss} {first.EventPager} {first.EventSource} {first.EventText}");

                Assert.Equal(6, File.ReadAllLines(SiriusConfiguration.ArchiveFileName(months[0])).Length);
                Assert.Contains("01.05.2002 07:00:00;1;9;Drive", File.ReadAllLines(SiriusConfiguration.ArchiveFileName(months[0])));
                Assert.Contains("01.06.2002 08:00:01;1;REM;Volani 1", File.ReadAllLines(SiriusConfiguration.ArchiveFileName(months[1])));
                Assert.Equal(10, Config.CurrentHistory.Count);
            }
            finally
            {
                // Download filled the shared CurrentHistory. The line and then the archive are
                // disposed by their using declarations.
                Config.CurrentHistory.Clear();
            }
        }

        [Fact]
        public void UploadWritesParametersAndButtonsAndDropsTheRest()
        {
            using var line = new PagerLine();
            Buttons(Enumerable.Range(1, 12).ToArray());
            Config.PagerActiveTime = 9;
            Config.PagerUserName = "Eva";

            PagerLine.Run(Config.Upload);

            Assert.Equal(CommunicationStatusEnum.Ok, Config.CommunicationStatus);
            Assert.Equal(9, line.Pager.Params[0]);
            Assert.Equal("Eva       ", Encoding.ASCII.GetString(line.Pager.Params, 6, 10));
            // Br gives 0x80, and the priority of odd numbers adds 1.
            Assert.Equal(Enumerable.Range(1, 12).Select(i => Record(i, "Novak" + i, (ushort)(100 + i), (byte)(0x80 | i % 2))), line.Pager.Buttons);

            // The second upload holds only buttons 4 and 7. The pager is expected to end with
            // exactly these two records, so none of the earlier twelve survive.
            Buttons(4, 7);
            PagerLine.Run(Config.Upload);
            Assert.Equal(new[] { Record(4, "Novak4", 104, 0x80), Record(7, "Novak7", 107, 0x81) }, line.Pager.Buttons);
        }

        [Fact]
        public void ServiceCommandsChangeThePager()
        {
            using var line = new PagerLine();
            // Each field is set so that a command below leaves a visible change: the clock is
            // three days behind, and there is a button, a non-factory first parameter and an
            // event.
            line.Pager.ClockOffset = TimeSpan.FromDays(-3);
            line.Pager.Buttons.Add(Record(1, "Novak", 5, 0x40));
            line.Pager.Params[0] = 99;
            line.Pager.Events.Add(SiriusPager.EventRecord(DateTime.Now, 1, 2, "x"));

            Config.testNum = Enums.Tests.SetTime;
            PagerLine.Run(() => Config.Flash(null));
            Assert.True(Math.Abs((line.Pager.Clock - DateTime.Now).TotalSeconds) < 5);

            // The order matters: on the pager, a restart clears InBootloader. Running the restart
            // before InitBootloader leaves the flag set for the check below.
            Config.testNum = Enums.Tests.PagerRestart;
            PagerLine.Run(() => Config.Flash(null));
            Config.testNum = Enums.Tests.InitBootloader;
            PagerLine.Run(() => Config.Flash(null));
            Config.testNum = Enums.Tests.ACUoff;
            PagerLine.Run(() => Config.Flash(null));
            Assert.Equal(1, line.Pager.Restarts);
            Assert.True(line.Pager.InBootloader);
            Assert.True(line.Pager.RelayOff);

            Config.testNum = Enums.Tests.DeleteFram;
            PagerLine.Run(() => Config.Flash(null));
            // deleteFram empties the buttons and restores the factory parameters, whose first byte
            // is 10. It leaves the events, which only DeleteEvents removes.
            Assert.Empty(line.Pager.Buttons);
            Assert.Equal(10, line.Pager.Params[0]);

            PagerLine.Run(Config.DeleteEvents);
            Assert.Empty(line.Pager.Events);
            Assert.Equal(CommunicationStatusEnum.Ok, Config.CommunicationStatus);

            // The pager takes no firmware: nothing is sent.
            Config.Flash(new MemoryStream(new byte[] { 1 }));
            Assert.False(Config.DeviceConnected);
            Assert.Contains("nepřijímá firmware", Config.Log);
        }

        [Fact]
        public void SetSerNumWritesTheRequestedNumberOrLeavesItOnRefusal()
        {
            using var line = new PagerLine();
            Config.SerialNum = "1";
            Config.RequestedSerialNum = "4321";
            PagerLine.Run(Config.SetSerNum);
            Assert.Equal("4321", line.Pager.SerialNumber);
            Assert.Equal("4321", Config.SerialNum);

            // Nine characters is more than the pager's limit of 8. The pager refuses, Config
            // reports Error, and the old number stays.
            Config.RequestedSerialNum = "123456789";
            PagerLine.Run(Config.SetSerNum);
            Assert.Equal(CommunicationStatusEnum.Error, Config.CommunicationStatus);
            Assert.Contains("Zařízení odmítlo příkaz 'setSerNum'.", Config.Log);
            Assert.Equal("4321", Config.SerialNum);
        }

        [Fact]
        public void LearningAddsPressedCodesAndRefusesOtherTransfersUntilStopped()
        {
            using var line = new PagerLine();
            Buttons(1, 3);
            Config.testNum = Enums.Tests.ReceiveButtons;
            // This is not wrapped in Run, because the learning transfer stays open. The test waits
            // instead for the pager's Learning flag.
            Config.Flash(null);
            PagerLine.WaitFor(() => line.Pager.Learning);
            Assert.True(Config.ReceivingButtons && Config.IsTerminalActive);

            // While learning is open, another transfer is refused with a log line.
            Config.Download();
            Assert.Contains("probíhá jiná komunikace", Config.Log);

            // Code 101 already belongs to button 1 and the count is expected to reach only 3, so
            // just code 77 is added. It takes number 2, the free number between 1 and 3, and so
            // sits at index 1. Flags 0x81 read as Br with priority, and the surname is empty.
            line.Pager.Press(101, 0x40);
            line.Pager.Press(77, 0x81);
            PagerLine.WaitFor(() => Config.ButtonDescriptions.Count == 3);
            ButtonDescription learned = Config.ButtonDescriptions[1];
            Assert.Equal("2 77 Br True ", $"{learned.ButtonNumber} {learned.Code} {learned.ButtonType} {learned.Priority} {learned.Surname}");

            // Setting ReceivingButtons to false ends learning. Run then waits for the transfer to
            // close.
            PagerLine.Run(() => Config.ReceivingButtons = false);
            Assert.False(line.Pager.Learning);
            Assert.False(Config.IsTerminalActive);
            Assert.Equal(CommunicationStatusEnum.Ok, Config.CommunicationStatus);
        }

        [Fact]
        public void NoPagerOnTheLineFailsWithALogLine()
        {
            // No pager listens on the line, so the first request of Download, readInfo, gets no
            // answer. The test expects an Error status and a log line.
            using var line = new PagerLine(withPager: false);
            PagerLine.Run(Config.Download);
            Assert.Equal(CommunicationStatusEnum.Error, Config.CommunicationStatus);
            Assert.Contains("Zařízení neodpovědělo na příkaz 'readInfo'.", Config.Log);
        }
    }
}
