/*
 * Wraps groups of device settings and commands behind typed properties and methods. The groups are
 * the encoder, its incremental P/Q limits, motion control with its endpoint correction,
 * range-of-motion limiter, motion guard and nudge subfunctions, and outbound messages. Each class
 * takes one SendReceiveCallback in its internal constructor and binds every field to a mnemonic
 * through ParameterClass or CommandClass. Property getters call Read and setters call Write on
 * those fields, and these classes keep no copy of the values themselves. Parent groups build their
 * child groups once in the constructor and expose them as get-only properties, so the whole tree
 * shares one callback.
 */
using System;
using System.Globalization;

namespace Valberio.Equipment.SMD4Api
{
    /// <summary>
    /// Encoder module settings and readout (SMD4.Encoder); mnemonics ENC*.
    /// </summary>
    public class EncoderSettings
    {
        #region internal variables
        protected ParameterClass<FirmwareVersion> firmwareVersion;
        protected ParameterClass<BoardSerialNumber> boardSerialNumber;
        protected ParameterClass<EncoderType> selection;
        protected ParameterClass<bool> useIncrementalSignalE, flip;
        protected ParameterClass<double> displacementPerCount, offsetPosition, offsetPositionRelative, offsetSpeed, offsetSpeedRelative;
        /// <summary>
        /// These are commands, not parameters: they are run with Execute and have no stored value
        /// to read or write.
        /// </summary>
        protected CommandClass flipAutoset, readout;
        #endregion

        /// <summary>
        /// Binds every field to its mnemonic and builds IncrementalPqLimits with the same callback.
        /// No field is created lazily, so every property relies on this constructor having run.
        /// </summary>
        internal EncoderSettings(SendReceiveCallback s)
        {
            // The namespace qualifier picks the FirmwareVersion type rather than this class's
            // property of the same name. Reads convert through Parse and writes through ToString.
            firmwareVersion = new ParameterClass<FirmwareVersion>(s, "ENCVER", SMD4Api.FirmwareVersion.Parse, x => x.ToString());
            // Reads wrap the converted value in a new BoardSerialNumber, and writes send back only
            // its Value.
            boardSerialNumber = new ParameterClass<BoardSerialNumber>(s, "ENCSER", x => new BoardSerialNumber { Value = x }, x => x.Value);
            selection = Parameter.Enum<EncoderType>(s, "ENCSEL");
            useIncrementalSignalE = Parameter.Bool(s, "ENCE");
            displacementPerCount = Parameter.Double(s, "ENCDPC");
            offsetPosition = Parameter.Double(s, "ENCOFS");
            offsetPositionRelative = Parameter.Double(s, "ENCOFSR");
            offsetSpeed = Parameter.Double(s, "ENCOFV");
            offsetSpeedRelative = Parameter.Double(s, "ENCOFVR");
            flip = Parameter.Bool(s, "ENCFLIP");
            flipAutoset = new CommandClass(s, "ENCFLIPA");
            readout = new CommandClass(s, "ENCRD");
            IncrementalPqLimits = new IncrementalPqLimitsSettings(s);
        }

        /// <summary>
        /// Each get calls Read again, and the class stores no earlier answer to return instead.
        /// </summary>
        public FirmwareVersion FirmwareVersion => firmwareVersion.Read();

        public BoardSerialNumber BoardSerialNumber => boardSerialNumber.Read();

        /// <summary>
        /// Encoder flags and the displacements it measures (fields: flags in hex, absolute position, absolute speed, relative position).
        /// </summary>
        public EncoderData Readout => EncoderData.Parse(readout.Execute());

        public EncoderType Selection
        {
            get { return selection.Read(); }
            set { selection.Write(value); }
        }

        public bool UseIncrementalSignalE
        {
            get { return useIncrementalSignalE.Read(); }
            set { useIncrementalSignalE.Write(value); }
        }

        public double DisplacementPerCount
        {
            get { return displacementPerCount.Read(); }
            set { displacementPerCount.Write(value); }
        }

        public double OffsetPosition
        {
            get { return offsetPosition.Read(); }
            set { offsetPosition.Write(value); }
        }

        public double OffsetPositionRelative
        {
            get { return offsetPositionRelative.Read(); }
            set { offsetPositionRelative.Write(value); }
        }

        public double OffsetSpeed
        {
            get { return offsetSpeed.Read(); }
            set { offsetSpeed.Write(value); }
        }

        public double OffsetSpeedRelative
        {
            get { return offsetSpeedRelative.Read(); }
            set { offsetSpeedRelative.Write(value); }
        }

        public bool Flip
        {
            get { return flip.Read(); }
            set { flip.Write(value); }
        }

        /// <summary>
        /// Lets the device find the encoder direction (Normal mode, no fault); it then raises
        /// OutboundMessagingPending and OutboundMessaging.GetMessage() gives EncoderFlipChanged.
        /// </summary>
        public void FlipAutoset() => flipAutoset.Execute();

        /// <summary>
        /// Created once in the constructor, so every get returns that same instance.
        /// </summary>
        public IncrementalPqLimitsSettings IncrementalPqLimits { get; }
    }

