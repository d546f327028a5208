/*
 * Drives SMD3 against a DeviceStandIn process over a pty. A connect lands in Remote mode with the
 * device's serial, settings are written and read back, and the tests run moves and homing. They
 * also check the exception raised for each error reply. A connect to an NGC3 process must fail.
 */
using System;
using System.IO;
using SMD3API;
using Xunit;

namespace ValberioLansatix.Tests
{
    // SMD3API.SMD3 against the SMD3 stand-in: the connect handshake, a setting, moves, and the device's ERR replies.
    public class Smd3StandInTests
    {
        [Fact]
        public void ConnectsWritesReadsBackAndMoves()
        {
            using (var device = new DeviceStandIn("smd3"))
            {
                var smd3 = new SMD3();
                Assert.True(smd3.Connect(device.Port + " TEXT"));
                Assert.Equal(Mode.Remote, smd3.Mode);
                Assert.Equal("12345-678", smd3.Serial);

                smd3.RunCurrent = 0.75;
                smd3.Acceleration = 2500;
                smd3.Resolution = Res.MicroStep_32;
                Assert.Equal(0.75, smd3.RunCurrent);
                // Acceleration is read back through AccelerationValues.User, not through the
                // property that was set.
                Assert.Equal(2500, smd3.AccelerationValues.User);
                Assert.Equal(Res.MicroStep_32, smd3.Resolution);

                smd3.MoveRelative(1000);
                smd3.MoveRelative(-250);
                // Relative moves accumulate, so 1000 then -250 leaves 750; an absolute move
                // replaces the position instead.
                Assert.Equal(750, smd3.ActualPosition);
                smd3.MoveAbsolute(-200);
                Assert.Equal(-200, smd3.ActualPosition);
                smd3.Mode = Mode.Home; // StartMotionCommand homes in mode Home
                smd3.StartHome("-");
                Assert.True(smd3.Flags().Status.HasFlag(ResponseFlags.States.MotorStandby));
                smd3.Disconnect();
            }
        }

        [Fact]
        public void DeviceErrorRepliesRaise()
        {
            using (var device = new DeviceStandIn("smd3"))
            {
                var smd3 = new SMD3();
                Assert.True(smd3.Connect(device.Port + " TEXT"));
                // An out-of-range acceleration raises InvalidDataException, and Clear() with no
                // error to clear raises InvalidOperationException.
                Assert.Throws<InvalidDataException>(() => smd3.Acceleration = 5e6);
                Assert.Throws<InvalidOperationException>(() => smd3.Clear());

                smd3.EmergencyStop();
                Assert.Equal(ResponseFlags.Errors.EmergencyStop, smd3.Flags().Error);
                // While the emergency stop is latched, a move fails with AggregateException;
                // Clear() then removes the error.
                Assert.Throws<AggregateException>(() => smd3.MoveRelative(100));
                smd3.Clear();
                Assert.Equal(ResponseFlags.Errors.None, smd3.Flags().Error);

                smd3.Mode = Mode.StepDir;
                // In StepDir mode the move is refused the same way, and the position stays at 0.
                Assert.Throws<AggregateException>(() => smd3.MoveAbsolute(100));
                Assert.Equal(0, smd3.ActualPosition);
                smd3.Disconnect();
            }
        }

        [Fact]
        public void ConnectRefusesADeviceThatDoesNotAnswer()
        {
            using (var device = new DeviceStandIn("ngc3"))
                Assert.False(new SMD3().Connect(device.Port + " TEXT"));
        }
    }
}
