using Valberio.Lansatix.Core.Data;
using Xunit;
using static Valberio.Lansatix.Core.Data.SMD210CodeLine;

namespace ValberioLansatix.Tests
{
    // SMD210CodeLine as OpenSMD210Command makes it from a .txt ("G|1000") or .smp ("G1000") line and SaveSMD210Command
    // writes it back (Code|Arguments): it keeps the code and arguments read; an instruction picked in the editor sets
    // the mnemonic that is saved and sent, and clears the old arguments.
    public class Smd210CodeLineTests
    {
        [Theory]
        [InlineData(Instructions.MoveCCW, "-")]
        [InlineData(Instructions.Gountil, "g")]
        [InlineData(Instructions.Holdtime, "h")]
        [InlineData(Instructions.Comment, "")]
        public void KeepsWhatWasReadAndTakesThePickedInstructionsMnemonic(Instructions instruction, string code)
        {
            var line = new SMD210CodeLine(0, Instructions.Goto, "G", "1000");
            Assert.Equal("G|1000", line.Code + "|" + line.Arguments);
            line.Instruction = instruction;
            Assert.Equal(code + "|", line.Code + "|" + line.Arguments);
        }
    }
}
