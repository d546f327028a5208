using SMD210API;
using Xunit;

namespace ValberioLansatix.Tests
{
    // SMD210API.SMD210 against the SMD210 stand-in: the V3/V handshake, the position set and moved, the feedback.
    public class Smd210StandInTests
    {
        [Fact]
        public void ConnectsSetsPositionAndMoves()
        {
            using (var device = new DeviceStandIn("smd210"))
            {
                var smd210 = new SMD210();
                Assert.True(smd210.Connect(device.Port + " TEXT"));
                smd210.SetActualPosition(1000);
                Assert.Equal("+0001000", smd210.ActualPosition);
                smd210.MoveRelative(-250);
                Assert.Equal("+0000750", smd210.ActualPosition);
                smd210.MoveAbsolute(-40);
                Assert.Equal("-0000040", smd210.ActualPosition);
                Assert.Equal("Y", smd210.Feedback());
                smd210.Disconnect();
            }
        }

        [Fact]
        public void ConnectRefusesAnotherDevice()
        {
            using (var device = new DeviceStandIn("smd3"))
                Assert.False(new SMD210().Connect(device.Port + " TEXT"));
        }
    }
}
