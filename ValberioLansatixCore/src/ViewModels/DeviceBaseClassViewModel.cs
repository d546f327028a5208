/*
 * Declares the common surface that motor controller view models expose to the UI: command slots,
 * virtual properties, hook methods and three UI-thread timers. Nearly everything is a placeholder.
 * Auto-properties only store values and raise no change notification of their own, getter-only
 * properties yield their type's default, commands stay null, and the hook methods do nothing or
 * return true. A derived class supplies real behaviour by overriding these members. Many settings
 * appear twice, once typed with SMD3API types and once with the aliased SMD4 types, so either
 * API's values can be bound through the same class. The timers are created here but never started.
 */
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SMD4 = Valberio.Equipment.SMD4Api;

namespace Valberio.Lansatix.Core.ViewModels
{
    // Common base for all motor controller view models
    public abstract class DeviceBaseClassViewModel : CandidatesViewModel
    {
        /// <summary>
        /// A public field rather than a property, so it cannot be overridden. Nothing in this class
        /// assigns it, so it stays null until outside code sets it.
        /// </summary>
        public Valberio.Lansatix.Core.Services.SmdService smdService;

        // Commands
        public virtual ICommand ClearFaultsCommand { get; protected set; }
        public virtual ICommand ResetHardwareCommand { get; protected set; }
        public virtual ICommand ConnectCommand { get; protected set; }
        public virtual ICommand DisconnectCommand { get; protected set; }
        public virtual ICommand IdentifyCommand { get; protected set; }
        public virtual ICommand IdentifySideBarCommand { get; protected set; }
        public virtual ICommand IdentifySingleCommand { get; protected set; }
        public virtual ICommand NudgeLeftCommand { get; protected set; }
        public virtual ICommand NudgeRightCommand { get; protected set; }
        /// <summary>
        /// This and the next six are ICommand values despite lacking the Command suffix, so
        /// bindings must use these exact names.
        /// </summary>
        public virtual ICommand RemoveDevice { get; protected set; }
        public virtual ICommand ResetAbsoluteCounter { get; protected set; }
        public virtual ICommand ResetRelativeCounter { get; protected set; }
        public virtual ICommand StartMotion { get; protected set; }
        public virtual ICommand StartMotionSingle { get; protected set; }
        public virtual ICommand StopMotion { get; protected set; }
        public virtual ICommand StopMotionSingle { get; protected set; }

