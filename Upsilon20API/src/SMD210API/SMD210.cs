/*
 * Drives a motor controller over a serial port with a line-based text protocol. Each public
 * command method checks its arguments against limits held by a command object, then builds the
 * request from that object's Mnemonic and the arguments. It exchanges the request through
 * sendReceive, Send or sendReceiveMultiple. The constructors create the port and every command and
 * property object, so all members are ready before any call. Connect(string) picks a port from a
 * resource string, and SerialConnect configures and opens it, then checks the device with a
 * temperature query and an error-code query. sendReceive sets the public _disconnected flag on any
 * failure, and only a successful ActualPosition read clears it.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;

using SMD210API.SMD210Commands;
using SMD210API.SMD210Properties;

namespace SMD210API
{
    public class SMD210
    {
        #region Fields & Constructors 
        /// <summary>
        /// Labels for how the controller is reached; Connect(string) only ever stores COM in
        /// _conection.
        /// </summary>
        public enum ConectionType
        {
            [Description("USB Port")]
            USB,
            [Description("COM Port")]
            COM,
        }

        /// <summary>
        /// Text or MODBUS framing label held in _protocol.
        /// </summary>
        public enum Protocol
        {
            [Description("Text")]
            Text,
            [Description("MODBUS")]
            MODBUS,
        }

        /// <summary>
        /// Every send and receive goes through this one instance; Disconnect, and a failed attempt
        /// in Connect's first case, dispose it.
        /// </summary>
        public SerialPort _serialPort;
        /// <summary>
        /// Becomes true when any sendReceive exchange throws, and becomes false again only after
        /// ActualPosition reads successfully; other successful commands leave it true.
        /// </summary>
        public bool _disconnected;


        /// <summary>
        /// Patterns a resource string is tested against. The index of each pattern is the case
        /// number in Connect(string)'s switch, so reordering them changes which connection path a
        /// string takes.
        /// </summary>
        protected List<Regex> resourceStrings = new List<Regex>();

        /// <summary>
        /// Set by the parameterless Connect, which opens no port.
        /// </summary>
        protected bool _emulationMode;
        protected ConectionType _conection;
        protected Protocol _protocol;


        #region SMD210 Commands
        /// <summary>
        /// Command objects that supply each command's Mnemonic and the limits the public methods
        /// check before sending.
        /// </summary>
        protected AccelerationClass acceleration;
        protected BakeClass bake;
        protected ClearUserOutputClass clearUser;
        protected DelayClass delay;
        protected ExecuteClass execute;
        protected FeedbackClass feedback;
        protected HoldCurrentClass hold;
        protected HomeClass home;
        protected InitializeClass init;
        protected JumpClass jump;
        protected JumpIfInputClass jumpInput;
        protected KillClass kill;
        protected ListProgramClass list;
        protected LoopClass loop;
        protected MinistepDivisionClass ministep;
        protected MoveAbsoluteClass moveAbs;
        protected MoveRelativeClass moveRel;
        protected MoveUntilInputClass moveInput;
        protected MoveVelocityClass moveVel;
        protected ProgrammingClass programming;
        protected RepeatClass repeat;
        protected SelectMotorClass select;
        protected SetActualPositionClass setPosition;
        protected SetUserOutputClass setUser;
        protected SlewClass slew;
        protected StopClass stop;
        protected WaitInputClass wait;
        #endregion

        #region SMD210 Properties
        /// <summary>
        /// Query objects whose Mnemonic is sent by the matching read-only properties below.
        /// </summary>
        protected PositionClass position;
        protected SoftwareVersionClass software;
        protected TemperatureClass temp;
        protected UserStatusClass userStatus;
        protected StepFrequencyClass stepFrequency;
        #endregion

        /// <summary>
        /// Creates a new unopened port, then the regexes, command objects and property objects that
        /// every public method depends on.
        /// </summary>
        public SMD210()
        {
            _serialPort = new SerialPort();
            BuildRegex();
            BuildMethods();
            BuildProperties();
        }

        /// <summary>
        /// Uses the given port, or a new one when null is passed, then builds the same objects as
        /// the default constructor.
        /// </summary>
        public SMD210(SerialPort serialPort)
        {
            _serialPort = serialPort ?? new SerialPort();
            BuildRegex();
            BuildMethods();
            BuildProperties();
        }

        // Builds the Regex
        private void BuildRegex()
        {
            // Index 0 is the bare word COM in any letter case and means the first port that
            // answers.
            resourceStrings.Add(new Regex(@"^COM$", RegexOptions.IgnoreCase));
            // Index 1 is a port name followed by the word TEXT, e.g. "com4 text"; the port name is
            // taken from the first space-separated word.
            resourceStrings.Add(new Regex(@"^COM[0-9]+\sTEXT$", RegexOptions.IgnoreCase));
        }

        // Creates the SMD210 Commands
        private void BuildMethods()
        {
            acceleration = new AccelerationClass();
            bake = new BakeClass();
            clearUser = new ClearUserOutputClass();
            delay = new DelayClass();
            execute = new ExecuteClass();
            feedback = new FeedbackClass();
            hold = new HoldCurrentClass();
            home = new HomeClass();
            init = new InitializeClass();
            jump = new JumpClass();
            jumpInput = new JumpIfInputClass();
            kill = new KillClass();
            list = new ListProgramClass();
            loop = new LoopClass();
            ministep = new MinistepDivisionClass();
            moveAbs = new MoveAbsoluteClass();
            moveRel = new MoveRelativeClass();
            moveInput = new MoveUntilInputClass();
            moveVel = new MoveVelocityClass();
            programming = new ProgrammingClass();
            repeat = new RepeatClass();
            select = new SelectMotorClass();
            setPosition = new SetActualPositionClass();
            setUser = new SetUserOutputClass();
            slew = new SlewClass();
            stop = new StopClass();
            wait = new WaitInputClass();
        }

        // Creates the SMD210 Properties
        private void BuildProperties()
        {
            position = new PositionClass();
            software = new SoftwareVersionClass();
            temp = new TemperatureClass();
            userStatus = new UserStatusClass();
            stepFrequency = new StepFrequencyClass();
        }
        #endregion

        #region SMD210 Commands Methods

        /// <summary>
        /// All three checks must pass before anything is sent. startspeed must be strictly above
        /// MinStartValue, at most MaxStartValue and strictly below slewspeed; slewspeed and
        /// rampsteps use inclusive ranges. For example, a startspeed equal to slewspeed fails the
        /// first check. Each failing check throws ArgumentOutOfRangeException, and on success the
        /// three numbers are sent as one string with no separator.
        /// </summary>
        public void SetAcceleration(int startspeed, int slewspeed, int rampsteps)
        {
            if (startspeed <= acceleration.MaxStartValue && startspeed < slewspeed && startspeed > acceleration.MinStartValue)
            {
                if (slewspeed >= acceleration.SlewMinValue && slewspeed <= acceleration.SlewMaxValue)
                {
                    if (rampsteps >= acceleration.MinStepsValue && rampsteps <= acceleration.MaxStepsValue)
                    {
                        this.sendReceive(acceleration.Mnemonic, new string[] { startspeed.ToString(), slewspeed.ToString(), rampsteps.ToString()});
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                }
                else
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Sends the bake mnemonic alone; the single reply line is read and dropped.
        /// </summary>
        public void StartBake()
        {
            this.sendReceive(bake.Mnemonic, new string[0]);
        }

        /// <summary>
        /// The check is an inclusive range, and an out-of-range value throws ArgumentException
        /// rather than the ArgumentOutOfRangeException used by SetAcceleration.
        /// </summary>
        public void ClearUserOutput(int user)
        {
            if(user >= clearUser.MinimumValue && user <= clearUser.MaximumValue)
            {
                this.sendReceive(clearUser.Mnemonic, new string[] { user.ToString()});
            }
            else
            {
                throw new ArgumentException();
            }
        }


        /// <summary>
        /// The milliseconds must fall in the delay object's inclusive range; otherwise
        /// ArgumentException is thrown and nothing is sent.
        /// </summary>
        public void Delay(int milliseconds)
        {
            if(milliseconds >= delay.MinimumValue && milliseconds <= delay.MaximumValue)
            {
                this.sendReceive(delay.Mnemonic, new string[] { milliseconds.ToString() });               
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public void Execute()
        {
            this.sendReceive(execute.Mnemonic, new string[0]);
        }

        /// <summary>
        /// Returns the single reply line to the feedback query.
        /// </summary>
        public string Feedback()
        {
            return this.sendReceive(feedback.Mnemonic, new string[0]).ToString();
        }

        /// <summary>
        /// time is checked before torque, and each must be inside its inclusive range. The two
        /// numbers are appended after the mnemonic with no separator, so time 5 and torque 20
        /// become the mnemonic followed by "520".
        /// </summary>
        public void HoldTime(int time, int torque)
        {
            if (time >= hold.TimeMinimumValue && time <= hold.TimeMaximumValue)
            {
                if (torque >= hold.TorqueMinimumValue && torque <= hold.TorqueMaximumValue)
                {
                    this.sendReceive(hold.Mnemonic, new string[] { time.ToString(), torque.ToString() });
                }
                else
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
            
        }

        /// <summary>
        /// The direction string is appended unchecked, so the caller must pass text the device
        /// accepts.
        /// </summary>
        public void Home(string direction)
        {
            this.sendReceive(home.Mnemonic, new string[] { direction });
        }

        /// <summary>
        /// option must fall in the init object's inclusive range; otherwise
        /// ArgumentOutOfRangeException is thrown.
        /// </summary>
        public void Initialize(int option)
        {
            if (option >= init.MinimumValue && option <= init.MaximumValue)
            {
                this.sendReceive(init.Mnemonic, new string[] { option.ToString() });
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only lines at or above jump.MinimumValue are sent; no upper bound is checked.
        /// </summary>
        public void Jump(int line)
        {
            if (line >= jump.MinimumValue)
            {
                this.sendReceive(jump.Mnemonic, new string[] {line.ToString() });
            }
        }

        /// <summary>
        /// Sends only when line meets the instruction minimum and input is within its inclusive
        /// range; polarity is appended unchecked.
        /// </summary>
        public void JumpOnInput(int line, int input, string polarity)
        {
            if (line >= jumpInput.InstructionMinimumValue  && input >= jumpInput.InputMinimumValue && input <= jumpInput.InputMaximumValue)
            {
                this.sendReceive(jumpInput.Mnemonic, new string[] { line.ToString(), input.ToString(), polarity });
            }
        }
        
        /// <summary>
        /// Sends the kill mnemonic and waits for one reply line.
        /// </summary>
        public void Kill()
        {
            this.sendReceive(kill.Mnemonic, new string[0]);
        }
        
        /// <summary>
        /// Collects every line returned for the list mnemonic; sendReceiveMultiple decides where
        /// the listing ends.
        /// </summary>
        public List<string> List()
        {
            return sendReceiveMultiple(list.Mnemonic);
        }

        public void Loop(int times)
        {
            this.sendReceive(loop.Mnemonic, new string[] { times.ToString() });
        }

        /// <summary>
        /// The three values are joined with no separator, so each must already be in the form the
        /// device expects.
        /// </summary>
        public void MinistepDivision(int value1, int value2, int value3)
        {
            this.sendReceive(ministep.Mnemonic, new string[] { value1.ToString(), value2.ToString(), value3.ToString() });
        }

        public void MoveAbsolute(int position)
        {
            this.sendReceive(moveAbs.Mnemonic, new string[] { position.ToString() });
        }

        /// <summary>
        /// The sign itself is the command and the magnitude follows it: 250 is sent as "+250", -250
        /// as "-250" and 0 as "+0".
        /// </summary>
        public void MoveRelative(int position)
        {
            string sign = "";
            if(position >= 0)
            {
                sign = "+";
            }
            else
            {
                sign = "-";
            }

            

            this.sendReceive(sign, new string[] { Math.Abs(position).ToString() });
        }

        public void MoveUntilInput(string direction, int input, string polarity)
        {
            this.sendReceive(moveInput.Mnemonic, new string[] { direction , input.ToString(), polarity });
        }

        public void MoveVelocity(string direction)
        {
            this.sendReceive(moveVel.Mnemonic, new string[] { direction});
        }

        /// <summary>
        /// Uses Send, so no reply is read for the programming mnemonic.
        /// </summary>
        public void Programming()
        {
            this.Send(programming.Mnemonic, "");
        }

        public void Repeat(int input, string polarity)
        {
            this.sendReceive(repeat.Mnemonic, new string[] { input.ToString(), polarity });
        }

        /// <summary>
        /// Sent with Send and no reply is read; the motor number follows the mnemonic directly.
        /// </summary>
        public void SelectMotor(int motor)
        {
            this.Send(select.Mnemonic, motor.ToString());
        }

        public void SetActualPosition(int position)
        {
            this.sendReceive(setPosition.Mnemonic, new string[] { position.ToString() });
        }

        public void SetUserOutput(int user)
        {
            this.sendReceive(setUser.Mnemonic, new string[] { user.ToString() });
        }

        public void Slew(int steps)
        {
            this.sendReceive(slew.Mnemonic, new string[] { steps.ToString() });
        }

        /// <summary>
        /// The input number and the polarity are concatenated after the wait mnemonic.
        /// </summary>
        public void WaitInput(int user, string polarity)
        {
            this.sendReceive(wait.Mnemonic, new string[] { user.ToString() , polarity.ToString()});
        }
        #endregion

        #region SMD210 Properties
        /// <summary>
        /// Reads the position and, on success, clears _disconnected; this is the only member that
        /// resets that flag.
        /// </summary>
        public string ActualPosition
        {
            get
            {
                string result = sendReceive(position.Mnemonic, new string[0]);
                _disconnected = false;
                return result;
            }
        }
        public string ErrorCode
        {
            get
            {
                // Sends the literal mnemonic V; SerialConnect expects the reply "E2" to it during
                // the connection check.
                return sendReceive("V", new string[0]);
            }
        }
        public string StepFrequency
        {
            get
            {
                // Returns the second line of the multi-line reply. If fewer than two lines arrive
                // before the read times out, the list indexer throws ArgumentOutOfRangeException.
                return sendReceiveMultiple(stepFrequency.Mnemonic)[1];
            }
        }
        public string Temperature
        {
            get
            {
                // Single-line temperature query; SerialConnect also calls it to confirm the device
                // answers.
                return sendReceive(temp.Mnemonic, new string[0]);
            }
        }
        public string SoftwareVersion
        {
            get
            {
                return sendReceive(software.Mnemonic, new string[0]);
            }
        }
        public string UserStatus
        {
            get
            {
                return sendReceive(userStatus.Mnemonic, new string[0]);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Pass-throughs to the underlying port's state and settings.
        /// </summary>
        public bool PortIsOpen { get => _serialPort.IsOpen; }
        public string PortName { get => _serialPort.PortName; }
        public int PortBaud { get => _serialPort.BaudRate; }
        # endregion

        #region Convenience Connect Override
        /// <summary>
        /// Marks emulation mode without opening any port.
        /// </summary>
        public virtual void Connect()
        {
            _emulationMode = true;
        }
        #endregion

        #region Connect to Device with a resource string
        /// <summary>
        /// Tests the resource string against each pattern in order and acts on the first match.
        /// Case 0 tries every port from SerialPort.GetPortNames in order until SerialConnect
        /// succeeds; case 1 opens the port named by the first word. Returns true only when
        /// SerialConnect finished without throwing.
        /// </summary>
        public virtual bool Connect(string resource)
        {
            // "COM3 TEXT" splits into "COM3" and "TEXT"; only element 0 is used.
            string[] resourceValues = resource.Split(new char[] { ' ' });
            string[] portNames;
            bool result = false;

            for (int i = 0; i < resourceStrings.Count; i++)
            {
                
                if (resourceStrings[i].IsMatch(resource))
                {
                    switch (i)
                    {
                        #region Connect to FIRST available COM port
                        case 0:
                            _conection = ConectionType.COM;
                            // Ports are tried in the order the system returns them; the first one
                            // that opens and passes the device check ends the loop with result
                            // true.
                            portNames = SerialPort.GetPortNames();

                            for (int j = 0; j < portNames.Length; j++)
                            {
                                try
                                {
                                    _serialPort.PortName = portNames[j];

                                    SerialConnect();

                                    result = true;
                                    break;
                                }
                                catch(UnauthorizedAccessException e)
                                {
                                    // Open throws this when access is denied or the port is
                                    // already open elsewhere; the loop then moves on to the next
                                    // name.
                                    Console.WriteLine("Already Connected");

                                }
                                catch (Exception e)
                                {
                                    // Any other failure, including the TimeoutException raised by
                                    // the device check, closes the port before the next name is
                                    // tried.
                                    _serialPort.Close();
                                    _serialPort.Dispose();
                                    Console.WriteLine("Error");
                                }
                            }
                            break;
                        #endregion
                        #region Connect based on resource string
                        case 1:
                                _conection = ConectionType.COM;

                                try
                                {
                                _serialPort.Close();//a port still open from a lost connection cannot be renamed
                                _serialPort.PortName = resourceValues[0];

                                    SerialConnect();

                                    result = true;
                                }
                                catch (UnauthorizedAccessException e)
                                {
                                    // result stays false and the error is only written to the
                                    // console, not rethrown.
                                    Console.WriteLine("Already Connected");

                                    result = false;
                                }
                                catch (Exception e)
                                {
                                    _serialPort.Close();
                                    Console.WriteLine("Error");

                                    result = false;
                                }
                            break;
                        #endregion
                        default:
                            continue;
                    }
                    // Leaves the pattern loop once the first matching pattern has been handled.
                    break;
                }
            }
            
            return result;
        }
        #endregion

        #region Disconnect from device
        /// <summary>
        /// Closes and disposes the port only when it is open; a closed port is left as it is.
        /// </summary>
        public void Disconnect()
        {
            if (_serialPort.IsOpen)
            {
                _serialPort.Close();
                _serialPort.Dispose();
            }
        }
        #endregion

        #region Connect to serial
        /// <summary>
        /// Applies fixed line settings before Open: 9600 baud, 7 data bits, odd parity, two stop
        /// bits, carriage-return line ends and 3-second timeouts. They must be set first because
        /// the check below already talks to the device.
        /// </summary>
        private void SerialConnect()
        {
            _serialPort.BaudRate = 9600;
            _serialPort.NewLine = "\r";
            _serialPort.Parity = Parity.Odd;
            _serialPort.StopBits = StopBits.Two;
            _serialPort.DataBits = 7;
            _serialPort.ReadTimeout = 3000;
            _serialPort.WriteTimeout = 3000;
            _serialPort.Open();

            try
            {
                // The temperature reply is ignored. The call throws TimeoutException if nothing
                // answers within ReadTimeout, and that aborts the connection.
                Temperature.ToString();
                // Any error-code reply other than "E2" is treated like no answer and raised as a
                // TimeoutException, so Connect(string) counts the port as failed.
                if (ErrorCode.ToString() != "E2")
                {
                    throw new TimeoutException();
                }
            }
            catch (TimeoutException e)
            {
                throw e;
            }

            // Clears what is left over from the check, so the first real command reads its own
            // reply.
            _serialPort.DiscardInBuffer();
            _serialPort.DiscardOutBuffer();

        }
        #endregion

        #region Send methods
        /// <summary>
        /// Writes one line without reading a reply. An empty arguments string sends the mnemonic
        /// alone; otherwise the arguments are appended directly.
        /// </summary>
        public void Send(string mnemonic, string arguments)
        {
            try
            {
                string command;
                if (arguments == "")
                {
                    command = mnemonic;
                }
                else
                {
                    command = mnemonic + arguments;
                }

                _serialPort.WriteLine(command);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the mnemonic, then keeps reading lines until a read throws, normally when no more
        /// data arrives within ReadTimeout, and returns everything read so far. The call therefore
        /// lasts at least one full timeout, and a device that sends nothing gives an empty list.
        /// </summary>
        public List<string> sendReceiveMultiple(string mnemonic)
        {
            try
            {
                string command = mnemonic;
                
                List<string> result = new List<string>();

                _serialPort.WriteLine(command);
                try
                {
                    while (true)
                    {
                        result.Add(_serialPort.ReadLine());
                    }
                }
                catch (Exception e)
                {
                    return result;
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the mnemonic plus all arguments joined with no separator and returns exactly one
        /// reply line; { "100", "1000", "50" } is sent as the mnemonic followed by "100100050". Any
        /// write or read failure, including a timeout, sets _disconnected before the exception is
        /// passed on.
        /// </summary>
        public string sendReceive(string mnemonic, string[] arguments)
        {
            try
            {       
                string command;
                if (arguments.Length == 0)
                {
                    command = mnemonic;
                }
                else
                {
                    command = mnemonic + string.Join("", arguments);
                }

                _serialPort.WriteLine(command);

                string result = _serialPort.ReadLine();

                return result;
            }
            catch (Exception e)
            {
                _disconnected = true;
                throw e;
            }
            
        }

        /// <summary>
        /// Uses the same request format as sendReceive, but any failure returns null instead of
        /// throwing, and _disconnected is left unchanged.
        /// </summary>
        public object sendReceiveWait(string mnemonic, string[] arguments)
        {
            try
            {
                string command;
                if (arguments.Length == 0)
                {
                    command = mnemonic;
                }
                else
                {
                    command = mnemonic + string.Join("", arguments);
                }

                _serialPort.WriteLine(command);

                return _serialPort.ReadLine();
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
    }
}
