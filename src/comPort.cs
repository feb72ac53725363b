/*
 * Wraps one SerialPort behind a lazily created singleton. SetCom stores the line settings and a
 * logging delegate and builds the port without opening it. Open rebuilds the port from those
 * stored settings if Close dropped it, then opens it with up to five attempts. SendSerial and
 * ReceivedSerial call Open themselves, and port access is serialized on one static lock. Failures
 * are logged instead of thrown, except in Close, which rethrows.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Linq;
using Microsoft.Win32;
using System.Management;
using System.Collections.Generic;

namespace Miviro.SiriusConfig
{
    public class ComPort
    {
        public SerialPort systemSerialPort;
        /// <summary>
        /// Single ASCII bytes for carriage return, escape and space, held as arrays so they can be
        /// passed straight to SendSerial.
        /// </summary>
        public static byte[] CR = { 13 };
        public static byte[] ESC = { 27 };
        public static byte[] SPACE = { 32 };

        private static readonly Object instanceLock = new Object();
        /// <summary>
        /// Held around port creation, opening, closing, writing and reading.
        /// </summary>
        private static readonly Object portLock = new Object();
        /// <summary>
        /// Set only by SetCom, and every log call checks it for null, so a port used before SetCom
        /// logs nothing.
        /// </summary>
        private Logging_Delegate log;

        private string _portName;
        private int _baudRate;
        private Parity _parity;
        private byte _dataBits;
        private StopBits _stopBits;

        private static ComPort instance;
        /// <summary>
        /// Double-checked creation: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each creating an instance.
        /// </summary>
        public static ComPort Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        if (instance == null)
                        {
                            instance = new ComPort();
                        }
                    }
                }
                return instance;
            }
        }

        private ComPort()
        {
        }

        // Throws ObjectDisposedException, InvalidOperationException
        private string GetNamePort()
        {
            // Gives an empty name when no port exists, so log messages can still be built after
            // Close.
            return String.Format("{0}", this.systemSerialPort != null ? this.systemSerialPort.PortName : "");
        }

        // Throws ObjectDisposedException
        public bool IsOpen()
        {

            lock (portLock)
            {
                if (systemSerialPort == null || systemSerialPort.IsOpen == false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        //throws Exception
        public void SendSerial(byte[] inputByte)
        {
            try
            {
                // After five failed attempts Open returns false instead of throwing. The Write
                // below then throws and the catch handles it.
                this.Open(); //throws ObjectDisposedException, InvalidOperationException, IOException, ArgumentOutOfRangeException, ArgumentException
                lock (portLock)
                {
                    this.systemSerialPort.Write(inputByte, 0, inputByte.Length); //throws InvalidOperationException, IOException
                    this.systemSerialPort.BaseStream.Flush();
                }
            }
            catch (Exception ex)
            {
                // The error is not passed on. The method logs it, pauses one second and returns,
                // so the caller cannot tell whether the bytes were sent.
                if (log != null) log("Problém s odesíláním dat na seriový port: " + GetNamePort() + " - " + ex.Message);
                Thread.Sleep(1000);
            }
        }


        //throws Exception
        public byte[] ReceivedSerial(out bool success)
        {

            success = true;
            byte[] buffer;
            lock (portLock)
            {
                if (this.systemSerialPort != null)
                {
                    // Sized to ReadBufferSize, which both SetCom and Open set to 4096.
                    buffer = new byte[systemSerialPort.ReadBufferSize];
                }
                else
                {
                    // After Close the port is gone; Open below rebuilds it with the same 4096-byte
                    // buffer.
                    buffer = new byte[4096];
                }
            }

            byte[] value = null;

            int newOffset = 0;
            int actualLength = 0;

            try
            {
                if (this.Open() == false) //throws ObjectDisposedException, InvalidOperationException, IOException, ArgumentOutOfRangeException, ArgumentException
                {
                    // A false result does not return here. IsOpen below is then false, so the call
                    // ends with success false and an empty array. An exception from Open returns
                    // null instead.
                    success = false;
                }
            }
            catch (Exception ex)
            {
                if (log != null) log("Problém s přístupem k seriovému portu: " + GetNamePort()); //throws ObjectDisposedException, InvalidOperationException
                if (log != null) log(ex.ToString());
                success = false;
                return value;
            }

            try
            {
                if (this.IsOpen()) //throws ObjectDisposedException
                {
                    lock (portLock)
                    {
                        if (this.systemSerialPort.BytesToRead != 0) //throws InvalidOperationException
                        {
                            // A single read of whatever is already buffered, with no wait for
                            // more, so a reply still arriving is split across calls. For example,
                            // with 3 bytes pending, Read returns 3, actualLength becomes 3 and a
                            // 3-byte array is returned.
                            newOffset = this.systemSerialPort.Read(buffer, newOffset, this.systemSerialPort.BytesToRead);
                            actualLength += newOffset;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (log != null) log("Problém s příjmem dat na seriový port: " + GetNamePort());
                if (log != null) log(ex.ToString());
                success = false;
                return value;
            }

            // Trims the buffer to the bytes actually read. With nothing pending, the result is an
            // empty array and success stays true.
            value = buffer.Take(actualLength).ToArray();
            return value;
        }

        /// <summary>
        /// Replaces the current port. The old one is closed first, and because that Close call sits
        /// outside the try, a failure there propagates out of this method.
        /// </summary>
        public void SetCom(string portName, int baudRate, Parity parity, byte dataBits, StopBits stopBits, Logging_Delegate log)
        {

            this._portName = portName;
            this._baudRate = baudRate;
            this._parity = parity;
            this._dataBits = dataBits;
            this._stopBits = stopBits;
            this.log = log;

            this.Close();

            try
            {
                lock (portLock)
                {
                    // Created but not opened. If the constructor rejects an argument, the catch
                    // below logs it and systemSerialPort stays null, so later Open calls retry
                    // with the same stored values.
                    systemSerialPort = new SerialPort(this._portName, this._baudRate, this._parity, this._dataBits, this._stopBits);

                    if (systemSerialPort != null)
                    {
                        // No flow control, DTR and RTS held low, and one-second read and write
                        // timeouts. Open repeats these settings when it rebuilds the port.
                        systemSerialPort.Handshake = Handshake.None;
                        systemSerialPort.DtrEnable = false;
                        systemSerialPort.RtsEnable = false;
                        systemSerialPort.ReadBufferSize = 4096;
                        systemSerialPort.DiscardNull = false;
                        systemSerialPort.WriteTimeout = 1000;
                        systemSerialPort.ReadTimeout = 1000;
                    }
                }
            }
            catch (Exception ex)
            {
                if (log != null) log("Není nastavena seriová komunikace");
                if (log != null && ex != null) log(ex.ToString());
            }
        }

        // throws Exception
        public bool Open()
        {
            // Five attempts with a 200 ms pause after each failure, so a port that never opens
            // costs about one second of sleeping before false is returned.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    lock (portLock)
                    {
                        if (this.systemSerialPort == null)
                        {
                            this.systemSerialPort = new SerialPort(this._portName, this._baudRate, this._parity, this._dataBits, this._stopBits);
                            {
                                systemSerialPort.Handshake = Handshake.None;
                                systemSerialPort.DtrEnable = false;
                                systemSerialPort.RtsEnable = false;
                                systemSerialPort.ReadBufferSize = 4096;
                                systemSerialPort.DiscardNull = false;
                                systemSerialPort.WriteTimeout = 1000;
                                systemSerialPort.ReadTimeout = 1000;
                            }
                        }
                        // A port that is already open is left as it is and counts as success.
                        if (this.systemSerialPort.IsOpen == false)
                        {
                            this.systemSerialPort.Open();
                        }
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (log != null) log((i + 1).ToString() + "x: Není spojení na seriovém portu: " + GetNamePort() + " - " + ex.Message);
                    Thread.Sleep(200);
                }
            }
            return false;
        }

        //throws Exception
        public void Close()
        {
            try
            {
                lock (portLock)
                {
                    if (this.systemSerialPort != null)
                    {
                        // Nulling the field makes the next Open build a fresh port from the stored
                        // settings.
                        this.systemSerialPort.Close();
                        this.systemSerialPort = null;
                    }
                }
            }
            catch (Exception ex)
            {
                if (log != null) log("Chyba při uzavírání seriového portu");
                if (log != null) log(ex.ToString());
                // Logged and then rethrown, so callers, SetCom included, see the failure.
                throw ex;
            }
        }
    }
}