    /// <summary>
    /// Limits from the P and Q signals of an incremental encoder; mnemonics PQ*.
    /// </summary>
    public class IncrementalPqLimitsSettings
    {
        protected ParameterClass<bool> enable, usePsignal, useQsignal, swap;
        protected ParameterClass<LimitStopMode> stopMode;

        /// <summary>
        /// The PQ mnemonics are fixed here, and unlike MotionGuardSettings there is no prefix
        /// parameter to change them.
        /// </summary>
        internal IncrementalPqLimitsSettings(SendReceiveCallback s)
        {
            enable = Parameter.Bool(s, "PQEN");
            usePsignal = Parameter.Bool(s, "PQP");
            useQsignal = Parameter.Bool(s, "PQQ");
            swap = Parameter.Bool(s, "PQSWAP");
            stopMode = Parameter.Enum<LimitStopMode>(s, "PQSM");
        }

        public bool Enable
        {
            get { return enable.Read(); }
            set { enable.Write(value); }
        }

        public bool UsePsignal
        {
            get { return usePsignal.Read(); }
            set { usePsignal.Write(value); }
        }

        public bool UseQsignal
        {
            get { return useQsignal.Read(); }
            set { useQsignal.Write(value); }
        }

        public bool Swap
        {
            get { return swap.Read(); }
            set { swap.Write(value); }
        }

        public LimitStopMode StopMode
        {
            get { return stopMode.Read(); }
            set { stopMode.Write(value); }
        }
    }

    /// <summary>
    /// Mechanism, displacement per step and the motion control subfunctions (SMD4.MotionControl).
    /// </summary>
    public class MotionControlSettings
    {
        protected ParameterClass<MechPreset> mechanismPreset;
        protected ParameterClass<double> displacementPerStep;
        protected CommandClass zeroAbsolute, zeroRelative;

        /// <summary>
        /// Builds the four subfunction groups once with the callback it received.
        /// RangeOfMotionLimiter and MotionGuard share the MotionGuardSettings code but are bound to
        /// different mnemonic sets: ROMB, ROM1, ROM2 plus ROMJ, against MGB, MG1, MG2.
        /// </summary>
        internal MotionControlSettings(SendReceiveCallback s)
        {
            mechanismPreset = Parameter.Enum<MechPreset>(s, "MECH");
            displacementPerStep = Parameter.Double(s, "DPS");
            // ZABS and ZREL carry no value, and ZeroAbsolute and ZeroRelative only run them.
            zeroAbsolute = new CommandClass(s, "ZABS");
            zeroRelative = new CommandClass(s, "ZREL");
            EndpointCorrection = new EndpointCorrectionSettings(s);
            RangeOfMotionLimiter = new RangeOfMotionLimiterSettings(s);
            MotionGuard = new MotionGuardSettings(s);
            Nudge = new NudgeSettings(s);
        }

        public MechPreset MechanismPreset
        {
            get { return mechanismPreset.Read(); }
            set { mechanismPreset.Write(value); }
        }

        /// <summary>
        /// User units per step (when Units is not Step).
        /// </summary>
        public double DisplacementPerStep
        {
            get { return displacementPerStep.Read(); }
            set { displacementPerStep.Write(value); }
        }

        public EndpointCorrectionSettings EndpointCorrection { get; }

        public RangeOfMotionLimiterSettings RangeOfMotionLimiter { get; }

        public MotionGuardSettings MotionGuard { get; }

        public NudgeSettings Nudge { get; }

        /// <summary>
        /// Sets the absolute position counter to zero.
        /// </summary>
        public void ZeroAbsolute() => zeroAbsolute.Execute();

        /// <summary>
        /// Sets the relative position counter to zero.
        /// </summary>
        public void ZeroRelative() => zeroRelative.Execute();
    }

    /// <summary>
    /// Corrects the end point of a move with the encoder; mnemonics EPC*.
    /// </summary>
    public class EndpointCorrectionSettings
    {
        protected ParameterClass<MotionControlSubfunctionBehaviourOption> behaviour;
        protected ParameterClass<uint> numberOfIterations;
        protected ParameterClass<double> tolerance;
        protected ParameterClass<bool> errorGuard;

        internal EndpointCorrectionSettings(SendReceiveCallback s)
        {
            behaviour = Parameter.Enum<MotionControlSubfunctionBehaviourOption>(s, "EPCB");
            // Bound as an unsigned integer, so a negative iteration count cannot be passed through
            // NumberOfOfIterations.
            numberOfIterations = Parameter.Integer<uint>(s, "EPCN");
            tolerance = Parameter.Double(s, "EPCT");
            errorGuard = Parameter.Bool(s, "EPCG");
        }

        public MotionControlSubfunctionBehaviourOption Behaviour
        {
            get { return behaviour.Read(); }
            set { behaviour.Write(value); }
        }

        /// <summary>
        /// Correction iterations, 0 for unlimited.
        /// </summary>
        public uint NumberOfOfIterations
        {
            get { return numberOfIterations.Read(); }
            set { numberOfIterations.Write(value); }
        }

