/*
 * Declares what a device configuration object exposes to the UI: port settings, connection and
 * progress state, file dialog filters, lock and terminal flags, and operations that clear, load,
 * save, upload, download, delete events and flash from a stream.
 */
using System.IO;

namespace Miviro.SiriusConfig
{
    /// <summary>
    /// Callback type that receives the text to be logged.
    /// </summary>
    public delegate void Logging_Delegate(string textToLog);

    public interface IConfig
    {
        bool FixedBaudRate { get; }
        string BaudRate { get; set; }
        string Comm { get; set; }
        string Log { get; set; }
        string SerialNum { get; set; }
        bool DeviceConnected { get; }
        bool ProgressBarIsVisible { get; }
        double ComProgress { get; }
        string LoadFileFilter { get; }
        string SaveFileFilter { get; }
        Enums.CommunicationStatusEnum CommunicationStatus { get; set; }
        bool IsLocked { get; set; }
        bool IsTerminalActive { get; set; }
        bool IsReadOnly { get; set; }
        bool CanFlash { get; }
        void Clear();
        bool Load(Stream stream, Enums.FileTypes fileType);
        bool SaveConfiguration(FileStream fs, Enums.FileTypes fileType);
        bool SaveHistory(FileStream fs, Enums.FileTypes fileType);
        void Upload();
        void Download();
        void DeleteEvents();
        void Flash(Stream stream);
    }
}
