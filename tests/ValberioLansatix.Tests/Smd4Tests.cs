/*
 * Drives SMD4 against a DeviceStandIn process, over a pty by its full PortPath or over TCP on
 * loopback, with one test body for both. A move returns before the motor stops, so WaitForStandby
 * polls the flags until Standby appears. The last test gathers connects that must return false and
 * leave neither port nor socket open.
 */
using System;
using System.IO;
using System.Net;
using Valberio.Equipment.SMD4Api;
using Xunit;

namespace ValberioLansatix.Tests
{
    // Valberio.Equipment.SMD4Api.SMD4 against the SMD4 stand-in over a pty and over TCP: connect, a setting,
    // moves that run on after the call returns, the fault flags, and connects where no SMD4 answers.
    public class Smd4Tests
    {
        private static ConnectionDescriptor Descriptor(DeviceStandIn device, bool tcp) => tcp
            ? new ConnectionDescriptor { Interface = ComsInterface.Tcp, IpAddress = IPAddress.Loopback, TcpPortNumber = (ushort)device.TcpPort }
            : new ConnectionDescriptor { Interface = ComsInterface.Serial_COMs, PortName = device.PortPath };

        /// <summary>
        /// Polls Flags() up to 50 times with no delay and stops once Standby is set, then asserts
        /// on Local_Flags instead of calling Flags() again; a move outlasting 50 polls fails here.
        /// </summary>
        private static void WaitForStandby(SMD4 smd4)
        {
            for (int i = 0; i < 50 && !smd4.Flags().Status.HasFlag(DeviceStatusFlag.Standby); i++) { }
            Assert.True(smd4.Local_Flags.Status.HasFlag(DeviceStatusFlag.Standby));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ConnectsWritesReadsBackMovesAndReportsFaults(bool tcp)
        {
            using (var device = new DeviceStandIn("smd4", tcp))
            {
                var smd4 = new SMD4();
                Assert.True(smd4.Connect(Descriptor(device, tcp)));
                Assert.Equal(tcp, smd4.SocketIsOpen);
                Assert.Equal(!tcp, smd4.PortIsOpen);

                smd4.RunCurrent = 0.75;
                smd4.Resolution = MicrostepResolution._32;
                Assert.Equal(0.75, smd4.RunCurrent);
                Assert.Equal(MicrostepResolution._32, smd4.Resolution);
                Assert.Throws<InvalidDataException>(() => smd4.Acceleration = 20000);

                // The task is already completed while Standby is still clear, so the call returns
                // before the move ends.
                Assert.True(smd4.MoveRelativeAsync(1000).IsCompleted);
                Assert.False(smd4.Flags().Status.HasFlag(DeviceStatusFlag.Standby));
                WaitForStandby(smd4);
                Assert.Equal(1000, smd4.ActualPosition);
                // Fractional positions are kept: -200.5 reads back exactly.
                smd4.MoveAbsoluteAsync(-200.5);
                WaitForStandby(smd4);
                Assert.Equal(-200.5, smd4.ActualPosition);

                smd4.EmergencyStop();
                Assert.Equal(DeviceErrorFlag.EmergencyStop, smd4.Flags().Error);
                // The call is held as an Action so Assert.Throws checks a synchronous throw from
                // the call itself rather than the returned task.
                Action move = () => smd4.MoveRelativeAsync(5);
                Assert.Throws<InvalidOperationException>(move);
                smd4.Clear();
                Assert.Equal(DeviceErrorFlag.NoErrors, smd4.Local_Flags.Error);

                // Connecting again with the stored descriptor succeeds on an open connection, and
                // the run current set earlier survives it.
                Assert.True(smd4.Connect(smd4.ConDescriptor));
                Assert.Equal(0.75, smd4.RunCurrent);
                smd4.Disconnect();
                Assert.False(smd4.PortIsOpen || smd4.SocketIsOpen);
            }
        }

        [Fact]
        public void ConnectFailsWhereNoSmd4Answers()
        {
            var smd4 = new SMD4();
            Assert.False(smd4.Connect(null));
            // Loopback port 1, where no listener is expected, fails. A path that does not exist
            // also fails, and so does a pty answered by an SMD3.
            Assert.False(smd4.Connect(new ConnectionDescriptor { Interface = ComsInterface.Tcp, IpAddress = IPAddress.Loopback, TcpPortNumber = 1 }));
            Assert.False(smd4.Connect(new ConnectionDescriptor { Interface = ComsInterface.USB_VCP, PortName = "/dev/nonexistent-port" }));
            using (var smd3 = new DeviceStandIn("smd3"))
                Assert.False(smd4.Connect(new ConnectionDescriptor { Interface = ComsInterface.USB_VCP, PortName = smd3.PortPath }));
            Assert.False(smd4.PortIsOpen || smd4.SocketIsOpen);
        }
    }
}
