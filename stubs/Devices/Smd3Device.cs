// Stand-in for the SMD3 stepper-motor drive (not the device): answers the text protocol that 002's SMD3API.SMD3
// speaks (115200 8N1, CRLF; "MNEMONIC[,arg]" answered by "SSSS,EEEE[,fields]", hex status and error words) from
// stored values. A move ends at its target by the next request; a velocity move runs until a stop.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace Devices
{
    public class Smd3Device : Device
    {
        // name minimum maximum factory-value [d = answers "user,real" | r = read only]
        private const string Table =
            "AMAX 0 4291534 100 d|DMAX 0 4291534 100 d|VSTART 0 15000 10 d|VMAX 1 15000 1000 d|VSTOP 1 15000 10 d|" +
            "THIGH 1 46875 100 d|IA 0 1.044 0.5|IH 0 1.044 0.2|IR 0 1.044 0.5|BAKET 0 200 100|" +
            "IHD 0 327 10|PDDEL 0 5570 10|TZW 0 2796 100|IDENT 0 1 0|AUTOJS 0 1 0|L 0 1 0|L- 0 1 0|L+ 0 1 0|EXTEN 0 1 0|" +
            "F 0 2 0|JSMODE 0 1 0|LP- 0 1 0|LP+ 0 1 0|LSM 0 1 0|MODE 0 5 0|TSEL 0 1 0|EDGE 0 1 0|INTERP 0 1 0|" +
            "RES 8 256 256|TMOT 0 0 25 r|FW 0 0 1.05 r|SER 0 0 12345-678 r";

        private static readonly Dictionary<string, string[]> Params =
            Table.Split('|').Select(p => p.Split(' ')).ToDictionary(p => p[0]);

        private static readonly string[] Modes = { "StepDir", "StepDirTrigg", "Remote", "Joystick", "Bake", "Home" };

        private const int MotorStandby = 0x40, BakeActive = 0x80, AtSpeed = 0x100, IdentActive = 0x10, EmergencyStop = 0x20;

        private Dictionary<string, string> values = Factory(), stored = Factory();
        private double position, relativeZero, target;
        private int velocity, errors;
        private bool moving, baking;

        public Smd3Device() : base(115200, 8, Parity.None, StopBits.One, "\r\n") { }

        private static Dictionary<string, string> Factory() => Params.ToDictionary(p => p.Key, p => p.Value[3]);

        public override string[] Answer(string request)
        {
            if (moving)
                position = target;
            moving = false;
            position += velocity * Number(values["VMAX"]) / 10; // a velocity move covers 100 ms per request

            string[] parts = request.Split(',');
            string reply = Reply(parts[0].Trim().ToUpperInvariant(), parts.Length > 1 && parts[1] != "" ? parts[1] : null);
            int status = (moving || velocity != 0 ? 0 : MotorStandby) | (velocity != 0 ? AtSpeed : 0)
                | (baking ? BakeActive : 0) | (values["IDENT"] == "1" ? IdentActive : 0);
            return new[] { $"{status:X4},{errors:X4}" + (reply == null ? "" : "," + reply) };
        }

        private string Reply(string name, string arg)
        {
            switch (name)
            {
                case "PACT":
                case "PREL":
                    if (arg != null && name == "PREL" && velocity != 0)
                        return "ERR -1 Stop Motor First";
                    if (arg != null && !InRange(arg, -8388608, 8388607))
                        return "ERR -2 Value out of range";
                    if (arg != null && name == "PACT")
                    {
                        relativeZero += Number(arg) - position; // the relative counter reads as before
                        position = Number(arg);
                    }
                    else if (arg != null)
                        relativeZero = position - Number(arg);
                    return Format(name == "PACT" ? position : position - relativeZero);
                case "VACT":
                    return Format(velocity * Number(values["VMAX"]));
                case "RUNA":
                case "RUNR":
                case "RUNH":
                case "RUNV":
                    if (Refused(name) is string refusal)
                        return refusal;
                    if (name == "RUNV")
                        velocity = arg == "-" ? -1 : 1;
                    else if (name != "RUNH" && (arg == null || !InRange(arg, -8388607, 8388607)))
                        return "ERR -2 Value out of range";
                    else
                    {
                        target = name == "RUNH" ? 0 : (name == "RUNR" ? position : 0) + Number(arg);
                        moving = true;
                    }
                    return null;
                case "RUNB":
                    baking = true;
                    return null;
                case "STOP":
                case "SSTOP":
                case "ESTOP":
                    velocity = 0;
                    baking = false;
                    errors |= name == "ESTOP" ? EmergencyStop : 0;
                    return null;
                case "CLR":
                    if (errors == 0)
                        return "ERR -5 Not allowed";
                    errors = 0;
                    return null;
                case "STORE":
                    stored = new Dictionary<string, string>(values);
                    return null;
                case "LOAD":
                case "LOADFD":
                    string mode = values["MODE"]; // the drive stays in the mode it is driven in
                    values = name == "LOAD" ? new Dictionary<string, string>(stored) : Factory();
                    values["MODE"] = mode;
                    return null;
                case "LP":
                    string negative = Reply("LP-", arg);
                    return negative.StartsWith("ERR") ? negative : Reply("LP+", arg);
            }
            if (!Params.TryGetValue(name, out string[] param))
                return "ERR -3 Invalid mnemonic";
            if (arg != null && (param.Length < 5 || param[4] != "r"))
            {
                if (velocity != 0)
                    return "ERR -1 Stop Motor First";
                if (!InRange(arg, Number(param[1]), Number(param[2])) || name == "RES" && !Res(arg))
                    return "ERR -2 Value out of range";
                values[name] = arg;
            }
            string value = values[name];
            if (name == "MODE")
                return value + "(" + Modes[int.Parse(value)] + ")";
            return arg == null && param.Length > 4 && param[4] == "d" ? value + "," + value : value;
        }

        // moves run in mode Remote (2); homing also in mode Home (5), the mode the program homes in
        private string Refused(string name) =>
            errors != 0 ? "ERR -7 Not possible when motor disabled"
            : values["MODE"] != "2" && !(name == "RUNH" && values["MODE"] == "5") ? "ERR -6 Not possible in mode" : null;

        private static bool Res(string arg) => new[] { "8", "16", "32", "64", "128", "256" }.Contains(arg);
    }
}
