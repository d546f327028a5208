using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ValberioLansatix.Tests
{
    /// <summary>
    /// A device stand-in (stubs/Devices, run with mono) on one end of a socat pty pair. <see cref="Port"/> names the
    /// other end, "COM&lt;n&gt;", unique per stand-in: a link in the current directory, so that a "COM&lt;n&gt; TEXT"
    /// resource opens it under Mono; <see cref="PortPath"/> is its full path. Dispose stops both processes.
    /// </summary>
    public sealed class DeviceStandIn : IDisposable
    {
        private static int count;
        private readonly Process socat, device;
        private readonly string deviceEnd;

        static DeviceStandIn() => Devices.PtySerial.Allow();

        /// <param name="tcp">listen on <see cref="TcpPort"/> of 127.0.0.1 instead of a pty</param>
        public DeviceStandIn(string type, bool tcp = false)
        {
            Port = $"COM{Process.GetCurrentProcess().Id}{Interlocked.Increment(ref count):D2}";
            deviceEnd = Port + "-device";
            if (tcp)
            {
                var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                free.Start();
                TcpPort = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                deviceEnd = "tcp:" + TcpPort;
            }
            else
                socat = Start("socat", $"pty,raw,echo=0,link={Port} pty,raw,echo=0,link={deviceEnd}");
            for (int i = 0; i < 100 && !tcp && !(File.Exists(Port) && File.Exists(deviceEnd)); i++)
                Thread.Sleep(50);
            device = Start("mono", $"\"{typeof(Devices.Device).Assembly.Location}\" {type} {deviceEnd}");
            var ready = device.StandardOutput.ReadLineAsync();
            if (!ready.Wait(20000) || ready.Result != "ready")
            {
                Dispose();
                throw new InvalidOperationException($"stand-in {type} did not start: {device.StandardError.ReadToEnd()}");
            }
        }

        public string Port { get; }

        public int TcpPort { get; }

        public string PortPath => Path.GetFullPath(Port);

        private static Process Start(string file, string arguments) => Process.Start(new ProcessStartInfo(file, arguments)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        });

        public void Dispose()
        {
            foreach (var process in new[] { device, socat })
            {
                try
                {
                    process?.Kill();
                    process?.WaitForExit(5000);
                }
                catch (InvalidOperationException)
                {
                    // already ended
                }
            }
            File.Delete(Port);
            File.Delete(deviceEnd);
        }
    }
}
