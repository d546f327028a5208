// Stand-in device base (not a device): the serial settings a device's API opens its port with, and the line
// exchange every stand-in shares: each request line gets zero or more reply lines computed from the device's state.
using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;

namespace Devices
{
    public abstract class Device
    {
        private readonly int baud, dataBits;
        private readonly Parity parity;
        private readonly StopBits stopBits;
        private readonly string newLine;

        protected Device(int baud, int dataBits, Parity parity, StopBits stopBits, string newLine)
        {
            this.baud = baud;
            this.dataBits = dataBits;
            this.parity = parity;
            this.stopBits = stopBits;
            this.newLine = newLine;
        }

        public SerialPort Port(string path) => new SerialPort(path, baud, parity, dataBits, stopBits);

        /// <summary>The reply lines (none for a command the device answers with silence) to one request line.</summary>
        public abstract string[] Answer(string request);

        /// <summary>Answers request lines (ended by CR, LF or both) until the stream ends.</summary>
        public void Serve(Stream stream)
        {
            for (string line; (line = ReadLine(stream)) != null;)
                foreach (string reply in Answer(line))
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(reply + newLine);
                    stream.Write(bytes, 0, bytes.Length);
                }
        }

        protected static bool InRange(string arg, double min, double max) =>
            double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) && v >= min && v <= max;

        protected static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        protected static string Format(double value) => value.ToString(CultureInfo.InvariantCulture);

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            try
            {
                for (int b; (b = stream.ReadByte()) >= 0;)
                {
                    if (b != '\r' && b != '\n')
                        line.Append((char)b);
                    else if (line.Length > 0)
                        return line.ToString();
                }
            }
            catch (TimeoutException)
            {
                // a port without a read timeout reports the other end hanging up this way under Mono
            }
            return null;
        }
    }

    /// <summary>
    /// Mono 6.8 sets DTR and RTS when it opens a serial port, with ioctls that a pty refuses on Linux 5.13 and later
    /// (ENOTTY; mono/mono#21203), so SerialPort.Open fails on a socat pty. This points that one native call at
    /// isatty(fd), which succeeds for any tty. Call it before the process opens its first serial port.
    /// </summary>
    public static class PtySerial
    {
        private static bool done;

        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        public static void Allow()
        {
            if (done || Type.GetType("Mono.Runtime") == null)
                return;
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libMonoPosixHelper.so", "isatty");
            done = true;
        }
    }
}
