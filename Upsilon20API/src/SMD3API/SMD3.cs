/*
 * Drives the instrument over a serial line using a text protocol. Each request is a mnemonic plus
 * comma-joined arguments ending in CRLF. Each reply line starts with two hex words, status and
 * error, which sendReceive stores in ResponseFlag before passing the remaining fields back. The
 * constructors give the setting classes sendReceive as their callback, so each property get or set
 * is one locked exchange. SMD3's own methods send the mnemonic-only command classes and map ERR
 * replies to exception types. Moves wait by polling status until MotorStandby. Connect() turns on
 * emulation; Connect(resource) or ConnectSerialNumber opens the port before device traffic.
 */
using System;
using System.Threading.Tasks;//for start move async

using System.Collections.Generic;

using System.Text.RegularExpressions;//for resource regexs and mnemonics
using System.Globalization;

using System.IO.Ports;

using Microsoft.Win32;

using EasyModbus;//dependency

using System.Diagnostics;//for watchdog timer





namespace SMD3API
{
    /// <summary>
    /// SMD3 API - each command and query is implemented as its own class and
    /// communicates with the instrument over a serial port.
    /// 
    /// moves are available both synchronously and asynchronously (ie. using async/await)
    /// </summary>
    public class SMD3
    {
        #region internal variables
        /// <summary>
        /// All exchanges share this one port. Its name and line settings are assigned while
        /// connecting, not in the constructor.
        /// </summary>
        protected SerialPort _serialPort;

        /// <summary>
        /// The parameterless Connect sets this flag. When it is true, the command methods skip all
        /// I/O and the move methods only store the target in the command class's EmulatedValue.
        /// </summary>
        protected bool _emulationMode;
        /// <summary>
        /// Each serial connection path sets this to COM. Disconnect closes the port only in the COM
        /// case.
        /// </summary>
        protected ConectionType _conection;
        protected Protocol _protocol;//added to manage multiple protocls

        //command classes
        protected ClearClass clear;
        /// <summary>
        /// BuildMethods creates the command classes without a callback. They supply the mnemonic,
        /// plus limits and an emulated value for moves, and SMD3's command methods do the sending.
        /// </summary>
        protected EmergencyStopClass emergencyStop;
        protected FactoryResetClass factoryReset;
        protected LimitsPolarityClass limitsPolarity;
        protected LoadClass load;
        protected MoveAbsoluteClass moveAbsolute;
        protected MoveRelativeClass moveRelative;
        protected MoveVelocityClass moveVelocity;
        protected QuickStopClass quickStop;
        protected StartBakeClass startBake;
        protected StartHomeClass startHome;
        protected StopClass stop;
        protected StoreClass store;

        //query/response classes
        protected AccelerationClass acceleration;
        /// <summary>
        /// BuildProperties creates the setting classes with sendReceive as their callback, so their
        /// reads and writes share that method's lock, retry and status parsing.
        /// </summary>
        protected AccelerationCurrentClass accelerationCurrent;
        protected ActualPositionClass actualPosition;
        protected ActualStepFrequencyClass actualStepFrequency;
        protected BakeTemperatureClass bakeTemperature;
        protected CurrentReductionDelayClass currentReductionDelay;
        protected DecelerationClass deceleration;
        protected FirmwareVersionClass firmwareVersion;
        protected FreewheelClass freeWheel;
        protected HoldCurrentClass holdCurrent;
        protected IdentifyClass identify;
        protected JoystickAutoSelectClass joystickAutoSelect;
        protected JoystickModeClass joystickMode;
        protected LimitNegativeEnableClass limitNegativeEnable;
        protected LimitNegativePolarityClass limitNegativePolarity;
        protected LimitPositiveEnableClass limitPositiveEnable;
        protected LimitPositivePolarityClass limitPositivePolarity;
        protected LimitsEnableClass limitsEnable;
        protected LimitsStopModeClass limitsStopMode;
        protected MicrostepTransitionClass microstepTransition;
        protected ModeClass mode;
        protected MotorTemperatureClass motorTemperature;
        protected PowerdownDelayClass powerdownDelay;
        protected RelativePositionClass relativePosition;
        protected ResolutionClass resolution;
        protected RunCurrentClass runCurrent;
        protected SensorSelectClass sensorSelect;
        protected SerialNumberClass serialNumber;
        protected StartFrequencyClass startFrequency;
        protected StepEdgeClass stepEdge;
        protected StepFrequencyClass stepFrequency;
        protected StepInterpolationClass stepInterpolation;
        protected StopFrequencyClass stopFrequency;
        protected UseExternalEnableClass useExternalEnable;
        protected ZeroWaitTimeClass zerowaitTime;

        /// <summary>
        /// Flags sets this to the ResponseFlag object itself, not a copy, so its contents keep
        /// changing with later exchanges. It is null until Flags first runs.
        /// </summary>
        internal ResponseFlags local_flags;

