/*
 * Decodes the drive's error and status words into two flag sets held in the Error and Status
 * properties. Each enum is a [Flags] type over UInt16, so a 16-bit word can be cast straight to it
 * and several conditions can be set at once; None means no bit is set. To test one condition, mask
 * with its member, for example (Status & States.BakeActive) != 0.
 */
using System;
using System.Text;

namespace Upsilon20API
{
    public class U20ResponseFlags
    {
        #region Enums
        /// <summary>
        /// Members combine with bitwise OR: a word of 0x0024 decodes to MotorOverTemperature |
        /// EmergencyStop, and ToString lists both names separated by a comma.
        /// </summary>
        [Flags]
        public enum Errors : UInt16
        {
            None = 0x0000,
            /// <summary>
            /// 0x0001 YES High motor temp.shutdown<para/>
            /// 0x0001 NO Motortempsensorfunc-tional
            /// </summary>
            TemperatureSensorShorted = 0x0001,
            /// <summary>
            /// 0x0002 YES Motor temp.sensor failure<para/>
            /// 0x0002 NO Motor temp.sensor functional
            /// </summary>            
            TemperatureSensorOpen = 0x0002,
            /// <summary>
            /// 0x0004 YES Excessive motor heating<para/>
            /// 0x0004 NO Motor temp.normal, operation allowed
            /// </summary>
            MotorOverTemperature = 0x0004,
            /// <summary>
            /// 0x0008 YES Winding short circuit or insulation fault<para/>
            /// 0x0008 NO Motor cable functional
            /// </summary>
            MotorShort = 0x0008,
            /// <summary>
            /// 0x0010 YES External stop request active<para/>
            /// 0x0010 NO Request inactive, operation allowed
            /// </summary>
            ExternalInhibit = 0x0010,
            /// <summary>
            /// No member exists above 0x0100, so a word with a higher bit set cannot be fully
            /// named, and ToString then prints it as a bare number instead of names.
            /// </summary>
            EmergencyStop = 0x0020,
            /// <summary>
            /// 0x0040 YES Incorrectly configured I/Os or IPT kit<para/>
            /// 0x0040 NO No configuration error detected
            /// </summary>
            ConfigurationError = 0x0040,
            /// <summary>
            /// 0x0080 YES Encoder fault or wiring error<para/>
            /// 0x0080 NO Encoder functional
            /// </summary>
            EncoderError = 0x0080,
            /// <summary>
            /// 0x0100 YES Drive enable removed, or no EHV1 installed<para/>
            /// 0x0100 NO Under-voltage condition cleared
            /// </summary>
            BoostUVLO = 0x0100
        }

        /// <summary>
        /// A status word such as 0x0900 decodes to BakeActive | BoostOperational, and each bit can
        /// be tested on its own.
        /// </summary>
        [Flags]
        public enum States : UInt16
        {
            None = 0x0000,
            /// <summary>
            /// 0x0001 YES Microstep Priviro joystick installed<para/>
            /// 0x0001 NO No joystick installed
            /// </summary>
            JoystickConnected = 0x0001,
            /// <summary>
            /// 0x0002 YES Axis in Neg direction bumper<para/>
            /// 0x0002 NO Negative bumper inactive
            /// </summary>                       
            LimitNegative = 0x0002,
            /// <summary>
            /// 0x0004 YES Axis in Pos direction bumper<para/>
            /// 0x0004 NO Positive bumper inactive
            /// </summary>
            LimitPositive = 0x0004,
            /// <summary>
            /// 0x0008 YES External enable command active<para/>
            /// 0x0008 NO Drive is disabled
            /// </summary>
            ExternalEnable = 0x0008,
            /// <summary>
            /// 0x0010 YES Ident mode active<para/>
            /// 0x0010 NO Ident mode not active
            /// </summary>
            IdentModeActive = 0x0010,
            /// <summary>
            /// Bits 0x0020 and 0x0040 have no member, so MotorStandby at 0x0080 follows
            /// IdentModeActive at 0x0010 with a gap, and a word with either missing bit set prints
            /// as a number.
            /// </summary>
            MotorStandby = 0x0080,
            /// <summary>
            /// 0x0100 YES Bake mode active<para/>
            /// 0x0100 NO Bake mode not active
            /// </summary>
            BakeActive = 0x0100,
            /// <summary>
            /// 0x0200 YES Target velocity reached<para/>
            /// 0x0200 NO Driving at speed greater than 10 pps
            /// </summary>
            TargetVelocityReached = 0x0200,
            /// <summary>
            /// 0x0400 YES Encoder module recognized<para/>
            /// 0x0400 NO No encoder module recognized
            /// </summary>
            EncoderPresent = 0x0400,
            /// <summary>
            /// 0x0800 YES Boost voltage within tolerance<para/>
            /// 0x0800 NO Boost voltage not within spec
            /// </summary>
            BoostOperational = 0x0800,
            /// <summary>
            /// 0x1000 YES Jumper installed in connector<para/>
            /// 0x1000 NO EHV1 Jumper not installed
            /// </summary>
            BoostDisableJumper = 0x1000
        }
        #endregion
        /// <summary>
        /// Both properties start at None, the zero value, until they are set, and they are
        /// independent, so an error word and a status word can be assigned separately.
        /// </summary>
        public Errors Error { get; set; }
        public States Status { get; set; }
    }
}
