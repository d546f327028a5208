// Stand-in for the NGC3 ion-gauge controller (not the device): answers the text protocol that 002's SMD3API.NGC3
// speaks (9600 8N1, CRLF) from its state. "*S0" gets the five-line status (controller flags and relays, the
// records of IG1, Pirani 1, Pirani 2 and IG2, the bake temperature); action commands are obeyed in remote mode
// only and answered with silence, as the device does.
using System.Globalization;
using System.IO.Ports;

namespace Devices
{
    public class Ngc3Device : Device
    {
        private bool remote, ig2Selected, bake;
        private int relays;
        private readonly bool[] igOn = new bool[2];
        private readonly double[] pressures = { 1.0e-9, 1.0e-3, 1.0e-3, 2.0e-9 }; // IG1, Pirani 1, Pirani 2, IG2, in Torr

        public Ngc3Device() : base(9600, 8, Parity.None, StopBits.One, "\r\n") { }

        public override string[] Answer(string request)
        {
            string command = request.Trim();
            if (command == "*S0")
                return new[] { Prefix() + Record('I', '1', 0), Record('P', '2', 1), Record('P', '3', 2), Record('I', '5', 3), (bake ? " 150C" : " 25C") };
            if (command == "*P0")
                return new[] { Prefix() + Record('I', ig2Selected ? '5' : '1', ig2Selected ? 3 : 0) };
            if (command == "*C0" || command == "*R0")
                remote = command == "*C0";
            else if (remote && command.Length >= 3 && command[0] == '*')
            {
                char c = command.Length > 3 ? command[3] : ' ';
                switch (command.Substring(1, 2))
                {
                    case "j0": ig2Selected = c == '2'; break;
                    case "i0": igOn[ig2Selected ? 1 : 0] = true; igOn[ig2Selected ? 0 : 1] = false; break;
                    case "o0": igOn[ig2Selected ? 1 : 0] = false; break;
                    case "b0": bake = c == '1'; break;
                    case "O0": relays |= 1 << (c - 'A'); break;
                    case "I0": relays &= ~(1 << (c - 'A')); break;
                }
            }
            return new string[0];
        }

        // controller status (0x10 remote, 0x40 IG2 selected), errors and relays, one character each after 0x20/0x30
        private string Prefix() => new string(new[] { (char)(0x20 | (remote ? 0x10 : 0) | (ig2Selected ? 0x40 : 0)), '0', (char)(0x30 | relays), '0' });

        // G, type, number, status (0x01 operating, 0x04 controlling bakeout), error, pressure, unit
        private string Record(char type, char number, int index)
        {
            int ig = index == 0 ? 0 : index == 3 ? 1 : -1;
            bool operating = ig < 0 || igOn[ig];
            bool selected = ig == (ig2Selected ? 1 : 0);
            char status = (char)(0x40 | (operating ? 0x01 : 0) | (bake && selected ? 0x04 : 0));
            return "G" + type + number + status + "@" + (operating ? pressures[index] : 0).ToString("0.00E+00", CultureInfo.InvariantCulture) + ",T0";
        }
    }
}
