using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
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
        private static readonly Lazy<SiriusConfiguration> instance = new Lazy<SiriusConfiguration>(() => new SiriusConfiguration());
        public static SiriusConfiguration Instance => instance.Value;

        private SiriusConfiguration()
        {
            Clear();
        }

        public event PropertyChangedEventHandler PropertyChanged;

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

        public static string ArchiveFileName(DateTime month) => Path.Combine(ArchiveDirectory, month.ToString("yy_MM").Insert(0, "hist_") + ".txt");
        #endregion Buttons and history

        #region IConfig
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
            for (var month = new DateTime(from.Year, from.Month, 1); month <= to; month = month.AddMonths(1))
            {
                if (File.Exists(ArchiveFileName(month)))
                {
                    TxtParserConfiguration.LoadHistory(new FileStream(ArchiveFileName(month), FileMode.Open, FileAccess.Read), events);
                }
            }
            Archive.Clear();
            Archive.AddWithoutSorted(events.Where(x => x.EventTime >= from && x.EventTime <= to && (!useFilter || x.EventSource == filter)));
        }

        public void Upload()
        {
            throw new NotImplementedException();
        }

        public void Download()
        {
            throw new NotImplementedException();
        }

        public void DeleteEvents()
        {
            throw new NotImplementedException();
        }

        public void Flash(Stream stream)
        {
            throw new NotImplementedException();
        }

        public void SetSerNum()
        {
            throw new NotImplementedException();
        }
    }
}
