/*
 * Drives SMD210 against a DeviceStandIn process over a pty. The tests cover direct positioning, a
 * program stored with Programming() and Send() then run from memory, the same lines sent one at a
 * time, and a connect refused by an SMD3. Positions come back as strings: a sign and seven
 * zero-padded digits.
 */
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
                // 1000 reads back as "+0001000"; after the relative -250 it is "+0000750", and an
                // absolute -40 gives "-0000040".
                Assert.Equal("+0001000", smd210.ActualPosition);
                smd210.MoveRelative(-250);
                Assert.Equal("+0000750", smd210.ActualPosition);
                smd210.MoveAbsolute(-40);
                Assert.Equal("-0000040", smd210.ActualPosition);
                Assert.Equal("Y", smd210.Feedback());
                smd210.Disconnect();
            }
        }

        /// <summary>
        /// Four code and argument pairs, with K taking an empty argument; both run paths are
        /// expected to end at position 750.
        /// </summary>
        private static readonly string[][] Program = { new[] { "G", "1000" }, new[] { "-", "250" }, new[] { "A", "2" }, new[] { "K", "" } };

        // SendProgramCommand's calls, RetrieveProgramCommand's List() (lines as sent, then "Y"), ExecuteMemoryCommand's Execute().
        [Fact]
        public void ProgramSentIsListedBackAndRunsFromMemory()
        {
            using (var device = new DeviceStandIn("smd210"))
            {
                var smd210 = new SMD210();
                Assert.True(smd210.Connect(device.Port + " TEXT"));
                // Lines sent between the two Programming() calls are kept by the drive, and List()
                // returns each as code and argument joined, then "Y".
                smd210.Programming();
                foreach (var line in Program)
                    smd210.Send(line[0], line[1]);
                smd210.Programming();
                Assert.Equal(new[] { "G1000", "-250", "A2", "K", "Y" }, smd210.List());
                smd210.Execute();
                Assert.Equal("+0000750", smd210.ActualPosition);
                Assert.Equal("4", smd210.UserStatus);
                smd210.Disconnect();
            }
        }

        // ExecuteCommand's PC-side run: each line through sendReceiveWait until "Y"; a line the drive does not answer gives null.
        [Fact]
        public void PcSideRunAnswersEachLineAndSilenceGivesNull()
        {
            using (var device = new DeviceStandIn("smd210"))
            {
                var smd210 = new SMD210();
                Assert.True(smd210.Connect(device.Port + " TEXT"));
                foreach (var line in Program)
                {
                    // Each line is preceded by a Feedback() check, and each line must itself be
                    // answered "Y"; the four lines end at +0000750, as the memory run does.
                    Assert.Equal("Y", smd210.Feedback());
                    Assert.Equal("Y", smd210.sendReceiveWait(line[0], new[] { line[1] }));
                }
                Assert.Equal("+0000750", smd210.ActualPosition);
                // The drive does not answer B, so sendReceiveWait returns null instead of
                // throwing.
                Assert.Null(smd210.sendReceiveWait("B", new[] { "2" }));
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
