using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using SMD210API;
using SMD3API;
using Valberio.Equipment.SMD4Api;
using Xunit;

namespace ValberioLansatix.Tests
{
    // The device APIs as the add-device paths call them (AddSerialDeviceCommand, AddUSBDeviceCommand, AddNewTCPIPDeviceCommand,
    // auto-add in ProjectViewModel): their resource strings and descriptors, and the port or address each device is labelled with.
    public class AddDeviceTests
    {
        // "<port> Text" for a serial SMD3, NGC3 or SMD210 (the stand-in's port has many digits: "COM" + its 4th character would miss it).
        [Theory]
        [InlineData("smd3")]
        [InlineData("ngc3")]
        [InlineData("smd210")]
        public void SerialPathConnectsTheChosenPort(string type)
        {
            using (var device = new DeviceStandIn(type))
            {
                var smd3 = new SMD3();
                var ngc3 = new NGC3();
                var smd210 = new SMD210();
                Func<string, bool> connect = type == "smd3" ? smd3.Connect : type == "ngc3" ? (Func<string, bool>)ngc3.Connect : smd210.Connect;
                Func<string> portName = () => type == "smd3" ? smd3.PortName : type == "ngc3" ? ngc3.PortName : smd210.PortName;
                // AddSerialDeviceCommand's SMD210 branch first names, closes and disposes the port
                smd210._serialPort.PortName = device.Port;
                smd210._serialPort.Close();
                smd210._serialPort.Dispose();

                Assert.True(connect(device.Port + " Text"));
                Assert.Equal(device.Port, portName());
            }
        }

        // SMD4: serial {Serial_COMs, PortName}, auto-add {USB, PortName = the new port}, TCP {Tcp, 127.0.0.1, TcpPortNumber};
        // the label is the port opened (so the one the descriptor names), or for Tcp, having none, the address; the app speaks Text.
        [Theory]
        [InlineData(ComsInterface.Serial_COMs)]
        [InlineData(ComsInterface.USB)]
        [InlineData(ComsInterface.Tcp)]
        public void Smd4PathsConnectWhereTheDescriptorPoints(ComsInterface coms)
        {
            bool tcp = coms == ComsInterface.Tcp;
            using (var device = new DeviceStandIn("smd4", tcp))
            {
                var descriptor = new ConnectionDescriptor { Interface = coms, SlaveAddress = null, Protocol = ComsProtocol.Text };
                if (tcp)
                {
                    descriptor.IpAddress = IPAddress.Parse("127.0.0.1");
                    descriptor.TcpPortNumber = (ushort?)device.TcpPort;
                }
                else
                    descriptor.PortName = device.Port;
                var smd4 = new SMD4();

                Assert.True(smd4.Connect(descriptor));
                Assert.Same(descriptor, smd4.ConDescriptor);
                Assert.Equal(tcp ? null : device.Port, smd4.PortName);
                Assert.Equal(ComsProtocol.Text, smd4.GetProtocol());
                smd4.Disconnect();
            }
        }

        // A pty with nothing on its other end: every add path's connect gives up.
        [Fact]
        public void NoPathConnectsWhereNoDeviceAnswers()
        {
            Devices.PtySerial.Allow();
            string port = $"COM{Process.GetCurrentProcess().Id}99";
            using (var socat = Process.Start("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={port}-silent"))
            {
                try
                {
                    for (int i = 0; i < 100 && !File.Exists(port); i++)
                        Thread.Sleep(50);
                    Assert.False(new SMD3().Connect(port + " Text"));
                    var ngc3 = new NGC3();
                    ngc3.Connect(port + " Text");
                    Assert.False(ngc3.PortIsOpen);
                    Assert.False(new SMD210().Connect(port + " Text"));
                    Assert.False(new SMD4().Connect(new ConnectionDescriptor { Interface = ComsInterface.Serial_COMs, Protocol = ComsProtocol.Text, PortName = port }));
                }
                finally
                {
                    socat.Kill();
                    socat.WaitForExit(5000);
                    File.Delete(port);
                    File.Delete(port + "-silent");
                }
            }
        }
    }
}
