/*
 * Holds the status and error bits from a device reply as two 16-bit flag sets. Several conditions
 * can be set at once, and each can be tested on its own with HasFlag or a bitwise AND.
 */
using System;

namespace SMD3API
{
    public class ResponseFlags
    {
        [Flags]
        public enum States : UInt16
        {
            None = 0x0,
            JoystickConnected = 0x1,
            LimitNegative = 0x2,
            LimitPositive = 0x4,
            ExternalEnable = 0x8,
            IdentModeActive = 0x10,
            MotorStandby = 0x40,
            BakeActive = 0x80,
            TargetVelocityReached = 0x100,
            // names the core uses for the same bits
            Jscon = JoystickConnected, Exten = ExternalEnable, Ident = IdentModeActive,
            Standby = MotorStandby, Bake = BakeActive, AtSpeed = TargetVelocityReached
        }

        [Flags]
        public enum Errors : UInt16
        {
            None = 0x0,
            TemperatureSensorShorted = 0x1,
            TemperatureSensorOpen = 0x2,
            MotorOverTemperature = 0x4,
            MotorShort = 0x8,
            ExternalInhibit = 0x10,
            EmergencyStop = 0x20,
            ConfigurationError = 0x40,
            // names the core uses for the same bits
            Tshort = TemperatureSensorShorted, Topen = TemperatureSensorOpen, Tovr = MotorOverTemperature,
            ExternalDisable = ExternalInhibit, ConfigError = ConfigurationError
        }

        /// <summary>
        /// Defaults to None (0) until it is set; bits combine, so 0x4 | 0x8 = 0xC means both
        /// MotorOverTemperature and MotorShort.
        /// </summary>
        public ResponseFlags.Errors Error
        {
            get; set;
        }

        public ResponseFlags.States Status
        {
            get; set;
        }
    }
}
