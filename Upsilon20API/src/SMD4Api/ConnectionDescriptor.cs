using System.Net;

namespace Valberio.Equipment.SMD4Api
{
    /// <summary>
    /// Where and how an SMD4 is reached: a serial port (USB, USB_VCP, Serial, Serial_COMs) or a
    /// TCP socket (Tcp, Ethernet, Linux). Plain settable properties, so that it can be stored in a project file.
    /// </summary>
    public class ConnectionDescriptor
    {
        public ComsInterface Interface { get; set; }

        public ComsProtocol Protocol { get; set; }

        public byte? SlaveAddress { get; set; }

        /// <summary>
        /// Serial port to open; when empty every port of the machine is tried and the one that answers is kept.
        /// </summary>
        public string PortName { get; set; }

        public IPAddress IpAddress { get; set; }

        /// <summary>
        /// TCP port of the device; SMD4.DefaultTcpPort when not set.
        /// </summary>
        public ushort? TcpPortNumber { get; set; }
    }
}
