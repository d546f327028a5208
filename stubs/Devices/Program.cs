// Stand-in for the devices that 002's APIs talk to (not the devices themselves): runs one device's stand-in
// on a serial port, e.g. one end of a socat pty pair, or (tcp:<port>) on a TCP port of 127.0.0.1.
// Usage: Devices <smd3|ngc3|smd210|smd4> <serial-port-path|tcp:port>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Devices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Device device = null;
            switch (args.Length == 2 ? args[0] : "")
            {
                case "smd3": device = new Smd3Device(); break;
                case "ngc3": device = new Ngc3Device(); break;
                case "smd210": device = new Smd210Device(); break;
                case "smd4": device = new Smd4Device(); break;
            }
            if (device == null)
            {
                Console.Error.WriteLine("usage: Devices <smd3|ngc3|smd210|smd4> <serial-port-path|tcp:port>");
                return 2;
            }
            if (args[1].StartsWith("tcp:"))
            {
                var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1].Substring(4)));
                listener.Start();
                Console.WriteLine("ready");
                while (true)
                    using (TcpClient client = listener.AcceptTcpClient())
                        try { device.Serve(client.GetStream()); } catch (IOException) { }
            }
            PtySerial.Allow();
            using (var port = device.Port(args[1]))
            {
                port.Open();
                Console.WriteLine("ready");
                device.Serve(port.BaseStream);
            }
            return 0;
        }
    }
}
