/*
 * Talks to a device over a serial port, a TCP socket or a Modbus client, and exposes its settings
 * as properties and its actions as command methods. Connect matches a resource string against the
 * eight patterns built in BuildRegex, opens the matching transport, and sets _connection and in
 * some paths _protocol. Every property get or set goes to a parameter object built in
 * BuildProperties, which calls back into sendReceive, ReadModbus or WriteModbus depending on the
 * protocol passed in. Text replies are comma-separated lines whose first two hex fields are
 * decoded into ResponseFlag before the remaining fields are returned. A Connect method must
 * succeed before any property or command is used, because all of them go through the shared port,
 * socket or Modbus client fields.
 */
using EasyModbus;
using Microsoft.Win32;
using SMD3API;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Upsilon20API
{
    /// <summary>
    /// One instance holds one active connection at a time: the serial, socket and Modbus fields are
    /// shared by every property, command and connect method. Subclasses can override Connect,
    /// sendReceive, sendReceiveAll, ReadModbus and WriteModbus to change how traffic reaches the
    /// device.
    /// </summary>
    public class UPSILON20 
    {
        /// <summary>
        /// Returned by the read-only *Values properties, which cast the parameter object's Read
        /// result to this struct; both fields come from a single read of one parameter.
        /// </summary>
        public struct DualValues
        {
            public double User;
            public double Real;
        }

        /// <summary>
        /// Reused across connect attempts: the scanning loops change PortName on this same object
        /// and reopen it, and sendReceive reads and writes it whenever _connection is COM.
        /// </summary>
        protected SerialPort _serialPort;
        /// <summary>
        /// When true, the Text branch of every command method returns without sending anything or
        /// throwing. The Ethernet connect paths in Connect clear it.
        /// </summary>
        protected bool _emulationMode;

        /// <summary>
        /// Chooses the transport in sendReceive, sendReceiveAll and Disconnect. It is set by the
        /// connect methods before they open anything, so a failed attempt still leaves it changed.
        /// </summary>
        public ConectionType _connection;
        /// <summary>
        /// Passed to every parameter Read and Write and used by each command method to choose
        /// between the text mnemonic and the Modbus coil write. Connect sets it to MODBUS for a
        /// serial Modbus resource and to Text for an Ethernet text resource; other paths leave it
        /// as it was.
        /// </summary>
        public Protocol _protocol;

        #region OBJECTS INITIALIZATION
        /// <summary>
        /// Command descriptors created in BuildMethods. The command methods read their Mnemonic for
        /// text mode, their DataAddress for Modbus mode and, for the two move commands, their
        /// MinimumValue and MaximumValue.
        /// </summary>
        protected ClearClass clear;
        protected EmergencyStopClass emergencyStop;
        protected FactoryResetClass factoryReset;
        protected LoadClass load;
        protected MoveAbsoluteClass moveAbsolute;
        protected MoveRelativeClass moveRelative;
        protected MoveVelocityClass moveVelocity;
        protected QuickStopClass quickStop;
        protected StartBakeClass startBake;
        protected StartHomeClass startHome;
        protected StopClass stop;
        protected StoreClass store;

        /// <summary>
        /// Parameter objects created in BuildProperties. Each holds the three transport callbacks
        /// of this instance, so a property access on this class becomes a Read or Write on one of
        /// these objects.
        /// </summary>
        protected AccelerationClass acceleration;
        protected AccelerationCurrentClass accelerationCurrent;
        protected ActualPositionClass actualPosition;
        protected ActualStepFrequencyClass actualStepFrequency;
        protected BakeTemperatureClass bakeTemperature;
        protected CurrentReductionDelayClass currentReductionDelay;
        protected DecelerationClass deceleration;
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
        protected BoostEnableClass boostEnable;
        protected BoostJumpClass boostjump;
        protected RSModeClass rsmode;
        protected USBComClass usbcom;
        protected SERComClass sercom;
        protected ETHComClass ethcom;
        protected SlaveaddressClass slaveaddr;
        protected BaudClass baud;
        protected LinkClass link;
        protected DHCPClass dhcp;
        protected IPClass ipaddress;
        protected NetmaskClass netmask;
        protected GatewayClass gateway;
        protected MACClass mac;
        #endregion OBJECTS INITIALIZATION

        #region ETHERNET
        /// <summary>
        /// Parsed from the resource string in Connect or from each ping reply during
        /// ConnectEthernetSerialNumber; IPAddress.TryParse leaves it null when the text does not
        /// parse.
        /// </summary>
        IPAddress _ipAddress;
        int _tcpPort;
        /// <summary>
        /// Built in Connect from _ipAddress and _tcpPort. SerialNumberEthernetConnect replaces only
        /// its Address, so the port from the last Connect is kept while scanning other hosts.
        /// </summary>
        IPEndPoint _remoteEP;
        /// <summary>
        /// TCP socket used by the Ethernet branch of sendReceive and by Disconnect; each Ethernet
        /// connect method creates a new one with 3000 ms send and receive timeouts.
        /// </summary>
        Socket _sending;
        #endregion ETHERNET

        /// <summary>
        /// Built with this instance's ReadModbus as its callback; ReadModbus consults it after
        /// every holding-register read and discards the values unless CheckErrors returns 0.
        /// </summary>
        public ErrorCheck ErrorCheck;
        
        /// <summary>
        /// Checks the port status
        /// </summary>
        public bool PortIsOpen
        {
            // Reads the serial port state whatever _connection is, so under an Ethernet connection
            // it reports the serial port's state, not the socket's.
            get { return _serialPort.IsOpen; }
        }

        /// <summary>
        /// Gets the port name
        /// </summary>
        public string PortName
        {
            get { return _serialPort.PortName; }
        }
        
        /// <summary>
        /// Gets the baud rate
        /// </summary>
        public int PortBaud
        {
            get { return _serialPort.BaudRate; }
        }

        /// <summary>
        /// Overwritten with the decoded status and error fields of each reply parsed by sendReceive
        /// or sendReceiveAll, so it always describes the most recent text exchange.
        /// </summary>
        public U20ResponseFlags ResponseFlag
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the IP address
        /// </summary>
        public IPAddress ip
        {
            get
            {
                // Returns the address only while the connection type is Ethernet; after a serial
                // connect it returns null even if an address was parsed earlier.
                if (_connection == ConectionType.Ethernet)
                    return _ipAddress;
                else
                    return null;
            }
        }

        /// <summary>
        /// Checks if the port status is connected
        /// </summary>
        public bool IsConnected
        {
            // Reads the socket directly, so it throws NullReferenceException if no Ethernet
            // connect has created _sending yet.
            get {  return (_sending.Connected); }
        }

        /// <summary>
        /// The position of each pattern in this list is the case number in Connect's switch, so
        /// inserting or reordering entries changes which connection code runs.
        /// </summary>
        protected List<Regex> resourceStrings = new List<Regex>();

        /// <summary>
        /// Configured and connected only by the serial Modbus branch of Connect; ReadModbus and
        /// WriteModbus send through it regardless of _connection.
        /// </summary>
        private readonly ModbusClient modbusClient = new ModbusClient();

        /// <summary>
        /// Creates its own unopened SerialPort. ErrorCheck is built first so the ReadModbus
        /// callback exists before any parameter object can use it.
        /// </summary>
        public UPSILON20()
        {
            ErrorCheck = new ErrorCheck(this.ReadModbus);
            ResponseFlag = new U20ResponseFlags();
            _serialPort = new SerialPort();
            BuildRegex();
            BuildProperties();
            BuildMethods();
        }

        /// <summary>
        /// Uses the caller's SerialPort as is; ResponseFlag stays null here and is created by
        /// sendReceive on the first reply.
        /// </summary>
        public UPSILON20(SerialPort serialPort)
        {
            ErrorCheck = new ErrorCheck(this.ReadModbus);
            _serialPort = serialPort;
            BuildProperties();
            BuildRegex();
            BuildMethods();
        }

        /// <summary>
        /// Initiate the Properties Values
        /// </summary>
        private void BuildProperties()
        {
            // Each parameter gets delegates bound to this instance, so its Read and Write go
            // through the same port, socket or Modbus client as everything else here; which
            // callback is used depends on the protocol passed to Read or Write.
            acceleration = new AccelerationClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            accelerationCurrent = new AccelerationCurrentClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                               new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                               new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            actualPosition = new ActualPositionClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                     new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                     new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            actualStepFrequency = new ActualStepFrequencyClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                               new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                               new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            bakeTemperature = new BakeTemperatureClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                       new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                       new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            currentReductionDelay = new CurrentReductionDelayClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                                   new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                                   new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            deceleration = new DecelerationClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            freeWheel = new FreewheelClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                           new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                           new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            holdCurrent = new HoldCurrentClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                               new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                               new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            identify = new IdentifyClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                         new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                         new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            joystickAutoSelect = new JoystickAutoSelectClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                             new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                             new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            joystickMode = new JoystickModeClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            limitNegativeEnable = new LimitNegativeEnableClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                               new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                               new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            limitNegativePolarity = new LimitNegativePolarityClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                                   new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                                   new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            limitPositiveEnable = new LimitPositiveEnableClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                               new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                               new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            limitPositivePolarity = new LimitPositivePolarityClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                                   new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                                   new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            limitsEnable = new LimitsEnableClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            limitsStopMode = new LimitsStopModeClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                     new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                     new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            microstepTransition = new MicrostepTransitionClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                               new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                               new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            mode = new ModeClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            motorTemperature = new MotorTemperatureClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                    new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                    new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            powerdownDelay = new PowerdownDelayClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                     new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                     new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            relativePosition = new RelativePositionClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                         new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                         new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            resolution = new ResolutionClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                             new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                             new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            runCurrent = new RunCurrentClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                             new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                             new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            sensorSelect = new SensorSelectClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            serialNumber = new SerialNumberClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            startFrequency = new StartFrequencyClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                     new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                     new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            stepEdge = new StepEdgeClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                         new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                         new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            stepFrequency = new StepFrequencyClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                   new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                   new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            stepInterpolation = new StepInterpolationClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                           new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                           new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            stopFrequency = new StopFrequencyClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                   new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                   new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            useExternalEnable = new UseExternalEnableClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            zerowaitTime = new ZeroWaitTimeClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            boostEnable = new BoostEnableClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                               new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                               new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            boostjump = new BoostJumpClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                           new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                           new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            rsmode = new RSModeClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                     new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                     new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            usbcom = new USBComClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                     new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                     new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            sercom = new SERComClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                     new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                     new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            ethcom = new ETHComClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                     new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                     new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            slaveaddr = new SlaveaddressClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                              new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                              new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            baud = new BaudClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            link = new LinkClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            dhcp = new DHCPClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                 new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                 new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            ipaddress = new IPClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                    new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                    new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            netmask = new NetmaskClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                       new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                       new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            gateway = new GatewayClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                       new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                       new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
            mac = new MACClass(new BaseParameterClass.SendReceiveCallback(this.sendReceive),
                                       new BaseParameterClass.ReadModbusCallback(this.ReadModbus),
                                       new BaseParameterClass.WriteModbusCallback(this.WriteModbus));
        }

        /// <summary>
        /// Initiate the Methods' Values
        /// </summary>
        private void BuildMethods()
        {
            // Command descriptors take no callbacks: the command methods below do the sending
            // themselves using each descriptor's Mnemonic or DataAddress.
            clear = new ClearClass();
            emergencyStop = new EmergencyStopClass();
            factoryReset = new FactoryResetClass();
            load = new LoadClass();
            moveAbsolute = new MoveAbsoluteClass();
            moveRelative = new MoveRelativeClass();
            moveVelocity = new MoveVelocityClass();
            quickStop = new QuickStopClass();
            startBake = new StartBakeClass();
            startHome = new StartHomeClass();
            stop = new StopClass();
            store = new StoreClass();
        }

        private void BuildRegex()
        {
            // All patterns are anchored with ^ and $ and ignore case; a bare "COM" takes index 0
            // and scans every port.
            resourceStrings.Add(new Regex(@"^COM$", RegexOptions.IgnoreCase));
            // Matches forms such as "COM3 TEXT": a port name, one whitespace, then TEXT; Connect
            // uses the first space-separated token as the port name.
            resourceStrings.Add(new Regex(@"^COM[0-9]+\sTEXT$", RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^COM[0-9]+\sMODBUS$", RegexOptions.IgnoreCase));
            // A bare "NET" only lists local network interfaces in Connect; it never opens a
            // connection.
            resourceStrings.Add(new Regex(@"^NET$", RegexOptions.IgnoreCase));
            // Requires "NET", a dotted IPv4 address with each octet 0 to 255, a decimal port and
            // TEXT, each separated by one whitespace; Connect takes the address from token 1 and
            // the port from token 2.
            resourceStrings.Add(new Regex(@"^NET\s\b(?:(?:2(?:[0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9])\.){3}(?:(?:2([0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9]))\b\s[0-9]+\sTEXT$", RegexOptions.IgnoreCase));
            resourceStrings.Add(new Regex(@"^NET\s\b(?:(?:2(?:[0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9])\.){3}(?:(?:2([0-4][0-9]|5[0-5])|[0-1]?[0-9]?[0-9]))\b\s[0-9]+\sMODBUS$", RegexOptions.IgnoreCase));
            // A bare "USB" behaves like the bare "COM" case: the first port that answers the
            // handshake is kept.
            resourceStrings.Add(new Regex(@"^USB$", RegexOptions.IgnoreCase));
            // Matches "USB", two alphanumeric tokens and TEXT, for example "USB 1234 ABCD TEXT";
            // tokens 1 and 2 become the VID and PID given to FindUSBThroughID.
            resourceStrings.Add(new Regex(@"^USB\s[a-zA-Z0-9]+\s[a-zA-Z0-9]+\s+TEXT$", RegexOptions.IgnoreCase));
        }

        #region Parameters
        /// <summary>
        /// Gets the current acceleration [cst]
        /// </summary>
        public DualValues AccelerationValues
        {
            // Each get is a device round trip through the parameter object; the cast must match
            // the type Read returns for the current protocol, or an InvalidCastException is
            // thrown.
            get { return (DualValues)acceleration.Read(_protocol); }
        }

        /// <summary>
        /// Sets the current acceleration [cst]
        /// </summary>
        public double Acceleration
        {
            // Write-only: the value read back comes from AccelerationValues. The same pairing
            // applies to deceleration, microstep transition and the start, step and stop
            // frequencies.
            set { acceleration.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the current limit for acceleration phase
        /// </summary>
        public double AccelerationCurrent
        {
            // Get and set both pass _protocol, so after switching protocol the same property reads
            // through the other transport without any other change.
            get { return (double)accelerationCurrent.Read(_protocol); }
            set { accelerationCurrent.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Target Position [pos]
        /// </summary>
        public double ActualPosition
        {
            // Both directions reach the device immediately; setting writes the value at once
            // rather than storing it locally.
            get { return (double)actualPosition.Read(_protocol); }
            set { actualPosition.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets the Actual Step Frequency [cst]
        /// </summary>
        public double ActualStepFrequency
        {
            get { return (double)actualStepFrequency.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Bake Temperature [C]
        /// </summary>
        public int BakeTemperature
        {
            // Read is cast to int here, unlike the double currents and delays around it.
            get { return (int)bakeTemperature.Read(_protocol); }
            set { bakeTemperature.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual Current reduction delay [s]
        /// </summary>
        public double CurrentReductionDelay
        {
            get { return (double)currentReductionDelay.Read(_protocol); }
            set { currentReductionDelay.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets the current deceleration [cst/s]
        /// </summary>
        public DualValues DecelerationValues
        {
            get { return (DualValues)deceleration.Read(_protocol); }
        }

        /// <summary>
        /// Sets the current deceleration [cst/s]
        /// </summary>
        public double Deceleration
        {
            set { deceleration.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual Freewheel
        /// </summary>
        public Freewheel Freewheel
        {
            // Enum-typed properties cast the boxed Read result straight to the enum, so Read has
            // to return that enum type.
            set { freeWheel.Write(_protocol, value); }
            get { return (Freewheel)freeWheel.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Hold Current [A]
        /// </summary>
        public double HoldCurrent
        {
            set { holdCurrent.Write(_protocol, value); }
            get { return (double)holdCurrent.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Identify
        /// </summary>
        public bool Identify
        {
            set { identify.Write(_protocol, value); }
            get { return (bool)identify.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Joystick Auto-Select
        /// </summary>
        public bool JoyStickAutoSelect
        {
            set { joystickAutoSelect.Write(_protocol, value); }
            get { return (bool)joystickAutoSelect.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Joystick Mode
        /// </summary>
        public Jsmode JoyStickMode
        {
            set { joystickMode.Write(_protocol, value); }
            get { return (Jsmode)joystickMode.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Limit Negative Enable
        /// </summary>
        public bool LimitNegativeEnable
        {
            set { limitNegativeEnable.Write(_protocol, value); }
            get { return (bool)limitNegativeEnable.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Limit Negative Polarity
        /// </summary>
        public Polarity LimitNegativePolarity
        {
            set { limitNegativePolarity.Write(_protocol, value); }
            get { return (Polarity)limitNegativePolarity.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Limit Positive Enable
        /// </summary>
        public bool LimitPositiveEnable
        {
            set { limitPositiveEnable.Write(_protocol, value); }
            get { return (bool)limitPositiveEnable.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Limit Positive Polarity
        /// </summary>
        public Polarity LimitPositivePolarity
        {
            set { limitPositivePolarity.Write(_protocol, value); }
            get { return (Polarity)limitPositivePolarity.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Limits Enable
        /// </summary>
        public bool LimitsEnable
        {
            set { limitsEnable.Write(_protocol, value); }
            get { return (bool)limitsEnable.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Limits Stop Mode
        /// </summary>
        public StopMode LimitsStopMode
        {
            set { limitsStopMode.Write(_protocol, value); }
            get { return (StopMode)limitsStopMode.Read(_protocol); }
        }

        /// <summary>
        /// Gets the Actual Microstep Transition
        /// </summary>
        public DualValues MicrostepTransitionValues
        {
            get { return (DualValues)microstepTransition.Read(_protocol); }
        }

        /// <summary>
        /// Sets the microstep transition
        /// </summary>
        public double MicrostepTransition
        {
            set { microstepTransition.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual Mode
        /// </summary>
        public Mode Mode
        {
            set { mode.Write(_protocol, value); }
            get { return (Mode)mode.Read(_protocol); }
        }

        /// <summary>
        /// Gets Motor temperature [C]
        /// </summary>
        public double MotorTemperature
        {
            // Read-only; there is no setter, so nothing here writes this parameter.
            get { return (double)motorTemperature.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Powerdown Delay
        /// </summary>
        public double PowerdownDelay
        {
            get { return (double)powerdownDelay.Read(_protocol); }
            set { powerdownDelay.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Target Relative Position [pos]
        /// </summary>
        public double RelativePosition
        {
            get { return (double)relativePosition.Read(_protocol); }
            set { relativePosition.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual Resolution
        /// </summary>
        public Res Resolution
        {
            set { resolution.Write(_protocol, value); }
            get { return (Res)resolution.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Run Current [A]
        /// </summary>
        public double RunCurrent
        {
            set { runCurrent.Write(_protocol, value); }
            get { return (double)runCurrent.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Sensor Select
        /// </summary>
        public Tsel SensorSelect
        {
            set { sensorSelect.Write(_protocol, value); }
            get { return (Tsel)sensorSelect.Read(_protocol); }
        }

        /// <summary>
        /// Gets the Actual Serial Number
        /// </summary>
        public string Serial
        {
            // Read-only string from the device; the connect-by-serial-number methods do not use
            // this property but send their own query.
            get { return (string)serialNumber.Read(_protocol); }
        }

        /// <summary>
        /// Gets the start frequency [cst]
        /// </summary>
        public DualValues StartFrequencyValues
        {
            get { return (DualValues)startFrequency.Read(_protocol); }
        }

        /// <summary>
        /// Sets the start frequency [cst]
        /// </summary>
        public double StartFrequency
        {
            set { startFrequency.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the step edge
        /// </summary>
        public Edge StepEdge
        {
            get { return (Edge)stepEdge.Read(_protocol); }
            set { stepEdge.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets the step frequency [cst]
        /// </summary>
        public DualValues StepFrequecyValues
        {
            get { return (DualValues)stepFrequency.Read(_protocol); }
        }

        /// <summary>
        /// Sets the step frequency [cst]
        /// </summary>
        public double StepFrequecy
        {
            set { stepFrequency.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the step interpolation
        /// </summary>
        public Interp StepInterpolation
        {
            set { stepInterpolation.Write(_protocol, value); }
            get { return (Interp)stepInterpolation.Read(_protocol); }
        }

        /// <summary>
        /// Gets the stop frequency [cst]
        /// </summary>
        public DualValues StopFrequencyValues
        {
            get { return (DualValues)stopFrequency.Read(_protocol); }
        }

        /// <summary>
        /// Sets the stop frequency [cst]
        /// </summary>
        public double StopFrequency
        {
            set { stopFrequency.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual Use External Enable
        /// </summary>
        public bool UseExternalEnable
        {
            set { useExternalEnable.Write(_protocol, value); }
            get { return (bool)useExternalEnable.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual Zero Wait Time [s]
        /// </summary>
        public double ZerowaitTime
        {
            get { return (double)zerowaitTime.Read(_protocol); }
            set { zerowaitTime.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual BoostEnable
        /// </summary>
        public int BoostEnable
        {
            // Read as int, while the other enable flags in this class are bool.
            set { boostEnable.Write(_protocol, value); }
            get { return (int)boostEnable.Read(_protocol); }
        }

        /// <summary>
        /// Gets the Actual Boost Jumper
        /// </summary>
        public int BoostJumper
        {
            get { return (int)boostjump.Read(_protocol); }
        }

        /// <summary>
        /// Gets/Sets the Actual RS Mode
        /// </summary>
        public RS RSMode
        {
            get { return (RS)rsmode.Read(_protocol); }
            set { rsmode.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual USBCom
        /// </summary>
        public Protocol USBCom
        {
            // These three properties read or write the protocol setting of a device interface,
            // which is separate from the _protocol field this class uses to talk to the device.
            get { return (Protocol)usbcom.Read(_protocol); }
            set { usbcom.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual SERCom
        /// </summary>
        public Protocol SERCom
        {
            get { return (Protocol)sercom.Read(_protocol); }
            set { sercom.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual ETHCom
        /// </summary>
        public Protocol ETHCom
        {
            get { return (Protocol)ethcom.Read(_protocol); }
            set { ethcom.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual SlaveAddress
        /// </summary>
        public string SlaveAddress
        {
            get { return (string)slaveaddr.Read(_protocol); }
            set { slaveaddr.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual Baud
        /// </summary>
        public BaudRate Baud
        {
            // Writes only the device's setting; the local serial port keeps the 115200 baud set by
            // SerialConnect until the port is reconfigured.
            get { return (BaudRate)baud.Read(_protocol); }
            set { baud.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual Link
        /// </summary>
        public int Link
        {
            get { return (int)link.Read(_protocol); }
            set { link.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual DHCP
        /// </summary>
        public int DHCP
        {
            get { return (int)dhcp.Read(_protocol); }
            set { dhcp.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual IP
        /// </summary>
        public string IP
        {
            // Device-side address setting as a string; it is separate from _ipAddress, which is
            // the address this class connected to.
            get { return (string)ipaddress.Read(_protocol); }
            set { ipaddress.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual Netmask
        /// </summary>
        public string Netmask
        {
            get { return (string)netmask.Read(_protocol); }
            set { netmask.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets/Sets the Actual Gateway
        /// </summary>
        public string Gateway
        {
            get { return (string)gateway.Read(_protocol); }
            set { gateway.Write(_protocol, value); }
        }

        /// <summary>
        /// Gets the Actual MAC
        /// </summary>
        public string MAC
        {
            // Read-only, like Serial and BoostJumper.
            get { return (string)mac.Read(_protocol); }
        }

        #endregion

        #region Methods

        public void Clear()
        {
            // Each command method follows this shape: Text sends the mnemonic and maps an error
            // reply to an exception, and MODBUS writes 1 to the command's coil. Any other protocol
            // value does nothing.
            switch (_protocol)
            {
                case Protocol.Text:
                    // In emulation the command completes silently without sending anything.
                    if (_emulationMode)
                        break;
                    // Sends the bare mnemonic; sendReceive has already removed the two hex flag
                    // fields, so rs holds only the payload.
                    string[] rs = sendReceive(clear.Mnemonic, new string[0]);

                    // A reply with just the flag fields leaves rs empty and counts as success.
                    if (rs.Length == 0)
                        break;

                    // Order matters: every specific code also contains "ERR", so the catch-all
                    // test has to come last. For a reply payload "ERR -2", InvalidDataException is
                    // thrown carrying the joined fields; "ERR -5" throws InvalidOperationException
                    // with no message.
                    if (rs[0].Contains("ERR -2"))
                        throw new InvalidDataException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -1"))
                        throw new InvalidOperationException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (rs[0].Contains("ERR"))
                        throw new Exception(string.Join(",", rs));
                    break;

                // ConvertIntToRegisters(1, LowHigh) puts the low word first, so data[0] is 1 and
                // WriteModbus turns the coil at DataAddress on.
                case Protocol.MODBUS:
                    rs = WriteModbus(clear.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// Same send-and-map pattern as Clear, using this descriptor's mnemonic and coil address.
        /// </summary>
        public void EmergencyStop()
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    string[] rs = sendReceive(emergencyStop.Mnemonic, new string[0]);

                    if (rs.Length == 0)
                        break;

                    if (rs[0].Contains("ERR -2"))
                        throw new InvalidDataException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -1"))
                        throw new InvalidOperationException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (rs[0].Contains("ERR"))
                        throw new Exception(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(emergencyStop.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// Same pattern as Clear. The reply is checked only on the text path; the Modbus path
        /// relies on WriteModbus throwing.
        /// </summary>
        public void FactoryReset()
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    string[] rs = sendReceive(factoryReset.Mnemonic, new string[0]);

                    if (rs.Length == 0)
                        break;

                    if (rs[0].Contains("ERR -2"))
                        throw new InvalidDataException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -1"))
                        throw new InvalidOperationException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (rs[0].Contains("ERR"))
                        throw new Exception(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(factoryReset.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// Same pattern as Clear, with this descriptor's mnemonic and coil address.
        /// </summary>
        public void Load()
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    string[] rs = sendReceive(load.Mnemonic, new string[0]);

                    if (rs.Length == 0)
                        break;

                    if (rs[0].Contains("ERR -2"))
                        throw new InvalidDataException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -1"))
                        throw new InvalidOperationException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (rs[0].Contains("ERR"))
                        throw new Exception(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(load.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// Takes a target value that is range-checked and sent only on the text path.
        /// </summary>
        public void MoveAbsolute(int value)
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    // Checked before any I/O: a value outside the descriptor's bounds throws
                    // ArgumentOutOfRangeException and nothing is sent.
                    if (value > moveAbsolute.MaximumValue || value < moveAbsolute.MinimumValue)
                        throw new ArgumentOutOfRangeException();
                    // The value is sent as decimal text after the mnemonic; for 1000 the line is
                    // the mnemonic, a comma and "1000".
                    string[] rs = sendReceive(moveAbsolute.Mnemonic, new string[] { Convert.ToInt32(value).ToString() });

                    if (rs.Length == 0)
                        break;

                    // Unlike the argumentless commands, there is no separate "ERR -5" branch here;
                    // such a reply lands in the catch-all and throws a plain Exception.
                    if (rs[0].Contains("ERR -2"))
                        throw new InvalidDataException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -1"))
                        throw new InvalidOperationException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR"))
                        throw new Exception(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(moveAbsolute.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// Same as MoveAbsolute but checked against moveRelative's bounds.
        /// </summary>
        public void MoveRelative(int value)
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    if (value > moveRelative.MaximumValue || value < moveRelative.MinimumValue)
                        throw new ArgumentOutOfRangeException();
                    string[] rs = sendReceive(moveRelative.Mnemonic, new string[] { Convert.ToInt32(value).ToString() });

                    if (rs.Length == 0)
                        break;

                    if (rs[0].Contains("ERR -2"))
                        throw new InvalidDataException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -1"))
                        throw new InvalidOperationException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR"))
                        throw new Exception(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(moveRelative.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// The argument is a string passed through untouched, with no range check.
        /// </summary>
        public void MoveVelocity(string value)
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    string[] rs = sendReceive(moveVelocity.Mnemonic, new string[] { value });

                    if (rs.Length == 0)
                        break;

                    // Any error reply becomes InvalidDataException; unlike the other commands,
                    // error codes are not told apart.
                    if (rs[0].Contains("ERR"))
                        throw new InvalidDataException(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(moveVelocity.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// Same pattern as Clear, with this descriptor's mnemonic and coil address.
        /// </summary>
        public void QuickStop()
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    string[] rs = sendReceive(quickStop.Mnemonic, new string[0]);

                    if (rs.Length == 0)
                        break;

                    if (rs[0].Contains("ERR -2"))
                        throw new InvalidDataException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -1"))
                        throw new InvalidOperationException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (rs[0].Contains("ERR"))
                        throw new Exception(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(quickStop.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// Same pattern as Clear, with this descriptor's mnemonic and coil address.
        /// </summary>
        public void StartBake()
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    string[] rs = sendReceive(startBake.Mnemonic, new string[0]);

                    if (rs.Length == 0)
                        break;

                    if (rs[0].Contains("ERR -2"))
                        throw new InvalidDataException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -1"))
                        throw new InvalidOperationException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (rs[0].Contains("ERR"))
                        throw new Exception(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(startBake.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }
        /// <summary>
        /// Like MoveVelocity: the string argument is sent as is and any error reply throws
        /// InvalidDataException.
        /// </summary>
        public void StartHome(string value)
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    string[] rs = sendReceive(startHome.Mnemonic, new string[] { value });

                    if (rs.Length == 0)
                        break;

                    if (rs[0].Contains("ERR"))
                        throw new InvalidDataException(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(startHome.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// Same pattern as Clear, with this descriptor's mnemonic and coil address.
        /// </summary>
        public void Stop()
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    string[] rs = sendReceive(stop.Mnemonic, new string[0]);

                    if (rs.Length == 0)
                        break;

                    if (rs[0].Contains("ERR -2"))
                        throw new InvalidDataException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -1"))
                        throw new InvalidOperationException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (rs[0].Contains("ERR"))
                        throw new Exception(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(stop.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// Same pattern as Clear, with this descriptor's mnemonic and coil address.
        /// </summary>
        public void Store()
        {
            switch (_protocol)
            {
                case Protocol.Text:
                    if (_emulationMode)
                        break;
                    string[] rs = sendReceive(store.Mnemonic, new string[0]);

                    if (rs.Length == 0)
                        break;

                    if (rs[0].Contains("ERR -2"))
                        throw new InvalidDataException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -1"))
                        throw new InvalidOperationException(string.Join(",", rs));
                    else if (rs[0].Contains("ERR -5"))
                        throw new InvalidOperationException();
                    else if (rs[0].Contains("ERR"))
                        throw new Exception(string.Join(",", rs));
                    break;

                case Protocol.MODBUS:
                    rs = WriteModbus(store.DataAddress, ModbusTables.FC05, ModbusClient.ConvertIntToRegisters(1, ModbusClient.RegisterOrder.LowHigh));
                    break;
            }
        }

        /// <summary>
        /// Returns true only when a connection was opened and, for the serial and Ethernet Modbus
        /// paths, the handshake passed. A resource matching none of the patterns, or whose case
        /// breaks out of the switch, ends at the final return false.
        /// </summary>
        public virtual bool Connect(string resource)
        {
            string[] split;

            string[] ports;

            // Tokens are taken by single spaces, so "COM3 TEXT" gives "COM3" and "TEXT". A
            // resource with other whitespace between tokens can still match a pattern but split
            // into different tokens.
            split = resource.Split(' ');
            ports = new string[0];

            // Every pattern is tested in index order; the switch either returns or breaks, and
            // after a break the loop goes on testing the later patterns.
            for (int i = 0; i < resourceStrings.Count; i++)
            {
                if (resourceStrings[i].IsMatch(resource))
                {
                    switch (i)
                    {
                        //connect to the first comport found
                        //ASRL
                        case 0:
                            // Tries each port the system reports and keeps the first one whose
                            // SerialConnect handshake succeeds.
                            _connection = ConectionType.COM;
                            ports = SerialPort.GetPortNames();

                            for (int v = 0; v < ports.Length; v++)
                            {
                                try
                                {
                                    _serialPort.PortName = ports[v];
                                    SerialConnect();

                                    return true;
                                }
                                catch (UnauthorizedAccessException )
                                {
                                    // UnauthorizedAccessException means the port could not be
                                    // opened here; the scan moves on without closing it.
                                    Console.WriteLine("Already Connected");
                                    continue;
                                }
                                catch (Exception)
                                {
                                    // Any other failure, including a handshake reply without
                                    // "Remote" or "ERR", closes the port before the next name is
                                    // tried.
                                    _serialPort.Close();
                                    Console.WriteLine("Error");
                                    continue;
                                }
                            }

                            // No port answered, or the system reported no ports.
                            return false;
                        //ASRL + text mode
                        case 1:
                            _connection = ConectionType.COM;

                            try
                            {
                                // The token before "TEXT" is the port name; only that port is
                                // tried.
                                _serialPort.PortName = split[0];
                                SerialConnect();

                                return true;
                            }
                            catch(UnauthorizedAccessException)
                            {
                                Console.WriteLine("Already Connected");
                                return false;
                            }
                            catch (Exception)
                            {
                                _serialPort.Close();
                                Console.WriteLine("Error");
                                return false;
                            }
                        //ASRL + MODBUS
                        case 2:
                            _connection = ConectionType.COM;
                            // Set before the handshake; sendReceive chooses its path from
                            // _connection, so the text exchange still runs over the serial port.
                            _protocol = Protocol.MODBUS;

                            _serialPort.PortName = split[0];
                            // Outside the try, so a port that fails to open or answer throws out
                            // of Connect instead of returning false.
                            SerialConnect();

                            //start modbus client
                            modbusClient.SerialPort = _serialPort.PortName;
                            // Serial settings for the Modbus client mirror the 115200 8N1 setup of
                            // SerialConnect, with a 2000 ms connection timeout.
                            modbusClient.Parity = System.IO.Ports.Parity.None;
                            modbusClient.Baudrate = 115200;
                            modbusClient.StopBits = System.IO.Ports.StopBits.One;
                            modbusClient.ConnectionTimeout = 2000;

                            // The port change is sent over text first, then the text port is
                            // closed, and only then does the Modbus client open the same port
                            // name; opening it while _serialPort still holds it would fail.
                            try
                            {
                                //send the USB protocol change to the device
                                string[] rs = sendReceive("usbcom", new string[] { "1" });

                                //close old port
                                _serialPort.Close();

                                //start modbus communication
                                modbusClient.Connect();

                                return true;
                            }
                            catch(Exception)
                            {
                                return false;
                            }

                        //INSTR for network
                        case 3:
                            // Lists the local network interfaces
                            System.Net.NetworkInformation.NetworkInterface[] rapnet = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                            // Only prints information; this case connects nothing and falls
                            // through to return false.
                            Console.WriteLine("Retriving basic information of network.\n\n");
                            foreach (System.Net.NetworkInformation.NetworkInterface net in rapnet)
                            {
                                foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in net.GetIPProperties().UnicastAddresses)
                                {
                                    if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                        Console.WriteLine(ip.Address.ToString());
                                }
                                Console.WriteLine("Network Discription  :  " + net.Description);
                                Console.WriteLine("Network ID  :  " + net.Id);
                                Console.WriteLine("Network Name  :  " + net.Name);
                                Console.WriteLine("Network interface type  :  " + net.NetworkInterfaceType.ToString());
                                Console.WriteLine("Network Operational Status   :   " + net.OperationalStatus.ToString());
                                Console.WriteLine("Network Spped   :   " + net.Speed.ToString());
                                Console.WriteLine("Support Multicast   :   " + net.SupportsMulticast.ToString());
                                Console.WriteLine();
                            }
                            // After this break the loop keeps testing the later patterns, none of
                            // which match a bare "NET", so Connect returns false.
                            break;
                        //ETHERNET + TEXT
                        case 4:
                            try
                            {
                                // Fields are set before the socket opens, so a failed attempt
                                // still leaves the connection type as Ethernet.
                                _connection = ConectionType.Ethernet;
                                _protocol = Protocol.Text;
                                _emulationMode = false;

                                //connect through ip address
                                IPAddress.TryParse(split[1], out _ipAddress);
                                // An unparsable address leaves _ipAddress null and IPEndPoint
                                // throws, and an unparsable port becomes 0; either way the catch
                                // below returns false.
                                int.TryParse(split[2], out _tcpPort);

                                _remoteEP = new IPEndPoint(_ipAddress, _tcpPort);

                                // Builds the socket directly instead of calling EthernetConnect,
                                // so no MODE handshake is sent on this text path.
                                _sending = new System.Net.Sockets.Socket(_ipAddress.AddressFamily,
                                                                     System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp)
                                {
                                    ReceiveTimeout = 3000,
                                    SendTimeout = 3000
                                };

                                // Blocks until connected or the connect fails; a refusal throws
                                // SocketException, which the catch turns into false.
                                _sending.Connect(_remoteEP);
                                Console.WriteLine("Socket connected to {0}",
                                                _sending.RemoteEndPoint.ToString());

                                return true;
                            }
                            catch (Exception excp)
                            {
                                Console.WriteLine(excp.Message);
                                return false;
                            }

                        //ETHERNET + MODBUS
                        case 5:
                            try
                            {
                                // This path leaves _protocol as it was and uses EthernetConnect,
                                // which checks the device with the MODE handshake.
                                _connection = ConectionType.Ethernet;
                                _emulationMode = false;

                                //connect through ip address
                                IPAddress.TryParse(split[1], out _ipAddress);
                                // Same parsing rules as the text case: a bad address throws in
                                // IPEndPoint and a bad port becomes 0.
                                int.TryParse(split[2], out _tcpPort);

                                _remoteEP = new IPEndPoint(_ipAddress, _tcpPort);

                                // Throws if the socket cannot connect or the handshake reply lacks
                                // "Remote" and "ERR"; the catch turns either into false.
                                EthernetConnect();
                                Console.WriteLine("Socket connected to {0}",
                                                _sending.RemoteEndPoint.ToString());

                                return true;
                            }
                            catch (Exception)
                            {
                                return false;
                            }

                        //connect to the first comport found
                        //USB
                        case 6:
                            // Identical to the bare "COM" case: every system port is tried in
                            // order and the first that passes the handshake is kept.
                            _connection = ConectionType.COM;
                            ports = SerialPort.GetPortNames();

                            for (int v = 0; v < ports.Length; v++)
                            {
                                try
                                {
                                    _serialPort.PortName = ports[v];
                                    SerialConnect();

                                    return true;
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    Console.WriteLine("Already Connected");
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

                        //USB + VID + PID
                        case 7:
                            // Only ports that are both listed by the system and registered under
                            // the given VID and PID are tried.
                            _connection = ConectionType.COM;

                            // Taken once, before the registry lookup, and used to filter the names
                            // that FindUSBThroughID returns.
                            ports = SerialPort.GetPortNames();

                            //FOR EACH USB PORT MATCHING THE VID AND PID
                            foreach (string item in FindUSBThroughID(split[1], split[2]))
                            {
                                //COMPARE IF IT IS IN THE LIST OF SERIALPORTS
                                for (int v = 0; v < ports.Length; v++)
                                {
                                    // Exact, case-sensitive comparison, so a registry PortName
                                    // must spell the port the same way as GetPortNames does.
                                    if (item == ports[v])
                                    {
                                        try
                                        {
                                            _serialPort.PortName = ports[v];
                                            SerialConnect();

                                            return true;
                                        }
                                        catch (UnauthorizedAccessException)
                                        {
                                            // Unlike the other failures, this one lets the search
                                            // continue with the next matching port.
                                            Console.WriteLine("Already Connected");
                                        }
                                        catch (System.TimeoutException)
                                        {
                                            // A timeout or any other error ends the whole search
                                            // after closing and disposing the port.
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
                            // No registered port connected; the loop goes on testing later
                            // patterns, which do not match a USB resource, then returns false.
                            break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tries the named port first, then every system port, and keeps the first one whose reply
        /// to the serial-number query equals number exactly.
        /// </summary>
        public bool ConnectSerialNumber(string connection, string number)
        {
            string[] ports = new string[0];

            //COM
            _connection = ConectionType.COM;
            // The list is taken before trying the named port, and it can include that port, which
            // is then tried a second time.
            ports = SerialPort.GetPortNames();
            _serialPort.PortName = connection;

            try
            {
                // On a mismatch the named port is left open when the loop starts; any exception
                // closes it.
                if (SerialNumberConnect(number))
                    return true;
            }
            catch (UnauthorizedAccessException)
            {
                Console.WriteLine("Already Connected");
            }
            catch (Exception)
            {
                _serialPort.Close();
                Console.WriteLine("Error");
            }


            // Each candidate is opened with SerialNumberConnect; a port that answers with a
            // different number is closed and disposed before the next name.
            for (int v = 0; v < ports.Length; v++)
            {
                //try each comport if serial number matches
                try
                {
                    _serialPort.PortName = ports[v];
                    if (SerialNumberConnect(number))
                        return true;

                    _serialPort.Close();
                    _serialPort.Dispose();
                }
                catch (UnauthorizedAccessException)
                {
                    Console.WriteLine("Already Connected");
                }
                catch (Exception)
                {
                    _serialPort.Close();
                    Console.WriteLine("Error");
                }
            }

            return false;
        }

        /// <summary>
        /// Tries the address already set by an earlier Connect first, then pings the local /24
        /// range and tries each host that answers, keeping the first whose serial number equals
        /// number.
        /// </summary>
        public bool ConnectEthernetSerialNumber(string number)
        {
            //ETHERNET
            _connection = ConectionType.Ethernet;

            try
            {
                // Uses _remoteEP and _ipAddress from an earlier Connect; if none was made, this
                // throws and the catch below moves on to the scan.
                if (SerialNumberEthernetConnect(number))
                    return true;
            }
            catch (UnauthorizedAccessException)
            {
                Console.WriteLine("Already Connected");
            }
            catch (Exception)
            {
                _serialPort.Close();
                Console.WriteLine("Error");
            }

            //SCAN NETWORK
            string myipsplit = string.Empty;
            // Takes the first IPv4 address of this host and splits it into octets; with no IPv4
            // address FirstOrDefault gives null and this line throws out of the method.
            string[] myip = Dns.GetHostAddresses(Dns.GetHostName()).Where(ip => ip.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault().ToString().Split('.');

            // Joins all but the last octet with trailing dots: for four octets it keeps the first
            // three and yields a prefix such as "10.0.0.", to which host numbers are appended.
            for (int i = 1; i < myip.Length; i++)
            {
                myipsplit += myip[i - 1] + ".";
            }

            // Indexed by the last octet so the parallel pings each write their own slot and no
            // locking is needed; slot 0 stays null.
            string[] results = new string[256];
            // Pings hosts 1 to 255 of the prefix in parallel, each with a 100 ms timeout.
            Parallel.For(1, 256, id =>
            {
                Ping myping = new Ping();
                string host = myipsplit + id.ToString();
                PingReply reply = myping.Send(host, 100);
                if (reply != null && reply.Status == IPStatus.Success)
                {
                    // Only hosts that answered are recorded; timeouts and failures leave their
                    // slot null.
                    results[id] = reply.Address.ToString();
                }
            });

            StringBuilder sb = new StringBuilder();
            // All is used only to visit every slot; the lambda returns true so iteration never
            // stops early. Addresses are appended in ascending last-octet order, each followed by
            // a space.
            results.All(x => { if (x != null) sb.AppendFormat("{0} ", x); return true; });

            // The trailing space makes the last token empty; parsing it fails and the attempt
            // throws inside the try, so it is skipped.
            foreach (string item in sb.ToString().Split(' '))
            {
                try
                {
                    // The port stays the one already in _remoteEP; only the address changes from
                    // host to host.
                    IPAddress.TryParse(item, out _ipAddress);
                    if (SerialNumberEthernetConnect(number))
                        return true;
                }
                catch (Exception)
                {
                    continue;
                }
            }

            return false;
        }

        /// <summary>
        /// Configures 115200 baud, 8 data bits, no parity, one stop bit, ASCII and CRLF line
        /// endings with 3000 ms timeouts, then opens the port and checks it with a MODE exchange.
        /// Throws when the port cannot open, the device does not answer in time, or the reply fails
        /// the check.
        /// </summary>
        private void SerialConnect()
        {
            _serialPort.Encoding = Encoding.ASCII;
            _serialPort.BaudRate = 115200;
            _serialPort.Handshake = Handshake.None;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            // sendReceive uses WriteLine and ReadLine, so this terminator frames both the sent
            // command and the expected reply.
            _serialPort.NewLine = "\r\n";
            _serialPort.ReadTimeout = 3000;
            _serialPort.WriteTimeout = 3000;
            // Throws UnauthorizedAccessException if the port is held elsewhere; the callers catch
            // that separately.
            _serialPort.Open();

            try
            {
                // Sends "MODE,1". The returned array holds only the payload, so rs[0] is the first
                // field after the two hex flags, and an empty payload throws
                // IndexOutOfRangeException.
                string[] rs = sendReceive("MODE",new string[] { "1"});

                //if the rs is Remote or an error, accept port
                if (!rs[0].Contains("Remote") && !rs[0].Contains("ERR"))
                    throw new Exception();
            }
            catch (Exception excp)
            {
                throw excp;
            }

            // Clears leftover bytes after the handshake so the next exchange starts from empty
            // buffers.
            _serialPort.DiscardInBuffer();
            _serialPort.DiscardOutBuffer();
        }

        /// <summary>
        /// Opens a new socket to _remoteEP with 3000 ms timeouts and runs the same MODE check as
        /// SerialConnect; any failure is thrown to the caller.
        /// </summary>
        private void EthernetConnect()
        {
            _sending = new System.Net.Sockets.Socket(_ipAddress.AddressFamily,
                                                                     System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp)
            {
                ReceiveTimeout = 3000,
                SendTimeout = 3000
            };

            // Must connect before the handshake, because sendReceive sends through _sending.
            _sending.Connect(_remoteEP);

            try
            {
                // Accepted when the payload's first field contains "Remote" or "ERR", the same
                // rule as the serial check.
                string[] rs = sendReceive("MODE",new string[] { "1"});

                //if the rs is Remote or an error, accept port
                if (!rs[0].Contains("Remote") && !rs[0].Contains("ERR"))
                    throw new Exception();
            }
            catch (Exception excp)
            {
                throw excp;
            }
        }

        /// <summary>
        /// Opens a fresh socket to _ipAddress on the port from the last Connect and compares the
        /// device's reply to the "SER" query with number.
        /// </summary>
        private bool SerialNumberEthernetConnect(string number)
        {
            // A null _ipAddress or _remoteEP throws here, before any socket is created.
            _remoteEP.Address = _ipAddress;
            _sending = new System.Net.Sockets.Socket(_ipAddress.AddressFamily,
                                                                     System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp)
            {
                ReceiveTimeout = 3000,
                SendTimeout = 3000
            };

            _sending.Connect(_remoteEP);

            try
            {
                // The empty argument makes the sent line "SER," with a trailing comma. The
                // comparison is exact and case-sensitive, and an empty payload throws
                // IndexOutOfRangeException.
                bool val = sendReceive("SER", new string[]{ "" })[0] == number;

                return val;
            }
            catch (Exception excp)
            {
                throw excp;
            }
        }

        /// <summary>
        /// Same line settings as SerialConnect but with 2000 ms timeouts and no MODE handshake; the
        /// port is opened and checked only by its reply to "SER,".
        /// </summary>
        private bool SerialNumberConnect(string number)
        {
            _serialPort.BaudRate = 115200;
            _serialPort.Handshake = Handshake.None;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.NewLine = "\r\n";
            // Shorter than SerialConnect's 3000 ms, so each non-responding port in the scan costs
            // less waiting.
            _serialPort.ReadTimeout = 2000;
            _serialPort.WriteTimeout = 2000;
            _serialPort.Open();

            try
            {
                // Returns false on a mismatch while leaving the port open; ConnectSerialNumber
                // closes it in its scanning loop.
                bool val = sendReceive("SER", new string[] { "" })[0] == number;

                return val;
            }
            catch (Exception excp)
            {
                throw excp;
            }
        }

        /// <summary>
        /// Reads the Windows registry under HKLM\SYSTEM\CurrentControlSet\Enum and returns the
        /// PortName of every device instance whose key name starts with VID_{VID}, any one
        /// character, then PID_{PID}.
        /// </summary>
        public List<string> FindUSBThroughID(string VID, string PID)
        {
            // The "." between the two IDs matches any single character, so separators such as "&"
            // or "+" both match; VID and PID are inserted into the pattern as given.
            Regex temp = new Regex(string.Format(@"^VID_{0}.PID_{1}", VID, PID), RegexOptions.IgnoreCase);
            List<string> names = new List<string>();

            // Only available on Windows, through Microsoft.Win32.Registry; OpenSubKey returns null
            // if the key is missing or cannot be read.
            RegistryKey rk1 = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum");

            foreach (string s3 in rk1.GetSubKeyNames())
            {
                RegistryKey rk2 = rk1.OpenSubKey(s3);

                // Walks every enumerator key, not only USB, so a matching key under another bus
                // also contributes ports.
                foreach (string s in rk2.GetSubKeyNames())
                {
                    if (temp.Match(s).Success)
                    {
                        RegistryKey rk3 = rk2.OpenSubKey(s);

                        foreach (string s2 in rk3.GetSubKeyNames())
                        {
                            // Instances without a Device Parameters subkey are skipped; if the
                            // subkey has no PortName value, null is added to the list.
                            RegistryKey rk4 = rk3.OpenSubKey(s2).OpenSubKey("Device Parameters");
                            if (rk4 != null)
                                names.Add((string)rk4.GetValue("PortName"));
                        }
                    }
                }
            }

            // Names are returned in registry order and can repeat; Connect tries them in that
            // order.
            return names;
        }

        /// <summary>
        /// Releases whichever transport _connection names; the other transport and the Modbus
        /// client are left as they are.
        /// </summary>
        public void Disconnect()
        {
            switch (_connection)
            {
                case ConectionType.COM:
                    // A closed port is left untouched; an open one is closed and disposed, and a
                    // disposed port cannot be reopened by later Connect calls.
                    if (_serialPort.IsOpen)
                    {
                        _serialPort.Close();
                        _serialPort.Dispose();
                    }
                    break;
                case ConectionType.Ethernet:
                    // A socket that is no longer connected is not closed here.
                    if(_sending.Connected)
                    {
                        // Disconnect(true) marks the socket as reusable, but it is closed and
                        // disposed right after anyway.
                        _sending.Disconnect(true);
                        _sending.Close();
                        _sending.Dispose();
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends one command line and returns the reply fields after the first two, having decoded
        /// those two hex fields into ResponseFlag.Status and ResponseFlag.Error. Example: a reply
        /// "0010,0000,Remote" sets Status to 16 and Error to 0 and returns { "Remote" }.
        /// </summary>
        public virtual string[] sendReceive(string mnemonic, string[] arguments)
        {
            // This placeholder is returned only when _connection matches neither case.
            string[] rs = new string[] { " " };

            switch (_connection)
            {
                case ConectionType.COM:
                    try
                    {
                        // Drops stale input first so a late reply from an earlier command is not
                        // read as the answer to this one.
                        _serialPort.DiscardOutBuffer();
                        _serialPort.DiscardInBuffer();

                        string message;

                        // Format is the mnemonic then each argument after a comma, so
                        // sendReceive("MODE", { "1" }) writes "MODE,1" plus the port's NewLine.
                        if (arguments.Length == 0)
                            message = mnemonic;
                        else
                            message = mnemonic + "," + String.Join(",", arguments);

                        string[] state = null;
                        _serialPort.WriteLine(message);
                        // Blocks until a full line arrives or ReadTimeout expires, which throws
                        // TimeoutException to the caller.
                        state = _serialPort.ReadLine().Split(',');

                        // A valid reply has at least the two flag fields; anything shorter throws
                        // InvalidDataException with the raw text.
                        if (state.Length < 2)
                            throw new InvalidDataException(String.Join(",", state));

                        // Created here because the constructor that takes a SerialPort does not
                        // create it.
                        if (ResponseFlag == null)
                            ResponseFlag = new U20ResponseFlags();

                        // Parsed as hexadecimal, so "00FF" gives 255; values that do not fit in 16
                        // bits, such as "10000" (65536), are rejected before the enum cast.
                        int temp = Convert.ToInt32(state[0], 16);
                        if (temp > 65535)
                            throw new InvalidDataException(String.Join(",", state));
                        else
                            ResponseFlag.Status = (U20ResponseFlags.States)temp;

                        // The second field goes through the same hex parse and 16-bit bound, then
                        // sets the error flags.
                        temp = Convert.ToInt32(state[1], 16);
                        if (temp > 65535)
                            throw new InvalidDataException(String.Join(",", state));
                        else
                            ResponseFlag.Error = (U20ResponseFlags.Errors)temp;


                        // Payload length is the field count minus 2, so a reply with only the two
                        // flags yields an empty array.
                        rs = new string[state.Length - 2];

                        if (state.Length > 2)
                            Array.Copy(state, 2, rs, 0, state.Length - 2);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    return rs;
                // Same parsing as the serial branch, but the line terminator is added by hand
                // because a socket has no NewLine setting.
                case ConectionType.Ethernet:
                    try
                    {
                        byte[] msg;
                        // One Receive fills at most 1024 bytes, and whatever that single call
                        // returns is parsed as the whole reply.
                        byte[] receiving = new byte[1024];

                        // Adds CRLF explicitly, matching the terminator the serial path uses
                        // through NewLine.
                        if (arguments.Length == 0)
                            msg = Encoding.ASCII.GetBytes(mnemonic + "\r\n");
                        else
                            msg = Encoding.ASCII.GetBytes(mnemonic + "," + String.Join(",", arguments) + "\r\n");

                        // Blocks until send returns.
                        int byteSent = _sending.Send(msg);

                        int byteRecv = _sending.Receive(receiving);

                        // Line breaks are trimmed and removed before splitting so the last field
                        // carries no CR or LF.
                        string[] state = Encoding.ASCII.GetString(receiving, 0, byteRecv).Trim().Replace("\n", string.Empty).Trim().Replace("\r", string.Empty).Split(',');

                        // Same minimum of two flag fields as the serial branch.
                        if (state.Length < 2)
                            throw new InvalidDataException(String.Join(",", state));

                        if (ResponseFlag == null)
                            ResponseFlag = new U20ResponseFlags();

                        int temp = Convert.ToInt32(state[0], 16);
                        if (temp > 65535)
                            throw new InvalidDataException(String.Join(",", state));
                        else
                            ResponseFlag.Status = (U20ResponseFlags.States)temp;

                        temp = Convert.ToInt32(state[1], 16);
                        if (temp > 65535)
                            throw new InvalidDataException(String.Join(",", state));
                        else
                            ResponseFlag.Error = (U20ResponseFlags.Errors)temp;


                        // As in the serial branch, only the fields after the two flags are
                        // returned.
                        rs = new string[state.Length - 2];

                        if (state.Length > 2)
                            Array.Copy(state, 2, rs, 0, state.Length - 2);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    return rs;
            }

            return rs;
        }

        /// <summary>
        /// Same exchange and flag decoding as sendReceive, but the returned array keeps the two hex
        /// flag fields in positions 0 and 1.
        /// </summary>
        public virtual string[] sendReceiveAll(string mnemonic, string[] arguments)
        {
            string[] rs = new string[] { " " };

            switch (_connection)
            {
                case ConectionType.COM:
                    try
                    {
                        _serialPort.DiscardOutBuffer();
                        _serialPort.DiscardInBuffer();

                        string message;

                        if (arguments.Length == 0)
                            message = mnemonic;
                        else
                            message = mnemonic + "," + String.Join(",", arguments);

                        string[] state = null;
                        _serialPort.WriteLine(message);
                        state = _serialPort.ReadLine().Split(',');

                        if (state.Length < 2)
                            throw new InvalidDataException(String.Join(",", state));

                        if (ResponseFlag == null)
                            ResponseFlag = new U20ResponseFlags();

                        int temp = Convert.ToInt32(state[0], 16);
                        if (temp > 65535)
                            throw new InvalidDataException(String.Join(",", state));
                        else
                            ResponseFlag.Status = (U20ResponseFlags.States)temp;

                        temp = Convert.ToInt32(state[1], 16);
                        if (temp > 65535)
                            throw new InvalidDataException(String.Join(",", state));
                        else
                            ResponseFlag.Error = (U20ResponseFlags.Errors)temp;

                        // The full split reply is returned, so the payload starts at index 2.
                        rs = state;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    return rs;
                case ConectionType.Ethernet:
                    try
                    {
                        byte[] msg;
                        byte[] receiving = new byte[1024];

                        if (arguments.Length == 0)
                            msg = Encoding.ASCII.GetBytes(mnemonic + "\r\n");
                        else
                            msg = Encoding.ASCII.GetBytes(mnemonic + "," + String.Join(",", arguments) + "\r\n");

                        // Blocks until send returns.
                        int byteSent = _sending.Send(msg);

                        int byteRecv = _sending.Receive(receiving);

                        string[] state = Encoding.ASCII.GetString(receiving, 0, byteRecv).Trim().Replace("\n", string.Empty).Trim().Replace("\r", string.Empty).Split(',');

                        if (state.Length < 2)
                            throw new InvalidDataException(String.Join(",", state));

                        if (ResponseFlag == null)
                            ResponseFlag = new U20ResponseFlags();

                        int temp = Convert.ToInt32(state[0], 16);
                        if (temp > 65535)
                            throw new InvalidDataException(String.Join(",", state));
                        else
                            ResponseFlag.Status = (U20ResponseFlags.States)temp;

                        temp = Convert.ToInt32(state[1], 16);
                        if (temp > 65535)
                            throw new InvalidDataException(String.Join(",", state));
                        else
                            ResponseFlag.Error = (U20ResponseFlags.Errors)temp;

                        // As in the serial branch, the whole reply including both flag fields is
                        // returned.
                        rs = state;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    return rs;
            }

            return rs;
        }

        /// <summary>
        /// Reads through the Modbus client only, whatever _connection is. Failed holding or input
        /// reads come back as an empty array instead of an exception, so callers have to check the
        /// length.
        /// </summary>
        protected virtual int[] ReadModbus(int DataAddress, ModbusTables table, int RegisterCount)
        {
            // Stays empty for tables other than FC01, FC03 and FC04 and for swallowed failures.
            int[] rs = new int[0];

            try
            {
                switch (table)
                {
                    case ModbusTables.FC01: //Coils
                        // Only the first coil is returned, as 1 or 0, however many RegisterCount
                        // requests.
                        rs = new int[] { modbusClient.ReadCoils(DataAddress, RegisterCount)[0] ? 1 : 0 };
                        break;
                    case ModbusTables.FC03: //Holding
                        try
                        {
                            // Read before the error check, so the register values are only kept
                            // when CheckErrors returns 0.
                            int[] temp = modbusClient.ReadHoldingRegisters(DataAddress, RegisterCount);

                            // Any exception, from the read or from the check, is swallowed and rs
                            // stays empty.
                            if (ErrorCheck.CheckErrors() == 0)
                                rs = temp;
                        }
                        catch(Exception)
                        {

                        }
                        break;
                    case ModbusTables.FC04: //Input
                        try
                        {
                            // Input registers are returned as read, with no error check; a failure
                            // leaves rs empty.
                            rs = modbusClient.ReadInputRegisters(DataAddress, RegisterCount);
                        }
                        catch (Exception)
                        {

                        }
                        break;
                }

                // Holds the length-1 coil array, the register values, or the empty array.
                return rs;
            }
            catch (Exception excp)
            {
                throw excp;
            }
        }

        /// <summary>
        /// Writes through the Modbus client whatever _connection is, and returns the same
        /// one-element placeholder array whatever it writes; failures from the client are rethrown.
        /// </summary>
        protected virtual string[] WriteModbus(int DataAddress, ModbusTables table, int[] data)
        {
            // Callers get this value back in every case; it carries no data from the device.
            string[] rs = new string[] { " " };

            try
            {
                switch (table)
                {
                    case ModbusTables.FC05: //Write Single Coil
                        // Any nonzero first element turns the coil on and zero turns it off.
                        modbusClient.WriteSingleCoil(DataAddress, data[0] != 0);
                        break;
                    case ModbusTables.FC06: //Write Single Holding
                        // Writes only data[0]; further elements are not written.
                        modbusClient.WriteSingleRegister(DataAddress, data[0]);
                        break;
                    case ModbusTables.FC15: //Write Multiple Coils
                        modbusClient.WriteMultipleCoils(DataAddress, new bool[] { true, true });
                        break;
                    case ModbusTables.FC16: //Write Multiple Holding
                        // Writes every element of data starting at DataAddress, one register each.
                        modbusClient.WriteMultipleRegisters(DataAddress, data);
                        break;
                }

                // Reached after any write that did not throw, and also for a table value with no
                // matching case, which writes nothing.
                return rs;
            }
            catch (Exception excp)
            {
                throw excp;
            }
        }
        #endregion

    }

}