        // Device properties
        public virtual int ActualHeight { get; }
        public virtual int ActualWidth { get; }
        /// <summary>
        /// Position, step frequency, limit and temperature readouts are strings rather than
        /// numbers, so whatever fills them decides the formatting. Parse them before doing any
        /// arithmetic.
        /// </summary>
        public virtual string AbsolutePosition { get; set; }
        public virtual double Acceleration { get; set; }
        public virtual double AccelerationCurrent { get; set; }
        public virtual double AccelerationTime { get; set; }
        public virtual string ActualStepFrequency { get; set; }
        /// <summary>
        /// These individual status and error booleans are plain storage. Nothing here derives them
        /// from errorFlags/statusFlag or Smd4ErrorFlags/Smd4StatusFlags; the StatusFlag and
        /// ErrorsFlag overloads are the hooks where a derived class can do that.
        /// </summary>
        public virtual bool AtSpeedStatusFlag { get; set; }
        public virtual bool BakeStatusFlag { get; set; }
        public virtual int BakeTemp { get; set; }
        public virtual bool ConfigErrorFlag { get; set; }
        public virtual double CurrentReductionDelay { get; set; }
        public virtual double Deceleration { get; set; }
        public virtual double DecelerationTime { get; set; }
        public virtual bool DeviceConnected { get; set; }
        /// <summary>
        /// Paired settings pattern: the unsuffixed property uses an SMD3API type and its twin uses
        /// the SMD4 alias. The two are separate storage, so writing one never updates the other.
        /// The same holds for Freewheel, the limit polarities, the stop modes, the microstep
        /// resolutions and the temperature sensors.
        /// </summary>
        public virtual SMD3API.Jsmode DeviceJoyStickMode { get; set; }
        public virtual SMD4.JoystickMode SMD4DeviceJoyStickMode { get; set; }
        public virtual string SMDMode { get; }
        public virtual DevicePropertiesViewModel DevicePropertiesViewModel { get; set; }
        public virtual string DeviceState { get; }
        public virtual string DeviceStateColor { get; set; }
        public virtual DevicesViewModel devicesViewModel { get; set; }
        public virtual bool Disconnect { get; set; }
        public virtual string DisplayName { get; set; }
        public virtual bool EmergencyStopErrorFlag { get; set; }
        public virtual bool ExtenStatusFlag { get; set; }
        public virtual bool ExternalDisableErrorFlag { get; set; }
        public virtual double FirmwareVersion { get; set; }
        public virtual SMD3API.Freewheel Freewheel { get; set; }
        public virtual SMD4.Freewheel FreewheelSMD4 { get; set; }
        public virtual double FullStepTransition { get; set; }
        public virtual double FullToMicroTransition { get; set; }
        public virtual bool GlobalLimits { get; set; }
        public virtual double HoldCurrent { get; set; }
        public virtual bool IdentifyFunctionEnabled { get; set; }
        public virtual bool IdentStatusFlag { get; set; }
        public virtual bool IsRunning { get; set; }
        public virtual bool JoystickEnable { get; set; }
        public virtual bool JsconStatusFlag { get; set; }
        public virtual string LimitNegative { get; set; }
        public virtual bool LimitNegativeEnable { get; set; }
        /// <summary>
        /// Each limit side has its own enable flag, polarity in both type families, and status
        /// flag. Nothing here keeps the positive and negative settings consistent with each other.
        /// </summary>
        public virtual SMD3API.Polarity LimitNegativePolarity { get; set; }
        public virtual SMD4.SignalPolarity LimitNegativePolaritySMD4 { get; set; }
        public virtual bool LimitNegativeStatusFlag { get; set; }
        public virtual string LimitPositive { get; set; }
        public virtual bool LimitPositiveEnable { get; set; }
        public virtual SMD3API.Polarity LimitPositivePolarity { get; set; }
        public virtual SMD4.SignalPolarity LimitPositivePolaritySMD4 { get; set; }
        public virtual bool LimitPositiveStatusFlag { get; set; }
        public virtual SMD3API.StopMode LimitStopMode { get; set; }
        public virtual SMD4.LimitStopMode LimitStopModeSMD4 { get; set; }
        public virtual SMD3API.Res MicroStepResolution { get; set; }
        public virtual SMD4.MicrostepResolution MicroStepResolutionSMD4 { get; set; }
        public virtual double MicroToFullTransition { get; set; }
        public virtual bool MotorShortErrorFlag { get; set; }
        /// <summary>
        /// An unset Movement reads as Absolute because default(MovementType) is 0. Likewise,
        /// Velocity and HomeDirection start as Positive.
        /// </summary>
        public virtual MovementType Movement { get; set; }
        public virtual string NegativeTag { get; set; }
        /// <summary>
        /// Step targets are int on the unsuffixed properties and double on the SMD4 twins, so SMD4
        /// values may be fractional. Converting 12.7 from the double side to int truncates it to
        /// 12. The same applies to the relative and nudge pairs.
        /// </summary>
        public virtual int NewAbsoluteSteps { get; set; }
        public virtual double NewAbsoluteStepsSMD4 { get; set; }
        public virtual int NewRelativeSteps { get; set; }
        public virtual double NewRelativeStepsSMD4 { get; set; }
        public virtual int NudgeSteps { get; set; }
        public virtual double NudgeStepsSMD4 { get; set; }
        public virtual int Order { get; set; }
        public virtual string PositiveTag { get; set; }
        public virtual double PowerDownDelay { get; set; }
        public virtual string RelativePosition { get; set; }
        public virtual string GroupNameMovement { get; }
        public virtual string Resource { get; set; }
        public virtual double RunCurrent { get; set; }
        public virtual bool Selected { get; set; }
        public virtual int SelectedOption { get; set; }
        public virtual bool StandbyStatusFlag { get; set; }
        public virtual bool StartEnabled { get; set; }
        public virtual double StartFrequency { get; set; }
        public virtual SMD3API.Edge StepEdge { get; set; }
        public virtual bool TerminationSMD4 { get; set; }
        /// <summary>
        /// Being uint, this cannot hold a negative value, so a negative number can never be stored
        /// here.
        /// </summary>
        public virtual uint TurnaroundTimeSMD4 { get; set; }
        public virtual SMD4.StepDirectionMode StepDirectionModeSMD4 { get; set; }
        public virtual SMD4.StepDirectionEdge StepEdgeSMD4 { get; set; }
        public virtual double StepFrequency { get; set; }
        public virtual SMD3API.Interp StepInterpolation { get; set; }
        public virtual bool StepInterpolationSMD4 { get; set; }
        public virtual bool StopEnabled { get; set; }
        public virtual double StopFrequency { get; set; }
        public virtual bool TabControlEnabled { get; set; }
        public virtual bool TabItemEnabled { get; set; }
        public virtual string MotorTemperature { get; set; }
        public virtual SMD3API.Tsel TemperatureSensor { get; set; }
        public virtual SMD4.TemperatureSensorType TemperatureSensorSMD4 { get; set; }
        public virtual string TextColor { get; set; }
        public virtual string Tooltip { get; set; }
        public virtual bool TopenErrorFlag { get; set; }
        public virtual bool TovrErrorFlag { get; set; }
        public virtual bool TshortErrorFlag { get; set; }
        public virtual bool UseExternal { get; set; }
        public virtual Direction Velocity { get; set; }
        public virtual Direction HomeDirection { get; set; }
        public virtual double WaitTime { get; set; }
        public virtual bool BoostUVLOFlag { get; set; }
        public virtual SMD3API.Mode Smd3Mode { get; set; }

