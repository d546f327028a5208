/*
 * Declares enumerations shared by the controller classes, with a Description text on most members,
 * and most are marked with the MyDescriptionConverter type converter. The SMD3API namespace holds
 * motion and configuration settings plus protocol and connection choices. Upsilon20API adds baud
 * rates, Modbus table names, a smaller Mode set and connector choices. Some names repeat across
 * the two namespaces and as nested types elsewhere, but each declaration is a separate type.
 */
using System;
using System.ComponentModel;

using EasyModbus;

namespace SMD3API
{
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Edge
    {
        /// <summary>
        /// Members without explicit values are numbered from 0 in order, so Rising is 0 and Both is
        /// 1; code that casts device numbers to these enums relies on that order.
        /// </summary>
        [Description("Rising")] Rising,
        [Description("Rising and falling")] Both
    };
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Interp
    {
        [Description("None")] Normal,
        [Description("256x")] Interp256Microstep
    };
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Jsmode
    {
        [Description("Single step")] Single_Step,
        [Description("Continuous")] Continuous
    };
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Mode
    {
        [Description("Step and direction")] StepDir,
        [Description("S/D triggered velocity")] StepDirTrigg,
        [Description("USB remote control")] Remote,
        [Description("Joystick")] Joystick,
        [Description("Bake")] Bake,
        [Description("Home")] Home
    };
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Freewheel
    {
        [Description("Normal")] Normal_Operation,
        [Description("Freewheel")] Freewheel,
        [Description("Phase shorted")] CoilShortedLS
    };
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Polarity
    {
        [Description("Active high")] Active_High,
        [Description("Active low")] Active_Low
    };
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum StopMode
    {
        /// <summary>
        /// Hard_Stop is 0 and Soft_Stop is 1; LimitsStopModeClass casts the controller's integer
        /// reply directly to this enum.
        /// </summary>
        [Description("Hard")] Hard_Stop,
        [Description("Soft")] Soft_Stop
    };
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Tsel
    {
        [Description("Thermocouple")] Thermocouple,
        [Description("RTD")] RTD
    };
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Res
    {
        /// <summary>
        /// Values equal the microstep count, so (int)Res.MicroStep_64 is 64 and can be sent as the
        /// number itself.
        /// </summary>
        [Description("8")] MicroStep_8 = 8,
        [Description("16")] MicroStep_16 = 16,
        [Description("32")] MicroStep_32 = 32,
        [Description("64")] MicroStep_64 = 64,
        [Description("128")] MicroStep_128 = 128,
        [Description("256")] MicroStep_256 = 256
    };

    public enum Protocol
    {
        [Description("Text")] Text,
        [Description("MODBUS")] MODBUS
    };

    public enum ConectionType
    {
        [Description("USB Port")] USB,
        [Description("COM Port")] COM,
        /// <summary>
        /// Adds Ethernet to the USB and COM choices.
        /// </summary>
        [Description("Ethernet")] Ethernet
    }
}

namespace Upsilon20API
{   
    [TypeConverter(typeof(SMD3API.MyDescriptionConverter))]
    public enum BaudRate
    {
        /// <summary>
        /// Values are the real baud rates, e.g. (int)BaudRate.B19200 gives 19200.
        /// </summary>
        [Description("9600")] B9600 = 9600,
        [Description("14400")] B14400 = 14400,
        [Description("19200")] B19200 = 19200,
        [Description("38400")] B38400 = 38400,
        [Description("57600")] B57600 = 57600,
        [Description("115200")] B115200 = 115200,
    };

    public enum ModbusTables
    {
        /// <summary>
        /// Members take the values 0 to 7 by position, not their function-code numbers: FC15 is 6
        /// and FC16 is 7.
        /// </summary>
        FC01, FC02, FC03, FC04, FC05, FC06, FC15, FC16
    };

    #region Enums
    /// <summary>
    /// Uses the same names as SMD3API.Mode but has fewer members, so the numbers differ: Bake is 3
    /// here and 4 there. Converting between the two by integer changes the meaning.
    /// </summary>
    [TypeConverter(typeof(SMD3API.MyDescriptionConverter))]
    public enum Mode
    {
        [Description("Step and direction")] StepDir,
        [Description("USB remote control")] Remote,
        [Description("Joystick")] Joystick,
        [Description("Bake")] Bake
    };

    [TypeConverter(typeof(SMD3API.MyDescriptionConverter))]
    public enum RS
    {
        [Description("RS 232")] Rs232,
        [Description("RJ 45")] Rj45
    };
    #endregion
}
