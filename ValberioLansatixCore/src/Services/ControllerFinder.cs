/*
 * Turns Windows device-change messages into events. A removal refreshes the snapshot of serial
 * port names and raises DeviceRemoved. An arrival raises DeviceAdded, or, when AutoAdd is on,
 * raises AutoAddDevice once for each port name missing from the snapshot; either way it then
 * refreshes the snapshot.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;

namespace Valberio.Lansatix.Core.Services
{
    public class ControllerFinder : WinApiServiceBase
    {
        //0x8000  This is a device - arrival notification about a new device.
        public const int DbtDevicearrival = 0x8000;
        //0x8004  This is a device - removal notification about a device.
        public const int DbtDeviceremovecomplete = 0x8004;
        public const int WmDevicechange = 0x0219;// device change event      

        /// <summary>
        /// Holds the serial port names seen at construction or at the last arrival or removal.
        /// </summary>
        private string[] allPorts;
        public bool AutoAdd = false;

        public event EventHandler DeviceAdded;
        public event EventHandler DeviceRemoved;
        public event MyEventHandler AutoAddDevice;
        
        public ControllerFinder()
        {
            allPorts = SerialPort.GetPortNames();            
        }


        protected override void WndProc(System.Windows.Forms.Message m)
        {
            if (m.Msg == WmDevicechange)
            {
                // For this message, WParam carries the event code; all other codes are ignored.
                switch ((int)m.WParam)
                {
                    case DbtDevicearrival:
                            Usb_DeviceAdded();
                        break;

                    case DbtDeviceremovecomplete:
                            Usb_DeviceRemoved();
                        break;
                }
            }
        }

        private void Usb_DeviceRemoved()
        {
            allPorts = SerialPort.GetPortNames();
            DeviceRemoved?.Invoke(this, new EventArgs());
        }

        private void Usb_DeviceAdded()
        {
            string[] ports = SerialPort.GetPortNames();
            if (!AutoAdd)
            {
                DeviceAdded?.Invoke(this, new EventArgs());
            }
            else
            {
                foreach (string p in ports)
                {
                    // A port counts as new only if it is absent from the snapshot. For example,
                    // with COM3 in allPorts and COM3 and COM5 now present, only COM5 is reported.
                    if (!allPorts.Contains(p))
                    {
                        AutoAddDevice?.Invoke(p);
                    }
                }
            }
            allPorts = ports;
        }

        public delegate void MyEventHandler(string portname);
    }
}