        /// <summary>
        /// Held around each write-then-read pair in sendReceive, so callers on different threads
        /// cannot take each other's replies. An example is a move's polling loop running beside a
        /// property read.
        /// </summary>
        private readonly object locker;
        #endregion

        /// <summary>
        /// Every reply that sendReceive parses overwrites this, whichever class or method caused
        /// the exchange, so it holds the status and error words of the most recent exchange.
        /// </summary>
        public ResponseFlags ResponseFlag { get; protected set; }

        /// <summary>
        /// Each pattern's position in this list is its case number in Connect(resource). Inserting
        /// or reordering entries changes which branch handles a resource string.
        /// </summary>
        protected List<Regex> resourceStrings = new List<Regex>();

        /// <summary>
        /// Creates an unconfigured port and an empty ResponseFlag. BuildProperties only binds the
        /// sendReceive delegate, so no I/O happens until Connect sets the port name and opens the
        /// port.
        /// </summary>
        public SMD3()
        {
            #region constructor section
            Console.WriteLine("++++++++++++++++++++++++++++++++++++++++++++ INSTANCE OF SMD3 MADE ++++++++++++++++++++++++++++++++++++++++++++");
            
            ResponseFlag = new ResponseFlags();
            
            _serialPort = new SerialPort();

            BuildProperties();
            BuildRegex();
            BuildMethods();

            locker = new Object();
            #endregion
        }

        /// <summary>
        /// Uses the caller's port and leaves ResponseFlag null. sendReceive creates ResponseFlag on
        /// the first reply that passes its field-count check.
        /// </summary>
        public SMD3(SerialPort serialPort)
        {
            #region constructor section
            Console.WriteLine("++++++++++++++++++++++++++++++++++++++++++++ INSTANCE OF SMD3 MADE ++++++++++++++++++++++++++++++++++++++++++++");
            _serialPort = serialPort;

            BuildProperties();
            BuildRegex();
            BuildMethods();

            locker = new Object();
            #endregion
        }


        #region localised scoping methods

