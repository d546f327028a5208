/*
 * Talks to a gauge controller over a serial line using short text commands that begin with an
 * asterisk. It parses the five-line status report into gauge records, relay and error flags and a
 * bake temperature. Connect(string) chooses the port from a resource string, then SerialConnect
 * opens it at fixed settings and requests a status report as a handshake, which also sets State to
 * Connected. Every command goes through Write, which uses the shared stopwatch to keep at least
 * 200 ms between a command and the next write; status requests do not restart that timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.IO.Ports;
using System.Threading;
using System.ComponentModel;
using System.Globalization;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;

namespace SMD3API
{
    public class NGC3
    {
        public enum ConectionType
        {
            [Description("USB Port")]
            USB,
            [Description("COM Port")]
            COM
        }

        public enum Protocol
        {
            [Description("Text")]
            Text,
            [Description("MODBUS")]
            MODBUS
        }

        /// <summary>
        /// One parsed gauge line from the status report; Type, Gauge and Units hold the reply's
        /// character code as their enum value.
        /// </summary>
        public struct GaugeRecord
        {
            public GaugeType Type;
            public Gauge Gauge;
            public GaugeStatus Status;
            public GaugeError Error;
            public double Pressure;
            public Units Units;
        }

        /// <summary>
        /// The whole status report: flags from the first line, four gauge records in reply order
        /// and the temperature from the fifth line.
        /// </summary>
        public struct StatusReport
        {
            public States Status;
            public Errors Error;
            public Relays Relays;
            public GaugeRecord[] Gauges;
            public double BakeTemperature;
        };

        /// <summary>
        /// Set to Connected by each successful GetStatusReport; no member here sets the other
        /// states.
        /// </summary>
        public FsmState State;

        protected SerialPort _serialPort;
        /// <summary>
        /// Times the gap since the last non-status command, so Write can enforce a 200 ms spacing.
        /// </summary>
        protected Stopwatch stopWatch;

        protected bool _emulationMode;

        protected ConectionType _conection;

        protected Protocol _protocol;

        public NGC3()
        {
            _serialPort = new SerialPort();
            stopWatch = new Stopwatch();
            BuildRegex();
        }

        /// <summary>
        /// Uses the caller's port object; its line settings are still overwritten by SerialConnect.
        /// </summary>
        public NGC3(SerialPort serialPort)
        {
            _serialPort = serialPort;
            stopWatch = new Stopwatch();
            BuildRegex();
        }

        /// <summary>
        /// The pattern index is the case number in Connect(string). Only indices 0, 1, 6 and 7 have
        /// cases, so a resource that matches only the MODBUS or NET patterns returns false.
        /// </summary>
        private void BuildRegex()
        {
            resourceStrings.Add(new Regex(@"^COM$", RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^COM[0-9]+\sTEXT$", RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^COM[0-9]+\sMODBUS$", RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^NET$", RegexOptions.IgnoreCase));
            // NET, a dotted four-part address with each part 0 to 255, a number and TEXT; the next
            // pattern is the same ending in MODBUS.
            resourceStrings.Add(new Regex(@"^NET\s\b(?:(?:2(?:[0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9])\.){3}(?:(?:2([0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9]))\b\s[0-9]+\sTEXT$", RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^NET\s\b(?:(?:2(?:[0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9])\.){3}(?:(?:2([0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9]))\b\s[0-9]+\sMODBUS$", RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^USB$", RegexOptions.IgnoreCase));
            // USB plus two alphanumeric words used as the vendor and product ids for
            // FindUSBThroughID, then TEXT.
            resourceStrings.Add(new Regex(@"^USB\s[a-zA-Z0-9]+\s[a-zA-Z0-9]+\s+TEXT$", RegexOptions.IgnoreCase));
        }

        public bool PortIsOpen
        {
            get
            {
                return _serialPort.IsOpen;
            }
        }

        public string PortName
        {
            get
            {
                return _serialPort.PortName;
            }
        }

        public int PortBaud
        {
            get
            {
                return _serialPort.BaudRate;
            }
        }

        /// <summary>
        /// Only flags emulation mode; no port is opened.
        /// </summary>
        public virtual void Connect()
        {
            _emulationMode = true;
        }

        protected List<Regex> resourceStrings = new List<Regex>();

        /// <summary>
        /// Returns true as soon as any case connects, and false when nothing matches or every
        /// attempt fails.
        /// </summary>
        public virtual bool Connect(string resource)
        {
            String[] searchStrs = resource.Split(' ');
            String[] ports = new string[0];
            for (int i = 0; i < resourceStrings.Count; i++)
            {
                if (resourceStrings[i].IsMatch(resource))
                {
                    switch (i)
                    {
                        case 0:
                            _conection = ConectionType.COM;
                            // Tries each system port in turn; a port that fails the handshake is
                            // closed and the next one is tried.
                            ports = SerialPort.GetPortNames();
                            for (int j = 0; j < ports.Length; j++)
                            {
                                try
                                {
                                    _serialPort.PortName = ports[j];
                                    SerialConnect();
                                    return true;
                                }
                                catch(System.UnauthorizedAccessException)
                                {
                                    Console.WriteLine("Already Connected");
                                    continue;
                                }
                                catch(System.Exception)
                                {
                                    _serialPort.Close();
                                    _serialPort.Dispose();
                                    Console.WriteLine("Error");
                                    continue;
                                }
                                
                            }
                            break;
                        case 1:
                            _conection = ConectionType.COM;
                            try
                            {
                                _serialPort.Close();//a port still open from a lost connection cannot be renamed
                                // For "COM5 TEXT" the port name is "COM5".
                                _serialPort.PortName = searchStrs[0];
                                SerialConnect();
                                return true;
                            }
                            catch(System.UnauthorizedAccessException)
                            {
                                Console.WriteLine("Already Connected");
                                return false;
                            }
                            catch(System.Exception)
                            {
                                _serialPort.Close();
                                _serialPort.Dispose();
                                Console.WriteLine("Error");
                                return false;
                            }
                        // The bare USB string is handled the same way as bare COM, by scanning
                        // every serial port.
                        case 6:
                            _conection = ConectionType.COM;
                            ports = SerialPort.GetPortNames();
                            for (int j = 0; j < ports.Length; j++)
                            {
                                try
                                {
                                    _serialPort.PortName = ports[j];
                                    SerialConnect();
                                    return true;
                                }
                                catch(System.UnauthorizedAccessException)
                                {
                                    Console.WriteLine("Already Connected");
                                    continue;
                                }
                                catch(System.Exception)
                                {
                                    _serialPort.Close();
                                    _serialPort.Dispose();
                                    Console.WriteLine("Error");
                                    continue;
                                }
                            }
                            break;
                        case 7:
                            //Find USB Port
                            _conection = ConectionType.COM;
                            ports = SerialPort.GetPortNames();

                            // Only names that appear both in the registry for the given ids and
                            // among the current serial ports are tried. The first such port
                            // decides the result: any failure there returns false without trying
                            // further matches.
                            foreach (string name in FindUSBThroughID(searchStrs[1], searchStrs[2]))
                            {
                                for (int j = 0; j < ports.Length; j++)
                                {
                                    if (name == ports[j])
                                    {
                                        try
                                        {
                                            _serialPort.PortName = ports[j];
                                            SerialConnect();
                                            return true;
                                        }
                                        catch(System.UnauthorizedAccessException)
                                        {
                                            Console.WriteLine("Already Connected");
                                            return false;
                                        }
                                        catch(System.TimeoutException)
                                        {
                                            _serialPort.Close();
                                            _serialPort.Dispose();
                                            Console.WriteLine("Error");
                                            return false;
                                        }
                                        catch(System.Exception)
                                        {
                                            _serialPort.Close();
                                            _serialPort.Dispose();
                                            Console.WriteLine("Error");
                                            return false;
                                        }
                                    }
                                }
                            }

                            break;
                    }
                }
            }
            return false;
        }

        void SerialConnect()
        {

            // Fixed settings are set before Open: 9600 baud, Windows-1252 text, CRLF line ends and
            // a 1-second read timeout.
            _serialPort.BaudRate = 9600;
            _serialPort.Encoding = Encoding.GetEncoding(1252);
            _serialPort.NewLine = "\r\n";
            _serialPort.ReadTimeout = 1000;
            _serialPort.Open();
            try
            {
                // The status report doubles as the handshake. A timeout or a line that fails its
                // pattern throws, so Connect treats the port as failed; on success State becomes
                // Connected.
                GetStatusReport(true);
            }
            catch(TimeoutException e)
            {
                throw e;
            }
            // Drops anything left over from the handshake.
            _serialPort.DiscardInBuffer();
            _serialPort.DiscardOutBuffer();
        }

        /// <summary>
        /// Searches HKLM\SYSTEM\CurrentControlSet\Enum three levels deep for device keys whose name
        /// starts with VID_ and the vid, any one character, then PID_ and the pid. It collects the
        /// PortName value under each instance's Device Parameters key. For vid "1234" and pid
        /// "ABCD", a key named VID_1234&amp;PID_ABCD matches.
        /// </summary>
        public List<String> FindUSBThroughID(String VID, string PID)
        {
            Regex re = new Regex(String.Format("^VID_{0}.PID_{1}", VID, PID), RegexOptions.IgnoreCase);

            List<String> portNames = new List<string>();

            using (RegistryKey rk1 = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum"))
            {
                foreach (String s3 in rk1.GetSubKeyNames())
                {
                    using (RegistryKey rk2 = rk1.OpenSubKey(s3))
                    {
                        foreach (String s in rk2.GetSubKeyNames())
                        {
                            if (re.Match(s).Success)
                            {
                                using (RegistryKey rk3 = rk2.OpenSubKey(s))
                                {
                                    foreach (String s2 in rk3.GetSubKeyNames())
                                    {
                                        using (RegistryKey rkDevice = rk3.OpenSubKey(s2))
                                        using (RegistryKey rk4 = rkDevice.OpenSubKey("Device Parameters"))
                                        {
                                            // Instances without a Device Parameters key are
                                            // skipped.
                                            if (rk4 != null)
                                                portNames.Add((String)rk4.GetValue("PortName"));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return portNames;
        }
        /// <summary>
        /// Only COM connections are closed, and the port is not disposed, so the same object can be
        /// reopened by a later Connect.
        /// </summary>
        public void Disconnect()
        {
            switch (_conection)
            {
                case ConectionType.COM:
                    if (_serialPort.IsOpen)
                    {
                        _serialPort.Close();
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the poll command and returns the next reply line; a missing reply throws
        /// TimeoutException after the 1-second ReadTimeout.
        /// </summary>
        public string Poll()
        {
            Write("*P0");
            return _serialPort.ReadLine();
        }

        /// <summary>
        /// true sends *C0 and false sends *R0.
        /// </summary>
        public void SetRemote(bool b)
        {
            if (b)
                Write("*C0");
            else
                Write("*R0");
        }

        /// <summary>
        /// Only values above 1 are rejected. The number is sent plus one, so 0 sends "*j01" and 1
        /// sends "*j02".
        /// </summary>
        public void SelectIg(int num)
        {
            if (num > 1)
                throw new ArgumentOutOfRangeException("Specify IG 0 or 1");
            num += 1;
            Write("*j0" + num.ToString());
        }

        /// <summary>
        /// Selects the gauge first, then sends the start with 1 or 0 for the five flag; StartIg(1,
        /// true) writes "*j02" and then "*i01".
        /// </summary>
        public void StartIg(int num, bool five)
        {
            SelectIg(num);
            Write("*i0" + (five ? "1" : "0"));
        }

        public void StopIg()
        {
            Write("*o0");
        }

        public void SetBake(bool state)
        {
            Write("*b0" + (state ? "1" : "0"));
        }

        /// <summary>
        /// The relay is sent by its enum name: Relays.B on gives "*O0B" and off gives "*I0B".
        /// </summary>
        public void SetRelay(Relays relay, bool state)
        {
            if (state)
                Write("*O0" + relay.ToString());
            else
                Write("*I0" + relay.ToString());
        }

        /// <summary>
        /// Reads the status from the NGC
        /// </summary>
        /// <returns>structure of the data</returns>
        public StatusReport GetStatusReport(bool connecting = false)
        {
            String readResult = "";
            // One pattern per reply line, in order. The first line carries four extra status
            // characters before the gauge fields, the next three are plain gauge lines, and the
            // fifth is a temperature ending in C.
            string[] RegexString = { @"(.{4})G([IMP])([12345])(.{1})(.{1})([\s0-9Ee\+\.\-]+),([TMP]{1})0$",
                                      @"G([IMP])([12345])(.{1})(.{1})([\s0-9Ee\+\.\-]+),([TMP]{1})0$",
                                      @"G([IMP])([12345])(.{1})(.{1})([\s0-9Ee\+\.\-]+),([TMP]{1})0$",
                                      @"G([IMP])([12345])(.{1})(.{1})([\s0-9Ee\+\.\-]+),([TMP]{1})0$",
                                      @"\s*(\d+)C$"
                                    };
            StatusReport stat = new StatusReport()
            {
                Gauges = new GaugeRecord[4]
            };

            // The status request; Write does not restart the spacing timer for it.
            Write("*S0");

            for (int i = 0; i < 5; i++)
            {
                Regex re = new Regex(RegexString[i]);
                // Each ReadLine waits up to ReadTimeout, so a device that sends fewer than five
                // lines ends in TimeoutException.
                readResult = _serialPort.ReadLine();
                
                Match match = re.Match(readResult);
                if (match.Success)
                {
                    if (i < 4)
                    {
                        int offset = 0;
                        // On the first line the gauge groups start one later, because group 1
                        // holds the four status characters.
                        if (i == 0)
                        {
                            offset = 1;
                            // The masks keep only defined bits. A first character 'P' (0x50) gives
                            // 0x50 & 0xD0 = 0x50, which is RemoteMode with Ig2Selected. The second
                            // mask keeps bits 0x1, 0x2 and 0x8, and the third keeps relays A to D.
                            stat.Status = (States)(match.Groups[1].Value[0] & 0xD0);
                            stat.Error = (Errors)(match.Groups[1].Value[1] & 0xB);
                            stat.Relays = (Relays)(match.Groups[1].Value[2] & 0xF);
                        }
                        // Type takes the raw character, so 'I' becomes GaugeType.Ion.
                        // Convert.ToInt32 on the digit gives its character code, so '2' becomes
                        // 50, which is Gauge.Pirani1.
                        GaugeRecord gauge = new GaugeRecord()
                        {
                            Type = (GaugeType)match.Groups[1 + offset].Value[0],
                            Gauge = (Gauge)Convert.ToInt32(match.Groups[2 + offset].Value[0]),
                            Status = (GaugeStatus)(match.Groups[3 + offset].Value[0] & 0xFF),
                            Error = (GaugeError)(match.Groups[4 + offset].Value[0] & 0xBF),
                        };
                        String pressure = match.Groups[5 + offset].Value;

                        // A blank or all-space pressure field is stored as 0 instead of being
                        // parsed.
                        if (String.IsNullOrWhiteSpace(pressure))
                        {
                            gauge.Pressure = 0;
                        }
                        else
                        {
                            gauge.Pressure = Convert.ToDouble(pressure, CultureInfo.InvariantCulture);
                        }

                        gauge.Units = (Units)match.Groups[6 + offset].Value[0];

                        stat.Gauges[i] = gauge;
                    }
                    else
                    {
                        // Only digits are captured, so the current culture does not change the
                        // parsed temperature.
                        stat.BakeTemperature = Convert.ToDouble(match.Groups[1].Value);
                    }
                }
                else
                    throw new InvalidDataException();
            }
          
            // Reached only when all five lines matched their patterns.
            State = FsmState.Connected;
            return stat;
        }
        /// <summary>
        /// Blocks in 20 ms steps until 200 ms have passed since the last non-status command, then
        /// writes. A status request stops the timer without restarting it, so the write after it
        /// goes out at once. For example, a command at 0 ms and *S0 at 50 ms make the status
        /// request wait until about 200 ms, and a following command is not delayed.
        /// </summary>
        void Write(string msg)
        {
            while (stopWatch.IsRunning && stopWatch.ElapsedMilliseconds < 200)
            {
                Thread.Sleep(20);
            }
            stopWatch.Stop();
           
            _serialPort.WriteLine(msg);
            if (msg != "*S0")
            {
                stopWatch.Reset();
                stopWatch.Start();
            }
               
        }

        public enum FsmState
        {
            Stopped,
            Disconnected,
            Connected,
        }

        /// <summary>
        /// Flags value taken from the first status character. LocalMode and Ig1Selected are 0, so
        /// HasFlag with either is always true; only the 0x10 and 0x40 bits carry information.
        /// </summary>
        [Flags]
        public enum States : byte
        {
            LocalMode = 0x00,
            RemoteMode = 0x10,

            Ig1Selected = 0x00,
            Ig2Selected = 0x40,
            // names the core uses for the same bits
            IonGaugeOneSelect = Ig1Selected, IonGaugeTwoSelect = Ig2Selected
        }

        [Flags]
        public enum Errors : byte
        {
            GaugeError = 0x01,
            OverTemperature = 0x02,
            TemperatureWarning = 0x08
        }

        [Flags]
        public enum Relays
        {
            A = 0x01,
            B = 0x02,
            C = 0x04,
            D = 0x08
        }

        /// <summary>
        /// Values are the ASCII letters used in the reply, e.g. Ion is 'I' (73).
        /// </summary>
        public enum GaugeType
        {
            Ion = 'I',
            Pirani = 'P',
            Active = 'M',
            // names the core uses for the same types
            IonGauge = Ion, PiraniGauge = Pirani, CombinedGauge = Active
        }

        /// <summary>
        /// Values are the reply's digit characters, so Ig1 is '1' (49), matching the character-code
        /// conversion in GetStatusReport.
        /// </summary>
        public enum Gauge
        {
            Ig1 = '1',
            Pirani1 = '2',
            Pirani2 = '3',
            ActiveGauge = '4',
            Ig2 = '5',
            // names the core uses for the same gauges
            IonGauge = Ig1, IonGauge2 = Ig2, PiraniOne = Pirani1, PiraniTwo = Pirani2, WideRangeGauge = ActiveGauge
        }

        /// <summary>
        /// Bits taken from the gauge status character; the report keeps all eight bits.
        /// </summary>
        [Flags]
        public enum GaugeStatus
        {
            Operating = 0x01,
            ControllingBakout = 0x04,
            Degassing = 0x08,
            Filament2 = 0x20,
            IgDisconnected = 0x80,
            // names the core uses for the same bits
            ControllingBakeout = ControllingBakout, SecondaryFilamentInUse = Filament2, NotConnected = IgDisconnected
        }

        /// <summary>
        /// The report masks this character with 0xBF, so bit 0x40 is always cleared and every other
        /// bit is kept.
        /// </summary>
        [Flags]
        public enum GaugeError
        {
            OpenCircuit = 0x1,
            OverEmission = 0x2,
            UnderEmission = 0x4,
            OverPressure = 0x8,
            InterlockedOrWaitingAutostart = 0x10,
            ExternalInterlock = 0x20,
            FilamentOrLeads = 0x80,
            // names the core uses for the same bits
            EmissionLeadsError = FilamentOrLeads, PiraniInterlock = InterlockedOrWaitingAutostart
        }

        /// <summary>
        /// Unit letter at the end of each gauge line: T, P or M.
        /// </summary>
        public enum Units
        {
            Torr = 'T',
            Pascal = 'P',
            mBar = 'M'
        }
    }


}