        /// <summary>
        /// A second group of command slots; like the first, each is null until a derived class
        /// assigns it.
        /// </summary>
        public virtual ICommand SpinCcwCommand { get; protected set; }
        public virtual ICommand SpinCwCommand { get; protected set; }
        public virtual ICommand MoveToZeroCommand { get; protected set; }
        public virtual ICommand NudgePositiveCommand { get; protected set; }
        public virtual ICommand NudgeNegativeCommand { get; protected set; }

        // SMD4 specific properties
        public virtual SMD4.Mode Smd4Mode { get; set; }
        public virtual string Smd4Devicename { get; set; }
        public virtual SMD4.ComsProtocol Smd4ComsNetProtocol { get; set; }
        public virtual bool Smd4ComsNetDHCP { get; set; }
        public virtual bool Smd4ComsNetLink { get; set; }
        public virtual string Smd4ComsNetIP { get; set; }
        public virtual string Smd4ComsNetNetmask { get; set; }
        public virtual string Smd4ComsNetGateway { get; set; }
        /// <summary>
        /// Held as a PhysicalAddress object rather than text. Its ToString yields bare hex digits
        /// without separators, so a view needs its own formatting to show colons or dashes.
        /// </summary>
        public virtual PhysicalAddress Smd4ComsNetMAC { get; set; }
        public virtual SMD4.ComsProtocol Smd4ComsSerialProtocol { get; set; }
        public virtual SMD4.SerialMode Smd4ComsSerialRsMode { get; set; }
        /// <summary>
        /// A byte, so any address must fall in 0 to 255.
        /// </summary>
        public virtual byte Smd4ComsSerialSlaveAddress { get; set; }
        public virtual SMD4.BaudRateSMD4 Smd4ComsSerialBaud { get; set; }
        public virtual SMD4.ComsProtocol Smd4ComsUsbProtocol { get; set; }
        /// <summary>
        /// Stored independently of Smd4Units and Smd4OverrideUnitsWithStepsForSpeedAndAcceleration.
        /// Nothing here recomputes it when either of those changes.
        /// </summary>
        public virtual SMD4.MeasuementUnits Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting { get; set; }
        public virtual SMD4.MeasuementUnits Smd4Units { get; set; }
        public virtual bool Smd4OverrideUnitsWithStepsForSpeedAndAcceleration { get; set; }
        public virtual SMD4.MechPreset Smd4MotionControlMechPreset { get; set; }
        public virtual double Smd4MotionControlDisplacementPerStep { get; set; }
        public virtual SMD4.MotionControlSubfunctionBehaviourOption Smd4MotionControlSubfunctionEndpointCorrectionBehaviour { get; set; }
        public virtual uint Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations { get; set; }
        public virtual double Smd4MotionControlSubfunctionEndpointCorrectionTolerance { get; set; }
        public virtual bool Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard { get; set; }
        public virtual SMD4.MotionControlSubfunctionBehaviourOption Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour { get; set; }
        /// <summary>
        /// The two limiter values, like the two guard values below, are separate doubles. No
        /// ordering between them is enforced here.
        /// </summary>
        public virtual double Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne { get; set; }
        public virtual double Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo { get; set; }
        public virtual bool Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered { get; set; }
        public virtual SMD4.MotionControlSubfunctionBehaviourOption Smd4MotionControlSubfunctionGuardBehaviour { get; set; }
        public virtual double Smd4MotionControlSubfunctionGuardValueOne { get; set; }
        public virtual double Smd4MotionControlSubfunctionGuardValueTwo { get; set; }
        public virtual double Smd4MotionControlNudgeValue { get; set; }
        public virtual bool BoostOperationalStatusFlag { get; set; }
        public virtual bool BoostDisableJumperFittedStatusFlag { get; set; }
        public virtual bool BoostEnableSMD4 { get; set; }
        public virtual bool DisableBoostJumperFittedSMD4 { get; set; }
        public virtual SMD4.BoardSerialNumber Smd4EncoderBoardSerialNumber { get; set; }
        public virtual SMD4.EncoderData Smd4EncoderReading { get; set; }
        public virtual SMD4.FirmwareVersion Smd4EncoderBoardFirmwareVersion { get; set; }
        public virtual bool Smd4EncoderOnline { get; set; }
        public virtual SMD4.EncoderType Smd4EncoderSelection { get; set; }
        public virtual bool Smd4EncoderUseIncrementalSignalE { get; set; }
        public virtual bool Smd4EncoderEpcErrorGuard { get; set; }
        public virtual double Smd4EncoderDisplacementPerCount { get; set; }
        public virtual double Smd4EncoderOffsetPosition { get; set; }
        public virtual double Smd4EncoderOffsetPositionRelative { get; set; }
        public virtual double Smd4EncoderOffsetSpeed { get; set; }
        public virtual double Smd4EncoderOffsetSpeedRelative { get; set; }
        public virtual bool Smd4EncoderPresentStatusFlag { get; set; }
        public virtual bool Smd4EncoderInstalled { get; set; }
        public virtual bool Smd4EncoderFlip { get; set; }
        /// <summary>
        /// A command placed among the encoder settings; it is null until a derived class assigns
        /// it.
        /// </summary>
        public virtual ICommand Smd4EncoderIncrementalResetZCommand { get; protected set; }
        public virtual bool Smd4EncoderIncrementalPqLimitsEnable { get; set; }
        public virtual bool Smd4EncoderIncrementalPqLimitsUsePsignal { get; set; }
        public virtual bool Smd4EncoderIncrementalPqLimitsUseQsignal { get; set; }
        public virtual bool Smd4EncoderIncrementalPqLimitsSwap { get; set; }
        public virtual SMD4.LimitStopMode Smd4EncoderIncrementalPqLimitsStopMode { get; set; }
        /// <summary>
        /// Whole SMD4 flag sets, matching the parameter types of the SMD4 StatusFlag and ErrorsFlag
        /// overloads.
        /// </summary>
        public virtual SMD4.DeviceErrorFlag Smd4ErrorFlags { get; set; }
        public virtual SMD4.DeviceStatusFlag Smd4StatusFlags { get; set; }

