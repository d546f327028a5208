/*
 * Drives an SMD4 over its text protocol through one serial port or one TCP socket. The constructor
 * binds every parameter and command object to sendReceive and opens nothing, so Connect must
 * succeed before any property or command is used; without a connection, sendReceive throws
 * InvalidOperationException. Connect opens the transport and checks the device with an IDN
 * handshake under a short read timeout, then raises the timeout. Every property getter and setter,
 * and every command, is a full round trip: ParameterClass or CommandClass calls sendReceive under
 * the lock, which writes one line, reads one line and stores its status and error words in
 * local_flags. A timeout or I/O failure closes the connection.
 */
using System;
using System.Threading.Tasks;//for start move async

using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Valberio.Equipment.SMD4Api
{
    /// <summary>
    /// SMD4 API - each parameter is a ParameterClass and each command a CommandClass, sent over a serial port
    /// or a TCP socket as a text line "MNEMONIC[,arguments]" CRLF; the device answers
    /// "SSSS,EEEE[,fields]" CRLF, SSSS and EEEE being its status and error words in hex.
    ///
    /// moves are started and not waited for (MoveAbsoluteAsync/MoveRelativeAsync); Standby in the status tells they have ended.
    /// </summary>
    public class SMD4
    {
        #region internal variables
        /// <summary>
        /// Used when the descriptor's TcpPortNumber is null.
        /// </summary>
        public const ushort DefaultTcpPort = 5000;
        /// <summary>
        /// Every serial port is opened at this rate. The device's BAUD parameter does not change
        /// how this class opens the port.
        /// </summary>
        protected const int SerialBaud = 115200;
        /// <summary>
        /// Read timeout in ms while probing, so a port or socket that never answers IDN fails after
        /// 0.5 s. This matters most when Connect scans every serial port.
        /// </summary>
        protected const int HandshakeTimeout = 500;
        /// <summary>
        /// Used in ms as the write timeout, as the bound on the TCP connect and as the read timeout
        /// once the handshake has passed.
        /// </summary>
        protected const int ReplyTimeout = 2000;

        /// <summary>
        /// At most one transport is set at a time, because Connect disconnects first. sendReceive
        /// tests _serialPort before _tcpClient.
        /// </summary>
        protected SerialPort _serialPort;
        protected TcpClient _tcpClient;
        /// <summary>
        /// The reader and the writer both wrap the one NetworkStream of _tcpClient.
        /// </summary>
        protected StreamReader _tcpReader;
        protected StreamWriter _tcpWriter;

        //command classes
        protected CommandClass clear, store, load, factoryReset, quickStop, emergencyStop, stop, startBake, startHome,
            moveAbsolute, moveRelative, moveVelocity, resetToBootloader, identity, flags;

        //query/response classes
        protected ParameterClass<string> productSerialNumber, deviceName;
        protected ParameterClass<FirmwareVersion> firmwareVersion;
        protected ParameterClass<Mode> mode;
        protected ParameterClass<MeasuementUnits> units;
        protected ParameterClass<bool> overrideUnitsWithStepsForProfile, useExternalEnable, limitsEnable, limitPositiveEnable, limitNegativeEnable,
            stepInterpolation, boostEnable, boostDisableJumperFitted, joystickEnable, serialTermination, ethernetLinkUp, dhcp, identify;
        protected ParameterClass<double> runCurrent, holdCurrent, accelerationCurrent, delayPerCurrentReductionStep, powerdownDelay,
            actualStepFrequency, actualPosition, relativePosition, startFrequency, acceleration, stepFrequency, deceleration, stopFrequency,
            zerowaitTime, transitionToMicrostep;
        protected ParameterClass<Freewheel> freewheel;
        protected ParameterClass<TemperatureSensorType> motorTemperatureSensorType;
        protected ParameterClass<int> motorTemperature, baudRate;
        protected ParameterClass<MicrostepResolution> resolution;
        protected ParameterClass<SignalPolarity> limitPositivePolarity, limitNegativePolarity;
        protected ParameterClass<LimitStopMode> limitsStopMode;
        protected ParameterClass<ushort> bakeTemperature;
        protected ParameterClass<StepDirectionMode> stepDirectionMode;
        protected ParameterClass<StepDirectionEdge> stepEdge;
        protected ParameterClass<JoystickMode> joystickMode;
        protected ParameterClass<uint> turnaroundDelay;
        protected ParameterClass<SerialMode> serialComsMode;
        protected ParameterClass<byte> slaveAddress;
        protected ParameterClass<IPAddress> ip, subnetMask, gateway;
        protected ParameterClass<PhysicalAddress> mac;

        /// <summary>
        /// Replaced by a new object on each valid reply, never changed in place. A reference taken
        /// earlier therefore keeps the words of its own reply.
        /// </summary>
        protected DeviceFlags local_flags = new DeviceFlags();

        /// <summary>
        /// Serialises each write-then-read pair and Disconnect, so that from several threads each
        /// reply line is read by the caller whose command produced it.
        /// </summary>
        private readonly object locker = new object();
        #endregion

        public SMD4()
        {
            #region constructor section
            // The command objects must exist before Connect, because Handshake calls identity.
            BuildProperties();
            BuildMethods();

            // These settings objects get the same callback, so their traffic shares the lock and
            // also updates local_flags.
            Encoder = new EncoderSettings(sendReceive);
            MotionControl = new MotionControlSettings(sendReceive);
            OutboundMessaging = new OutboundMessagingSettings(sendReceive);
            #endregion
        }

        #region localised scoping methods

        private void BuildProperties()
        {
            #region property section
            // Creating a delegate from the virtual sendReceive binds it to this instance's
            // override, so a derived class's sendReceive carries all parameter traffic.
            SendReceiveCallback s = sendReceive;

            productSerialNumber = Parameter.Text(s, "SER");
            // The qualified type name is needed because inside SMD4 the name FirmwareVersion
            // refers to the property of that name.
            firmwareVersion = new ParameterClass<FirmwareVersion>(s, "VER", SMD4Api.FirmwareVersion.Parse, x => x.ToString());
            deviceName = Parameter.Text(s, "NAME");
            mode = Parameter.Enum<Mode>(s, "MODE");
            units = Parameter.Enum<MeasuementUnits>(s, "UNITS");
            overrideUnitsWithStepsForProfile = Parameter.Bool(s, "OVRSTEP");
            useExternalEnable = Parameter.Bool(s, "EXTEN");
            // Write rejects values outside the bounds before sending. For example, RunCurrent =
            // 1.2 throws ArgumentOutOfRangeException and never reaches the device.
            runCurrent = Parameter.Double(s, "IR", 0, 1.044);
            holdCurrent = Parameter.Double(s, "IH", 0, 1.044);
            accelerationCurrent = Parameter.Double(s, "IA", 0, 1.044);
            delayPerCurrentReductionStep = Parameter.Double(s, "CRDEL", 0, 0.327);
            powerdownDelay = Parameter.Double(s, "PDDEL", 0, 5);
            freewheel = Parameter.Enum<Freewheel>(s, "FW");
            motorTemperatureSensorType = Parameter.Enum<TemperatureSensorType>(s, "TSEL");
            motorTemperature = Parameter.Integer<int>(s, "TMOT");
            // These frequency and motion parameters have no bounds, so any double is sent, and
            // only an ERR reply rejects it.
            actualStepFrequency = Parameter.Double(s, "FREQ");
            actualPosition = Parameter.Double(s, "PABS");
            relativePosition = Parameter.Double(s, "PREL");
            startFrequency = Parameter.Double(s, "FSTART");
            acceleration = Parameter.Double(s, "ACC");
            stepFrequency = Parameter.Double(s, "FSTEP");
            deceleration = Parameter.Double(s, "DEC");
            stopFrequency = Parameter.Double(s, "FSTOP");
            zerowaitTime = Parameter.Double(s, "WAIT", 0, 2.7);
            transitionToMicrostep = Parameter.Double(s, "THIGH");
            resolution = Parameter.Enum<MicrostepResolution>(s, "RES");
            limitsEnable = Parameter.Bool(s, "L");
            limitPositiveEnable = Parameter.Bool(s, "LPE");
            limitNegativeEnable = Parameter.Bool(s, "LNE");
            limitPositivePolarity = Parameter.Enum<SignalPolarity>(s, "LPP");
            limitNegativePolarity = Parameter.Enum<SignalPolarity>(s, "LNP");
            limitsStopMode = Parameter.Enum<LimitStopMode>(s, "LSM");
            // Integer<ushort> with bounds 50 to 200, so BakeTemperature = 40 throws before
            // sending.
            bakeTemperature = Parameter.Integer<ushort>(s, "TBAKE", 50, 200);
            stepDirectionMode = Parameter.Enum<StepDirectionMode>(s, "SDMODE");
            stepEdge = Parameter.Enum<StepDirectionEdge>(s, "SDEDGE");
            stepInterpolation = Parameter.Bool(s, "SDINT");
            boostEnable = Parameter.Bool(s, "BOOST");
            boostDisableJumperFitted = Parameter.Bool(s, "BOOSTJ");
            joystickMode = Parameter.Enum<JoystickMode>(s, "JSMODE");
            joystickEnable = Parameter.Bool(s, "JSEN");
            serialTermination = Parameter.Bool(s, "STERM");
            turnaroundDelay = Parameter.Integer<uint>(s, "STAD");
            serialComsMode = Parameter.Enum<SerialMode>(s, "SMODE");
            // A reply above 255 makes Convert.ChangeType throw OverflowException on read. A write
            // of 0 or 248 is refused by the bounds.
            slaveAddress = Parameter.Integer<byte>(s, "SADDR", 1, 247);
            // A custom converter, because the value is a plain int. Writing accepts only the rates
            // defined in BaudRateSMD4, while reading accepts any integer the device returns.
            baudRate = new ParameterClass<int>(s, "BAUD", x => int.Parse(x, CultureInfo.InvariantCulture),
                x => Enum.IsDefined(typeof(BaudRateSMD4), x) ? x.ToString(CultureInfo.InvariantCulture) : throw new ArgumentOutOfRangeException("BAUD", x, null));
            ethernetLinkUp = Parameter.Bool(s, "LINK");
            dhcp = Parameter.Bool(s, "DHCP");
            ip = Parameter.Address(s, "IP");
            subnetMask = Parameter.Address(s, "MASK");
            gateway = Parameter.Address(s, "GW");
            // Parameter.Mac replaces ':' with '-' before PhysicalAddress.Parse, so both separator
            // styles in a reply can be read.
            mac = Parameter.Mac(s, "MAC");
            identify = Parameter.Bool(s, "IDENT");
            #endregion
        }

        private void BuildMethods()
        {
            #region Methods section
            SendReceiveCallback s = sendReceive;

            identity = new CommandClass(s, "IDN");
            // ST only refreshes the header words. Its remaining fields are ignored by Flags().
            flags = new CommandClass(s, "ST");
            clear = new CommandClass(s, "CLR");
            store = new CommandClass(s, "STORE");
            load = new CommandClass(s, "LOAD");
            factoryReset = new CommandClass(s, "FACTORY");
            quickStop = new CommandClass(s, "QSTOP");
            emergencyStop = new CommandClass(s, "ESTOP");
            stop = new CommandClass(s, "STOP");
            startBake = new CommandClass(s, "BAKE");
            startHome = new CommandClass(s, "HOME");
            moveAbsolute = new CommandClass(s, "RUNA");
            moveRelative = new CommandClass(s, "RUNR");
            moveVelocity = new CommandClass(s, "RUNV");
            resetToBootloader = new CommandClass(s, "BOOT");
            #endregion
        }

        #endregion

        #region connection

        /// <summary>
        /// Any interface outside these three, including every serial kind, goes through the serial
        /// path.
        /// </summary>
        internal static bool IsSocketInterface(ComsInterface comsInterface)
        {
            return comsInterface == ComsInterface.Tcp || comsInterface == ComsInterface.Ethernet || comsInterface == ComsInterface.Linux;
        }

        /// <summary>
        /// The descriptor of the last Connect.
        /// </summary>
        public ConnectionDescriptor ConDescriptor { get; protected set; }

        public bool PortIsOpen => _serialPort?.IsOpen ?? false;

        /// <summary>
        /// TcpClient.Connected reflects the last socket operation, so a peer that has gone may
        /// still read true until the next exchange fails.
        /// </summary>
        public bool SocketIsOpen => _tcpClient?.Connected ?? false;

        public string PortName => _serialPort?.PortName;

        public ComsInterface ComInterface => ConDescriptor?.Interface ?? ComsInterface.USB;

        /// <summary>
        /// The protocol spoken: this API speaks the text protocol on every interface.
        /// </summary>
        public ComsProtocol GetProtocol()
        {
            // Returns Text whatever the descriptor's Protocol holds.
            return ComsProtocol.Text;
        }

        /// <summary>
        /// Opens the serial port the descriptor names (or, when it names none, the first port that answers as an SMD4),
        /// or the TCP socket to its address. Any earlier connection is closed first; false when no device answers.
        /// </summary>
        public bool Connect(ConnectionDescriptor descriptor)
        {
            // The old transport is released even when the new descriptor is null. In that case
            // ConDescriptor keeps the previous descriptor.
            Disconnect();
            if (descriptor == null)
                return false;
            // Set before any attempt, so ConDescriptor names the descriptor even when the
            // connection fails.
            ConDescriptor = descriptor;

            // A socket interface with no IpAddress returns false without trying.
            if (IsSocketInterface(descriptor.Interface))
                return descriptor.IpAddress != null && TcpConnect(descriptor.IpAddress, descriptor.TcpPortNumber ?? DefaultTcpPort);

            // A named port is tried alone, with no fallback to scanning the other ports when it
            // fails.
            if (!string.IsNullOrEmpty(descriptor.PortName))
                return SerialConnect(descriptor.PortName);
            // The ports are tried in the order GetPortNames returns them, and the first one whose
            // IDN answer is "SMD4" is kept. SerialConnect closes each port that fails before the
            // next one is opened.
            foreach (string port in SerialPort.GetPortNames())
            {
                if (SerialConnect(port))
                    return true;
            }
            return false;
        }

        private bool SerialConnect(string portName)
        {
            // 8 data bits, no parity, one stop bit and no handshaking. NewLine is CRLF to match
            // the device's line ends for both WriteLine and ReadLine.
            _serialPort = new SerialPort(portName, SerialBaud, Parity.None, 8, StopBits.One)
            {
                Handshake = System.IO.Ports.Handshake.None,
                NewLine = "\r\n",
                ReadTimeout = HandshakeTimeout,
                WriteTimeout = ReplyTimeout
            };
            try
            {
                _serialPort.Open();
                // Drops any bytes that arrived before IDN, so the first line read is the answer to
                // IDN.
                _serialPort.DiscardInBuffer();
                if (Handshake())
                {
                    // Raised only after a good handshake, so ordinary commands get 2 s to answer.
                    _serialPort.ReadTimeout = ReplyTimeout;
                    return true;
                }
            }
            catch (Exception e)
            {
                // Failures such as a busy port, a timeout or an ERR reply to IDN are logged and
                // turned into false. Connect never throws for them.
                Console.WriteLine($"SMD4 {portName}: {e.Message}");
            }
            // Also runs when Handshake answers false for another device, releasing the port for
            // the next candidate. _serialPort may already be null if sendReceive disconnected,
            // which Disconnect tolerates.
            Disconnect();
            return false;
        }

        private bool TcpConnect(IPAddress address, ushort port)
        {
            // Created for the address's family, so an IPv6 address connects as well as an IPv4
            // one.
            _tcpClient = new TcpClient(address.AddressFamily);
            try
            {
                // Wait bounds the connect at 2 s, and a timeout yields false. A refused connect
                // faults the task, and Wait then throws an AggregateException; that is why the log
                // line uses GetBaseException.
                if (_tcpClient.ConnectAsync(address, port).Wait(ReplyTimeout) && _tcpClient.Connected)
                {
                    NetworkStream stream = _tcpClient.GetStream();
                    stream.ReadTimeout = HandshakeTimeout;
                    stream.WriteTimeout = ReplyTimeout;
                    _tcpReader = new StreamReader(stream, System.Text.Encoding.ASCII);
                    // AutoFlush sends each command at once. Otherwise it would stay buffered and
                    // the following ReadLine would time out.
                    _tcpWriter = new StreamWriter(stream, System.Text.Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    if (Handshake())
                    {
                        // Raised only after a good handshake, as on the serial path.
                        stream.ReadTimeout = ReplyTimeout;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"SMD4 {address}:{port}: {e.GetBaseException().Message}");
            }
            Disconnect();
            return false;
        }

        /// <summary>
        /// The device answers IDN with its type.
        /// </summary>
        private bool Handshake()
        {
            // CheckReply turns an ERR answer into an exception, which the connect methods catch.
            string[] reply = identity.Execute();
            // The first field after the status and error words must be exactly "SMD4".
            return reply.Length > 0 && reply[0] == "SMD4";
        }

        /// <summary>
        /// Closes the serial port or socket; the instance can connect again.
        /// </summary>
        public void Disconnect()
        {
            // The lock is re-entrant, so sendReceive can call Disconnect from inside its own lock.
            lock (locker)
            {
                _serialPort?.Dispose();
                _serialPort = null;
                _tcpReader?.Dispose();
                // The writer is only dropped. Disposing the reader closes the NetworkStream both
                // of them share.
                _tcpWriter = null;
                _tcpReader = null;
                _tcpClient?.Close();
                _tcpClient = null;
            }
        }

        /// <summary>
        /// Sends a command and reads the reply line; the status and error words become Local_Flags and the
        /// remaining fields are returned. A transport failure closes the connection (PortIsOpen/SocketIsOpen turn false).
        /// </summary>
        protected virtual string[] sendReceive(string mnemonic, params string[] arguments)
        {
            #region send and receive function
            // For example, ("RUNA", "12.5") becomes "RUNA,12.5" and ("IR") becomes "IR". Arguments
            // are not escaped, so a comma inside one would split it; Parameter.Text refuses commas
            // for that reason.
            string command = arguments.Length == 0 ? mnemonic : mnemonic + "," + string.Join(",", arguments);
            string line;
            // The lock covers both the write and the read, so concurrent callers cannot take each
            // other's replies.
            lock (locker)
            {
                try
                {
                    if (_serialPort != null)
                    {
                        _serialPort.WriteLine(command);
                        // Blocks until CRLF arrives or the read timeout passes, which throws
                        // TimeoutException.
                        line = _serialPort.ReadLine();
                    }
                    else if (_tcpClient != null)
                    {
                        _tcpWriter.WriteLine(command);
                        // A null line means the peer closed the stream. It becomes an IOException
                        // so that it is handled like the other transport failures.
                        line = _tcpReader.ReadLine() ?? throw new IOException("connection closed");
                    }
                    else
                        throw new InvalidOperationException("SMD4 not connected");
                }
                catch (Exception e) when (e is IOException || e is TimeoutException || e is SocketException)
                {
                    // Closing after a failure means a late reply cannot be read as the answer to a
                    // later command. The "not connected" InvalidOperationException is not caught
                    // here and leaves the state as it is.
                    Disconnect();
                    throw;
                }
            }

            // For example, "0020,0000,SMD4" gives status 0x20 (Standby), error 0 and the fields
            // ["SMD4"]. Trim removes stray whitespace around the line.
            string[] rxCombined = line.Trim().Split(',');
            // A malformed header throws InvalidDataException but keeps the connection. Non-hex
            // characters in a 4-character word make Convert.ToUInt16 throw FormatException.
            if (rxCombined.Length < 2 || rxCombined[0].Length != 4 || rxCombined[1].Length != 4)
                throw new InvalidDataException(line);
            // Updated even for ERR replies, because ERR comes after the header. For example,
            // "0000,0040,ERR -2" stores ConfigFault and returns ["ERR -2"], which CheckReply then
            // throws as InvalidDataException.
            local_flags = new DeviceFlags
            {
                Status = (DeviceStatusFlag)Convert.ToUInt16(rxCombined[0], 16),
                Error = (DeviceErrorFlag)Convert.ToUInt16(rxCombined[1], 16)
            };

            // A bare acknowledgement "0000,0000" returns an empty array. Read rejects that, while
            // Execute accepts it.
            string[] returnString = new string[rxCombined.Length - 2];
            Array.Copy(rxCombined, 2, returnString, 0, returnString.Length);
            return returnString;
            #endregion
        }

        #endregion

        #region properties

        public EncoderSettings Encoder { get; }

        public MotionControlSettings MotionControl { get; }

        public OutboundMessagingSettings OutboundMessaging { get; }

        /// <summary>
        /// The device's address; setting it changes the device's network setting.
        /// </summary>
        public IPAddress IP
        {
            // Each getter is a device query and each setter a write that must be echoed back, so a
            // transport failure, an ERR reply or a DataMissmatchException comes out of the
            // property itself.
            get { return ip.Read(); }
            set { ip.Write(value); }
        }

        public string ProductSerialNumber => productSerialNumber.Read();

        public FirmwareVersion FirmwareVersion => firmwareVersion.Read();

        public string DeviceName
        {
            get { return deviceName.Read(); }
            set { deviceName.Write(value); }
        }

        public Mode Mode
        {
            get { return mode.Read(); }
            // Parameter.Enum throws ArgumentOutOfRangeException for a Mode value that is not
            // defined, before sending.
            set { mode.Write(value); }
        }

        public MeasuementUnits Units
        {
            get { return units.Read(); }
            set { units.Write(value); }
        }

        public bool OverrideUnitsWithStepsForProfile
        {
            get { return overrideUnitsWithStepsForProfile.Read(); }
            set { overrideUnitsWithStepsForProfile.Write(value); }
        }

        public bool UseExternalEnable
        {
            get { return useExternalEnable.Read(); }
            set { useExternalEnable.Write(value); }
        }

        /// <summary>
        /// Run current in amps (0 to 1.044), not above the acceleration current.
        /// </summary>
        public double RunCurrent
        {
            get { return runCurrent.Read(); }
            set { runCurrent.Write(value); }
        }

        /// <summary>
        /// Hold current in amps (0 to 1.044).
        /// </summary>
        public double HoldCurrent
        {
            get { return holdCurrent.Read(); }
            set { holdCurrent.Write(value); }
        }

        /// <summary>
        /// Acceleration current in amps (0 to 1.044).
        /// </summary>
        public double AccelerationCurrent
        {
            get { return accelerationCurrent.Read(); }
            set { accelerationCurrent.Write(value); }
        }

        /// <summary>
        /// Delay per current reduction step in seconds (0 to 0.327).
        /// </summary>
        public double DelayPerCurrentReductionStep
        {
            get { return delayPerCurrentReductionStep.Read(); }
            set { delayPerCurrentReductionStep.Write(value); }
        }

        /// <summary>
        /// Power-down delay in seconds (0 to 5).
        /// </summary>
        public double PowerdownDelay
        {
            get { return powerdownDelay.Read(); }
            set { powerdownDelay.Write(value); }
        }

        public Freewheel Freewheel
        {
            get { return freewheel.Read(); }
            set { freewheel.Write(value); }
        }

        public TemperatureSensorType MotorTemperatureSensorType
        {
            get { return motorTemperatureSensorType.Read(); }
            set { motorTemperatureSensorType.Write(value); }
        }

        /// <summary>
        /// Motor temperature in °C.
        /// </summary>
        public int MotorTemperature => motorTemperature.Read();

        public double ActualStepFrequency => actualStepFrequency.Read();

        public double ActualPosition
        {
            get { return actualPosition.Read(); }
            set { actualPosition.Write(value); }
        }

        public double RelativePosition
        {
            get { return relativePosition.Read(); }
            set { relativePosition.Write(value); }
        }

        public double StartFrequency
        {
            get { return startFrequency.Read(); }
            set { startFrequency.Write(value); }
        }

        public double Acceleration
        {
            get { return acceleration.Read(); }
            set { acceleration.Write(value); }
        }

        public double StepFrequency
        {
            get { return stepFrequency.Read(); }
            set { stepFrequency.Write(value); }
        }

        public double Deceleration
        {
            get { return deceleration.Read(); }
            set { deceleration.Write(value); }
        }

        public double StopFrequency
        {
            get { return stopFrequency.Read(); }
            set { stopFrequency.Write(value); }
        }

        /// <summary>
        /// Wait time at zero speed in seconds (0 to 2.7).
        /// </summary>
        public double ZerowaitTime
        {
            get { return zerowaitTime.Read(); }
            set { zerowaitTime.Write(value); }
        }

        public double TransitionToMicrostep
        {
            get { return transitionToMicrostep.Read(); }
            set { transitionToMicrostep.Write(value); }
        }

        public MicrostepResolution Resolution
        {
            // Sent as the microstep count itself. For example, _32 is written as "RES,32".
            get { return resolution.Read(); }
            set { resolution.Write(value); }
        }

        public bool LimitsEnable
        {
            get { return limitsEnable.Read(); }
            set { limitsEnable.Write(value); }
        }

        public bool LimitPositiveEnable
        {
            get { return limitPositiveEnable.Read(); }
            set { limitPositiveEnable.Write(value); }
        }

        public bool LimitNegativeEnable
        {
            get { return limitNegativeEnable.Read(); }
            set { limitNegativeEnable.Write(value); }
        }

        public SignalPolarity LimitPositivePolarity
        {
            get { return limitPositivePolarity.Read(); }
            set { limitPositivePolarity.Write(value); }
        }

        public SignalPolarity LimitNegativePolarity
        {
            get { return limitNegativePolarity.Read(); }
            set { limitNegativePolarity.Write(value); }
        }

        public LimitStopMode LimitsStopMode
        {
            get { return limitsStopMode.Read(); }
            set { limitsStopMode.Write(value); }
        }

        /// <summary>
        /// Bake setpoint in °C (50 to 200).
        /// </summary>
        public ushort BakeTemperature
        {
            get { return bakeTemperature.Read(); }
            set { bakeTemperature.Write(value); }
        }

        public StepDirectionMode StepDirectionMode
        {
            get { return stepDirectionMode.Read(); }
            set { stepDirectionMode.Write(value); }
        }

        public StepDirectionEdge StepEdge
        {
            get { return stepEdge.Read(); }
            set { stepEdge.Write(value); }
        }

        public bool StepInterpolation
        {
            get { return stepInterpolation.Read(); }
            set { stepInterpolation.Write(value); }
        }

        public bool BoostEnable
        {
            get { return boostEnable.Read(); }
            set { boostEnable.Write(value); }
        }

        public bool BoostDisableJumperFitted => boostDisableJumperFitted.Read();

        public JoystickMode JoystickMode
        {
            get { return joystickMode.Read(); }
            set { joystickMode.Write(value); }
        }

        public bool JoystickEnable
        {
            get { return joystickEnable.Read(); }
            set { joystickEnable.Write(value); }
        }

        /// <summary>
        /// 120 Ω termination of the serial line.
        /// </summary>
        public bool SerialTermination
        {
            get { return serialTermination.Read(); }
            set { serialTermination.Write(value); }
        }

        /// <summary>
        /// Serial turnaround delay in ms.
        /// </summary>
        public uint TurnaroundDelay
        {
            get { return turnaroundDelay.Read(); }
            set { turnaroundDelay.Write(value); }
        }

        public SerialMode SerialComsMode
        {
            get { return serialComsMode.Read(); }
            set { serialComsMode.Write(value); }
        }

        /// <summary>
        /// Serial slave address (1 to 247).
        /// </summary>
        public byte SlaveAddress
        {
            get { return slaveAddress.Read(); }
            set { slaveAddress.Write(value); }
        }

        /// <summary>
        /// Baud rate of the serial line, one of BaudRateSMD4.
        /// </summary>
        public int BaudRate
        {
            get { return baudRate.Read(); }
            // Setting a rate outside BaudRateSMD4 throws before sending. The serial port here
            // stays at SerialBaud.
            set { baudRate.Write(value); }
        }

        public bool EthernetLinkUp => ethernetLinkUp.Read();

        public bool DHCP
        {
            get { return dhcp.Read(); }
            set { dhcp.Write(value); }
        }

        public IPAddress SubnetMask
        {
            get { return subnetMask.Read(); }
            set { subnetMask.Write(value); }
        }

        public IPAddress Gateway
        {
            get { return gateway.Read(); }
            set { gateway.Write(value); }
        }

        public PhysicalAddress MAC => mac.Read();

        /// <summary>
        /// Identification LED on/off.
        /// </summary>
        public bool Identify
        {
            get { return identify.Read(); }
            set { identify.Write(value); }
        }

        /// <summary>
        /// Queries the device's status and error words.
        /// </summary>
        public DeviceFlags Flags()
        {
            // Returns local_flags as set by this ST exchange's header. Local_Flags returns the
            // same object until the next exchange.
            flags.Execute();
            return local_flags;
        }

        /// <summary>
        /// The status and error words of the last reply, without asking the device.
        /// </summary>
        public DeviceFlags Local_Flags => local_flags;

        #endregion

        #region commands and queries

        /// <summary>
        /// Clears the errors.
        /// </summary>
        public void Clear() => clear.Execute();

        /// <summary>
        /// Stores the settings to flash.
        /// </summary>
        public void Store() => store.Execute();

        /// <summary>
        /// Loads the stored settings into working memory.
        /// </summary>
        public void Load() => load.Execute();

        /// <summary>
        /// Loads the factory settings and stores them to flash.
        /// </summary>
        public void FactoryReset() => factoryReset.Execute();

        /// <summary>
        /// Stops within 1 s.
        /// </summary>
        public void QuickStop() => quickStop.Execute();

        /// <summary>
        /// Stops and disables at once, ignoring the deceleration.
        /// </summary>
        public void EmergencyStop() => emergencyStop.Execute();

        /// <summary>
        /// Stops the motion (with the deceleration) and ends a bake.
        /// </summary>
        public void Stop() => stop.Execute();

        /// <summary>
        /// Starts a bake (Bake mode).
        /// </summary>
        public void StartBake() => startBake.Execute();

        /// <summary>
        /// Positive sends "HOME,0" and Negative "HOME,1".
        /// </summary>
        public void StartHome(Direction direction) => startHome.Execute(((int)direction).ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Starts a move to an absolute position (user units) and returns; Standby tells when it has ended.
        /// </summary>
        public Task MoveAbsoluteAsync(double value)
        {
            // The "R" format with the invariant culture sends a round-trippable number with '.' as
            // the separator. The call waits only for the device's acknowledgement and returns an
            // already completed task, so any exception is thrown to the caller directly rather
            // than through the task.
            moveAbsolute.Execute(value.ToString("R", CultureInfo.InvariantCulture));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Starts a move by a displacement (user units) and returns; Standby tells when it has ended.
        /// </summary>
        public Task MoveRelativeAsync(double value)
        {
            // Same pattern as MoveAbsoluteAsync, with RUNR and the displacement.
            moveRelative.Execute(value.ToString("R", CultureInfo.InvariantCulture));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Moves on at the step frequency, clockwise (positive).
        /// </summary>
        public void MoveClockwise() => moveVelocity.Execute("+");

        /// <summary>
        /// Sends "RUNV,-", the counterpart of MoveClockwise's "RUNV,+".
        /// </summary>
        public void MoveCounterClockwise() => moveVelocity.Execute("-");

        /// <summary>
        /// Reboots into the bootloader for a firmware update; the connection is lost.
        /// </summary>
        public void ResetToBootloader() => resetToBootloader.Execute();

        // the core's ResetHardwareCommand and IncrementalEncoderResetZCommand (restart; zero the incremental encoder at Z)
        public void ResetHardware() => new CommandClass(sendReceive, "RESET").Execute();
        /// <summary>
        /// Each call builds a new CommandClass on the same sendReceive, so these replies pass the
        /// same lock, header parsing and ERR checks as the prebuilt commands.
        /// </summary>
        public void EncoderIncrementalResetZ() => new CommandClass(sendReceive, "ENCRSTZ").Execute();

        #endregion
    }
}
