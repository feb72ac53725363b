/*
 * Holds the pager's parameters, call buttons and event history as bindable properties, reads and
 * writes them as text files, and moves them to and from the pager over a serial port. Every
 * property change goes through set, so the windows bound to the one shared instance see values
 * that a background transfer fills in. Download, Upload, DeleteEvents, SetSerNum and Flash each
 * hand a closure to runTransfer, which lets only one transfer run at a time. Inside a closure,
 * exchange sends a numbered request and waits for the matching response, using readDatagram to cut
 * whole datagrams out of the shared received buffer. Downloaded events are also merged into
 * monthly archive files, which LoadArchive reads back for a date range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using static Miviro.SiriusConfig.Enums;

namespace Miviro.SiriusConfig.Config.Sirius
{
    /// <summary>
    /// The pager's configuration: its parameters, call buttons and event history, the text files
    /// they are kept in, and the transfers to and from the pager. One shared Instance serves every
    /// window.
    /// </summary>
    public class SiriusConfiguration : IConfig, INotifyPropertyChanged
    {
        /// <summary>
        /// Lazy builds the single instance on first use of Instance, and the private constructor
        /// keeps any other instance from being made.
        /// </summary>
        private static readonly Lazy<SiriusConfiguration> instance = new Lazy<SiriusConfiguration>(() => new SiriusConfiguration());
        public static SiriusConfiguration Instance => instance.Value;

        private SiriusConfiguration()
        {
            Clear();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when the value really differs, so setting a property to its
        /// current value notifies nobody; CallerMemberName supplies the calling property's name.
        /// </summary>
        private void set<T>(ref T field, T value, [CallerMemberName] string propName = null)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
            }
        }

        #region Pager parameters
        private string pagerUserName, pagerUserSurname, serialNum, requestedSerialNum;
        /// <summary>
        /// Each of these is one byte in the pager's parameter block, in the order that
        /// parameterBlock writes them and Download reads them.
        /// </summary>
        private byte pagerActiveTime, pagerVibrateTime, pagerBeepTime, pagerAlarmNotifyTime, pagerMaxNotifications, featureFlags;
        private uint electronicSerialNum;

        public string PagerUserName { get => pagerUserName; set => set(ref pagerUserName, value); }
        public string PagerUserSurname { get => pagerUserSurname; set => set(ref pagerUserSurname, value); }
        public byte PagerActiveTime { get => pagerActiveTime; set => set(ref pagerActiveTime, value); }
        public byte PagerVibrateTime { get => pagerVibrateTime; set => set(ref pagerVibrateTime, value); }
        public byte PagerBeepTime { get => pagerBeepTime; set => set(ref pagerBeepTime, value); }
        public byte PagerAlarmNotifyTime { get => pagerAlarmNotifyTime; set => set(ref pagerAlarmNotifyTime, value); }
        public byte PagerMaxNotifications { get => pagerMaxNotifications; set => set(ref pagerMaxNotifications, value); }
        public byte FeatureFlags { get => featureFlags; set => set(ref featureFlags, value); }
        public string SerialNum { get => serialNum; set => set(ref serialNum, value); }
        /// <summary>
        /// The pager's electronic serial number, read from the pager.
        /// </summary>
        public uint ElectronicSerialNum { get => electronicSerialNum; set => set(ref electronicSerialNum, value); }
        /// <summary>
        /// The serial number that SetSerNum writes to the pager.
        /// </summary>
        public string RequestedSerialNum { get => requestedSerialNum; set => set(ref requestedSerialNum, value); }
        #endregion Pager parameters

        #region Buttons and history
        private SortedObservableCollection<Config.ButtonDescription> buttonDescriptions = new SortedObservableCollection<Config.ButtonDescription>();
        private Config.ButtonDescription oldButtonDescription;
        private bool receivingButtons;

        /// <summary>
        /// One list whose content changes; only the import of buttons replaces it.
        /// </summary>
        public SortedObservableCollection<Config.ButtonDescription> ButtonDescriptions { get => buttonDescriptions; set => set(ref buttonDescriptions, value); }
        /// <summary>
        /// Button numbers travel as one byte, so 255 is the highest number receiveButtons will
        /// assign.
        /// </summary>
        public int MaxButtons => 255;
        /// <summary>
        /// The selected button, which the number of a new button follows.
        /// </summary>
        public Config.ButtonDescription OldButtonDescription { get => oldButtonDescription; set => set(ref oldButtonDescription, value); }
        /// <summary>
        /// Set while the pager sends the codes of the buttons pressed; clearing it ends that.
        /// </summary>
        public bool ReceivingButtons { get => receivingButtons; set => set(ref receivingButtons, value); }
        /// <summary>
        /// The operation that Flash(null) runs.
        /// </summary>
        public Tests testNum { get; set; }

        public SortedObservableCollection<HistoryEvent> CurrentHistory { get; } = new SortedObservableCollection<HistoryEvent>();
        public SortedObservableCollection<HistoryEvent> Archive { get; } = new SortedObservableCollection<HistoryEvent>();

        /// <summary>
        /// The archive folder, one file a month: hist_yy_MM.txt.
        /// </summary>
        public static string ArchiveDirectory => Path.Combine(DataDirectoryPath.GetDataDirectoryProject(), "Archiv");

        /// <summary>
        /// Only the year and month of the argument matter: the name is "hist_" plus the two-digit
        /// year, an underscore and the two-digit month, so every time within one month maps to the
        /// same file.
        /// </summary>
        public static string ArchiveFileName(DateTime month) => Path.Combine(ArchiveDirectory, month.ToString("yy_MM").Insert(0, "hist_") + ".txt");
        #endregion Buttons and history

        #region IConfig
        /// <summary>
        /// The baud rate starts as the first entry of SupportedBaudRates.
        /// </summary>
        private string log = string.Empty, comm, baudRate = SupportedBaudRates[0];
        private CommunicationStatusEnum communicationStatus;
        private bool isLocked, isTerminalActive, isReadOnly, deviceConnected, progressBarIsVisible;
        private double comProgress;

        public bool FixedBaudRate => true;
        public string BaudRate { get => baudRate; set => set(ref baudRate, value); }
        public string Comm { get => comm; set => set(ref comm, value); }
        public string Log { get => log; set => set(ref log, value); }
        public bool DeviceConnected { get => deviceConnected; private set => set(ref deviceConnected, value); }
        public bool ProgressBarIsVisible { get => progressBarIsVisible; private set => set(ref progressBarIsVisible, value); }
        public double ComProgress { get => comProgress; private set => set(ref comProgress, value); }
        public string LoadFileFilter => "Textový soubor (.txt)|*.txt";
        public string SaveFileFilter => "Textový soubor (.txt)|*.txt";
        public CommunicationStatusEnum CommunicationStatus { get => communicationStatus; set => set(ref communicationStatus, value); }
        public bool IsLocked { get => isLocked; set => set(ref isLocked, value); }
        public bool IsTerminalActive { get => isTerminalActive; set => set(ref isTerminalActive, value); }
        public bool IsReadOnly { get => isReadOnly; set => set(ref isReadOnly, value); }
        /// <summary>
        /// The pager takes no firmware from this program.
        /// </summary>
        public bool CanFlash => false;

        /// <summary>
        /// A new configuration: the pager parameters at their defaults and no buttons.
        /// </summary>
        public void Clear()
        {
            PagerUserName = string.Empty;
            PagerUserSurname = string.Empty;
            PagerActiveTime = 0;
            PagerVibrateTime = 0;
            PagerBeepTime = 0;
            PagerAlarmNotifyTime = 0;
            PagerMaxNotifications = 0;
            FeatureFlags = 0;
            ButtonDescriptions.Clear();
        }

        public bool Load(Stream stream, FileTypes fileType)
        {
            // Clearing first makes a loaded file start from the default parameters and an empty
            // button list.
            Clear();
            return TxtParserConfiguration.LoadConfiguration(stream);
        }

        public bool SaveConfiguration(FileStream fs, FileTypes fileType)
        {
            return TxtParserConfiguration.SaveConfiguration(fs);
        }

        public bool SaveHistory(FileStream fs, FileTypes fileType)
        {
            return TxtParserConfiguration.SaveHistory(fs);
        }
        #endregion IConfig

        /// <summary>
        /// Archive becomes the archived events from 'from' to 'to', and with useFilter only those
        /// whose source is the filter.
        /// </summary>
        public void LoadArchive(bool useFilter, string filter, DateTime from, DateTime to)
        {
            var events = new SortedObservableCollection<HistoryEvent>();
            // Steps through the first day of each month from the start of from's month to to; for
            // example, from the 15th of one month to the 2nd of two months later reads three month
            // files.
            for (var month = new DateTime(from.Year, from.Month, 1); month <= to; month = month.AddMonths(1))
            {
                readArchiveMonth(month, events);
            }
            Archive.Clear();
            // Months are read whole, so events outside the exact from-to range are dropped here,
            // together with those of another source when useFilter is set.
            Archive.AddWithoutSorted(events.Where(x => x.EventTime >= from && x.EventTime <= to && (!useFilter || x.EventSource == filter)));
        }

        /// <summary>
        /// Adds the events of the month's archive file, when there is one, to the collection.
        /// </summary>
        private static void readArchiveMonth(DateTime month, SortedObservableCollection<HistoryEvent> events)
        {
            if (File.Exists(ArchiveFileName(month)))
                TxtParserConfiguration.LoadHistory(new FileStream(ArchiveFileName(month), FileMode.Open, FileAccess.Read), events);
        }

        #region Pager transfers
        /// <summary>
        /// A parameter block is 6 setting bytes plus a 10-byte name and a 10-byte surname; a button
        /// record is 1 number byte, two 10-byte texts, a 2-byte code and a flags byte.
        /// </summary>
        private const int paramsSize = 26, buttonSize = 24, buttonsPerPage = 10, eventsPerPage = 8;
        /// <summary>
        /// Bytes read from the port that are not yet part of a returned datagram; runTransfer
        /// empties it before each transfer.
        /// </summary>
        private readonly List<byte> received = new List<byte>();
        /// <summary>
        /// Request number of the last exchange, matched against the response.
        /// </summary>
        private byte lastId;

        private void appendLog(string text)
        {
            Log += text + "\r\n";
        }

        /// <summary>
        /// Runs one transfer on a background thread, unless another one is running: the port is set
        /// up for it, and closed again at the end, when CommunicationStatus tells how it ended.
        /// </summary>
        private void runTransfer(string name, Func<bool> transfer)
        {
            // The check and the flag below run on the caller's thread before the worker starts, so
            // a second request logs a message and returns instead of opening the port again.
            if (DeviceConnected)
            {
                appendLog($"{name}: probíhá jiná komunikace se zařízením, počkejte na její dokončení.");
                return;
            }
            DeviceConnected = true;
            ProgressBarIsVisible = true;
            ComProgress = 0;
            new Thread(() =>
            {
                bool success = false;
                try
                {
                    // The port is opened with the chosen port and baud rate, no parity, 8 data
                    // bits and one stop bit, and writes its own messages to the log.
                    ComPort.Instance.SetCom(Comm, int.Parse(BaudRate), Parity.None, 8, StopBits.One, appendLog);
                    // Bytes left over from an earlier transfer must not be taken for the start of
                    // this one's answers.
                    received.Clear();
                    success = transfer();
                }
                catch (Exception ex)
                {
                    appendLog($"{name}: chyba komunikace - {ex.Message}");
                }
                // The port is closed whether the transfer succeeded, failed or threw, before the
                // status is set, so the end state is reported with the port already released.
                try
                {
                    ComPort.Instance.Close();
                }
                catch (Exception)
                {
                    // Close has logged it already.
                }
                // The progress bar reaches 100 even on failure, and DeviceConnected is cleared
                // last, which lets the next transfer start only after everything else is reported.
                ComProgress = 100;
                CommunicationStatus = success ? CommunicationStatusEnum.Ok : CommunicationStatusEnum.Error;
                appendLog(success ? $"{name}: dokončeno." : $"{name}: nepodařilo se.");
                ProgressBarIsVisible = false;
                DeviceConnected = false;
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The next whole datagram from the pager, gathered across reads; null when none is
        /// complete within the timeout.
        /// </summary>
        private byte[] readDatagram(int timeout)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // Drops bytes until the buffer starts with 0xC4 followed by 0xD7; a lone 0xC4 at
                // the end is kept, as its second byte may still be on the way.
                while (received.Count > 0 && (received[0] != 0xC4 || (received.Count > 1 && received[1] != 0xD7)))
                    received.RemoveAt(0);
                // The byte at index 5 counts the bytes beyond an 8-byte frame, so with a value of
                // 3 the datagram is 11 bytes long and is returned only once 11 bytes are buffered.
                if (received.Count >= 8 && received.Count >= received[5] + 8)
                {
                    byte[] tlg = received.Take(received[5] + 8).ToArray();
                    received.RemoveRange(0, tlg.Length);
                    return tlg;
                }
                // A datagram already complete in the buffer is returned before the timeout is
                // checked, so a timeout of 0 still yields buffered datagrams.
                if (watch.ElapsedMilliseconds >= timeout)
                    return null;
                // A failed read ends the wait at once with null, as a timeout would.
                byte[] data = ComPort.Instance.ReceivedSerial(out bool success);
                if (!success)
                    return null;
                // With nothing new, the loop sleeps briefly rather than spinning on the port.
                if (data == null || data.Length == 0)
                    Thread.Sleep(10);
                else
                    received.AddRange(data);
            }
        }

        /// <summary>
        /// Sends a request and returns the payload of the pager's response: up to three tries of
        /// one second each, then null with a log line.
        /// </summary>
        private List<byte> exchange(Cmd cmd, Func<byte, byte[]> prepare)
        {
            // Cycles the request number through 1 to 255 and skips 0: 254 becomes 255, and 255
            // becomes 1 again.
            lastId = (byte)(lastId % 255 + 1);
            byte[] request = prepare(lastId);
            for (int attempt = 0; attempt < 3; attempt++)
            {
                ComPort.Instance.SendSerial(request);
                var watch = Stopwatch.StartNew();
                byte[] tlg;
                // Each try gets one second in total; the remaining time shrinks with every
                // datagram read, and reaching 0 still drains what is buffered.
                while ((tlg = readDatagram(1000 - (int)Math.Min(watch.ElapsedMilliseconds, 1000))) != null)
                {
                    // Only a response with this request's number and command is accepted; valid
                    // datagrams for other requests or commands are skipped and the wait goes on.
                    if (Datagram.IsValid(tlg, lastId, out DatagramType type, out Cmd answered, out var data) && type == DatagramType.response && answered == cmd)
                        return data;
                    // A datagram that IsValid rejects even when checked with number 0 is logged
                    // and ends this try, so the request is sent again.
                    if (!Datagram.IsValid(tlg, 0, out _, out _, out _))
                    {
                        appendLog($"Chybný datagram od zařízení: {Shared.ByteArrayToString(tlg)}");
                        break;
                    }
                }
            }
            appendLog($"Zařízení neodpovědělo na příkaz '{cmd}'.");
            return null;
        }

        private List<byte> exchange(Cmd cmd, params byte[] payload)
        {
            return exchange(cmd, id => Datagram.Prepare(cmd, id, payload.ToList()));
        }

        /// <summary>
        /// A command whose answer is a status byte: true when the pager has done it.
        /// </summary>
        private bool command(Cmd cmd, params byte[] payload)
        {
            return done(cmd, exchange(cmd, payload));
        }

        /// <summary>
        /// A status answer must be exactly one byte of 0; a missing answer has already been logged
        /// by exchange, and any other answer is logged as refused.
        /// </summary>
        private bool done(Cmd cmd, List<byte> status)
        {
            if (status == null)
                return false;
            if (status.Count != 1 || status[0] != 0)
            {
                appendLog($"Zařízení odmítlo příkaz '{cmd}'.");
                return false;
            }
            return true;
        }

        private static string text(IEnumerable<byte> bytes)
        {
            // Decodes as ASCII and trims trailing spaces, which undoes the padding the other
            // overload adds.
            return Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd();
        }

        private static byte[] text(string value, int size)
        {
            // Null becomes empty, then the text is padded with spaces or cut to exactly size
            // bytes; for example, a 3-letter name with size 10 gives the name plus 7 spaces.
            return Encoding.ASCII.GetBytes((value ?? string.Empty).PadRight(size).Substring(0, size));
        }

        /// <summary>
        /// Bit 0 is the priority, bits 6 and 7 the type, as in the configuration file.
        /// </summary>
        private static Config.ButtonDescription button(int number, string surname, string name, ushort code, byte flags)
        {
            // Bits 6 and 7 set to 0x80 mean Br and 0xC0 mean Orth; anything else, 0x40 or 0x00, is
            // read as Tl.
            ButtonTypes buttonType = ButtonTypes.Tl;
            if ((flags & 0xC0) == 0x80)
                buttonType = ButtonTypes.Br;
            else if ((flags & 0xC0) == 0xC0)
                buttonType = ButtonTypes.Orth;
            return new Config.ButtonDescription(number, surname, name, code, buttonType, (flags & 0x01) > 0);
        }

        private static byte flags(Config.ButtonDescription button)
        {
            // Encodes the same bits that button decodes, Tl being written as 0x40, so a button
            // read back keeps its type and priority.
            byte flags = button.Priority ? (byte)0x01 : (byte)0x00;
            if (button.ButtonType == ButtonTypes.Tl)
                flags |= 0x40;
            else if (button.ButtonType == ButtonTypes.Br)
                flags |= 0x80;
            else if (button.ButtonType == ButtonTypes.Orth)
                flags |= 0xC0;
            return flags;
        }

        private byte[] parameterBlock()
        {
            // 6 setting bytes plus two 10-byte texts make the 26 bytes that Download expects back
            // from readParams.
            return new[] { PagerActiveTime, PagerVibrateTime, PagerBeepTime, PagerAlarmNotifyTime, PagerMaxNotifications, FeatureFlags }
                .Concat(text(PagerUserName, 10)).Concat(text(PagerUserSurname, 10)).ToArray();
        }

        /// <summary>
        /// Reads the pager's serial numbers, parameters, buttons and events, and adds the events to
        /// the archive of their months.
        /// </summary>
        public void Download()
        {
            runTransfer("Načtení ze zařízení", () =>
            {
                // The info answer holds at least a 4-byte electronic serial number, read with
                // BitConverter, and the remaining bytes are the serial number as text.
                var info = exchange(Cmd.readInfo);
                if (info == null || info.Count < 4)
                    return false;
                ElectronicSerialNum = BitConverter.ToUInt32(info.ToArray(), 0);
                SerialNum = text(info.Skip(4));
                var parameters = exchange(Cmd.readParams);
                // A parameter answer of any length other than 26 bytes ends the download as
                // failed.
                if (parameters == null || parameters.Count != paramsSize)
                    return false;
                PagerActiveTime = parameters[0];
                PagerVibrateTime = parameters[1];
                PagerBeepTime = parameters[2];
                PagerAlarmNotifyTime = parameters[3];
                PagerMaxNotifications = parameters[4];
                FeatureFlags = parameters[5];
                PagerUserName = text(parameters.Skip(6).Take(10));
                PagerUserSurname = text(parameters.Skip(16).Take(10));
                ComProgress = 20;

                var buttons = new List<Config.ButtonDescription>();
                // Each request asks for up to ten buttons from a start position; a reply carries
                // its record count in byte 1 and the 24-byte records from byte 2, so its length
                // must be exactly 2 plus 24 per record.
                for (int position = 0; ; position += buttonsPerPage)
                {
                    var page = exchange(Cmd.readBtn, id => Datagram.Prepare(Cmd.readBtn, id, (byte)position, buttonsPerPage));
                    if (page == null || page.Count < 2 || page.Count != 2 + page[1] * buttonSize)
                        return false;
                    // Within a record, byte 0 is the number, bytes 1-10 the surname, 11-20 the
                    // name, 21-22 the code with the low byte first, and 23 the flags.
                    for (int i = 2; i < page.Count; i += buttonSize)
                        buttons.Add(button(page[i], text(page.Skip(i + 1).Take(10)), text(page.Skip(i + 11).Take(10)), (ushort)(page[i + 21] | page[i + 22] << 8), page[i + 23]));
                    // A short page ends the list; so does a start position that would pass 255,
                    // which makes position 250 the last one asked for.
                    if (page[1] < buttonsPerPage || position + buttonsPerPage > byte.MaxValue)
                        break;
                }
                // The list is replaced only after all pages have arrived, so a failed download
                // leaves the earlier buttons in place.
                ButtonDescriptions.Clear();
                ButtonDescriptions.AddSorted(buttons);
                ComProgress = 50;

                var events = new List<HistoryEvent>();
                for (int position = 0; ; position += eventsPerPage)
                {
                    var page = exchange(Cmd.readEvents, id => Datagram.Prepare(Cmd.readEvents, id, (byte)position, eventsPerPage));
                    if (page == null || page.Count < 2)
                        return false;
                    int i = 2;
                    // An event record is 6 date bytes (year counted from 2000), two 2-byte values
                    // with the low byte first, a text length byte and that many text bytes; the
                    // check stops a short page from being read past its end.
                    for (int n = 0; n < page[1]; n++)
                    {
                        if (page.Count < i + 11 || page.Count < i + 11 + page[i + 10])
                            return false;
                        // A source of 0xFFFF is shown as "REM", any other as its number.
                        ushort source = (ushort)(page[i + 8] | page[i + 9] << 8);
                        events.Add(new HistoryEvent(new DateTime(2000 + page[i], page[i + 1], page[i + 2], page[i + 3], page[i + 4], page[i + 5]),
                            ((ushort)(page[i + 6] | page[i + 7] << 8)).ToString(), source == 0xFFFF ? "REM" : source.ToString(), text(page.Skip(i + 11).Take(page[i + 10]))));
                        i += 11 + page[i + 10];
                    }
                    // Paging ends the same way as for buttons: a short page, or a start position
                    // that would pass 255.
                    if (page[1] < eventsPerPage || position + eventsPerPage > byte.MaxValue)
                        break;
                }
                CurrentHistory.Clear();
                CurrentHistory.AddSorted(events);
                ComProgress = 80;

                // Each month's file keeps the events it holds: they join CurrentHistory while
                // SaveHistory writes the file, and leave it again.
                Directory.CreateDirectory(ArchiveDirectory);
                // Each month file is named from an event's time, and only its year and month
                // count.
                foreach (var month in CurrentHistory.Distinct(new DistinctHistoryEventComparer()).Select(x => x.EventTime).ToList())
                {
                    var archived = new SortedObservableCollection<HistoryEvent>();
                    readArchiveMonth(month, archived);
                    CurrentHistory.AddSorted(archived);
                    SaveHistory(new FileStream(ArchiveFileName(month), FileMode.Create), FileTypes.TXT);
                    CurrentHistory.Remove(archived);
                }
                return true;
            });
        }

        /// <summary>
        /// Writes the parameters, then the buttons in pages of up to ten.
        /// </summary>
        public void Upload()
        {
            runTransfer("Uložení do zařízení", () =>
            {
                if (!command(Cmd.writeParams, parameterBlock()))
                    return false;
                // Each button becomes a 24-byte record in the layout Download reads: number,
                // surname, name, code with the low byte first, and flags.
                var records = ButtonDescriptions.Select(x => new[] { (byte)x.ButtonNumber }.Concat(text(x.Surname, 10)).Concat(text(x.Name, 10))
                    .Concat(new[] { (byte)x.Code, (byte)(x.Code >> 8), flags(x) })).ToList();
                var parts = new List<PartSending>();
                // The position == 0 condition makes one empty page when there are no buttons; for
                // example, 23 buttons give pages 0, 1 and 2 with 10, 10 and 3 records.
                for (int position = 0; position == 0 || position < records.Count; position += buttonsPerPage)
                    parts.Add(new PartSending { PageNumber = position / buttonsPerPage, Buffer = records.Skip(position).Take(buttonsPerPage).SelectMany(x => x).ToArray() });
                foreach (var part in parts)
                {
                    // Each page is sent with its first button position and its record count, which
                    // is the buffer length divided by 24.
                    var status = exchange(Cmd.writeBtn, id => Datagram.Prepare(Cmd.writeBtn, id, (byte)(part.PageNumber * buttonsPerPage), (byte)(part.Buffer.Length / buttonSize), part.Buffer.ToList()));
                    part.Sended = true;
                    part.Confirmed = done(Cmd.writeBtn, status);
                    if (!part.Confirmed)
                        return false;
                    // Progress follows finished pages, so with 3 pages it reads about 33, 67 and
                    // 100.
                    ComProgress = 100.0 * (part.PageNumber + 1) / parts.Count;
                }
                return true;
            });
        }

        public void DeleteEvents()
        {
            runTransfer("Smazání událostí", () => command(Cmd.deleteEvents));
        }

        /// <summary>
        /// Writes RequestedSerialNum to the pager; SerialNum takes it when the pager accepts it.
        /// </summary>
        public void SetSerNum()
        {
            // The requested number is copied now, on the caller's thread, so an edit made during
            // the transfer changes neither what is written nor what SerialNum becomes.
            string requested = RequestedSerialNum;
            runTransfer("Zápis sériového čísla", () =>
            {
                if (!command(Cmd.setSerNum, Encoding.ASCII.GetBytes(requested ?? string.Empty)))
                    return false;
                SerialNum = requested;
                return true;
            });
        }

        /// <summary>
        /// With no stream, runs the service operation that testNum selects. The pager takes no
        /// firmware from this program, so a stream is only logged.
        /// </summary>
        public void Flash(Stream stream)
        {
            if (stream != null)
            {
                appendLog("Zařízení nepřijímá firmware z tohoto programu, nic nebylo odesláno.");
                return;
            }
            switch (testNum)
            {
                case Tests.SetTime:
                    runTransfer("Nastavení času", () =>
                    {
                        DateTime now = DateTime.Now;
                        // The date and time go as six bytes with the year counted from 2000, the
                        // same offset Download uses for event times.
                        return command(Cmd.setTime, (byte)(now.Year - 2000), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second);
                    });
                    break;
                case Tests.PagerRestart:
                    runTransfer("Restart pageru", () => command(Cmd.restart));
                    break;
                case Tests.InitBootloader:
                    runTransfer("Restart do bootloaderu", () => command(Cmd.bootloader));
                    break;
                case Tests.ACUoff:
                    runTransfer("Vypnutí externího relé", () => command(Cmd.acuOff));
                    break;
                case Tests.DeleteFram:
                    runTransfer("Tovární nastavení", () => command(Cmd.deleteFram));
                    break;
                case Tests.ReceiveButtons:
                    receiveButtons();
                    break;
            }
        }

        /// <summary>
        /// The pager sends each call button pressed until ReceivingButtons or IsTerminalActive is
        /// cleared; a code not yet in the list becomes a new button with the first free number.
        /// </summary>
        private void receiveButtons()
        {
            runTransfer("Načítání tlačítek", () =>
            {
                // Both flags are set before the start command, so either one cleared from outside
                // ends the loop below.
                ReceivingButtons = true;
                IsTerminalActive = true;
                // A payload of 1 starts the pager sending button presses, and 0 at the end stops
                // it.
                bool started = command(Cmd.receiveBtn, 1);
                while (started && ReceivingButtons && IsTerminalActive)
                {
                    // The short timeout makes the loop check the two flags about every 100 ms,
                    // even when no button is pressed.
                    byte[] tlg = readDatagram(100);
                    if (tlg != null && Datagram.IsValid(tlg, 0, out DatagramType type, out Cmd cmd, out var data) && type == DatagramType.unsolicited && cmd == Cmd.receiveBtn && data.Count == 3)
                    {
                        // An unsolicited 3-byte datagram carries the code with the low byte first,
                        // then the flags byte that button decodes.
                        ushort code = (ushort)(data[0] | data[1] << 8);
                        if (ButtonDescriptions.Any(x => x.Code == code))
                            continue;
                        // Takes the lowest number not in use from 1 up; with buttons 1, 2 and 4, a
                        // new code gets 3.
                        int number = 1;
                        while (ButtonDescriptions.Any(x => x.ButtonNumber == number))
                            number++;
                        // When all 255 numbers are taken, the search ends at 256 and the code is
                        // only logged.
                        if (number > MaxButtons)
                            appendLog($"Tlačítko s kódem {code} nelze přidat, seznam je plný.");
                        else
                            ButtonDescriptions.AddSorted(button(number, string.Empty, string.Empty, code, data[2]));
                    }
                }
                // The flags are cleared on every path out of the loop, so the windows leave the
                // receiving state.
                ReceivingButtons = false;
                IsTerminalActive = false;
                // The stop command is sent only when the start command succeeded, and the transfer
                // succeeds only when both did.
                return started && command(Cmd.receiveBtn, 0);
            });
        }
        #endregion Pager transfers
    }
}