        // SMD3 flags
        public virtual SMD3API.ResponseFlags.Errors errorFlags { get; set; }
        public virtual SMD3API.ResponseFlags.States statusFlag { get; set; }

        /// <summary>
        /// Returns true without touching any device, as do GetFault and GetState. A caller
        /// therefore cannot tell a true result from a class that never overrode the method.
        /// </summary>
        public virtual bool GetDeviceProperties()
        {
            return true;
        }

        public virtual bool GetFault()
        {
            return true;
        }

        /// <summary>
        /// The void hooks from here down are empty. Calling one on a class that does not override
        /// it has no effect.
        /// </summary>
        public virtual void GetFrequencyProperties()
        {
        }

        public virtual bool GetState()
        {
            return true;
        }

        public virtual void InitDevice()
        {
        }

        public virtual void QueueFlags()
        {
        }

        public virtual void ReconnectMissingValues()
        {
        }

        public virtual void RemoveAll()
        {
        }

        public virtual void RemoveDeviceThroughScript()
        {
        }

        public virtual void StartValues()
        {
        }

        public virtual void UpdateFlagsNoQueue()
        {
        }

        public virtual void WidgetGetValues()
        {
        }

        /// <summary>
        /// The StatusFlag and ErrorsFlag overloads differ only by parameter type, so the compiler
        /// picks the SMD4 or SMD3API variant from the argument's static type. For example, passing
        /// Smd4StatusFlags reaches this one.
        /// </summary>
        public virtual void StatusFlag(SMD4.DeviceStatusFlag states)
        {
        }

