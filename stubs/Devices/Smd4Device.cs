// Stand-in for the SMD4 stepper-motor drive (not the device): answers the text protocol that 002's
// Valberio.Equipment.SMD4Api.SMD4 speaks (115200 8N1 or TCP, CRLF; "MNEMONIC[,arg]" answered by "SSSS,EEEE[,fields]",
// hex status and error words) from stored values. A started move is under way for one request and has reached
// its target by the next; a velocity move runs until a stop; an emergency stop leaves the EmergencyStop fault set
// until CLR, and moves are refused while a fault is set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;

namespace Devices
{
    public class Smd4Device : Device
    {
        // name minimum maximum factory-value [r = read only]; s as minimum = text
        private const string Table =
            "NAME s 0 SMD4|SER s 0 SMD4-00042 r|VER s 0 24064.17 r|MODE 0 6 1|UNITS 0 2 0|OVRSTEP 0 1 0|EXTEN 0 1 0|" +
            "IR 0 1.044 0.5|IH 0 1.044 0.2|IA 0 1.044 1|CRDEL 0 0.327 0.01|PDDEL 0 5 1|FW 0 2 0|TSEL 0 1 0|TMOT 0 0 25 r|" +
            "FSTART 1 700 10|ACC 1 15000 1000|FSTEP 1.0198 15000 1000|DEC 1 15000 1000|FSTOP 1 700 10|WAIT 0 2.7 0.1|" +
            "THIGH 0 15000 100|RES 8 256 256|L 0 1 0|LPE 0 1 0|LNE 0 1 0|LPP 0 1 0|LNP 0 1 0|LSM 0 1 0|TBAKE 50 200 100|" +
            "SDMODE 0 1 0|SDEDGE 0 1 0|SDINT 0 1 0|BOOST 0 1 0|BOOSTJ 0 1 0 r|JSMODE 0 1 0|JSEN 0 1 0|STERM 0 1 0|" +
            "STAD 0 1000 0|SMODE 0 1 0|SADDR 1 247 1|BAUD 9600 115200 115200|LINK 0 1 1 r|DHCP 0 1 0|IP s 0 127.0.0.1|" +
            "MASK s 0 255.255.255.0|GW s 0 127.0.0.1|MAC s 0 02-00-00-00-00-42 r|IDENT 0 1 0|ENCVER s 0 23100.02 r|" +
            "ENCSER s 0 ENC-0007 r|ENCSEL 0 2 0|ENCE 0 1 0|ENCDPC -1e9 1e9 1|ENCOFS -1e9 1e9 0|ENCOFSR -1e9 1e9 0|" +
            "ENCOFV -1e9 1e9 0|ENCOFVR -1e9 1e9 0|ENCFLIP 0 1 0|PQEN 0 1 0|PQP 0 1 0|PQQ 0 1 0|PQSWAP 0 1 0|PQSM 0 1 0|" +
            "MECH 0 0 0|DPS 1e-9 1e9 1|EPCB 0 2 0|EPCN 0 4294967295 0|EPCT 0 1e9 1|EPCG 0 1 0|ROMB 0 2 0|ROM1 -1e9 1e9 0|" +
            "ROM2 -1e9 1e9 0|ROMJ 0 1 0|MGB 0 2 0|MG1 -1e9 1e9 0|MG2 -1e9 1e9 0|NUDGE -1e9 1e9 10";

        private static readonly Dictionary<string, string[]> Params =
            Table.Split('|').Select(p => p.Split(' ')).ToDictionary(p => p[0]);

        private const int Standby = 0x20, BakeActive = 0x40, AtSpeed = 0x80, IdentActive = 0x10, MessagePending = 0x1000;
        private const int EmergencyStop = 0x20, ModeNormal = 1, ModeBake = 3, EncoderFlipChanged = 1;

        private Dictionary<string, string> values = Factory(), stored = Factory();
        private double position, relativeZero, target;
        private int velocity, errors, message, moveRequests;
        private bool baking;

        public Smd4Device() : base(115200, 8, Parity.None, StopBits.One, "\r\n") { }

        private static Dictionary<string, string> Factory() => Params.ToDictionary(p => p.Key, p => p.Value[3]);

        public override string[] Answer(string request)
        {
            if (moveRequests > 0 && --moveRequests == 0)
                position = target;
            // A velocity move advances the position by FSTEP/10 on each request, however much time
            // passes between requests, whereas a running drive's position advances with elapsed
            // time.
            position += velocity * Number(values["FSTEP"]) / 10; // a velocity move covers 100 ms per request

            int comma = request.IndexOf(',');
            string name = (comma < 0 ? request : request.Substring(0, comma)).Trim().ToUpperInvariant();
            string reply = Reply(name, comma < 0 ? null : request.Substring(comma + 1).Trim());
            int status = (moveRequests > 0 || velocity != 0 ? 0 : Standby) | (velocity != 0 ? AtSpeed : 0)
                | (baking ? BakeActive : 0) | (values["IDENT"] == "1" ? IdentActive : 0) | (message != 0 ? MessagePending : 0);
            return new[] { $"{status:X4},{errors:X4}" + (reply == null ? "" : "," + reply) };
        }

