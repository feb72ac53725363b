using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Miviro.SiriusConfig.Config.Sirius;
using SiriusPagerStub;

namespace SIRIUScfg.Tests
{
    /// <summary>
    /// A socat pty pair: the configuration's port on one end, the pager stand-in on the other.
    /// </summary>
    public sealed class PagerLine : IDisposable
    {
        private readonly Process socat;
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public string ProgramEnd => Path.Combine(folder, "A");
        public string PagerEnd => Path.Combine(folder, "B");
        public SiriusPager Pager { get; }

        public PagerLine(bool withPager = true)
        {
            Directory.CreateDirectory(folder);
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={ProgramEnd} pty,raw,echo=0,link={PagerEnd}") { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(ProgramEnd) && File.Exists(PagerEnd)); i++)
                Thread.Sleep(50);
            if (withPager)
                Pager = new SiriusPager(PagerEnd);
            SiriusConfiguration.Instance.Comm = ProgramEnd;
            SiriusConfiguration.Instance.Log = string.Empty;
        }

        /// <summary>
        /// Starts an operation as a window does, and waits until it has ended.
        /// </summary>
        public static void Run(Action start)
        {
            start();
            WaitFor(() => !SiriusConfiguration.Instance.DeviceConnected);
        }

        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(30))
                    throw new TimeoutException(SiriusConfiguration.Instance.Log);
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            Pager?.Dispose();
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// The archive files of the given months, removed at the end together with the archive folder
    /// when this created it.
    /// </summary>
    public sealed class ArchiveMonths : IDisposable
    {
        private readonly DateTime[] months;
        private readonly bool created = !Directory.Exists(SiriusConfiguration.ArchiveDirectory);

        public ArchiveMonths(params DateTime[] months)
        {
            this.months = months;
            Directory.CreateDirectory(SiriusConfiguration.ArchiveDirectory);
        }

        public void Dispose()
        {
            foreach (var month in months)
                File.Delete(SiriusConfiguration.ArchiveFileName(month));
            if (created)
                Directory.Delete(SiriusConfiguration.ArchiveDirectory);
        }
    }
}