        public virtual void ErrorsFlag(SMD4.DeviceErrorFlag errors)
        {
        }

        public virtual void StatusFlag(SMD3API.ResponseFlags.States states)
        {
        }

        public virtual void ErrorsFlag(SMD3API.ResponseFlags.Errors errors)
        {
        }

        // Timers
        public DispatcherTimer ConnectionTimer = new DispatcherTimer(DispatcherPriority.DataBind, Application.Current.Dispatcher);

        /// <summary>
        /// Shares DataBind priority with ConnectionTimer, so their ticks queue at the same level.
        /// </summary>
        public DispatcherTimer StepsButtonTimer = new DispatcherTimer(DispatcherPriority.DataBind, Application.Current.Dispatcher);

        /// <summary>
        /// Render priority ranks below DataBind, so pending data-binding work at DataBind priority
        /// is dispatched before this timer's ticks.
        /// </summary>
        public DispatcherTimer WidgetTimer = new DispatcherTimer(DispatcherPriority.Render, Application.Current.Dispatcher);

        /// <summary>
        /// Protected, so only derived classes can call it. By the time it runs, all three timers
        /// already exist.
        /// </summary>
        protected DeviceBaseClassViewModel()
        {
        }

        /// <summary>
        /// The values are set explicitly, so casting the int 1 yields Negative and an unset
        /// Direction reads as Positive.
        /// </summary>
        public enum Direction
        {
            Positive = 0,
            Negative = 1,
        }

        /// <summary>
        /// Absolute is 0, which makes it the value of any MovementType that was never set.
        /// </summary>
        public enum MovementType
        {
            Absolute = 0,
            Relative = 1,
        }
    }
}