        private string Reply(string name, string arg)
        {
            switch (name)
            {
                case "IDN":
                    return "SMD4";
                case "ST":
                case "BOOT":
                case "ENCRSTZ":
                    return null;
                case "PABS":
                case "PREL":
                    if (arg != null)
                    {
                        if (name == "PABS" && (moveRequests > 0 || velocity != 0))
                            return "ERR -1 Stop Motor First"; // the relative counter is set while moving, as ZREL
                        if (!InRange(arg, -1e12, 1e12))
                            return "ERR -2 Value out of range";
                        if (name == "PABS")
                        {
                            relativeZero += Number(arg) - position; // the relative counter reads as before
                            position = Number(arg);
                        }
                        else
                            relativeZero = position - Number(arg);
                    }
                    return Format(name == "PABS" ? position : position - relativeZero);
                case "FREQ":
                    return Format(moveRequests > 0 ? Number(values["FSTEP"]) : Math.Abs(velocity) * Number(values["FSTEP"]));
                case "ENCRD": // not installed: flags, absolute position, speed, relative position
                    return "0,0,0,0";
                case "RUNA":
                case "RUNR":
                case "HOME":
                case "NUDGEP":
                case "NUDGEN":
                    if (Refused() is string refusal)
                        return refusal;
                    if ((name == "RUNA" || name == "RUNR") && (arg == null || !InRange(arg, -1e12, 1e12)))
                        return "ERR -2 Value out of range";
                    target = name == "RUNA" ? Number(arg) : name == "RUNR" ? position + Number(arg) : name == "HOME" ? 0
                        : position + (name == "NUDGEP" ? 1 : -1) * Number(values["NUDGE"]);
                    // Every move ends after the same two requests, whatever its distance, and
                    // ignores the ACC, FSTEP and DEC ramp settings, whereas a drive takes longer
                    // for a longer move.
                    moveRequests = 2;
                    return null;
                case "RUNV":
                    if (Refused() is string stopped)
                        return stopped;
                    velocity = arg == "-" ? -1 : 1;
                    return null;
                case "BAKE":
                    if (values["MODE"] != ModeBake.ToString())
                        return "ERR -1 Not possible in mode";
                    baking = true;
                    return null;
                case "STOP":
                case "QSTOP":
                case "ESTOP":
                    if (moveRequests > 0)
                        target = position;
                    moveRequests = 0;
                    velocity = 0;
                    baking = false;
                    errors |= name == "ESTOP" ? EmergencyStop : 0;
                    return null;
                case "CLR":
                    errors = 0;
                    return null;
                case "ZABS":
                    position = relativeZero = 0;
                    return null;
                case "ZREL":
                    relativeZero = position;
                    return null;
                case "ENCFLIPA":
                    if (Refused() is string notNow)
                        return notNow;
                    values["ENCFLIP"] = values["ENCFLIP"] == "1" ? "0" : "1";
                    message = EncoderFlipChanged;
                    return null;
                case "MSG":
                    string pending = message.ToString(CultureInfo.InvariantCulture);
                    message = 0;
                    return pending;
                case "STORE":
                    stored = new Dictionary<string, string>(values);
                    return null;
                case "LOAD":
                    values = new Dictionary<string, string>(stored);
                    return null;
                case "RESET": // a restart: motion stops, faults clear, the stored settings come back
                    values = new Dictionary<string, string>(stored);
                    moveRequests = 0;
                    velocity = 0;
                    baking = false;
                    errors = 0;
                    return null;
                case "FACTORY":
                    values = Factory();
                    stored = Factory();
                    return null;
            }
            if (!Params.TryGetValue(name, out string[] param))
                return "ERR -3 Invalid mnemonic";
            if (arg != null)
            {
                if (param.Length > 4)
                    return "ERR -5 Read only";
                if (moveRequests > 0 || velocity != 0)
                    return "ERR -1 Stop Motor First";
                if (param[1] != "s" && !InRange(arg, Number(param[1]), Number(param[2]))
                    || name == "IA" && Number(arg) < Number(values["IR"]))
                    return "ERR -2 Value out of range"; // and the acceleration current no less than the run current
                if (name == "IR" && Number(arg) > Number(values["IA"]))
                    values["IA"] = arg; // a run current above the acceleration current raises the acceleration current to it
                values[name] = arg;
            }
            return values[name];
        }

        private string Refused() =>
            errors != 0 ? "ERR -1 Not possible with a fault" : values["MODE"] != ModeNormal.ToString() ? "ERR -1 Not possible in mode" : null;
    }
}
