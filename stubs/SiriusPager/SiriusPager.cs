// Stand-in for the SIRIUS pager, a device that is not rebuilt here. It answers the serial protocol
// that SiriusConfiguration's transfers speak from its own state, so that SIRIUScfg's transfers
// can run without a pager: writeBtn really changes its button list, deleteFram really resets it,
// readEvents pages through its events. Run it on one end of a serial line (a socat pty pair on
// Linux, a virtual null-modem pair on Windows); while the pager is learning, a line
// "press CODE FLAGS" on standard input sends the pressed button to the program.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace SiriusPagerStub
{
    public class SiriusPager : IDisposable
    {
        private static readonly byte[] factoryParams = new byte[] { 10, 3, 3, 30, 5, 0 }.Concat(Encoding.ASCII.GetBytes(new string(' ', 20))).ToArray();
        private static readonly byte[] done = { 0 }, refused = { 1 };

        public uint Esn = 0x5A17C0DE;
        public string SerialNumber = "1";
        public ushort Address = 1;
        public byte[] Params = factoryParams.ToArray();
        /// <summary>Button records of 24 bytes, as the protocol carries them.</summary>
        public List<byte[]> Buttons = new List<byte[]>();
        /// <summary>Event records, as the protocol carries them.</summary>
        public List<byte[]> Events = new List<byte[]>();
        public TimeSpan ClockOffset;
        public int Restarts;
        public bool InBootloader, RelayOff, Learning;

        private readonly SerialPort port;
        private readonly Thread reader;
        private readonly object writeLock = new object();
        private volatile bool running = true;

        public DateTime Clock => DateTime.Now + ClockOffset;

        public SiriusPager(string portName)
        {
            port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 200 };
            port.Open();
            reader = new Thread(listen) { IsBackground = true };
            reader.Start();
        }

        public static byte[] EventRecord(DateTime time, ushort pager, ushort source, string text)
        {
            byte[] textBytes = Encoding.ASCII.GetBytes(text.Length > 20 ? text.Substring(0, 20) : text);
            return new byte[] { (byte)(time.Year - 2000), (byte)time.Month, (byte)time.Day, (byte)time.Hour, (byte)time.Minute, (byte)time.Second,
                (byte)pager, (byte)(pager >> 8), (byte)source, (byte)(source >> 8), (byte)textBytes.Length }.Concat(textBytes).ToArray();
        }

        /// <summary>
        /// A call button pressed: while learning its code goes to the program, otherwise the call
        /// is recorded as an event.
        /// </summary>
        public void Press(ushort code, byte flags)
        {
            if (Learning)
                send(0x03, 0, 0x0E, new[] { (byte)code, (byte)(code >> 8), flags });
            else
                lock (this) Events.Add(EventRecord(Clock, Address, code, "Volani"));
        }

        private void listen()
        {
            var rx = new List<byte>();
            var buffer = new byte[512];
            while (running)
            {
                try
                {
                    rx.AddRange(buffer.Take(port.Read(buffer, 0, buffer.Length)));
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception) when (!running)
                {
                    return;
                }
                while (true)
                {
                    while (rx.Count > 1 && (rx[0] != 0xC4 || rx[1] != 0xD7))
                        rx.RemoveAt(0);
                    if (rx.Count < 8 || rx.Count < rx[5] + 8)
                        break;
                    byte[] tlg = rx.Take(rx[5] + 8).ToArray();
                    rx.RemoveRange(0, tlg.Length);
                    int sum = tlg.Skip(2).Take(tlg.Length - 4).Sum(x => x);
                    if (tlg[2] == 0x01 && tlg[tlg.Length - 2] == (byte)sum && tlg[tlg.Length - 1] == (byte)(sum >> 8))
                        send(0x02, tlg[3], tlg[4], answer(tlg[4], tlg.Skip(6).Take(tlg[5]).ToArray()));
                }
            }
        }

        private byte[] answer(byte cmd, byte[] p)
        {
            lock (this)
            {
                switch (cmd)
                {
                    case 0x01:
                        return BitConverter.GetBytes(Esn).Concat(Encoding.ASCII.GetBytes(SerialNumber)).ToArray();
                    case 0x02:
                        return Params.ToArray();
                    case 0x03:
                        if (p.Length != factoryParams.Length) return refused;
                        Params = p;
                        return done;
                    case 0x04:
                        return page(Buttons, p, 10);
                    case 0x05:
                        if (p.Length < 2 || p.Length != 2 + p[1] * 24 || p[0] > Buttons.Count) return refused;
                        Buttons = Buttons.Take(p[0]).Concat(Enumerable.Range(0, p[1]).Select(i => p.Skip(2 + i * 24).Take(24).ToArray())).ToList();
                        return done;
                    case 0x06:
                        return page(Events, p, 8);
                    case 0x07:
                        Events.Clear();
                        return done;
                    case 0x08:
                        if (p.Length != 6) return refused;
                        ClockOffset = new DateTime(2000 + p[0], p[1], p[2], p[3], p[4], p[5]) - DateTime.Now;
                        return done;
                    case 0x09:
                        Restarts++;
                        InBootloader = false;
                        return done;
                    case 0x0A:
                        InBootloader = true;
                        return done;
                    case 0x0B:
                        RelayOff = true;
                        return done;
                    case 0x0C:
                        Params = factoryParams.ToArray();
                        Buttons.Clear();
                        return done;
                    case 0x0D:
                        if (p.Length < 1 || p.Length > 8) return refused;
                        SerialNumber = Encoding.ASCII.GetString(p);
                        return done;
                    case 0x0E:
                        if (p.Length != 1 || p[0] > 1) return refused;
                        Learning = p[0] == 1;
                        return done;
                    default:
                        return refused;
                }
            }
        }

        private static byte[] page(List<byte[]> records, byte[] p, int most)
        {
            if (p.Length < 2) return refused;
            var items = records.Skip(p[0]).Take(Math.Min((int)p[1], most)).ToList();
            return new[] { p[0], (byte)items.Count }.Concat(items.SelectMany(x => x)).ToArray();
        }

        private void send(byte type, byte id, byte cmd, byte[] data)
        {
            var tlg = new List<byte> { 0xC4, 0xD7, type, id, cmd, (byte)data.Length };
            tlg.AddRange(data);
            int sum = tlg.Skip(2).Sum(x => x);
            tlg.Add((byte)sum);
            tlg.Add((byte)(sum >> 8));
            lock (writeLock)
                port.Write(tlg.ToArray(), 0, tlg.Count);
        }

        public void Dispose()
        {
            running = false;
            port.Close();
            reader.Join(1000);
        }

        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: SiriusPager.exe PORT");
                Environment.Exit(2);
            }
            using (var pager = new SiriusPager(args[0]))
            {
                Console.WriteLine($"Pager stand-in on {args[0]}; while learning, 'press CODE FLAGS' sends a button.");
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 3 && words[0] == "press" && ushort.TryParse(words[1], out ushort code) && byte.TryParse(words[2], out byte flags))
                        pager.Press(code, flags);
                    else if (words.Length > 0)
                        Console.WriteLine("press CODE FLAGS");
                }
                // Without standard input the stand-in keeps answering until it is stopped.
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
