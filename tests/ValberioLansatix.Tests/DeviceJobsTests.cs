using System;
using System.Net;
using SMD3API;
using Valberio.Equipment.SMD4Api;
using Xunit;

namespace ValberioLansatix.Tests
{
    // The device jobs the ribbon and widget commands run (identify, store, factory reset, start then stop,
    // device gone and reconnect), through the SMD3 and SMD4 calls those commands make, against the stand-ins.
    public class DeviceJobsTests
    {
        [Fact]
        public void Smd3IdentifiesStoresResetsStopsAndReconnects()
        {
            var smd3 = new SMD3();
            using (var device = new DeviceStandIn("smd3"))
            {
                Assert.True(smd3.Connect(device.Port + " TEXT"));
                smd3.Identify = !smd3.Identify; // IdentifyCommand
                Assert.True(smd3.Flags().Status.HasFlag(ResponseFlags.States.IdentModeActive));
                smd3.RunCurrent = 0.75;
                smd3.Store(); // StoreSettingsCommand
                smd3.FactoryReset(); // ResetToFactoryCommand
                Assert.Equal(0.5, smd3.RunCurrent);

                smd3.MoveVelocity("+"); // StartMotionCommand in Remote mode, option 0
                Assert.NotEqual(0, smd3.ActualStepFrequency);
                smd3.Stop(); // StopMotionCommand
                Assert.Equal(0, smd3.ActualStepFrequency);

                // DisconnectCommand, then ConnectCommand: a serial that does not answer leaves no port open
                string port = smd3.PortName;
                smd3.Disconnect();
                Assert.False(smd3.ConnectSerialNumber(port, "00000-000"));
                Assert.False(smd3.PortIsOpen);
                Assert.True(smd3.ConnectSerialNumber(port, "12345-678"));
            }
            Assert.ThrowsAny<Exception>(() => smd3.RunCurrent); // the device is gone
            Assert.False(smd3.PortIsOpen); // what SMD3ViewModel's connection tick reads: Disconnected, and it reconnects
            using (var device = new DeviceStandIn("smd3"))
                Assert.True(smd3.ConnectSerialNumber(device.Port, "12345-678"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Smd4IdentifiesStoresResetsStopsAndLosesTheDevice(bool tcp)
        {
            var smd4 = new SMD4();
            using (var device = new DeviceStandIn("smd4", tcp))
            {
                Assert.True(smd4.Connect(tcp
                    ? new ConnectionDescriptor { Interface = ComsInterface.Tcp, IpAddress = IPAddress.Loopback, TcpPortNumber = (ushort)device.TcpPort }
                    : new ConnectionDescriptor { Interface = ComsInterface.Serial_COMs, PortName = device.PortPath }));
                smd4.Identify = !smd4.Identify;
                Assert.True(smd4.Flags().Status.HasFlag(DeviceStatusFlag.IdentFunction));
                smd4.RunCurrent = 0.75;
                smd4.Store();
                smd4.RunCurrent = 0.6;
                smd4.Load();
                Assert.Equal(0.75, smd4.RunCurrent);
                smd4.FactoryReset();
                Assert.Equal(0.5, smd4.RunCurrent);

                // StartMotionCommand in Normal mode, then StopMotionCommand or QuickStopCommand before the move ends
                Assert.Equal(Valberio.Equipment.SMD4Api.Mode.Normal, smd4.Mode);
                smd4.MoveRelativeAsync(1000);
                smd4.Stop();
                smd4.MoveAbsoluteAsync(-500);
                smd4.QuickStop();
                Assert.True(smd4.Flags().Status.HasFlag(DeviceStatusFlag.Standby));
                Assert.Equal(0, smd4.ActualPosition);
            }
            Assert.ThrowsAny<Exception>(() => smd4.ActualPosition);
            Assert.False(smd4.PortIsOpen || smd4.SocketIsOpen);
            Assert.False(smd4.Connect(smd4.ConDescriptor));
        }
    }
}