        /// <summary>
        /// Patterns by index: 0 COM, 1 a numbered port with TEXT, 2 a numbered port with MODBUS, 3
        /// NET, 4 and 5 NET with a dotted IPv4 address and a port number ending in TEXT or MODBUS,
        /// 6 USB, 7 USB with two ID tokens and TEXT. All are anchored and case-insensitive, so com4
        /// text matches index 1 and COM4 alone matches nothing.
        /// </summary>
        private void BuildRegex()
        {
            #region regex strings
            resourceStrings.Add(new Regex(@"^COM$", RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^COM[0-9]+\sTEXT$", RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^COM[0-9]+\sMODBUS$", RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^NET$", RegexOptions.IgnoreCase));
            // Each octet alternative accepts 0 to 255, so an octet of 255 passes and 256 does not.
            // The number after the address can be any run of digits.
            resourceStrings.Add(new Regex(
                @"^NET\s\b(?:(?:2(?:[0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9])\.)" +
                @"{3}(?:(?:2([0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9]))\b\s[0-9]+\sTEXT$"
                , RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(
                @"^NET\s\b(?:(?:2(?:[0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9])\.)" +
                @"{3}(?:(?:2([0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9]))\b\s[0-9]+\sMODBUS$"
                , RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^USB$", RegexOptions.IgnoreCase));
            // The two ID tokens are letters and digits only, separated by single spaces, and one
            // or more spaces may come before TEXT. Connect reads the tokens at split positions 1
            // and 2.
            resourceStrings.Add(new Regex(
                @"^USB\s[a-zA-Z0-9]+\s[0-9A-Za-z]+\s+TEXT$"
                , RegexOptions.IgnoreCase));
            #endregion
        }

        /// <summary>
        /// sendReceive is virtual, so each delegate built from it dispatches to a subclass
        /// override. Overriding sendReceive therefore redirects all setting traffic.
        /// </summary>
        private void BuildProperties()
        {
            #region property section

            acceleration = new AccelerationClass(sendReceive);
            accelerationCurrent = new AccelerationCurrentClass(sendReceive);
            actualPosition = new ActualPositionClass(sendReceive);
            actualStepFrequency = new ActualStepFrequencyClass(sendReceive);
            bakeTemperature = new BakeTemperatureClass(sendReceive);
            currentReductionDelay = new CurrentReductionDelayClass(sendReceive);
            deceleration = new DecelerationClass(sendReceive);
            firmwareVersion = new FirmwareVersionClass(sendReceive);
            freeWheel = new FreewheelClass(sendReceive);
            holdCurrent = new HoldCurrentClass(sendReceive);
            identify = new IdentifyClass(sendReceive);
            joystickAutoSelect = new JoystickAutoSelectClass(sendReceive);
            joystickMode = new JoystickModeClass(sendReceive);
            limitNegativeEnable = new LimitNegativeEnableClass(sendReceive);
            limitNegativePolarity = new LimitNegativePolarityClass(sendReceive);
            limitPositiveEnable = new LimitPositiveEnableClass(sendReceive);
            limitPositivePolarity = new LimitPositivePolarityClass(sendReceive);
            limitsEnable = new LimitsEnableClass(sendReceive);
            limitsStopMode = new LimitsStopModeClass(sendReceive);
            microstepTransition = new MicrostepTransitionClass(sendReceive);
            mode = new ModeClass(sendReceive);
            motorTemperature = new MotorTemperatureClass(sendReceive);
            powerdownDelay = new PowerdownDelayClass(sendReceive);
            relativePosition = new RelativePositionClass(sendReceive);
            resolution = new ResolutionClass(sendReceive);
            runCurrent = new RunCurrentClass(sendReceive);
            sensorSelect = new SensorSelectClass(sendReceive);
            serialNumber = new SerialNumberClass(sendReceive);
            startFrequency = new StartFrequencyClass(sendReceive);
            stepEdge = new StepEdgeClass(sendReceive);
            stepFrequency = new StepFrequencyClass(sendReceive);
            stepInterpolation = new StepInterpolationClass(sendReceive);
            stopFrequency = new StopFrequencyClass(sendReceive);
            useExternalEnable = new UseExternalEnableClass(sendReceive);
            zerowaitTime = new ZeroWaitTimeClass(sendReceive);

            #endregion
        }

        /// <summary>
        /// The command classes take no callback. The command methods read their Mnemonic and, for
        /// moves, their limits.
        /// </summary>
        private void BuildMethods()
        {
            #region Methods section

            clear = new ClearClass();
            emergencyStop = new EmergencyStopClass();
            factoryReset = new FactoryResetClass();
            limitsPolarity = new LimitsPolarityClass();
            load = new LoadClass();
            moveAbsolute = new MoveAbsoluteClass();
            moveRelative = new MoveRelativeClass();
            moveVelocity = new MoveVelocityClass();
            quickStop = new QuickStopClass();
            startBake = new StartBakeClass();
            startHome = new StartHomeClass();
            stop = new StopClass();
            store = new StoreClass();

            #endregion
        }

        #endregion



        #region properties

        /// <summary>
        /// Becomes false after Disconnect, or after sendReceive closes the port on a repeated IO or
        /// timeout failure, which is how a lost connection shows.
        /// </summary>
        public bool PortIsOpen => _serialPort.IsOpen;

        public string PortName => _serialPort.PortName;

        public int PortBaud => _serialPort.BaudRate;

        /// <summary>
        /// User holds the first returned field and Real the second, as the acceleration and
        /// deceleration readers fill them. Those readers range-check only User.
        /// </summary>
        public struct DualValues
        {
            public double User;
            public double Real;
        }

        /// <summary>
        /// Each getter and setter in this region is a live device exchange with no caching, so
        /// reading a property twice sends two queries and either may throw. Some settings are split
        /// into a read-only Values property that returns both numbers and a write-only property
        /// that takes one.
        /// </summary>
        public DualValues AccelerationValues
        {
            get { return acceleration.Read(); }
        }

        public double Acceleration
        {
            set { acceleration.Write(value); }
        }

        public double AccelerationCurrent
        {
            get { return accelerationCurrent.Read(); }
            set { accelerationCurrent.Write(value); }
        }

        public double ActualPosition
        {
            get { return actualPosition.Read(); }
            set { actualPosition.Write(value); }
        }

        public double ActualStepFrequency
        {
            get { return actualStepFrequency.Read(); }
        }

        public int BakeTemperature
        {
            get { return bakeTemperature.Read(); }
            set { bakeTemperature.Write(value); }
        }

        public double CurrentReductionDelay
        {
            get { return currentReductionDelay.Read(); }
            set { currentReductionDelay.Write(value); }
        }

        public DualValues DecelerationValues
        {
            get { return deceleration.Read(); }
        }

        public double Deceleration
        {
            set { deceleration.Write(value); }
        }

        public double FirmwareVersion
        {
            get { return firmwareVersion.Read(); }
        }
        /// <summary>
        /// Reads the actual position only to trigger an exchange and discards the value, so
        /// ResponseFlag holds fresh status. If the position fails its range check the exception
        /// still escapes, although sendReceive has already updated the flags.
        /// </summary>
        public ResponseFlags Flags()
        {
            actualPosition.Read();
            local_flags = ResponseFlag;
            return local_flags;
        }
        /// <summary>
        /// Does no I/O and returns what Flags last stored. That is the live ResponseFlag object, so
        /// it also reflects exchanges made after Flags.
        /// </summary>
        public ResponseFlags Local_Flags
        {
            get { return local_flags; }
        }

        public Freewheel Freewheel
        {
            get { return freeWheel.Read(); }
            set { freeWheel.Write(value); }
        }

        public double HoldCurrent
        {
            get { return holdCurrent.Read(); }
            set { holdCurrent.Write(value); }
        }

        public bool Identify
        {
            get { return identify.Read(); }
            set { identify.Write(value); }
        }

        public bool JoyStickAutoSelect
        {
            get { return joystickAutoSelect.Read(); }
            set { joystickAutoSelect.Write(value); }
        }

        public Jsmode JoyStickMode
        {
            get { return joystickMode.Read(); }
            set { joystickMode.Write(value); }
        }

        public bool LimitNegativeEnable
        {
            get { return limitNegativeEnable.Read(); }
            set { limitNegativeEnable.Write(value); }
        }

        public Polarity LimitNegativePolarity
        {
            get { return limitNegativePolarity.Read(); }
            set { limitNegativePolarity.Write(value); }
        }

        public bool LimitPositiveEnable
        {
            get { return limitPositiveEnable.Read(); }
            set { limitPositiveEnable.Write(value); }
        }

        public Polarity LimitPositivePolarity
        {
            get { return limitPositivePolarity.Read(); }
            set { limitPositivePolarity.Write(value); }
        }

        public bool LimitsEnable
        {
            get { return limitsEnable.Read(); }
            set { limitsEnable.Write(value); }
        }

        public StopMode LimitsStopMode
        {
            get { return limitsStopMode.Read(); }
            set { limitsStopMode.Write(value); }
        }

        public DualValues MicrostepTransitionValues
        {
            get { return microstepTransition.Read(); }
        }

        public double MicrostepTransition
        {
            set { microstepTransition.Write(value); }
        }

        public Mode Mode
        {
            get { return mode.Read(); }
            set { mode.Write(value); }
        }

        public double MotorTemperature
        {
            get { return motorTemperature.Read(); }
        }

        public double PowerdownDelay
        {
            get { return powerdownDelay.Read(); }
            set { powerdownDelay.Write(value); }
        }

        public double RelativePosition
        {
            get { return relativePosition.Read(); }
            set { relativePosition.Write(value); }
        }

        public Res Resolution
        {
            get { return resolution.Read(); }
            set { resolution.Write(value); }
        }

        public double RunCurrent
        {
            get { return runCurrent.Read(); }
            set { runCurrent.Write(value); }
        }

        public Tsel SensorSelect
        {
            get { return sensorSelect.Read(); }
            set { sensorSelect.Write(value); }
        }

        public string Serial
        {
            get { return serialNumber.Read(); }
        }

        public DualValues StartFrequencyValues
        {
            get { return startFrequency.Read(); }
        }

        public double StartFrequency
        {
            set { startFrequency.Write(value); }
        }

        public Edge StepEdge
        {
            get { return stepEdge.Read(); }
            set { stepEdge.Write(value); }
        }

        public DualValues StepFrequencyValues
        {
            get { return stepFrequency.Read(); }
        }

        public double StepFrequency
        {
            set { stepFrequency.Write(value); }
        }

        public Interp StepInterpolation
        {
            get { return stepInterpolation.Read(); }
            set { stepInterpolation.Write(value); }
        }

        public DualValues StopFrequencyValues
        {
            get { return stopFrequency.Read(); }
        }

        public double StopFrequency
        {
            set { stopFrequency.Write(value); }
        }

        public bool UseExternalEnable
        {
            get { return useExternalEnable.Read(); }
            set { useExternalEnable.Write(value); }
        }

        public double ZerowaitTime
        {
            get { return zerowaitTime.Read(); }
            set { zerowaitTime.Write(value); }
        }

        #endregion

        #region commands and queries     
        /// <summary>
        /// Does nothing in emulation mode. The checks test the payload that follows the two status
        /// words, and an empty or non-ERR payload means success. ERR -2 throws
        /// InvalidDataException, ERR -1 throws InvalidOperationException, ERR -5 throws
        /// InvalidOperationException without the reply text, and any other ERR throws a plain
        /// Exception. The specific codes must stay ahead of the general ERR test.
        /// </summary>
        public void Clear()
        {
            if (!_emulationMode)
            {
                string[] response = sendReceive(clear.Mnemonic, new string[] { });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
            }
        }

        /// <summary>
        /// Sends ESTOP with no arguments, with the same emulation skip and ERR mapping as Clear.
        /// </summary>
        public void EmergencyStop()
        {
            if (!_emulationMode)
            {
                string[] response = sendReceive(emergencyStop.Mnemonic, new string[] { });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
            }
        }

        /// <summary>
        /// Sends LOADFD with the same emulation skip and ERR mapping as Clear.
        /// </summary>
        public void FactoryReset()
        {
            if (!_emulationMode)
            {
                string[] response = sendReceive(factoryReset.Mnemonic, new string[] { });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
            }
        }

        /// <summary>
        /// Sends the enum as its underlying integer; Convert.ToInt32 with a format provider works
        /// because enums implement IConvertible. Emulation mode skips the send and stores nothing.
        /// </summary>
        public void GlobalLimitPolarity(Polarity value)
        {
            if (!_emulationMode)
            {
                string[] response = sendReceive(limitsPolarity.Mnemonic,
                    new string[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as Clear, using the load command's mnemonic.
        /// </summary>
        public void Load()
        {
            if (!_emulationMode)
            {
                string[] response = sendReceive(load.Mnemonic, new string[] { });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
            }
        }

        /// <summary>
        /// Polls Flags every 100 ms, one position query per poll, until the status word has the
        /// MotorStandby bit. timeout is in milliseconds and null means no practical limit. With a
        /// timeout of 500 and instant replies, polls run at about 0, 100, 200, 300 and 400 ms
        /// before TimeoutException. A timeout of 0 or less throws at once without polling, and an
        /// exception from Flags ends the wait.
        /// </summary>
        public async Task WaitUntilAtTargetPositionAsync(int? timeout = null)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while (sw.ElapsedMilliseconds < (timeout ?? long.MaxValue))
            {
                if (Flags().Status.HasFlag(ResponseFlags.States.MotorStandby))
                    return;
                await Task.Delay(100);
            }
            throw new TimeoutException();
        }
        /// <summary>
        /// Runs the async wait on the thread pool and blocks on it, so the awaits never need the
        /// caller's synchronization context. Task.Wait delivers failures wrapped in
        /// AggregateException.
        /// </summary>
        public void WaitUntilAtTargetPosition(int? timeout = null)
        {
            Task.Run(() => { return WaitUntilAtTargetPositionAsync(timeout); }).Wait();
        }
        /// <summary>
        /// In emulation mode this only records the target. Otherwise it checks the range against
        /// the command class limits before sending. An empty payload is the acknowledgement that
        /// starts the standby wait. A non-error payload returns at once without waiting. ERR
        /// mapping is as in Clear but has no ERR -5 case.
        /// </summary>
        public async Task MoveAbsoluteAsync(int value)
        {
            if (_emulationMode)
            {
                moveAbsolute.EmulatedValue = value;
            }
            else
            {
                if (value > moveAbsolute.MaximumValue || value < moveAbsolute.MinimumValue)
                    throw new ArgumentOutOfRangeException();
                string[] response = sendReceive(moveAbsolute.Mnemonic, new string[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
                else
                {
                    // No timeout is passed, so this waits until standby appears or a poll throws.
                    await WaitUntilAtTargetPositionAsync();
                }
            }
        }
        /// <summary>
        /// Runs MoveAbsoluteAsync on the thread pool and blocks until the move's wait finishes or
        /// an exception, wrapped in AggregateException, ends it.
        /// </summary>
        public void MoveAbsolute(int value)
        {
            Task.Run(() => { return MoveAbsoluteAsync(value); }).Wait();
        }

        /// <summary>
        /// Same flow as MoveAbsoluteAsync, using the relative move's mnemonic and limits. In
        /// emulation mode the given offset is stored as the emulated value.
        /// </summary>
        public async Task MoveRelativeAsync(int value)
        {
            if (_emulationMode)
            {
                moveRelative.EmulatedValue = value;
            }
            else
            {
                if (value > moveRelative.MaximumValue || value < moveRelative.MinimumValue)
                    throw new ArgumentOutOfRangeException();
                string[] response = sendReceive(moveRelative.Mnemonic, new string[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() ?? "" });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
                else
                {
                    await WaitUntilAtTargetPositionAsync();
                }
            }
        }
        /// <summary>
        /// Blocking wrapper over MoveRelativeAsync, built the same way as MoveAbsolute.
        /// </summary>
        public void MoveRelative(int value)
        {
            Task.Run(() => { return MoveRelativeAsync(value); }).Wait();
        }

        /// <summary>
        /// Sends the string as given, with no range check or parsing, and returns without waiting
        /// for standby. Arguments are comma-joined, so a value containing commas becomes several
        /// protocol fields. Any ERR in the payload becomes InvalidDataException.
        /// </summary>
        public void MoveVelocity(string value)
        {
            if (_emulationMode)
            {
                moveVelocity.EmulatedValue = value;
            }
            else
            {
                string[] response = sendReceive(moveVelocity.Mnemonic, new string[] { value });
                if (response.Length > 0)
                    if (response[0].Contains("ERR"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
            }
        }

        /// <summary>
        /// Uses the same emulation skip and ERR mapping as Clear.
        /// </summary>
        public void QuickStop()
        {
            if (!_emulationMode)
            {
                string[] response = sendReceive(quickStop.Mnemonic, new string[] { });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as Clear, using the bake start mnemonic.
        /// </summary>
        public void StartBake()
        {
            if (!_emulationMode)
            {
                string[] response = sendReceive(startBake.Mnemonic, new string[] { });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
            }
        }

        /// <summary>
        /// Works like MoveVelocity: the string is sent unchecked as one argument, any ERR becomes
        /// InvalidDataException, and there is no standby wait. Emulation mode only stores the
        /// string.
        /// </summary>
        public void StartHome(string value)
        {
            if (_emulationMode)
            {
                startHome.EmulatedValue = value;
            }
            else
            {
                string[] response = sendReceive(startHome.Mnemonic, new string[] { value });
                if (response.Length > 0)
                    if (response[0].Contains("ERR"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
            }
        }

        /// <summary>
        /// Uses the same emulation skip and ERR mapping as Clear.
        /// </summary>
        public void Stop()
        {
            if (!_emulationMode)
            {
                string[] response = sendReceive(stop.Mnemonic, new string[] { });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
            }
        }

        /// <summary>
        /// Uses the same emulation skip and ERR mapping as Clear, sending the store mnemonic.
        /// </summary>
        public void Store()
        {
            if (!_emulationMode)
            {
                string[] response = sendReceive(store.Mnemonic, new string[] { });
                if (response.Length > 0)
                {
                    if (response[0].Contains("ERR -2"))
                        throw new System.IO.InvalidDataException(string.Join(",", response));
                    else if (response[0].Contains("ERR -1"))
                        throw new System.InvalidOperationException(string.Join(",", response));
                    else if (response[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (response[0].Contains("ERR"))
                        throw new System.Exception(string.Join(",", response));
                }
            }
        }

        #endregion

        #region private methods
        /// <summary>
        /// Switches to emulation without opening any port. Connect(resource) does not clear this
        /// flag.
        /// </summary>
        public virtual void Connect()
        {
            _emulationMode = true;
        }

        /// <summary>
        /// Tests the resource against every pattern, and the index of a match picks the branch.
        /// Indices 0, 1, 6 and 7 try a serial connection. The MODBUS and NET forms match but fall
        /// to default, so they end in false, as do an unmatched string and a USB ID search that
        /// finds no usable port. SerialConnect opens the port and also checks the device reply, so
        /// a port that answers wrongly counts as a failure.
        /// </summary>
        public virtual bool Connect(string resource)
        {
            // Splits on single spaces: COM5 TEXT gives COM5 and TEXT, and USB 1234 ABCD TEXT puts
            // the ID tokens at positions 1 and 2.
            string[] splitComponents = resource.Split(' ');
            string[] ports = new string[] { };

            for (int matchIndex = 0; matchIndex < resourceStrings.Count; matchIndex++)
            {
                if (resourceStrings[matchIndex].IsMatch(resource))
                {
                    switch (matchIndex)
                    {
                        // Tries every port the system lists, in that order, and keeps the first
                        // one that opens and passes the handshake. A port held elsewhere raises
                        // UnauthorizedAccessException on open and is skipped. Any other failure
                        // closes the port before the next try.
                        case 0://COM
                            _conection = ConectionType.COM;
                            ports = SerialPort.GetPortNames();
                            for (int port = 0; port < ports.Length; port++)
                            {
                                try
                                {
                                    _serialPort.PortName = ports[port];
                                    SerialConnect();
                                    return true;
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    Console.WriteLine($"Already Connected");
                                }
                                catch (Exception)
                                {
                                    _serialPort.Close();
                                    Console.WriteLine("Error");
                                }
                            }
                            return false;
                        // Connects only to the named port with no scanning, and any failure
                        // returns false.
                        case 1://COM1 TEXT
                            _conection = ConectionType.COM;
                            try
                            {
                                _serialPort.PortName = splitComponents[0];
                                SerialConnect();
                                return true;
                            }
                            catch (UnauthorizedAccessException)
                            {
                                Console.WriteLine($"Already Connected");
                                return false;
                            }
                            catch (Exception)
                            {
                                _serialPort.Close();
                                Console.WriteLine("Error");
                                return false;
                            }
                        // Runs the same scan as the bare COM case.
                        case 6://USB only, find port and open
                            _conection = ConectionType.COM;
                            ports = SerialPort.GetPortNames();
                            for (int port = 0; port < ports.Length; port++)
                            {
                                try
                                {
                                    _serialPort.PortName = ports[port];
                                    SerialConnect();
                                    return true;
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    Console.WriteLine($"Already Connected");
                                    continue;
                                }
                                catch (Exception)
                                {
                                    _serialPort.Close();
                                    Console.WriteLine("Error");
                                    continue;
                                }
                            }
                            return false;
                        // A candidate from the registry lookup must also be in the current port
                        // list, so a name has to be in both lists. A port in use is skipped. A
                        // timeout or other failure closes and disposes the port and returns false
                        // without trying the remaining candidates.
                        case 7://USB ### TEXT
                            _conection = ConectionType.COM;
                            ports = SerialPort.GetPortNames();
                            foreach (string availablePort in FindUSBThroughID(splitComponents[1], splitComponents[2]))
                            {
                                for (int port = 0; port < ports.Length; port++)
                                {
                                    if (availablePort == ports[port])
                                    {
                                        try
                                        {
                                            _serialPort.PortName = ports[port];
                                            SerialConnect();
                                            return true;
                                        }
                                        catch (UnauthorizedAccessException)
                                        {
                                            Console.WriteLine($"Already Connected");
                                        }
                                        catch (TimeoutException)
                                        {
                                            _serialPort.Close();
                                            _serialPort.Dispose();
                                            Console.WriteLine("Error");
                                            return false;
                                        }
                                        catch (Exception)
                                        {
                                            _serialPort.Close();
                                            _serialPort.Dispose();
                                            Console.WriteLine("Error");
                                            return false;
                                        }
                                    }
                                }
                            }
                            // Reached when no candidate connected; the pattern loop then ends and
                            // the method returns false.
                            break;//end of opening port if available has found
                        default:
                            break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tries the port named by connection first, then every listed port, including that one
        /// again. It keeps the first port whose SER reply equals number exactly. The port list is
        /// taken before the direct try. A port whose serial differs is closed before moving on, and
        /// a failure on the direct try only logs and falls through to the scan.
        /// </summary>
        public bool ConnectSerialNumber(string connection, string number)
        {

            string[] ports = new string[] { };
            _conection = ConectionType.COM;
            ports = SerialPort.GetPortNames();

            _serialPort.Close();//a port still open from a lost connection cannot be renamed
            _serialPort.PortName = connection;//if connection exists direct connect
            try
            {
                if (SerialNumberConnect(number))
                    return true;
                _serialPort.Close();
            }
            catch (UnauthorizedAccessException)
            {
                Console.WriteLine($"Already Connected");
            }
            catch (Exception)
            {
                _serialPort.Close();
                Console.WriteLine("Error");
            }

            //then try cycling in search of the serial number
            for (int port = 0; port < ports.Length; port++)
            {
                try
                {
                    _serialPort.PortName = ports[port];
                    if (SerialNumberConnect(number))
                        return true;
                    else
                    {
                        _serialPort.Close();
                        _serialPort.Dispose();
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    Console.WriteLine($"Already Connected");
                    continue;
                }
                catch (Exception)
                {
                    _serialPort.Close();
                    Console.WriteLine("Error");
                    continue;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses fixed line settings: 115200 baud, 8 data bits, no parity, one stop bit, no
        /// handshake, CRLF line end and 2 s timeouts. sendReceive tries twice, so a silent port
        /// takes about 4 s to fail, and its second timeout closes the port.
        /// </summary>
        private void SerialConnect()
        {
            // set serial params, newline char either matches expected response char length is ommited or sets to first char
            _serialPort.BaudRate = 115200;
            _serialPort.Handshake = System.IO.Ports.Handshake.None;
            _serialPort.Parity = System.IO.Ports.Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = System.IO.Ports.StopBits.One;
            _serialPort.NewLine = "\r\n";//end of default char
            _serialPort.ReadTimeout = 2000;
            _serialPort.WriteTimeout = 2000;

            _serialPort.Open();

            //configure instr ready and remote mode
            try
            {
                // MODE,2 is the probe, and the first payload field must contain Remote or ERR. An
                // empty payload throws IndexOutOfRangeException, which the Connect callers treat
                // like any other failed port.
                string[] response = sendReceive("MODE", new string[] { "2" });
                if (!response[0].Contains("Remote") && !response[0].Contains("ERR"))
                    throw new System.Exception();

                // The reply to RSMODE must contain Invalid mnemonic; any other reply rejects the
                // port.
                response = sendReceive("RSMODE", new string[] { });
                if (!response[0].Contains("Invalid mnemonic"))
                    throw new System.Exception();
            }
            catch (System.Exception e)
            {
                throw e;
            }

            // Discards leftover bytes in both directions so that nothing from the probe exchanges
            // is read as the reply to the next command.
            _serialPort.DiscardInBuffer();
            _serialPort.DiscardOutBuffer();
        }

        /// <summary>
        /// Opens the port with the same settings as SerialConnect but skips the MODE probe and
        /// checks only the serial number. It returns false with the port still open, and the caller
        /// closes it.
        /// </summary>
        private bool SerialNumberConnect(string number)
        {

            // set serial params, newline char either matches expected response char length is ommited or sets to first char
            _serialPort.BaudRate = 115200;
            _serialPort.Handshake = System.IO.Ports.Handshake.None;
            _serialPort.Parity = System.IO.Ports.Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = System.IO.Ports.StopBits.One;
            _serialPort.NewLine = "\r\n";//end of default char
            _serialPort.ReadTimeout = 2000;
            _serialPort.WriteTimeout = 2000;

            _serialPort.Open();

            //check serial number
            try
            {
                // The single empty argument makes the command SER followed by a trailing comma.
                // The comparison is exact and case-sensitive. A reply with no payload throws
                // IndexOutOfRangeException instead of returning false.
                return sendReceive("SER", new string[] { "" })[0] == number;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Walks SYSTEM\CurrentControlSet\Enum in the Windows local machine registry: first bus
        /// keys, then device keys matching the VID and PID pattern, then each instance's Device
        /// Parameters PortName value. VID and PID go into the pattern unescaped. The list can hold
        /// repeated names, and an instance without a PortName value adds null.
        /// </summary>
        public List<string> FindUSBThroughID(string VID, string PID)
        {
            #region USB auto-connect code based on known VID and PID

            // For VID 1234 and PID ABCD the pattern is ^VID_1234.PID_ABCD. The dot accepts any
            // single character, so it matches a key such as VID_1234&PID_ABCD, regardless of case.
            Regex usbregres = new Regex(string.Format(@"^VID_{0}.PID_{1}", VID, PID), RegexOptions.IgnoreCase);
            List<string> validPorts = new List<string>();

            RegistryKey rk1 = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum");
            foreach (string s1 in rk1.GetSubKeyNames())
            {
                RegistryKey rk2 = rk1.OpenSubKey(s1);
                foreach (string s2 in rk2.GetSubKeyNames())
                {
                    if (usbregres.Match(s2).Success)
                    {
                        RegistryKey rk3 = rk2.OpenSubKey(s2);
                        foreach (string s3 in rk3.GetSubKeyNames())
                        {
                            RegistryKey rk4 = rk3.OpenSubKey(s3).OpenSubKey("Device Parameters");
                            if (rk4 != null)
                                validPorts.Add((string)rk4.GetValue("PortName"));
                        }
                    }
                }
            }
            return validPorts;
            #endregion
        }

        /// <summary>
        /// Disconnect method independent of the destruction of the instrument object and its Dispose,
        /// closes and releases the serial port of a COM connection
        /// </summary>
        public void Disconnect()
        {
            // Only the COM case acts, closing and disposing an open port. USB, Ethernet and any
            // other value do nothing, and a port that is already closed, for example by
            // sendReceive, is not disposed here.
            switch (_conection)
            {
                case ConectionType.USB:
                    break;
                case ConectionType.COM:
                    if (_serialPort.IsOpen)
                    {
                        _serialPort.Close();
                        _serialPort.Dispose();
                    }
                    break;
                case ConectionType.Ethernet:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Function to send a command and read a response from the stage; a transport failure on the retry
        /// closes the port
        /// </summary>
        /// <param name="mnemonic"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        protected virtual string[] sendReceive(string mnemonic, string[] arguments)
        {
            #region send and receive function
            // preset for the return string
            string[] ReturnString = new string[] { " " };

            // try 2 times for the function
            for (int i = 0; i <= 1; i++)
            {
                // Any exception on the first pass is swallowed and the whole command is written
                // again. A command whose reply alone was lost therefore reaches the device twice.
                // On the second pass the exception propagates.
                try
                {
                    string command;
                    // With no arguments the mnemonic goes out alone. MODE with {2} becomes MODE,2,
                    // and WriteLine appends the CRLF NewLine set at connection.
                    if (arguments.Length == 0)
                        command = mnemonic;
                    else
                        command = mnemonic + "," + String.Join(",", arguments);

                    string[] rxCombined = null;
                    lock (locker)
                    {
                        _serialPort.WriteLine(command);
                        // A reply such as 0004,0000,12.5,7 splits into status 0004, error 0000 and
                        // payload {12.5, 7}. ReadLine waits up to ReadTimeout for the CRLF.
                        rxCombined = _serialPort.ReadLine().Split(',');
                    }

                    // A reply without both status words is rejected, which also triggers the
                    // retry.
                    if (rxCombined.Length < 2)
                        throw new System.IO.InvalidDataException(String.Join(",", rxCombined));

                    // Created here on first use for the constructor that leaves it unset.
                    if (ResponseFlag == null) ResponseFlag = new ResponseFlags();

                    // Both words are hexadecimal. A value above FFFF is rejected, and the rest is
                    // cast to 16 bits for the flag enums, so status 0004 sets the flag whose value
                    // is 4.
                    int temp = Convert.ToInt32(rxCombined[0], 16);
                    if (temp > 65535)
                        throw new System.IO.InvalidDataException(String.Join(",", rxCombined));
                    // Status is stored before the error word is parsed, so a malformed error word
                    // leaves the new status in place.
                    ResponseFlag.Status = (ResponseFlags.States)((ushort)temp);

                    temp = Convert.ToInt32(rxCombined[1], 16);
                    if (temp > 65535)
                        throw new System.IO.InvalidDataException(String.Join(",", rxCombined));
                    ResponseFlag.Error = (ResponseFlags.Errors)((ushort)temp);
                  
                    // The payload is every field after the two words. A reply of exactly two
                    // fields gives an empty array, which the command callers treat as an
                    // acknowledgement.
                    ReturnString = new string[rxCombined.Length - 2];
                    if (rxCombined.Length > 2)
                        Array.Copy(rxCombined, 2, ReturnString, 0, rxCombined.Length - 2);
                    return ReturnString;
                }
                catch (System.Exception e)
                {
                    // The port is closed only on the second pass and only for IO or timeout
                    // errors. The close happens under the lock so no other exchange is mid-flight,
                    // and format errors leave the port open.
                    if (i >= 1 && (e is System.IO.IOException || e is TimeoutException))
                        lock (locker)
                            _serialPort.Close();//a lost connection shows as a closed port (PortIsOpen false)
                    if (i >= 1)
                        throw e;
                }
            }
            return ReturnString;
            #endregion
        }

        #endregion
    }
}
