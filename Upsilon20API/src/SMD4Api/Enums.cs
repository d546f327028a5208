/*
 * Declares the enumerations the SMD4 API exchanges with the device or keeps in a connection
 * descriptor. Enums read and written as device parameters travel as integer text: Parameter.Enum
 * writes a value through Convert.ToInt32 and reads one back through Enum.ToObject, and it throws
 * before sending when Enum.IsDefined rejects the value. The three [Flags] enums are decoded from
 * hex words instead: the status and error words at the head of every reply, and the first field of
 * an encoder readout. ComsInterface and ComsProtocol describe the connection and are never sent to
 * the device.
 */
using System;
using System.ComponentModel;

using SMD3API;//MyDescriptionConverter

namespace Valberio.Equipment.SMD4Api
{
    #region Enums
    /// <summary>
    /// Interface a connection is made over. USB, USB_VCP, Serial and Serial_COMs are serial ports,
    /// Tcp, Ethernet and Linux are TCP sockets.
    /// </summary>
    public enum ComsInterface
    {
        /// <summary>
        /// USB is 0, so a ConnectionDescriptor whose Interface was never set means USB, and
        /// SMD4.ComInterface also reports USB before any Connect.
        /// </summary>
        [Description("USB")] USB = 0,
        [Description("USB virtual COM port")] USB_VCP,
        [Description("Serial")] Serial,
        [Description("Serial COM port")] Serial_COMs,
        /// <summary>
        /// SMD4.IsSocketInterface sends Tcp, Ethernet and Linux down the TCP path; USB, USB_VCP,
        /// Serial and Serial_COMs all open a serial port.
        /// </summary>
        [Description("TCP")] Tcp,
        [Description("Ethernet")] Ethernet,
        [Description("Ethernet (Linux)")] Linux
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum ComsProtocol
    {
        /// <summary>
        /// SMD4.GetProtocol returns Text whatever a descriptor's Protocol holds, so the other
        /// members are only stored.
        /// </summary>
        [Description("Text")] Text = 0,
        [Description("Modbus")] Modbus = 1,
        [Description("Autodetect")] Autodetect = 2,
        [Description("Protocol 2")] Protocol_2 = 3
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Mode
    {
        [Description("Off")] Off = 0,
        /// <summary>
        /// Normal is shown as "Remote" and written to MODE as 1.
        /// </summary>
        [Description("Remote")] Normal = 1,
        [Description("Joystick")] Joystick = 2,
        [Description("Bake")] Bake = 3,
        [Description("Step and direction")] StepDirection = 4,
        [Description("S/D triggered")] Triggered = 5,
        [Description("Continuous")] Continuous = 6
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum JoystickMode
    {
        [Description("Single step")] SingleStep = 0,
        [Description("Continuous")] Continuous = 1
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Freewheel
    {
        [Description("Normal")] Normal = 0,
        [Description("Freewheel")] Freewheel = 1,
        [Description("Phase shorted")] PhaseShorted = 2
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum TemperatureSensorType
    {
        [Description("Thermocouple")] Thermocouple = 0,
        [Description("RTD")] RTD = 1
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum MicrostepResolution
    {
        /// <summary>
        /// Each value is the microstep count itself, so RES is written as "8" to "256". Another
        /// number cast to this type, such as (MicrostepResolution)4, fails Enum.IsDefined, and
        /// Write throws ArgumentOutOfRangeException before anything is sent.
        /// </summary>
        [Description("8")] _8 = 8,
        [Description("16")] _16 = 16,
        [Description("32")] _32 = 32,
        [Description("64")] _64 = 64,
        [Description("128")] _128 = 128,
        [Description("256")] _256 = 256
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum LimitStopMode
    {
        [Description("Hard stop")] HardStop = 0,
        [Description("Soft stop")] SoftStop = 1
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum StepDirectionEdge
    {
        [Description("Rising")] RisingEdge = 0,
        [Description("Rising and falling")] BothEdges = 1
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum StepDirectionMode
    {
        [Description("Normal")] Normal = 0,
        [Description("Continuous")] Continuous = 1
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum SignalPolarity
    {
        [Description("Active high")] SignalHigh = 0,
        [Description("Active low")] SignalLow = 1
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum SerialMode
    {
        [Description("RS232")] RS232 = 0,
        [Description("RS485")] RS485 = 1
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum BaudRateSMD4
    {
        /// <summary>
        /// Each value equals its baud rate. The BAUD parameter tests a plain int against this enum
        /// with Enum.IsDefined, so 57600 is sent and 56000 throws.
        /// </summary>
        [Description("9600")] B9600 = 9600,
        [Description("19200")] B19200 = 19200,
        [Description("38400")] B38400 = 38400,
        [Description("57600")] B57600 = 57600,
        [Description("115200")] B115200 = 115200
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum MeasuementUnits
    {
        /// <summary>
        /// Written to UNITS as 0, 1 or 2.
        /// </summary>
        [Description("Steps")] Step = 0,
        [Description("Metres (linear)")] Linear = 1,
        [Description("Degrees (rotary)")] Rotary = 2
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum MechPreset
    {
        /// <summary>
        /// Only none is defined, so no other value passes Enum.IsDefined.
        /// </summary>
        [Description("None")] none = 0
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum EncoderType
    {
        [Description("None")] None = 0,
        [Description("Absolute")] Absolute = 1,
        [Description("Incremental")] Incremental = 2
    };

    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum MotionControlSubfunctionBehaviourOption
    {
        [Description("Disabled")] Disabled = 0,
        [Description("Warning")] Warning = 1,
        [Description("Fault")] Fault = 2
    };

    public enum Direction
    {
        /// <summary>
        /// SMD4.StartHome sends the integer value: Positive becomes "HOME,0" and Negative "HOME,1".
        /// </summary>
        Positive = 0,
        Negative = 1
    };

    /// <summary>
    /// Error word of a reply (second hex field).
    /// </summary>
    [Flags]
    public enum DeviceErrorFlag : ushort
    {
        /// <summary>
        /// None and NoErrors are both 0, so comparing the error word with either one gives the same
        /// result.
        /// </summary>
        None = 0x0,
        NoErrors = 0x0,
        /// <summary>
        /// The bits combine. An error word "0005" decodes to CurrentFault | VoltageFault (0x1 |
        /// 0x4).
        /// </summary>
        [Description("Over current")] CurrentFault = 0x1,
        [Description("Motor not connected")] MotorConnectionFault = 0x2,
        [Description("Supply voltage out of range")] VoltageFault = 0x4,
        [Description("Motor connection shorted")] MotorConnectionShortFault = 0x8,
        [Description("External disable")] ExternalDisableFault = 0x10,
        [Description("Emergency stop")] EmergencyStop = 0x20,
        [Description("Configuration error")] ConfigFault = 0x40,
        /// <summary>
        /// BoostUVLO is 0x80 in the error word, while the status word has its own BoostUVLO at
        /// 0x400.
        /// </summary>
        [Description("Boost supply under voltage")] BoostUVLO = 0x80
    };

    /// <summary>
    /// Status word of a reply (first hex field).
    /// </summary>
    [Flags]
    public enum DeviceStatusFlag : ushort
    {
        /// <summary>
        /// Decoded from the first hex word of a reply. For example, "0022" gives LowLimitActive |
        /// Standby (0x2 + 0x20).
        /// </summary>
        None = 0x0,
        ExternalSignalJoystickEnable = 0x1,
        LowLimitActive = 0x2,
        HighLimitActive = 0x4,
        ExtenFunction = 0x8,
        IdentFunction = 0x10,
        Standby = 0x20,
        Bake = 0x40,
        AtSpeedLimit = 0x80,
        BoostModeOperational = 0x100,
        BoostModeDisableJumperFitted = 0x200,
        BoostUVLO = 0x400,
        EncoderNotReady = 0x800,
        OutboundMessagingPending = 0x1000
    };

    [Flags]
    public enum EncoderFlag
    {
        /// <summary>
        /// EncoderData.Parse reads this from a hex field, so "3" gives Installed | Available. Its
        /// underlying type is int, not ushort.
        /// </summary>
        None = 0x0,
        Installed = 0x1,
        Available = 0x2,
        AbsoluteEncoderInstalled = 0x4
    };

    public enum OutboundMessagingMessage
    {
        None = 0,
        EncoderFlipChanged = 1
    };
    #endregion
}
