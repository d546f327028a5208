// Stand-in for the SMD210 stepper-motor drive (not the device): answers the text protocol that 002's
// SMD210API.SMD210 speaks (9600 7O2, CR; mnemonic and arguments with no separator; raw reply lines) from its
// state. Moves end at once and are answered "Y"; "V<n>" reads a value; "P" starts and ends the entry of a
// program, whose lines, like "P" and "B<n>", get no answer; "Q" lists the program line by line as it was
// entered and ends with "Y", "E" runs it.
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;

namespace Devices
{
    public class Smd210Device : Device
    {
        private readonly List<string> program = new List<string>();
        private bool programming;
        private int position, outputs, motor = 1;

        public Smd210Device() : base(9600, 7, Parity.Odd, StopBits.Two, "\r") { }

        public override string[] Answer(string request)
        {
            string line = request.Trim();
            if (line == "P")
            {
                programming = !programming;
                if (programming)
                    program.Clear();
                return new string[0];
            }
            if (programming)
            {
                program.Add(line);
                return new string[0];
            }
            switch (line)
            {
                case "V": return new[] { "E2" };
                case "V1": return new[] { (position < 0 ? "-" : "+") + System.Math.Abs(position).ToString("D7") };
                case "V2": return new[] { outputs.ToString(CultureInfo.InvariantCulture) };
                case "V3": return new[] { "+25" };
                case "V4": return new[] { "2.10" };
                case "V5": return new[] { "Y", "0" };
                case "Q": return program.Concat(new[] { "Y" }).ToArray();
                case "E": program.ForEach(l => Run(l)); return new[] { "Y" };
            }
            return Run(line) ? new[] { "Y" } : new string[0];
        }

        // obeys one instruction; false for one the drive does not answer
        private bool Run(string line)
        {
            int.TryParse(line.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n);
            switch (line[0])
            {
                case 'G': case 'f': position = n; break;
                case '+': position += n; break;
                case '-': position -= n; break;
                case 'H': position = 0; break;
                case 'A': outputs |= 1 << n; break;
                case 'C': outputs &= ~(1 << n); break;
                case 'B': motor = n; return false;
                default: return "FEIKXhTZbDJjLMUWg".IndexOf(line[0]) >= 0;
            }
            return true;
        }
    }
}
