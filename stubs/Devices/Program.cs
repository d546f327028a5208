// Stand-in for the devices that 002's APIs talk to (not the devices themselves): runs one device's stand-in
// on a serial port, e.g. one end of a socat pty pair. Usage: Devices <smd3|ngc3|smd210> <serial-port-path>
using System;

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
            }
            if (device == null)
            {
                Console.Error.WriteLine("usage: Devices <smd3|ngc3|smd210> <serial-port-path>");
                return 2;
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