        public double Tolerance
        {
            get { return tolerance.Read(); }
            set { tolerance.Write(value); }
        }

        public bool ErrorGuard
        {
            get { return errorGuard.Read(); }
            set { errorGuard.Write(value); }
        }
    }

    /// <summary>
    /// Keeps moves between two positions; mnemonics ROM*.
    /// </summary>
    public class RangeOfMotionLimiterSettings : MotionGuardSettings
    {
        /// <summary>
        /// This is the only setting beyond the inherited behaviour and two values. Its ROMJ
        /// mnemonic is written out here rather than built from the prefix.
        /// </summary>
        protected ParameterClass<bool> enableForJoystickAndSdeTriggered;

        /// <summary>
        /// Passing "ROM" makes the base bind ROMB, ROM1 and ROM2 instead of MGB, MG1 and MG2.
        /// </summary>
        internal RangeOfMotionLimiterSettings(SendReceiveCallback s) : base(s, "ROM")
        {
            enableForJoystickAndSdeTriggered = Parameter.Bool(s, "ROMJ");
        }

        public bool EnableForJoystickAndSdeTriggered
        {
            get { return enableForJoystickAndSdeTriggered.Read(); }
            set { enableForJoystickAndSdeTriggered.Write(value); }
        }
    }

    /// <summary>
    /// Warns or faults when the encoder position leaves the band between two values; mnemonics MG*.
    /// </summary>
    public class MotionGuardSettings
    {
        protected ParameterClass<MotionControlSubfunctionBehaviourOption> behaviour;
        protected ParameterClass<double> valueOne, valueTwo;

        /// <summary>
        /// Mnemonics are built by appending B, 1 and 2 to prefix. With the default "MG" this gives
        /// MGB, MG1 and MG2, and a subclass can pass its own prefix to reuse the same three
        /// properties.
        /// </summary>
        internal MotionGuardSettings(SendReceiveCallback s, string prefix = "MG")
        {
            behaviour = Parameter.Enum<MotionControlSubfunctionBehaviourOption>(s, prefix + "B");
            valueOne = Parameter.Double(s, prefix + "1");
            valueTwo = Parameter.Double(s, prefix + "2");
        }

        public MotionControlSubfunctionBehaviourOption Behaviour
        {
            get { return behaviour.Read(); }
            set { behaviour.Write(value); }
        }

        public double ValueOne
        {
            get { return valueOne.Read(); }
            set { valueOne.Write(value); }
        }

        public double ValueTwo
        {
            get { return valueTwo.Read(); }
            set { valueTwo.Write(value); }
        }
    }

    /// <summary>
    /// Moves by a set displacement; mnemonics NUDGE*.
    /// </summary>
    public class NudgeSettings
    {
        /// <summary>
        /// This field's name matches the implicit parameter of the Value setter, which is why the
        /// setter writes to it through this.
        /// </summary>
        protected ParameterClass<double> value;
        protected CommandClass positiveDirection, negativeDirection;

        internal NudgeSettings(SendReceiveCallback s)
        {
            value = Parameter.Double(s, "NUDGE");
            positiveDirection = new CommandClass(s, "NUDGEP");
            negativeDirection = new CommandClass(s, "NUDGEN");
        }

        /// <summary>
        /// Displacement of a nudge in user units.
        /// </summary>
        public double Value
        {
            get { return value.Read(); }
            // Inside the setter, value is the incoming argument and hides the field, so this.value
            // is needed to reach the field. The getter has no such parameter, so there value means
            // the field.
            set { this.value.Write(value); }
        }

        /// <summary>
        /// Runs NUDGEP with no displacement argument. To change how far a nudge goes, Value has to
        /// be set separately beforehand.
        /// </summary>
        public void PositiveDirection() => positiveDirection.Execute();

        public void NegativeDirection() => negativeDirection.Execute();
    }

    /// <summary>
    /// Messages the device holds for the host while OutboundMessagingPending is set (SMD4.OutboundMessaging).
    /// </summary>
    public class OutboundMessagingSettings
    {
        protected CommandClass getMessage;

        internal OutboundMessagingSettings(SendReceiveCallback s)
        {
            // MSG is a command, so each call to GetMessage runs it afresh, taking the next message
            // instead of re-reading a stored one.
            getMessage = new CommandClass(s, "MSG");
        }

        /// <summary>
        /// Takes the oldest pending message (None when there is none).
        /// </summary>
        public OutboundMessagingMessage GetMessage()
        {
            // A reply with no fields is treated as nothing pending and maps to
            // OutboundMessagingMessage.None.
            string[] reply = getMessage.Execute();
            // Only the first reply field is used. It is parsed as an integer with invariant
            // culture and cast to the enum; for example, reply ["3"] gives
            // (OutboundMessagingMessage)3. The cast does not check that the number names a defined
            // member, and int.Parse throws FormatException on non-numeric text and
            // OverflowException beyond the int range.
            return reply.Length == 0 ? OutboundMessagingMessage.None : (OutboundMessagingMessage)int.Parse(reply[0], CultureInfo.InvariantCulture);
        }
    }
}
