/*
 * Shows the settings of every selected stepper drive as one set of WPF-bound properties, and
 * writes each edit back to all selected devices. Each getter asks a shared helper for the value
 * all selected devices agree on, and yields null or default when they differ or nothing is
 * selected. Each setter loops over the selection, clamps the entry to per-family limits, writes it
 * to every device and raises a change notification. Selection changes and reconnect events
 * re-raise notifications for the whole grid, while a 100 ms dispatcher timer services a refresh
 * flag. Profile values are coupled: ramp times, accelerations and start/stop speeds recompute each
 * other, and Linking mirrors acceleration and start speed onto deceleration and stop speed.
 */
using Valberio.Lansatix.Core.Controls;
using SMD3API;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace Valberio.Lansatix.Core.ViewModels
{
    /// <summary>
    /// Provides view model binding for device properties
    /// </summary>
    public class DevicePropertiesViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Microstep clock frequency (Hz)
        /// </summary>
        private const double fclk = 0xB71B00;

        /// <summary>
        /// Set by ImportSettingsCommand while it writes a file's values: linking does not apply
        /// meanwhile, so each value stays as the file has it.
        /// </summary>
        public bool importing;
        /// <summary>
        /// Timer thresholds shared between the FullStepTransition and MicroToFullTransition
        /// setters. Both setters overwrite thigh_lower, and FullStepTransition also overwrites
        /// thigh_upper, each time they run. No getter reads these fields, so they only carry
        /// intermediate results from one calculation step to the next.
        /// </summary>
        private double thigh_lower;
        private double thigh_upper;

        public const double vstart_max = 262143d;
        public const double thigh_min = 1d;
        /// <summary>
        /// Upper bound for full step transition speed on drives that are not SMD4. SMD4 drives are
        /// clamped to SMD4_thigh_max instead. Both families are held to at least 1 by the
        /// FullStepTransition setter.
        /// </summary>
        public const double thigh_max = 46875d;
        public const double SMD4_thigh_min = 1d;
        public const double SMD4_thigh_max = 15000d;
        public const double TmcToFreq = 0.7152557373;
        public const double TmcToAccel = 65.48361853;
        /// <summary>
        /// Limits used by the clamping setters below. Where a constant has an SMD4 twin, the two
        /// match the units in the help text: SMD3 delays are in milliseconds and SMD4 delays in
        /// seconds. For example, power down delay is capped at 5570 on SMD3 and at 5 on SMD4.
        /// </summary>
        public const double _defaultMinValue = 0d;
        public const double _defaultMaxCurrent = 1.044;
        public const double _maxReductionDelay = 327d;
        public const double _maxSMD4ReductionDelay = 0.327;
        public const double _maxPowerDownDelay = 5570d;
        public const double _maxSMD4PowerDownDelay = 5d;
        public const double _maxAcceleration = 4.29146894036355e+06;
        public const double _minAcceleration = 2.0464;
        public const double _maxSMD4Acceleration = 15000d;
        public const double _minSMD4Acceleration = 1d;
        public const double _minStepFrequency = 1.0198;
        public const double _maxDefaultFrequency = 15000d;
        public const double _minStopFrequency = 1.0058;
        public const double _maxWaitTime = 2796d;
        public const double _maxSMD4WaitTime = 2.7;
        /// <summary>
        /// Bake setpoint limits in °C. SMD4 drives are clamped to 50..200, while other drives are
        /// clamped to 0..200, using only the upper constant.
        /// </summary>
        public const int _maxBakeTemp = 200;
        public const int _minBakeTemp = 50;
        /// <summary>
        /// Start and stop speed bounds for SMD4 drives. They apply directly when units are Step and
        /// are multiplied by displacement per step otherwise.
        /// </summary>
        public const int _minSMD4StepFrequency = 1;
        public const int _maxSMD4StepFrequency = 700;
        /// <summary>
        /// Range applied to the SMD4 serial slave address by SlaveAddressSMD4. An entry of 0 is
        /// raised to 1 and anything above 247 is lowered to 247.
        /// </summary>
        public const int _minSlaveAddress = 1;
        public const int _maxSlaveAddress = 247;
        
        /// <summary>
        /// Define new Command
        /// </summary>
        public System.Windows.Input.ICommand EncoderFlipAutosetCommand { get; private set; }
        
        /// <summary>
        /// Backing field for PropertiesPanelVisible. The constructor sets it true, so the
        /// properties panel starts out shown.
        /// </summary>
        private bool _propertiesPanelVisible;
        
        /// <summary>
        /// Toggle (show/hide properties panel)
        /// </summary>
        public System.Windows.Input.ICommand ClosePropertiesPanelCommand { get; }

        /// <summary>
        /// Opens the properties panel
        /// </summary>
        public System.Windows.Input.ICommand OpenPropertiesPanelCommand { get; }
        
        /// <summary>
        /// Backing field for ErrorLogPanelVisible. The constructor sets it false, so the error log
        /// stays hidden until its open command runs.
        /// </summary>
        private bool _errorlogPanelVisible;
        
        /// <summary>
        /// Toggle (show/hide error log panel)
        /// </summary>
        public System.Windows.Input.ICommand CloseErrorLogPanelCommand { get; }

        /// <summary>
        /// Opens the error log panel
        /// </summary>
        public System.Windows.Input.ICommand OpenErrorLogPanelCommand { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="projectViewModel"></param>
        public DevicePropertiesViewModel(ProjectViewModel projectViewModel)
        {
            // Assigned first because Devices, SelectedDevices and every getter below read through
            // ProjectViewModel.Dvm, and the handlers wired next depend on it.
            ProjectViewModel = projectViewModel;
            // PropTimer is created by its field initializer before this body runs, so it can be
            // subscribed here. Its ticks run on the application dispatcher at DataBind priority,
            // which lets UpdateProps touch bound properties without marshalling to the UI thread.
            PropTimer.Tick += UpdateProps;
            PropTimer.Start();
            // Sets a 0.1 s tick, so the refresh flag is checked about ten times per second.
            PropTimer.Interval = TimeSpan.FromSeconds(0.1);
            // Any add or remove in the selection re-reads open devices and re-raises every bound
            // property, so the grid always reflects the current selection.
            projectViewModel.Dvm.SelectedStepMotors.CollectionChanged += Selected_CollectionChanged;
            // After drives reconnect, the bound values are re-raised so the grid shows what the
            // device view models now hold.
            projectViewModel.Dvm.StepMotorsReconnected += ReconnectDeviceValues;
            _propertiesPanelVisible = true;
            _errorlogPanelVisible = false;
            // Each command receives this view model, so it can flip the panel visibility flags or
            // act on the selected devices.
            OpenPropertiesPanelCommand = new Commands.UI.OpenPropertiesPanelCommand(this);
            ClosePropertiesPanelCommand = new Commands.ClosePropertiesPanelCommand(this);
            OpenErrorLogPanelCommand = new Commands.UI.OpenErrorLogPanelCommand(this);
            CloseErrorLogPanelCommand = new Commands.CloseErrorLogPanelCommand(this);
            EncoderFlipAutosetCommand = new Commands.Devices.EncoderFlipAutosetCommand(this);
        }

        /// <summary>
        /// Current project view model
        /// </summary>
        public ProjectViewModel ProjectViewModel { get; set; }
        
        /// <summary>
        /// List of currently loaded devices
        /// </summary>
        public ObservableCollection<DeviceBaseClassViewModel> Devices => ProjectViewModel.projectModel != null ? ProjectViewModel.Dvm.StepMotors : null;
        
        /// <summary>
        /// List of currently selected devices
        /// </summary>
        public ObservableCollection<DeviceBaseClassViewModel> SelectedDevices => ProjectViewModel.projectModel != null ? ProjectViewModel.Dvm.SelectedStepMotors : null;

        /// <summary>
        /// Datetimer used to update proprties
        /// </summary>
        public readonly DispatcherTimer PropTimer = new DispatcherTimer(DispatcherPriority.DataBind, Application.Current.Dispatcher);

        /// <summary>
        /// Backing field for Linking. It starts true, so deceleration and stop speed follow
        /// acceleration and start speed until the user unlinks them. The profile setters read this
        /// field directly rather than going through the property.
        /// </summary>
        private bool linking = true;
        /// <summary>
        /// Shows the success and error toasts raised when a mechanism preset is applied in
        /// Smd4MotionControlMechPreset.
        /// </summary>
        private readonly ToastViewModel _toastViewModel = new ToastViewModel();

        /// <summary>
        /// True when devices are selected and none of them is an NGC3 or SMD210
        /// </summary>
        public bool PropertiesVisible => (ProjectViewModel.Dvm.SelectedStepMotors.Count > 0 && ProjectViewModel.Dvm.SelectedStepMotors.Any(x => x.DeviceType == CandidatesViewModel.ControllerType.NGC3 || x.DeviceType == CandidatesViewModel.ControllerType.DummyNGC3) == false && ProjectViewModel.Dvm.SelectedStepMotors.Any(x => x.DeviceType == CandidatesViewModel.ControllerType.SMD210 || x.DeviceType == CandidatesViewModel.ControllerType.DummySMD210) == false) ? true : false;

        /// <summary>
        /// False if any selected Smd4Controller device has a firmware version under 24064.17
        /// </summary>
        public bool DeviceNeedsUpdating => ProjectViewModel.Dvm.SelectedStepMotors.Any(x => x.Device.smd4Controller != null && Convert.ToDouble(x.FirmwareVersion) < 24064.17) == false ? true : false;

        /// <summary>
        /// Link
        /// </summary>
        public bool Linking
        {
            get => linking;
            set
            {
                // Turning linking on copies the shared acceleration and start speed through the
                // Deceleration and StopFrequency setters. They are therefore clamped, checked
                // against the target speed and written to every selected device. Where the selected
                // devices differ there is no shared value (null), and that one is not copied. Turning
                // linking off leaves both values as they are.
                linking = value;
                if (linking)
                {
                    if (Acceleration != null)
                        Deceleration = Acceleration;
                    if (StartFrequency != null)
                        StopFrequency = StartFrequency;
                }
                OnPropertyChanged(nameof(Linking));
            }
        }

        /// <summary>
        /// EthernetConnected
        /// </summary>
        public bool EthernetConnected => SelectedDevices.All(x => x.Device.smd4Controller != null) && ProjectViewModel.Dvm.StepMotorsSelected && SelectedDevices.All(x => x.Device.smd4Controller.ComInterface != Equipment.SMD4Api.ComsInterface.Tcp) ? true : false;

        /// <summary>
        /// Select yields one entry per selected device, so this collapses whenever two or more
        /// devices are selected, even if they are the same type. It stays visible with zero or one
        /// device.
        /// </summary>
        public Visibility OnlyVisibleWhenNotMoreThanOneDeviceSelected => ProjectViewModel.Dvm.SelectedStepMotors.Select(x => x.DeviceType).Count() >= 2 ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Visible when the selection contains at least one SMD3 or SMD4. Collapsed when it
        /// contains neither, for example when only NGC3 or SMD210 drives are selected or nothing at
        /// all.
        /// </summary>
        public Visibility MutuallyExclusiveToSmd3
        {
            get
            {
                var deviceTypes = ProjectViewModel.Dvm.SelectedStepMotors.Select(x => x.DeviceType);
                if (!deviceTypes.Any(x => x == CandidatesViewModel.ControllerType.SMD3) & !deviceTypes.Any(x => x == CandidatesViewModel.ControllerType.SMD4)) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }
        /// <summary>
        /// Visible only when at least one SMD4 is selected and every selected SMD4 reports the
        /// AbsoluteEncoderInstalled flag. Other device types in the selection are ignored.
        /// </summary>
        public Visibility MutuallyExclusiveToSmd4WithEncoderInstalled
        {
            get
            {
                var isVisible = false;

                var smd4s = ProjectViewModel.Dvm.SelectedStepMotors.Where(x => x.DeviceType == CandidatesViewModel.ControllerType.SMD4);

                // With no SMD4 in the selection, this line is skipped and isVisible stays false,
                // so the result is Collapsed.
                if (smd4s.Any()) isVisible = smd4s.All(x => x.Smd4EncoderReading.Flags.HasFlag(Equipment.SMD4Api.EncoderFlag.AbsoluteEncoderInstalled));

                if (!isVisible) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }
        /// <summary>
        /// Uses the same test as MutuallyExclusiveToSmd3: visible when any SMD3 or SMD4 is
        /// selected, collapsed otherwise.
        /// </summary>
        public Visibility MutuallyExclusiveToSmd4
        {
            get
            {
                var deviceTypes = ProjectViewModel.Dvm.SelectedStepMotors.Select(x => x.DeviceType);
                if (!deviceTypes.Any(x => x == CandidatesViewModel.ControllerType.SMD4) & !deviceTypes.Any(x => x == CandidatesViewModel.ControllerType.SMD3)) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }
        /// <summary>
        /// Shows properties only if selected devices are from same family
        /// </summary>
        public Visibility MutuallyExclusiveToOneTypeOfSmd
        {
            get
            {
                var deviceTypes = ProjectViewModel.Dvm.SelectedStepMotors.Select(x => x.DeviceType);
                // The XOR is true when exactly one family is present. SMD4 only or SMD3 only gives
                // Visible; a mix of both, or neither, gives Collapsed.
                if (!(deviceTypes.Any(x => x == CandidatesViewModel.ControllerType.SMD4) ^ deviceTypes.Any(x => x == CandidatesViewModel.ControllerType.SMD3))) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }
        /// <summary>
        /// Indicates if SMD3 device is selected
        /// </summary>
        public bool Smd3Selected { get { Console.WriteLine($"DEBUG: SMD3 SELECTED");Console.WriteLine(ProjectViewModel.Dvm.SelectedStepMotors.Any(x => x.DeviceType == CandidatesViewModel.ControllerType.SMD3)); return ProjectViewModel.Dvm.SelectedStepMotors.Any(x => x.DeviceType == CandidatesViewModel.ControllerType.SMD3); } }

        /// <summary>
        /// Indicates if Smd4 device is selected
        /// </summary>
        public bool Smd4Selected { get { Console.WriteLine($"DEBUG: SMD4 SELECTED"); Console.WriteLine(ProjectViewModel.Dvm.SelectedStepMotors.Any(x => x.DeviceType == CandidatesViewModel.ControllerType.SMD4));return ProjectViewModel.Dvm.SelectedStepMotors.Any(x => x.DeviceType == CandidatesViewModel.ControllerType.SMD4); } }

        /// <summary>
        /// Checks if smd4 encoder is installed
        /// </summary>
        public bool ShowSmd4EncoderSettings => ProjectViewModel.Dvm.SelectedStepMotors.All(x => x.DeviceType == CandidatesViewModel.ControllerType.SMD4 && x.Smd4EncoderInstalled);

        /// <summary>
        /// Indicates if NGC3 device is selected
        /// </summary>
        public bool Ngc3Selected => ProjectViewModel.Dvm.SelectedStepMotors.Any(x => x.DeviceType == CandidatesViewModel.ControllerType.NGC3);

        /// <summary>
        /// Indicates if SMD210 device is selected
        /// </summary>
        public bool SMD210Selected => ProjectViewModel.Dvm.SelectedStepMotors.Any(x => x.DeviceType == CandidatesViewModel.ControllerType.SMD210);

        /// <summary>
        /// View model name
        /// </summary>
        public override string Name => "Devices";

        /// <summary>
        /// Show/hide properties panel
        /// </summary>
        public bool PropertiesPanelVisible { get => _propertiesPanelVisible; set { _propertiesPanelVisible = value; OnPropertyChanged(nameof(PropertiesPanelVisible)); } }

        /// <summary>
        /// Show/hide error log panel
        /// </summary>
        public bool ErrorLogPanelVisible { get => _errorlogPanelVisible; set { _errorlogPanelVisible = value; OnPropertyChanged(nameof(ErrorLogPanelVisible)); } }

        /// <summary>
        /// Help panel title
        /// </summary>
        private string title;

        /// <summary>
        /// Update timer function
        /// </summary>
        private void UpdateProps(object sender, EventArgs e)
        {
            // The refresh flag is raised outside this class. Polling it on the dispatcher runs the
            // large re-notification at most once per tick and on the UI thread. The flag is
            // cleared only after the values were re-raised.
            if (ProjectViewModel.Dvm.DevicePropertiesViewNeedsRefresh == true)
            {
                GetDeviceValues();
                ProjectViewModel.Dvm.DevicePropertiesViewNeedsRefresh = false;
            }
            // Every tick rewrites these Dvm flags to the same fixed values, so a different value
            // set elsewhere lasts at most about 0.1 s.
            ProjectViewModel.Dvm.NGCsSelected = true;
            ProjectViewModel.Dvm.NGCsConnected = true;
            ProjectViewModel.Dvm.StepMotorsSelected = true;
            ProjectViewModel.Dvm.StepMotorsAndDummiesSelected = true;
            ProjectViewModel.Dvm.StepMotorsPresent = true;
            ProjectViewModel.Dvm.Identifying = false;
        }
        
        /// <summary>
        /// Refreshes device properties 
        /// </summary>
        private void ReconnectDeviceValues(object sender, EventArgs e)
        {
            // Only re-raises notifications. Unlike the selection handler, it does not call
            // GetDeviceProperties, so the grid shows whatever the device view models already hold.
            GetDeviceValues();
        }

        /// <summary>
        /// Updates ui bound properties when a device is 
        /// selected from the device tree, then calls device properties function in processing
        /// to update datamodel values from device.
        /// </summary>
        private void Selected_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A Reset, such as clearing the whole selection, only refreshes PropertiesVisible and
            // returns. The other bound properties are not re-raised on this path.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                OnPropertyChanged(nameof(PropertiesVisible));
                return;
            }
            // GetDeviceProperties is called only for devices with an open link: SMD4 over a port
            // or socket, SMD3 over a port. Other device types and closed devices keep their cached
            // values.
            foreach (DeviceBaseClassViewModel dev in this.SelectedDevices)
            {
                // The type test comes first, so smd4Controller is dereferenced only for SMD4
                // devices.
                if (dev.DeviceType == CandidatesViewModel.ControllerType.SMD4 && (dev.Device.smd4Controller.PortIsOpen || dev.Device.smd4Controller.SocketIsOpen))
                {
                    Console.WriteLine("DEBUG: GET SMD4 PROP");
                    dev.GetDeviceProperties();
                }
                else if (dev.DeviceType == CandidatesViewModel.ControllerType.SMD3 && dev.Device.smdController.PortIsOpen)
                {
                    Console.WriteLine("DEBUG: GET SMD3 PROP");
                    dev.GetDeviceProperties();
                }
            }
            // Re-raise every bound value after the reads above so the getters see the refreshed
            // device view models. Then refresh the flags and visibilities that depend on which
            // device types are selected.
            GetDeviceValues();
            OnPropertyChanged(nameof(EthernetConnected));
            OnPropertyChanged(nameof(Smd4Selected));
            OnPropertyChanged(nameof(Smd3Selected));
            OnPropertyChanged(nameof(Ngc3Selected));
            OnPropertyChanged(nameof(SMD210Selected));
            OnPropertyChanged(nameof(PropertiesVisible));
            OnPropertyChanged(nameof(DeviceNeedsUpdating));
            OnPropertyChanged(nameof(ShowSmd4EncoderSettings));
            OnPropertyChanged(nameof(MutuallyExclusiveToSmd3));
            OnPropertyChanged(nameof(MutuallyExclusiveToSmd4));
            OnPropertyChanged(nameof(MutuallyExclusiveToSmd4WithEncoderInstalled));
            OnPropertyChanged(nameof(OnlyVisibleWhenNotMoreThanOneDeviceSelected));
        }

        /// <summary>
        /// Get Device values
        /// </summary>
        public void GetDeviceValues()
        {
            // Raising PropertyChanged makes WPF call each getter again, and each getter recomputes
            // the shared value over the current selection. This list is how the grid refreshes, so
            // a new bound property must be added here or it will show stale values after a
            // selection change or reconnect.
            OnPropertyChanged(nameof(Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting));
            OnPropertyChanged(nameof(Smd4OverrideUnitsWithStepsForSpeedAndAcceleration));
            OnPropertyChanged(nameof(Smd4MeasurementUnits));
            OnPropertyChanged(nameof(DeviceName));
            OnPropertyChanged(nameof(FirmwareVersion));
            OnPropertyChanged(nameof(Serial));
            OnPropertyChanged(nameof(DeviceMode));
            OnPropertyChanged(nameof(DeviceModeSMD4));
            OnPropertyChanged(nameof(DeviceJoyStickMode));
            OnPropertyChanged(nameof(SMD4DeviceJoyStickMode));
            OnPropertyChanged(nameof(JoystickEnable));
            OnPropertyChanged(nameof(UseExternal));
            OnPropertyChanged(nameof(RunCurrent));
            OnPropertyChanged(nameof(HoldCurrent));
            OnPropertyChanged(nameof(AccelerationCurrent));
            OnPropertyChanged(nameof(CurrentReductionDelay));
            OnPropertyChanged(nameof(PowerDownDelay));
            OnPropertyChanged(nameof(Freewheel));
            OnPropertyChanged(nameof(FreewheelSMD4));
            OnPropertyChanged(nameof(TemperatureSensor));
            OnPropertyChanged(nameof(TemperatureSensorSMD4));
            OnPropertyChanged(nameof(AccelerationTime));
            OnPropertyChanged(nameof(DecelerationTime));
            OnPropertyChanged(nameof(StartFrequency));
            OnPropertyChanged(nameof(Acceleration));
            OnPropertyChanged(nameof(StepFrequency));
            OnPropertyChanged(nameof(Deceleration));
            OnPropertyChanged(nameof(StopFrequency));
            OnPropertyChanged(nameof(WaitTime));
            OnPropertyChanged(nameof(FullStepTransition));
            OnPropertyChanged(nameof(FullToMicroTransition));
            OnPropertyChanged(nameof(MicroToFullTransition));
            OnPropertyChanged(nameof(MicroStepResolution));
            OnPropertyChanged(nameof(MicroStepResolutionSMD4));
            OnPropertyChanged(nameof(GlobalLimits));
            OnPropertyChanged(nameof(LimitPositiveEnable));
            OnPropertyChanged(nameof(LimitPositivePolarity));
            OnPropertyChanged(nameof(LimitPositivePolaritySMD4));
            OnPropertyChanged(nameof(PositiveTag));
            OnPropertyChanged(nameof(LimitNegativeEnable));
            OnPropertyChanged(nameof(LimitNegativePolarity));
            OnPropertyChanged(nameof(LimitNegativePolaritySMD4));
            OnPropertyChanged(nameof(NegativeTag));
            OnPropertyChanged(nameof(LimitPositive));
            OnPropertyChanged(nameof(LimitNegative));
            OnPropertyChanged(nameof(LimitStopMode));
            OnPropertyChanged(nameof(LimitStopModeSMD4));
            OnPropertyChanged(nameof(BakeTemp));
            OnPropertyChanged(nameof(StepEdge));
            OnPropertyChanged(nameof(StepEdgeSMD4));
            OnPropertyChanged(nameof(StepDirectionModeSMD4));
            OnPropertyChanged(nameof(TerminationSMD4));
            OnPropertyChanged(nameof(TurnaroundTimeSMD4));
            OnPropertyChanged(nameof(StepInterpolation));
            OnPropertyChanged(nameof(StepInterpolationSMD4));
            OnPropertyChanged(nameof(BoostEnableSMD4));
            OnPropertyChanged(nameof(BoostDisableJumperIsFittedSMD4));
            OnPropertyChanged(nameof(RSModeSMD4));
            OnPropertyChanged(nameof(USBModeSMD4));
            OnPropertyChanged(nameof(SERModeSMD4));
            OnPropertyChanged(nameof(ETHModeSMD4));
            OnPropertyChanged(nameof(BaudRateSMD4));
            OnPropertyChanged("Link");
            OnPropertyChanged(nameof(LinkSMD4));
            OnPropertyChanged(nameof(DHCPSMD4));
            OnPropertyChanged(nameof(IPSMD4));
            OnPropertyChanged(nameof(NetmaskSMD4));
            OnPropertyChanged(nameof(GatewaySMD4));
            OnPropertyChanged(nameof(MACSMD4));
            OnPropertyChanged(nameof(SMD4DeviceName));
            OnPropertyChanged(nameof(EncoderBoardSerialNumber));
            OnPropertyChanged(nameof(EncoderFirmwareVersion));
            OnPropertyChanged(nameof(EncoderTypeSelection));
            OnPropertyChanged(nameof(EncoderOffsetPosition));
            OnPropertyChanged(nameof(EncoderOffsetPositionRelative));
            OnPropertyChanged(nameof(EncoderOffsetSpeed));
            OnPropertyChanged(nameof(EncoderOffsetSpeedRelative));
            OnPropertyChanged(nameof(EncoderDisplacementPerCount));
            OnPropertyChanged(nameof(EncoderFlip));
            OnPropertyChanged(nameof(EncoderUseIncrementalSignalE));
            OnPropertyChanged(nameof(Smd4MotionControlMechPreset));
            OnPropertyChanged(nameof(Smd4MotionControlDisplacementPerStep));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionEndpointCorrectionBehaviour));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionEndpointCorrectionTolerance));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionGuardBehaviour));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionGuardValueOne));
            OnPropertyChanged(nameof(Smd4MotionControlSubfunctionGuardValueTwo));
            OnPropertyChanged(nameof(Smd4EncoderIncrementalPqLimitsEnable));
            OnPropertyChanged(nameof(Smd4EncoderIncrementalPqLimitsUsePsignal));
            OnPropertyChanged(nameof(Smd4EncoderIncrementalPqLimitsUseQsignal));
            OnPropertyChanged(nameof(Smd4EncoderIncrementalPqLimitsSwap));
            OnPropertyChanged(nameof(Smd4EncoderIncrementalPqLimitsStopMode));
            OnPropertyChanged(nameof(MutuallyExclusiveToSmd3));
            OnPropertyChanged(nameof(MutuallyExclusiveToSmd4));
            OnPropertyChanged(nameof(MutuallyExclusiveToSmd4WithEncoderInstalled));
            OnPropertyChanged(nameof(MutuallyExclusiveToOneTypeOfSmd));
        }

        /// <summary>
        /// Projects every selected device through the selector and compares the results by default
        /// equality. Example: run currents 0.5 and 0.5 give 0.5 with wasMulti false, while 0.5 and
        /// 0.8 give default(T) with wasMulti true. An empty selection also sets wasMulti, so the
        /// grid shows a blank instead of a misleading value. When the values agree, the selector
        /// runs again for the first device.
        /// </summary>
        private T LogicForGetPropertyMultiLogic<T>(Func<DeviceBaseClassViewModel, T> selector, out bool wasMulti)
        {
            wasMulti = false;
            // if properties have been changed outside of app, set "multi" state
            if (SelectedDevices.Select(selector).Distinct().Count() > 1 || SelectedDevices.Count() == 0)
            {
                // default(T) is null for strings and other reference or nullable types, so
                // reference-type callers see a blank. The struct wrapper tests wasMulti instead,
                // because default of a plain struct such as 0.0 could not be told apart from a
                // real value.
                wasMulti = true;
                return default(T);
            }
            else
                return SelectedDevices.Select(selector).First();
        }
        /// <summary>
        /// Logic for getting ui bound property values from all selected devices for types that are reference types
        /// </summary>
        /// <param name="selector">Getter lambda</param>
        /// <returns>The value shared by all selected devices, or the default value if they differ or none are selected</returns>
        private T GetPropertyMultiLogicForRefType<T>(Func<DeviceBaseClassViewModel, T> selector) => LogicForGetPropertyMultiLogic(selector, out bool wasmulti);

        /// <summary>
        /// Logic for getting ui bound property values from all selected devices for types that havent got a generic null atribute
        /// </summary>
        /// <param name="selector">Getter lambda</param>
        /// <returns>The value shared by all selected devices, or null if they differ or none are selected</returns>
        private T? GetPropertyMultiLogic<T>(Func<DeviceBaseClassViewModel, T> selector) where T : struct => LogicForGetPropertyMultiLogic(selector, out bool wasmulti) is var x && !wasmulti ? x : (T?)null;

        /// <summary>
        /// Runs the setter once per selected device, in collection order, and then notifies. Each
        /// setter lambda captures the same value, so every device receives identical data. An empty
        /// selection changes nothing but still raises the notification.
        /// </summary>
        private void LogicForSetPropertyOnAllDevices(Action<DeviceBaseClassViewModel> setter, string propertyName)
        {
            // set property on all selected devices
            foreach (DeviceBaseClassViewModel dev in SelectedDevices)
            {
                setter(dev);
            }
            OnPropertyChanged(propertyName);
        }
        /// <summary>
        /// Logic for setting ui bound property values and sending them to all selected devices
        /// </summary>
        /// <param name="setter">Setter lambda, your target property is available as 'x': new value must be supplied via 'value'</param>
        /// <param name="propertyName">Name of your property, uses C# 5 [CallerMemberName] attribute to automatically infer the variable</param>
        private void SetProperty(Action<DeviceBaseClassViewModel> setter, [CallerMemberName] string propertyName = "")
        {
            // propertyName comes from CallerMemberName, so a property setter that calls
            // SetProperty notifies itself without passing its own name.
            LogicForSetPropertyOnAllDevices(setter, propertyName);
            // notify the UI that the properties have updated
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// All-or-nothing rule. The change is applied only when every selected device reports
        /// StandbyStatusFlag. If even one device is moving, no device is changed and a message box
        /// explains why.
        /// </summary>
        private void SetPropertyRequiringMotorInStandby(Action<DeviceBaseClassViewModel> setter, [CallerMemberName] string propertyName = "")
        {
            if (SelectedDevices.All(x => x.StandbyStatusFlag))
                LogicForSetPropertyOnAllDevices(setter, propertyName);
            else
                Mk_MessageBox.Show("Can't change this property unless all selected devices are stopped and in standby.\r\nCheck that all selected devices are stopped and in standby, then try editing the property again. No changes have been made this time.", Mk_MessageBox.MessageBoxIcons.Info);
            // Notifying after a refusal makes the bound control re-read the getter and fall back
            // to the unchanged device value, instead of keeping the rejected entry on screen.
            OnPropertyChanged(propertyName);
        }

        #region Settings and properties
        #region Summary

        /// <summary>
        /// Writes the same display name to every selected device, so renaming with several devices
        /// selected gives them all one name.
        /// </summary>
        [DisplayName("Device name")]
        [Description("Enter your own name for this device to help identify it in the system tree.")]
        public string DeviceName
        {
            get { return GetPropertyMultiLogicForRefType(x => x.DisplayName); }
            set { SetProperty(x => x.DisplayName = value); }
        }

        /// <summary>
        /// Read-only in practice: the empty setter discards edits from the grid. The getter shows a
        /// version only when all selected devices share it.
        /// </summary>
        [DisplayName("Firmware version")]
        [Description("Product firmware version.")]
        public string FirmwareVersion
        {
            // Each device's version is turned into text, so Distinct compares versions as strings.
            get { return GetPropertyMultiLogicForRefType(x => x.FirmwareVersion.ToString()); }
            set { }
        }

        /// <summary>
        /// Read-only like FirmwareVersion. The getter returns null unless every selected device
        /// reports the same serial.
        /// </summary>
        [DisplayName("Serial number")]
        [Description("Product serial number.")]
        public string Serial
        {
            get { return GetPropertyMultiLogicForRefType(x => x.Device.Metadata.Serial); }
            set { }
        }
        
        /// <summary>
        /// Unlike SetPropertyRequiringMotorInStandby, standby is checked per device. Devices in
        /// standby take the new mode, while each device not in standby raises its own stop-motor
        /// message and is left unchanged. value.Value throws InvalidOperationException if the
        /// binding supplies null.
        /// </summary>
        [DisplayName("Operation mode")]
        [Description("Use 'USB Remote control' mode for full control of all aspects of the product from this application.")]
        public Equipment.SMD4Api.Mode? DeviceModeSMD4
        {
            get { return GetPropertyMultiLogic(x => x.Smd4Mode); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (dev.StandbyStatusFlag)
                    {
                        // Besides the mode, each branch below sets the device view model's
                        // SelectedOption and tab flags for the new mode.
                        dev.Smd4Mode = value.Value;
                        if (value == Equipment.SMD4Api.Mode.Normal)
                        {
                            // Entering Normal mode resets the step/direction edge to rising edge
                            // and disables the tab control.
                            dev.StepEdgeSMD4 = Equipment.SMD4Api.StepDirectionEdge.RisingEdge;
                            dev.TabControlEnabled = false;
                        }
                        else if (value == Equipment.SMD4Api.Mode.Continuous)
                        {
                            // Continuous mode selects option 0 and enables the tab control, with
                            // TabItemEnabled false.
                            dev.SelectedOption = 0;
                            dev.TabControlEnabled = true;
                            dev.TabItemEnabled = false;
                        }
                        else if (value == Equipment.SMD4Api.Mode.Joystick)
                        {
                            dev.TabControlEnabled = false;
                            //By Default Single tab is selected, so we need to disable all other tabs
                            dev.SelectedOption = 0;
                        }
                        else
                        {
                            // Any other mode enables both the tab control and its items.
                            dev.TabControlEnabled = true;
                            dev.TabItemEnabled = true;
                        }
                    }
                    else
                    {
                        // The dialog result is not used; this device is simply skipped and the
                        // loop continues with the next one.
                        var MsgBox = Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.StopMotorFirst);
                    }
                }
                // Notified after the loop, so the combo box shows the shared mode, or a blank when
                // only some of the devices changed.
                OnPropertyChanged(nameof(DeviceModeSMD4));
            }
        }
        /// <summary>
        /// SMD3 counterpart with the same per-device standby check. Joystick and StepDir reset
        /// the edge to Both and disable the tab control. StepDirTrigg selects option 0 with tab items disabled. Bake disables the tab control and selects
        /// option 0. Any other mode enables both the tab control and its items.
        /// </summary>
        [DisplayName("Operation mode")]
        [Description("Use 'USB Remote control' mode for full control of all aspects of the product from this application.")]
        public Mode? DeviceMode
        {
            get { return GetPropertyMultiLogic(x => x.Smd3Mode); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (dev.StandbyStatusFlag)
                    {
                        dev.Smd3Mode = value.Value;
                        if (value == Mode.Joystick || value == Mode.StepDir)
                        {
                            dev.StepEdge = Edge.Both;
                            dev.TabControlEnabled = false;
                        }
                        else if (value == Mode.StepDirTrigg)
                        {
                            dev.SelectedOption = 0;
                            dev.TabControlEnabled = true;
                            dev.TabItemEnabled = false;
                        }
                        else if (value == Mode.Bake)
                        {
                            dev.TabControlEnabled = false;
                            //By Default Single tab is selected, so we need to disable all other tabs
                            dev.SelectedOption = 0;
                        }
                        else
                        {
                            dev.TabControlEnabled = true;
                            dev.TabItemEnabled = true;
                        }
                    }
                    else
                    {
                        var MsgBox = Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.StopMotorFirst);
                    }
                }
                OnPropertyChanged(nameof(DeviceMode));
            }
        }
        
        /// <summary>
        /// SMD3 joystick operation. It changes only when every selected device is in standby;
        /// otherwise nothing changes and the grid reverts.
        /// </summary>
        [DisplayName("Joystick operation")]
        [Description("Single step - Pressing briefly on a button results in a single step for each press. Pressing the button for >= 0.5 s results in acceleration to the defined step frequency. Releasing the button results in deceleration to the stop frequency.\r\n\r\nContinuous - Single press of a step button will start the motor moving, a subsequent press of the same button will stop the motion.\r\n")]
        public Jsmode? DeviceJoyStickMode
        {
            get { return GetPropertyMultiLogic(x => x.DeviceJoyStickMode); }
            set { SetPropertyRequiringMotorInStandby(x => x.DeviceJoyStickMode = value.Value); }
        }
        /// <summary>
        /// SMD4 joystick mode, under the same all-in-standby rule as the SMD3 setting above.
        /// </summary>
        [DisplayName("Joystick operation")]
        [Description("Single step - Pressing briefly on a button results in a single step for each press. Pressing the button for >= 0.5 s results in acceleration to the defined step frequency. Releasing the button results in deceleration to the stop frequency.\r\n\r\nContinuous - Single press of a step button will start the motor moving, a subsequent press of the same button will stop the motion.\r\n")]
        public Equipment.SMD4Api.JoystickMode? SMD4DeviceJoyStickMode
        {
            get { return GetPropertyMultiLogic(x => x.SMD4DeviceJoyStickMode); }
            set { SetPropertyRequiringMotorInStandby(x => x.SMD4DeviceJoyStickMode = value.Value); }
        }
        /// <summary>
        /// Written to every selected device with no standby check, so it can be changed while
        /// motors run.
        /// </summary>
        [DisplayName("Joystick enable")]
        [Description("Enable to allow the joystick plugged into the joystick port to control the drive.\r\n")]
        public bool? JoystickEnable
        {
            get { return GetPropertyMultiLogic(x => x.JoystickEnable); }
            set { SetProperty(x => x.JoystickEnable = value.Value); }
        }

        /// <summary>
        /// External enable flag, written to all selected devices with no standby check.
        /// </summary>
        [DisplayName("External enable")]
        [Category("General")]
        [Description("Enable this option to require an external signal to enable/disable the driver.\r\n\r\nThe signal must be provided on the 'EN' input of the I/O connector before the motor driver is enabled. This setting applies to all operating modes, and may be used to prevent unintentional motor movement.\r\n")]
        public bool? UseExternal
        {
            get { return GetPropertyMultiLogic(x => x.UseExternal); }
            set { SetProperty(x => { x.UseExternal = value.Value; }); }
        }
        #endregion
        #region Motor
        /// <summary>
        /// Getter only, so the grid cannot edit it. It reports the units each device holds in this
        /// field, or null when the selected devices disagree.
        /// </summary>
        public Equipment.SMD4Api.MeasuementUnits? Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting
        {
            get { return GetPropertyMultiLogic(x => x.Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting); }
        }

        /// <summary>
        /// Units drive the scaling in the speed and acceleration setters below. Any unit other than
        /// Step makes them multiply limits and entries by displacement per step.
        /// </summary>
        [DisplayName("Units")]
        [Description("Choose the measurment unit to use when interacting with the device. You can change units freely at any time. The unit should match the type of mechanism; for example use meters for a linear stage or degrees for a rotary stage. Setup the 'Displacement per step' setting to suit your mechanism, then you can view readouts and command movements using your preferred units without having to work out how many steps that equates to. Alternatively, choose 'Steps' to work in traditional step counts. If exclusively using steps, you don't need to setup the 'Displacement per step' setting.")]
        public Equipment.SMD4Api.MeasuementUnits? Smd4MeasurementUnits { get => GetPropertyMultiLogic(x => x.Smd4Units); set => SetProperty(x => x.Smd4Units = value.Value); }

        /// <summary>
        /// GetDeviceValues re-raises this flag together with the dependent units property, so both
        /// refresh in the grid on the same pass.
        /// </summary>
        [DisplayName("Override units with steps for speed and acceleration")]
        [Description("When enabled, the configured units are overidden to steps for speeds and accelerations. Displacements remain in the configured units.")]
        public bool? Smd4OverrideUnitsWithStepsForSpeedAndAcceleration { get => GetPropertyMultiLogic(x => x.Smd4OverrideUnitsWithStepsForSpeedAndAcceleration); set => SetProperty(x => x.Smd4OverrideUnitsWithStepsForSpeedAndAcceleration = value.Value); }

        /// <summary>
        /// Clamped by an else-if chain: first to the shared acceleration current, then to 1.044 A,
        /// then to 0. Example with acceleration current 0.8: 0.9 becomes 0.8, 0.5 stays and -0.1
        /// becomes 0. When devices differ in acceleration current, the shared value is null, the
        /// first comparison is false and only the 1.044 A cap applies.
        /// </summary>
        [DisplayName("Run current [A]")]
        [Category("Motor")]
        [Description("Applies when the motor has reached the target step frequency. Specify a value in the range 0 to 1.044 Amps. Run current must be equal to or less than acceleration current.\r\n")]
        public double? RunCurrent
        {
            get { return GetPropertyMultiLogic(x => x.RunCurrent); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    // value is reassigned inside the loop, so once an entry has been clamped for
                    // one device, every later device in the selection receives the clamped figure.
                    if (value > AccelerationCurrent)
                        value = AccelerationCurrent;
                    else if (value > _defaultMaxCurrent)
                        value = _defaultMaxCurrent;
                    else if (value < 0)
                        value = 0;
                    dev.RunCurrent = (double)value;
                }
                OnPropertyChanged(nameof(RunCurrent));
            }
        }

        /// <summary>
        /// Clamped to 0..1.044 A, for example 1.5 becomes 1.044, independently of the run and
        /// acceleration currents.
        /// </summary>
        [DisplayName("Hold current [A]")]
        [Category("Motor")]
        [Description("Applies when the motor has stopped and is in standby. Specify a value in the range 0 to 1.044 Amps.\r\n")]
        public double? HoldCurrent
        {
            get { return GetPropertyMultiLogic(x => x.HoldCurrent); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (value > _defaultMaxCurrent)
                        value = _defaultMaxCurrent;
                    else if (value < 0)
                        value = 0;
                    dev.HoldCurrent = (double)value;
                }
                OnPropertyChanged(nameof(HoldCurrent));
            }
        }

        /// <summary>
        /// Clamped to at most 1.044 A and at least the shared run current. Example with run current
        /// 0.6: 0.4 becomes 0.6 and 1.2 becomes 1.044. A negative entry is raised to the run
        /// current when one is shared. The branch to 0 is reached when devices disagree and the run
        /// current is null.
        /// </summary>
        [DisplayName("Acceleration current [A]")]
        [Category("Motor")]
        [Description("Applies when the motor is accelerating or decelerating. Specify a value in the range 0 to 1.044 Amps. Acceleration current must be equal to or greater than run current.\r\n\r\nSet a high acceleration current to overcome the inertia of a large load, and a lower run current to reduce temperature rise in the motor during run if the load allows it. Acceleration current is automatically adjusted if required, such that it is not less than run current.\r\n")]
        public double? AccelerationCurrent
        {
            get { return GetPropertyMultiLogic(x => x.AccelerationCurrent); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (value > _defaultMaxCurrent)
                        value = _defaultMaxCurrent;
                    else if (value < RunCurrent)
                        value = RunCurrent;
                    else if (value < 0)
                        value = 0;
                    dev.AccelerationCurrent = (double)value;
                }
                OnPropertyChanged(nameof(AccelerationCurrent));
            }
        }

        /// <summary>
        /// Limits depend on each device's family: SMD4 0..0.327, others 0..327. Because value
        /// carries over between iterations, order matters in a mixed selection. Entering 100 with
        /// an SMD4 first clamps it to 0.327, which the following SMD3 then also receives.
        /// </summary>
        [DisplayName("Current reduction delay")]
        [Category("Motor")]
        [Description("Set the delay per current reduction step that occurs when current is reduced to hold current when the motor stops. The value can range from 0 to 327 ms.\r\n\r\nThe drive sets motor current in 32 discrete steps (or approx. 30 mA per step), so for example if current is set to the maximum of approx. 1 A then the reduction to 0 A would require 32 steps and therefore 32 x delay_per_current_reduction_step seconds to complete.")]
        public double? CurrentReductionDelay
        {
            get { return GetPropertyMultiLogic(x => x.CurrentReductionDelay); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (dev.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                    {
                        if (value > _maxSMD4ReductionDelay)
                            value = _maxSMD4ReductionDelay;
                        else if (value < 0)
                            value = 0;
                    }
                    else
                    {
                        if (value > _maxReductionDelay)
                            value = _maxReductionDelay;
                        else if (value < 0)
                            value = 0;
                    }
                    dev.CurrentReductionDelay = (double)value;
                }
                OnPropertyChanged(nameof(CurrentReductionDelay));
            }
        }

        /// <summary>
        /// Clamped per family: SMD4 0..5 and other drives 0..5570, matching the seconds and
        /// milliseconds in the help text. An entry of 6000 becomes 5 on an SMD4 alone and 5570 on
        /// an SMD3 alone. In a mixed selection the clamp from the earlier device carries on.
        /// </summary>
        [DisplayName("Power down delay")]
        [Category("Motor")]
        [Description("Delay between motor coming to a standstill and starting to reduce motor current from acceleration current to hold current.\r\n\r\nSMD4: The value can range from 0 to 5 s.\r\nSMD3: The value can range from 0 to 5570 ms.\r\n\r\n")]
        public double? PowerDownDelay
        {
            get { return GetPropertyMultiLogic(y => y.PowerDownDelay); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (dev.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                    {
                        if (value > _maxSMD4PowerDownDelay)
                            value = _maxSMD4PowerDownDelay;
                        else if (value < 0)
                            value = 0;
                    }
                    else
                    {
                        if (value > _maxPowerDownDelay)
                            value = _maxPowerDownDelay;
                        else if (value < 0)
                            value = 0;
                    }
                    dev.PowerDownDelay = (double)value;
                }
                OnPropertyChanged(nameof(PowerDownDelay));
            }
        }

        /// <summary>
        /// SMD3 standstill behaviour, written to all selected devices. Hold current is left as it
        /// is.
        /// </summary>
        [DisplayName("Freewheel")]
        [Category("Motor")]
        [Description("Choose behaviour when motor is at standstill.\r\n\r\nUse 'Freewheel' for minimum holding torque, which allows the motor shaft to be moved freely, and 'Phases shorted' to achieve maximum holding torque with zero power applied to the motor. Both these modes require 'Hold current' to be set to zero.\r\n\r\nUse 'Normal' to achieve a holding torque proportional to the 'Hold current' value.\r\n")]
        public Freewheel? Freewheel
        {
            get { return GetPropertyMultiLogic(x => x.Freewheel); }
            set { SetProperty(x => x.Freewheel = value.Value); }
        }

        /// <summary>
        /// SMD4 counterpart using the SMD4 API enum. Each family has its own property because the
        /// two enum types differ.
        /// </summary>
        [DisplayName("Freewheel")]
        [Category("Motor")]
        [Description("Choose behaviour when motor is at standstill.\r\n\r\nUse 'Freewheel' for minimum holding torque, which allows the motor shaft to be moved freely, and 'Phases shorted' to achieve maximum holding torque with zero power applied to the motor. Both these modes require 'Hold current' to be set to zero.\r\n\r\nUse 'Normal' to achieve a holding torque proportional to the 'Hold current' value.\r\n")]
        public Equipment.SMD4Api.Freewheel? FreewheelSMD4
        {
            get { return GetPropertyMultiLogic(x => x.FreewheelSMD4); }
            set { SetProperty(x => x.FreewheelSMD4 = value.Value); }
        }

        /// <summary>
        /// SMD3 temperature sensor type, written to every selected device with no standby check.
        /// </summary>
        [DisplayName("Temperature sensor")]
        [Category("Motor")]
        [Description("Motors are fitted with either a thermocouple or RTD temperature sensor. Select the option that matches the motor configuration.\r\n")]
        public Tsel? TemperatureSensor
        {
            get { return GetPropertyMultiLogic(x => x.TemperatureSensor); }
            set { SetProperty(x => x.TemperatureSensor = value.Value); }
        }
        
        /// <summary>
        /// SMD4 temperature sensor type, written the same way as the SMD3 setting above.
        /// </summary>
        [DisplayName("Temperature sensor")]
        [Category("Motor")]
        [Description("Motors are fitted with either a thermocouple or RTD temperature sensor. Select the option that matches the motor configuration.\r\n")]
        public Equipment.SMD4Api.TemperatureSensorType? TemperatureSensorSMD4
        {
            get { return GetPropertyMultiLogic(x => x.TemperatureSensorSMD4); }
            set { SetProperty(x => x.TemperatureSensorSMD4 = value.Value); }
        }
        #endregion
        #region Profile

        /// <summary>
        /// Derives acceleration from ramp time as shared target speed divided by time: target 500
        /// with 0.25 gives 2000. A zero or negative time becomes 0.01, so the division never uses
        /// zero. Device fields are written directly rather than through the Acceleration setter.
        /// With linking on, deceleration time and deceleration take the same values.
        /// </summary>
        public double? AccelerationTime
        {
            get { return GetPropertyMultiLogic(x => x.AccelerationTime); }
            set
            {
                if (value <= 0)
                    value = 0.01;
                foreach (var dev in SelectedDevices)
                {
                    dev.AccelerationTime = (double)value;
                    // StepFrequency is the view model's shared target speed across the selection,
                    // not this device's own field.
                    dev.Acceleration = (double)(StepFrequency / value);
                    if (linking == true && !importing)
                    {
                        dev.DecelerationTime = (double)value;
                        dev.Deceleration = (double)(StepFrequency / value);
                    }
                }
                // All four properties are notified because each write above changes both a time
                // and a rate, on the deceleration side too when linked.
                OnPropertyChanged(nameof(AccelerationTime));
                OnPropertyChanged(nameof(DecelerationTime));
                OnPropertyChanged(nameof(Acceleration));
                OnPropertyChanged(nameof(Deceleration));
            }
        }
        
        /// <summary>
        /// Mirror of AccelerationTime for the deceleration ramp, with the same 0.01 floor. It
        /// ignores linking, so acceleration stays as it was.
        /// </summary>
        public double? DecelerationTime
        {
            get { return GetPropertyMultiLogic(x => x.DecelerationTime); }
            set
            {
                if (value <= 0)
                    value = 0.01;
                foreach (var dev in SelectedDevices)
                {
                    dev.DecelerationTime = (double)value;
                    dev.Deceleration = (double)(StepFrequency / value);
                }
                OnPropertyChanged(nameof(DecelerationTime));
            }
        }
        
        /// <summary>
        /// Checked per device: a start speed above that device's target speed is refused with a
        /// message, and that device is left unchanged. Accepted values are clamped. SMD4 drives use
        /// the SMD4 start/stop limits, 1..700 in Step units. Other drives use 0..fmax, where fmax
        /// depends on microstep resolution. With linking on, the stop speed is set to the same
        /// value.
        /// </summary>
        [DisplayName("Start speed")]
        [Category("Profile")]
        [Description("Set the start speed. The start of the acceleration ramp is truncated and begins at this speed rather than zero. The acceleration ramp ends at the target speed. Start speed must be less than or equal to stop speed; the software will adjust the other value if required to maintain this relationship.\r\n\r\nThe precision, minimum and maximum value are affected by the chosen microstep resolution.")]
        public double? StartFrequency
        {
            get { return GetPropertyMultiLogic(x => x.StartFrequency); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    // Displacement per step converts between steps and the configured units. In
                    // Step units the scale is forced to 1, so the limits apply in raw steps.
                    double? velocityscaling1 = dev.Smd4MotionControlDisplacementPerStep;
                    Equipment.SMD4Api.MeasuementUnits storedparameter = dev.Smd4Units;
                    // The enum is compared by its name text, so this branch depends on the member
                    // being named exactly Step.
                    if (storedparameter.ToString() == "Step")
                        velocityscaling1 = 1;

                    double? maxfreq = _maxSMD4StepFrequency * velocityscaling1;
                    double? minfreq = _minSMD4StepFrequency * velocityscaling1;
                    double? newtarget = value * velocityscaling1;
                    double? storedtarget = dev.StepFrequency * velocityscaling1;
                    // Both sides of the start-versus-target check are scaled the same way. Example
                    // in Step units: with target 500, an entry of 600 is refused; with target
                    // 1000, an entry of 800 on an SMD4 is clamped to 700.
                    if (newtarget <= storedtarget)
                    {
                        if (dev.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                        {
                            if (newtarget < (minfreq * velocityscaling1))
                                value = minfreq;
                            else if (newtarget > (maxfreq * velocityscaling1))
                                value = maxfreq;
                        }
                        else
                        {
                            // Non-SMD4 path: negative entries become 0, then the
                            // resolution-dependent ceiling below is applied.
                            if (value < 0)
                                value = 0;
                            double fmax = 0;
                            var temp = dev.MicroStepResolution;
                            // The ceiling is 262142 × 0.71525 divided by the integer value of the
                            // Res member, so each resolution gets its own ceiling.
                            fmax = 262142d * (0.71525 / (int)temp);
                            if (value > fmax)
                                value = fmax;
                        }
                        // This assigns the view model's StopFrequency, whose setter loops over the
                        // whole selection and checks each device against its own target speed. A
                        // linked change therefore reaches every device on each pass of this loop.
                        if (linking == true && !importing)
                            StopFrequency = (double)value;
                        dev.StartFrequency = (double)value;
                    }
                    else//Message asking for target speed be greater than or equal to start and stop
                    {
                        Mk_MessageBox.Show("Start speed must be less than or equal to target speed", Mk_MessageBox.MessageBoxIcons.None);
                    }
                }
                // Notified once after the loop, so a partial refusal shows a blank when the
                // devices now disagree.
                OnPropertyChanged(nameof(StartFrequency));
            }
        }

        /// <summary>
        /// Acceleration is clamped to the SMD4 acceleration limits for every selected device,
        /// regardless of family: 1..15000 in Step units, scaled by displacement per step otherwise.
        /// The ramp time is then derived as target speed over acceleration, so target 3000 at 1500
        /// gives 2. With linking on, deceleration and its time are set from the entered value.
        /// </summary>
        [DisplayName("Acceleration")]
        [Category("Profile")]
        [Description("Set the motor acceleration. The motor accelerates at this rate until it reaches the target speed. To enter this value in seconds, click the ellipsis button.\r\n\r\nThe precision, minimum and maximum value are affected by the chosen microstep resolution.\r\n")]
        public double? Acceleration
        {
            get { return GetPropertyMultiLogic(x => x.Acceleration); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    double? velocityscaling1 = dev.Smd4MotionControlDisplacementPerStep;
                    Equipment.SMD4Api.MeasuementUnits storedparameter = dev.Smd4Units;
                    if (storedparameter.ToString() == "Step")
                        velocityscaling1 = 1;

                    double? maxfreq = _maxSMD4Acceleration * velocityscaling1;
                    double? storedtarget = _minSMD4Acceleration * velocityscaling1;
                    double? newtarget = value * velocityscaling1;
                    // Example in Step units: an entry of 0.5 becomes 1 and 20000 becomes 15000,
                    // while 1500 is stored as entered.
                    if (newtarget < (storedtarget * velocityscaling1))
                        dev.Acceleration = (double)storedtarget;
                    else if (newtarget > (maxfreq * velocityscaling1))
                        dev.Acceleration = (double)maxfreq;
                    else
                        dev.Acceleration = (double)value;

                    // Setting the view model's AccelerationTime runs its setter over the whole
                    // selection. That setter recomputes every device's acceleration as shared
                    // target speed divided by this time, so the rate and time stay consistent.
                    AccelerationTime = (double)(dev.StepFrequency / dev.Acceleration);
                    if (linking == true && !importing)
                    {
                        dev.Deceleration = (double)value;
                        dev.DecelerationTime = (double)(dev.StepFrequency / dev.Deceleration);
                    }
                }
                OnPropertyChanged(nameof(Acceleration));
            }
        }

        /// <summary>
        /// A new target speed is accepted only when it is at least the device's start speed and at
        /// least its stop speed. Otherwise a message appears and that device keeps its old target.
        /// Accepted values are clamped to 1.0198..15000, scaled by displacement per step outside
        /// Step units. Example in Step units with start 100 and stop 200: 150 is refused and 20000
        /// becomes 15000.
        /// </summary>
        [DisplayName("Target speed")]
        [Category("Profile")]
        [Description("Set target speed, sometimes called slewing speed. The motor starts at the start speed, accelerates at rate defined by the acceleration value, until the target speed is reached.\r\n")]
        public double? StepFrequency
        {
            get { return GetPropertyMultiLogic(x => x.StepFrequency); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    double? velocityscaling1 = dev.Smd4MotionControlDisplacementPerStep;
                    Equipment.SMD4Api.MeasuementUnits storedparameter = dev.Smd4Units;
                    if (storedparameter.ToString() == "Step")
                        velocityscaling1 = 1;

                    double? maxft = _maxDefaultFrequency * velocityscaling1;
                    double? minft = _minStepFrequency * velocityscaling1;
                    double? newtarget = value * velocityscaling1;
                    double? storedstart = dev.StartFrequency * velocityscaling1;
                    // Two checks in sequence: against start speed here and against stop speed
                    // below. Each failure shows the same message.
                    if (newtarget >= storedstart)
                    {
                        double? storedstop = dev.StopFrequency * velocityscaling1;
                        if (newtarget >= storedstop)
                        {
                            // With start and stop at 0 in Step units, an entry of 0.5 passes both
                            // checks and is then raised to 1.0198.
                            if (newtarget > (maxft * velocityscaling1))
                                dev.StepFrequency = (double)maxft;
                            else if (newtarget < (minft * velocityscaling1))
                                dev.StepFrequency = (double)minft;
                            else
                                dev.StepFrequency = (double)value;
                        }
                        else
                        {
                            Mk_MessageBox.Show("Target speed must be greater than or equal to start and stop speed.", Mk_MessageBox.MessageBoxIcons.None);
                        }
                    }
                    else
                    {
                        Mk_MessageBox.Show("Target speed must be greater than or equal to start and stop speed.", Mk_MessageBox.MessageBoxIcons.None);
                    }
                }
                OnPropertyChanged(nameof(StepFrequency));
            }
        }

        /// <summary>
        /// Clamped like Acceleration, using the SMD4 acceleration limits for every selected device,
        /// before the deceleration time is derived. With linking on, acceleration and its time are
        /// set from the entered value, keeping the two ramps symmetric.
        /// </summary>
        [DisplayName("Deceleration")]
        [Category("Profile")]
        [Description("Set the motor deceleration. The motor decelerates until it reaches the stop speed. To enter this value in seconds, click the ellipsis button.\r\n\r\nThe precision, minimum and maximum value are affected by the chosen microstep resolution.\r\n")]
        public double? Deceleration
        {
            get { return GetPropertyMultiLogic(x => x.Deceleration); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    double? velocityscaling1 = dev.Smd4MotionControlDisplacementPerStep;
                    Equipment.SMD4Api.MeasuementUnits storedparameter = dev.Smd4Units;
                    if (storedparameter.ToString() == "Step")
                        velocityscaling1 = 1;

                    double? maxfreq = _maxSMD4Acceleration * velocityscaling1;
                    double? setmin = _minSMD4Acceleration * velocityscaling1;
                    double? realvalue = value * velocityscaling1;
                    // Example in Step units: an entry of 0.2 becomes 1, and an entry of 16000
                    // becomes 15000.
                    if (realvalue < (setmin * velocityscaling1))
                        dev.Deceleration = (double)setmin;
                    else if (realvalue > (maxfreq * velocityscaling1))
                        dev.Deceleration = (double)maxfreq;
                    else
                        dev.Deceleration = (double)value;

                    // Setting the view model's DecelerationTime recomputes deceleration on every
                    // selected device from the shared target speed divided by this time.
                    DecelerationTime = (double)(dev.StepFrequency / dev.Deceleration);
                    if (linking == true && !importing)
                    {
                        dev.Acceleration = (double)value;
                        dev.AccelerationTime = dev.StepFrequency / dev.Acceleration;
                    }
                }
                OnPropertyChanged(nameof(Deceleration));
            }
        }

        /// <summary>
        /// Mirrors StartFrequency: a stop speed above a device's target speed is refused for that
        /// device. Accepted values use the same SMD4 limits or the same resolution-dependent fmax.
        /// With linking on, a start speed above the new stop speed is lowered to it, so start never
        /// ends up above stop.
        /// </summary>
        [DisplayName("Stop speed")]
        [Category("Profile")]
        [Description("Set the stop speed. The deceleration ramp is truncated to end at this speed rather than zero, i.e. speed decreases linearly to this value and is then zero. Stop speed must be greater than or equal to start speed; the software will adjust the other value if required to maintain this relationship.\r\n\r\nThe precision, minimum and maximum value are affected by the chosen microstep resolution.\r\n")]
        public double? StopFrequency
        {
            get { return GetPropertyMultiLogic(x => x.StopFrequency); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    double? velocityscaling1 = dev.Smd4MotionControlDisplacementPerStep;
                    Equipment.SMD4Api.MeasuementUnits storedparameter = dev.Smd4Units;
                    if (storedparameter.ToString() == "Step")
                        velocityscaling1 = 1;

                    double? maxfreq = _maxSMD4StepFrequency * velocityscaling1;
                    double? minfreq = _minSMD4StepFrequency * velocityscaling1;
                    double? newtarget = value * velocityscaling1;
                    double? storedtarget = dev.StepFrequency * velocityscaling1;
                    // Example in Step units with target 400: an entry of 500 is refused, while 300
                    // is accepted and, on an SMD4, kept since it lies within 1..700.
                    if (newtarget <= storedtarget)
                    {
                        if (dev.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                        {
                            if (newtarget < (minfreq * velocityscaling1))
                                value = minfreq;
                            else if (newtarget > (maxfreq * velocityscaling1))
                                value = maxfreq;
                        }
                        else
                        {
                            if (value < 0)
                                value = 0;
                            double fmax = 0;
                            var temp = dev.MicroStepResolution;
                            fmax = 262142d * (0.71525 / (int)temp);
                            if (value > fmax)
                                value = fmax;
                        }
                        if (linking == true && !importing)
                        {
                            // StartFrequency here is the shared value across the selection. When
                            // devices disagree it is null, the comparison is false and start
                            // speeds are left alone.
                            if (StartFrequency > value)
                                dev.StartFrequency = (double)value;
                        }
                        dev.StopFrequency = (double)value;
                    }
                    else//Message asking for target speed be greater than or equal to start and stop
                    {
                        Mk_MessageBox.Show("Stop speed must be less than or equal to target speed.", Mk_MessageBox.MessageBoxIcons.None);
                    }
                }
                OnPropertyChanged(nameof(StopFrequency));
            }
        }

        /// <summary>
        /// Clamped per family: SMD4 0..2.7 and other drives 0..2796, so 3000 becomes 2796 on an
        /// SMD3. As with the delays above, a clamp applied for one device carries into later
        /// devices in the loop.
        /// </summary>
        [DisplayName("Wait time")]
        [Category("Profile")]
        [Description("Set the waiting time after ramping down to zero velocity before next movement or direction inversion can start.\r\n\r\nSMD4: Time range 0 to 2.7s.\r\nSMD3: Time range 0 to 2796ms.\r\n\r\nThis setting avoids excess acceleration e.g. from stop frequency to start frequency.\r\n")]
        public double? WaitTime
        {
            get { return GetPropertyMultiLogic(x => x.WaitTime); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (dev.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                    {
                        if (value > _maxSMD4WaitTime)
                            value = _maxSMD4WaitTime;
                        else if (value < 0)
                            value = 0;
                    }
                    else
                    {
                        if (value > _maxWaitTime)
                            value = _maxWaitTime;
                        else if (value < 0)
                            value = 0;
                    }
                    dev.WaitTime = (double)value;
                }
                OnPropertyChanged(nameof(WaitTime));
            }
        }

        /// <summary>
        /// Before any clamping, the entered speed is turned into timer thresholds: thigh_upper is
        /// fclk / value / 256 truncated, and thigh_lower is round(thigh_upper × 31/32) − 1, which
        /// sets the hysteresis between stepping modes. Each crossover speed is the mean of the
        /// speeds at thresholds t and t+1. The clamped entry is stored last.
        /// </summary>
        [DisplayName("Full step transition speed")]
        [Category("Profile")]
        [Description("Set the full step/microstepping transition speed. When velocity falls below this threshold (approximately), the motor switches from full step to the selected microstep resolution. To view the thresholds in detail, click the ellipsis button.\r\n\r\nThe upper threshold is determined automatically, and hysteresis is applied to avoid possible jitter between the two stepping modes. The upper threshold cannot be adjusted.\r\n")]
        public double? FullStepTransition
        {
            get { return GetPropertyMultiLogic(x => x.FullStepTransition); }
            set
            {
                // Example: if fclk / value / 256 is 46.875, then thigh_upper is 46 and thigh_lower
                // is round(44.5625) − 1 = 44.
                thigh_upper = (int)(((double)fclk / (double)value) / 256d);
                thigh_lower = (Math.Round(((thigh_upper) * (31d / 32d))) - 1);
                FullToMicroTransition = ((double?)(fclk / thigh_upper / 256d + fclk / (thigh_upper + 1) / 256d) / 2d);
                // Assigning MicroToFullTransition runs that setter, which replaces thigh_lower and
                // writes its own FullStepTransition to every device. The loop below runs
                // afterwards, so devices keep the clamped entry.
                MicroToFullTransition = ((double?)(fclk / thigh_lower / 256d + fclk / (thigh_lower + 1) / 256d) / 2d);
                foreach (var dev in SelectedDevices)
                {
                    // The thresholds above used the unclamped entry. Clamping here applies only to
                    // the stored value: 1..15000 on SMD4 and 1..46875 on other drives.
                    if (dev.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                    {
                        if (value > SMD4_thigh_max)
                            value = SMD4_thigh_max;
                        else if (value < 1)
                            value = 1;
                    }
                    else
                    {
                        if (value > thigh_max)
                            value = thigh_max;
                        else if (value < 1)
                            value = 1;
                    }
                    dev.FullStepTransition = (double)value;
                }
                OnPropertyChanged(nameof(FullStepTransition));
            }
        }

        /// <summary>
        /// Upper crossover speed. It is normally written by the FullStepTransition setter. A direct
        /// edit stores the value on every device without recomputing any threshold.
        /// </summary>
        public double? FullToMicroTransition
        {
            get { return GetPropertyMultiLogic(x => x.FullToMicroTransition); }
            set { SetProperty(x => { x.FullToMicroTransition = (double)value; }); }
        }

        /// <summary>
        /// Works backwards from a lower crossover speed. It computes thigh_lower with the
        /// closed-form expression below, turns it into the speed fclk / (32 × (thigh_lower + 1) /
        /// 31 × 256), and stores that as every device's full step transition. Editing the lower
        /// crossover therefore also moves the full step setting, while the upper crossover stays as
        /// it was.
        /// </summary>
        public double? MicroToFullTransition
        {
            get { return GetPropertyMultiLogic(x => x.MicroToFullTransition); }
            set
            {
                double crossover = (double)value;
                thigh_lower = (((Math.Sqrt((512d * Math.Pow(crossover, 2)) + 4 * (Math.Pow(fclk, 2)))) - 512 * crossover + 24000000) / (1024 * crossover));
                double lowvelocity = fclk / (32 * (thigh_lower + 1) / 31 * 256d);
                foreach (var dev in SelectedDevices)
                {
                    dev.MicroToFullTransition = ((double)value);
                    // The crossover is stored as entered, and the derived speed goes into
                    // FullStepTransition. Both are notified below, so the grid shows the linked
                    // change.
                    dev.FullStepTransition = (double)lowvelocity;
                }
                OnPropertyChanged(nameof(MicroToFullTransition));
                OnPropertyChanged(nameof(FullStepTransition));
            }
        }

        /// <summary>
        /// Requires every selected device to be in standby. Start and stop speeds are checked
        /// against the resolution-dependent ceiling only when they are next edited.
        /// </summary>
        [DisplayName("MicroStep resolution")]
        [Category("Profile")]
        [Description("Specify the microstep resolution that applies when the step frequency is below the full step transition point. See also full step transition setting.\r\n")]
        public Res? MicroStepResolution
        {
            get { return GetPropertyMultiLogic(x => x.MicroStepResolution); }
            set { SetPropertyRequiringMotorInStandby(x => x.MicroStepResolution = value.Value); }
        }

        /// <summary>
        /// SMD4 resolution, under the same all-in-standby rule as the SMD3 setting above.
        /// </summary>
        [DisplayName("MicroStep resolution")]
        [Category("Profile")]
        [Description("Specify the microstep resolution that applies when the step frequency is below the full step transition point. See also full step transition setting.\r\n")]
        public Equipment.SMD4Api.MicrostepResolution? MicroStepResolutionSMD4
        {
            get { return GetPropertyMultiLogic(x => x.MicroStepResolutionSMD4); }
            set { SetPropertyRequiringMotorInStandby(x => x.MicroStepResolutionSMD4 = value.Value); }
        }
        #endregion
        #region Limits
        /// <summary>
        /// Master switch for using the P and Q encoder signals as limits. The settings that follow
        /// choose which signals count, their orientation and the stop behaviour. Each is written to
        /// all selected devices on its own.
        /// </summary>
        [DisplayName("PQ limits enable")]
        [Description("Enable or disable use of incremental PQ limit signals as limits. PQ limits. PQ limits do not apply in step/direction mode.")]
        public bool? Smd4EncoderIncrementalPqLimitsEnable { get => GetPropertyMultiLogic(x => x.Smd4EncoderIncrementalPqLimitsEnable); set => SetProperty(x => x.Smd4EncoderIncrementalPqLimitsEnable = value.Value); }

        /// <summary>
        /// Each P and Q choice is stored independently, without a check against the master switch.
        /// </summary>
        [DisplayName("PQ limits use P")]
        [Description("Enable or disable use of incremental PQ limit signal P as a limit.")]
        public bool? Smd4EncoderIncrementalPqLimitsUsePsignal { get => GetPropertyMultiLogic(x => x.Smd4EncoderIncrementalPqLimitsUsePsignal); set => SetProperty(x => x.Smd4EncoderIncrementalPqLimitsUsePsignal = value.Value); }

        [DisplayName("PQ limits use Q")]
        [Description("Enable or disable use of incremental PQ limit signal Q as a limit.")]
        public bool? Smd4EncoderIncrementalPqLimitsUseQsignal { get => GetPropertyMultiLogic(x => x.Smd4EncoderIncrementalPqLimitsUseQsignal); set => SetProperty(x => x.Smd4EncoderIncrementalPqLimitsUseQsignal = value.Value); }

        /// <summary>
        /// Swapping exchanges which signal guards the incrementing and decrementing ends of the
        /// scale.
        /// </summary>
        [DisplayName("PQ limits swap")]
        [Description("The standard configuration is for the P limit to be positioned at the end of the scale reached by the encoder count incrementing, and the Q limit the end of the scale reached by the encoder count decrementing. Enabling this setting swaps that behaviour.")]
        public bool? Smd4EncoderIncrementalPqLimitsSwap { get => GetPropertyMultiLogic(x => x.Smd4EncoderIncrementalPqLimitsSwap); set => SetProperty(x => x.Smd4EncoderIncrementalPqLimitsSwap = value.Value); }

        /// <summary>
        /// Uses the same SMD4 LimitStopMode enum as the switch limit stop mode, but is stored as a
        /// separate device setting.
        /// </summary>
        [DisplayName("PQ limits stop mode")]
        [Description("Choose soft stop to decelerate to a stop using the configured motor profile when encountering a limit, or hard stop to stop with no deceleration. Step counters may become invalid.")]
        public Equipment.SMD4Api.LimitStopMode? Smd4EncoderIncrementalPqLimitsStopMode { get => GetPropertyMultiLogic(x => x.Smd4EncoderIncrementalPqLimitsStopMode); set => SetProperty(x => x.Smd4EncoderIncrementalPqLimitsStopMode = value.Value); }

        /// <summary>
        /// Toggles limits for all selected devices while leaving each limit's enable, polarity and
        /// tag unchanged.
        /// </summary>
        [DisplayName("Global limits enable")]
        [Category("Limits")]
        [Description("Globally enable or disable limits, while retaining limits configuration.\r\n[False]")]
        public bool? GlobalLimits
        {
            get { return GetPropertyMultiLogic(x => x.GlobalLimits); }
            set { SetProperty(x => { x.GlobalLimits = value.Value; }); }
        }

        /// <summary>
        /// Summary text for the positive limit, in the form enable, polarity, tag. The enable,
        /// polarity and tag setters below rebuild it and assign it here, which writes it to every
        /// selected device.
        /// </summary>
        [DisplayName("Limit positive")]
        [Category("Limits")]
        [Description("Enable -  Enable or disable the limit.\r\n\r\nPolarity - Use active high for a normally closed type switch, or active low for a normally open type switch.\r\n\r\nTag - Provide a custom name for this limit switch which is displayed in the status window.\r\n")]
        public string LimitPositive
        {
            get { return GetPropertyMultiLogicForRefType(x => x.LimitPositive); }
            set { SetProperty(x => x.LimitPositive = value); }
        }

        /// <summary>
        /// For each device, sets the flag and then rebuilds the summary from that device, e.g.
        /// "True, " + polarity name + ", Home". LimitPositive's setter writes to the whole
        /// selection, so each pass overwrites every device's summary and the last device's text
        /// remains.
        /// </summary>
        [DisplayName("Limit positve enable")]
        [Category("Limits")]
        [Description("Limit positive enable.")]
        public bool? LimitPositiveEnable
        {
            get { return GetPropertyMultiLogic(x => x.LimitPositiveEnable); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    dev.LimitPositiveEnable = value.Value;
                    LimitPositive = Convert.ToBoolean(dev.LimitPositiveEnable) + ", " + dev.LimitPositivePolarity + ", " + dev.PositiveTag;
                }
                OnPropertyChanged(nameof(LimitPositiveEnable));
            }
        }

        /// <summary>
        /// SMD3 polarity; the summary is rebuilt and spread the same way as in the enable setter.
        /// </summary>
        [DisplayName("Limit positive polarity")]
        [Category("Limits")]
        [Description("Sets the polarity of the limit switch, where 'active low' stops the motor on the limit switch assuming a high level, and 'active low' stops the motor on the limit switch assuming a low level.")]
        public Polarity? LimitPositivePolarity
        {
            get { return GetPropertyMultiLogic(x => x.LimitPositivePolarity); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    dev.LimitPositivePolarity = value.Value;
                    LimitPositive = Convert.ToBoolean(dev.LimitPositiveEnable) + ", " + dev.LimitPositivePolarity + ", " + dev.PositiveTag;
                }
                OnPropertyChanged(nameof(LimitPositivePolarity));
            }
        }
        /// <summary>
        /// SMD4 variant; its summary is built from the SMD4 polarity field.
        /// </summary>
        [DisplayName("Limit positive polarity")]
        [Category("Limits")]
        [Description("Sets the polarity of the limit switch, where 'active low' stops the motor on the limit switch assuming a high level, and 'active low' stops the motor on the limit switch assuming a low level.")]
        public Equipment.SMD4Api.SignalPolarity? LimitPositivePolaritySMD4
        {
            get { return GetPropertyMultiLogic(x => x.LimitPositivePolaritySMD4); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    dev.LimitPositivePolaritySMD4 = value.Value;
                    LimitPositive = Convert.ToBoolean(dev.LimitPositiveEnable) + ", " + dev.LimitPositivePolaritySMD4 + ", " + dev.PositiveTag;
                }
                OnPropertyChanged(nameof(LimitPositivePolaritySMD4));
            }
        }
        /// <summary>
        /// Tag text for the positive limit, written to every device and folded into the rebuilt
        /// summary string.
        /// </summary>
        [DisplayName("Limit positve Tag")]
        [Category("Limits")]
        [Description("Set the positive limit tag name")]
        public string PositiveTag
        {
            get { return GetPropertyMultiLogicForRefType(x => x.PositiveTag); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    dev.PositiveTag = value;
                    LimitPositive = Convert.ToBoolean(dev.LimitPositiveEnable) + ", " + dev.LimitPositivePolarity + ", " + dev.PositiveTag;
                }
                OnPropertyChanged(nameof(PositiveTag));
            }
        }

        /// <summary>
        /// Negative-side summary string, maintained by the setters below in the same way as
        /// LimitPositive.
        /// </summary>
        [DisplayName("Limit negative")]
        [Category("Limits")]
        [Description("Enable -  Enable or disable the limit.\r\n\r\nPolarity - Use 'Active High' for a normally closed type switch, or 'Active Low' for a normally open type switch.\r\n\r\nTag - Provide a custom name for this limit switch which is displayed in the status window.\r\n")]
        public string LimitNegative
        {
            get { return GetPropertyMultiLogicForRefType(x => x.LimitNegative); }
            set { SetProperty(x => x.LimitNegative = value); }
        }

        /// <summary>
        /// Same pattern as LimitPositiveEnable for the negative limit: set the flag, then rebuild
        /// the summary and spread it over the selection.
        /// </summary>
        [DisplayName("Limit negative enable")]
        [Category("Limits")]
        [Description("Limit negative enable")]
        public bool? LimitNegativeEnable
        {
            get { return GetPropertyMultiLogic(x => x.LimitNegativeEnable); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    dev.LimitNegativeEnable = value.Value;
                    LimitNegative = Convert.ToBoolean(dev.LimitNegativeEnable) + ", " + dev.LimitNegativePolarity + ", " + dev.NegativeTag;
                }
                OnPropertyChanged(nameof(LimitNegativeEnable));
            }
        }

        /// <summary>
        /// SMD3 negative limit polarity, followed by the same summary rebuild.
        /// </summary>
        [DisplayName("Limit negative polarity")]
        [Category("Limits")]
        [Description("Sets the polarity of the limit switch, where 'active low' stops the motor on the limit switch assuming a high level, and 'active low' stops the motor on the limit switch assuming a low level.")]
        public Polarity? LimitNegativePolarity
        {
            get { return GetPropertyMultiLogic(x => x.LimitNegativePolarity); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    dev.LimitNegativePolarity = value.Value;
                    LimitNegative = Convert.ToBoolean(dev.LimitNegativeEnable) + ", " + dev.LimitNegativePolarity + ", " + dev.NegativeTag;
                }
                OnPropertyChanged(nameof(LimitNegativePolarity));
            }
        }
        /// <summary>
        /// SMD4 negative limit polarity; its summary uses the SMD4 polarity field.
        /// </summary>
        [DisplayName("Limit negative polarity")]
        [Category("Limits")]
        [Description("Sets the polarity of the limit switch, where 'active low' stops the motor on the limit switch assuming a high level, and 'active low' stops the motor on the limit switch assuming a low level.")]
        public Equipment.SMD4Api.SignalPolarity? LimitNegativePolaritySMD4
        {
            get { return GetPropertyMultiLogic(x => x.LimitNegativePolaritySMD4); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    dev.LimitNegativePolaritySMD4 = value.Value;
                    LimitNegative = Convert.ToBoolean(dev.LimitNegativeEnable) + ", " + dev.LimitNegativePolaritySMD4 + ", " + dev.NegativeTag;
                }
                OnPropertyChanged(nameof(LimitNegativePolaritySMD4));
            }
        }
        /// <summary>
        /// Negative limit tag, written to every device and included in the rebuilt summary.
        /// </summary>
        [DisplayName("Limit negative Tag")]
        [Category("Limits")]
        [Description("Set the negative limit tag name.")]
        public string NegativeTag
        {
            get { return GetPropertyMultiLogicForRefType(x => x.NegativeTag); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    dev.NegativeTag = value;
                    LimitNegative = Convert.ToBoolean(dev.LimitNegativeEnable) + ", " + dev.LimitNegativePolarity + ", " + dev.NegativeTag;
                }
                OnPropertyChanged(nameof(NegativeTag));
            }
        }

        /// <summary>
        /// SMD3 limit stop mode, applied to all selected devices with no standby check.
        /// </summary>
        [DisplayName("Stop mode")]
        [Category("Limits")]
        [Description("Hard stop stops the motor immediately, soft stop applies the deceleration ramp setting.\r\n")]
        public StopMode? LimitStopMode
        {
            get { return GetPropertyMultiLogic(x => x.LimitStopMode); }
            set { SetProperty(x => x.LimitStopMode = value.Value); }
        }
        /// <summary>
        /// SMD4 limit stop mode, applied the same way as the SMD3 setting above.
        /// </summary>
        [DisplayName("Stop mode")]
        [Category("Limits")]
        [Description("Hard stop stops the motor immediately, soft stop applies the deceleration ramp setting.\r\n")]
        public Equipment.SMD4Api.LimitStopMode? LimitStopModeSMD4
        {
            get { return GetPropertyMultiLogic(x => x.LimitStopModeSMD4); }
            set { SetProperty(x => x.LimitStopModeSMD4 = value.Value); }
        }
        #endregion
        #region Bake mode
        /// <summary>
        /// Clamped per family: SMD4 50..200 °C and other drives 0..200. Example: 30 becomes 50 on
        /// an SMD4 but stays 30 on an SMD3 handled first. A value raised to 50 for an SMD4 also
        /// reaches every device after it.
        /// </summary>
        [DisplayName("Bake [°C]")]
        [Category("Bake mode")]
        [Description("Motor bake temperature setpoint when in bake mode. Newly installed motors will outgas due to water-vapour retention in the materials. The vapour will be released in normal usage over time, but the rate may be accelerated by using bake mode, which self-heats the motor without moving the output shaft.\r\n[150]")]
        public int? BakeTemp
        {
            get { return GetPropertyMultiLogic(x => x.BakeTemp); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (dev.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                    {
                        if (value > _maxBakeTemp)
                            value = _maxBakeTemp;
                        else if (value < _minBakeTemp)
                            value = _minBakeTemp;
                    }
                    else
                    {
                        if (value > _maxBakeTemp)
                            value = _maxBakeTemp;
                        else if (value < 0)
                            value = 0;
                    }
                    dev.BakeTemp = value.Value;
                }
                OnPropertyChanged(nameof(BakeTemp));
            }
        }
        #endregion
        #region Step and direction
        /// <summary>
        /// SMD3 step edge. DeviceMode rewrites it to Both when entering Joystick or StepDir mode.
        /// </summary>
        [DisplayName("Edge")]
        [Category("Step and direction")]
        [Description("Defines which edge(s) of the step input cause a step.\r\n")]
        public Edge? StepEdge
        {
            get { return GetPropertyMultiLogic(x => x.StepEdge); }
            set { SetProperty(x => x.StepEdge = value.Value); }
        }

        /// <summary>
        /// SMD4 step edge. DeviceModeSMD4 resets it to rising edge when switching to Normal mode.
        /// </summary>
        [DisplayName("Edge")]
        [Category("Step and direction")]
        [Description("Defines which edge(s) of the step input cause a step.\r\n")]
        public Equipment.SMD4Api.StepDirectionEdge? StepEdgeSMD4
        {
            get { return GetPropertyMultiLogic(x => x.StepEdgeSMD4); }
            set { SetProperty(x => x.StepEdgeSMD4 = value.Value); }
        }

        /// <summary>
        /// Step/direction mode for SMD4, written to every selected device.
        /// </summary>
        [DisplayName("Mode")]
        [Category("Step and direction")]
        [Description("Choose between normal, in which edges on the step input generate steps according to the 'Edge' setting, or continuous in which motion is triggered by an edge on the step input; this is akin to how continuous mode works for the joystick.")]
        public Equipment.SMD4Api.StepDirectionMode? StepDirectionModeSMD4
        {
            get { return GetPropertyMultiLogic(x => x.StepDirectionModeSMD4); }
            set { SetProperty(x => x.StepDirectionModeSMD4 = value.Value); }
        }
        #endregion
        #region Serial
        /// <summary>
        /// Written to all selected devices whatever their configured serial mode.
        /// </summary>
        [DisplayName("Termination")]
        [Category("Serial communications")]
        [Description("Enable or disable a 120 ohm termination resistance on the serial port. This should only be used for RS485 mode. It is typically enabled on the last device on the bus to reduce signal reflections at the end of the line.")]
        public bool? TerminationSMD4
        {
            get { return GetPropertyMultiLogic(x => x.TerminationSMD4); }
            set { SetProperty(x => x.TerminationSMD4 = value.Value); }
        }

        /// <summary>
        /// Capped at 1000, so 1500 becomes 1000. Every selected device receives the same delay.
        /// </summary>
        [DisplayName("Turnaround delay")]
        [Category("Serial communications")]
        [Description("Value in milliseconds specifying an additional delay to execute before the SMD4 sends its response to a command. Applicable to RS485 mode only. The delay may be required in some cases to allow the host enough time to switch from transmit mode back to receieve mode ready to read the reply from the SMD4.")]
        public uint? TurnaroundTimeSMD4
        {
            get { return GetPropertyMultiLogic(x => x.TurnaroundTimeSMD4); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (value < 0)
                        value = 0;
                    else if (value > 1000)
                        value = 1000;
                    dev.TurnaroundTimeSMD4 = value.Value;
                }
                OnPropertyChanged(nameof(TurnaroundTimeSMD4));
            }
        }
        #endregion
        #region Step and direction
        /// <summary>
        /// SMD3 interpolation setting, using the Interp enum.
        /// </summary>
        [DisplayName("Interpolation")]
        [Category("Step and direction")]
        [Description("When enabled, each commanded step is interpolated into 256 microsteps. This allows smooth motor movement without the penalty of needing to supply a high frequency step signal.\r\n")]
        public Interp? StepInterpolation
        {
            get { return GetPropertyMultiLogic(x => x.StepInterpolation); }
            set { SetProperty(x => x.StepInterpolation = value.Value); }
        }

        /// <summary>
        /// SMD4 interpolation, which is a plain on/off flag rather than an enum.
        /// </summary>
        [DisplayName("Interpolation")]
        [Category("Step and direction")]
        [Description("When enabled, each commanded step is interpolated into 256 microsteps. This allows smooth motor movement without the penalty of needing to supply a high frequency step signal.\r\n")]
        public bool? StepInterpolationSMD4
        {
            get { return GetPropertyMultiLogic(x => x.StepInterpolationSMD4); }
            set { SetProperty(x => x.StepInterpolationSMD4 = value.Value); }
        }
        #endregion
        #region Boost
        /// <summary>
        /// Boost enable flag, written to every selected SMD4.
        /// </summary>
        [DisplayName("Boost Enable")]
        [Category("Boost")]
        [Description("When enabled, the 48 V power input is boosted up to 67 V and becomes the motor source voltage. This maximises motor speed/torque characteristics.")]
        public bool? BoostEnableSMD4
        {
            get { return GetPropertyMultiLogic(x => x.BoostEnableSMD4); }
            set { SetProperty(x => x.BoostEnableSMD4 = value.Value); }
        }

        /// <summary>
        /// Stored in the device field DisableBoostJumperFittedSMD4, whose name differs from this
        /// bound property.
        /// </summary>
        [DisplayName("Boost disable jumper is fitted")]
        [Category("Boost")]
        [Description("If set, the internal jumper for disabling the boost supply is fitted and the boost supply is locked out. Motor speed/torque characteristics will be compromised.")]
        public bool? BoostDisableJumperIsFittedSMD4
        {
            get { return GetPropertyMultiLogic(x => x.DisableBoostJumperFittedSMD4); }
            set { SetProperty(x => x.DisableBoostJumperFittedSMD4 = value.Value); }
        }
        #endregion
        #region Communication
        /// <summary>
        /// Serial electrical mode. It is written to all devices without a connection warning,
        /// unlike the protocol setters below.
        /// </summary>
        [DisplayName("Serial mode")]
        [Description("Choose between RS232 and RS485 modes. RS485 is generally preferred for communication over longer distances, in harsher electrical environments and where multiple devices are to be bussed together. RS232 is suitable for communication over shorter distances, and basic hosts such as microcontrollers or PLCs are easy to use.")]
        public Equipment.SMD4Api.SerialMode? RSModeSMD4
        {
            get { return GetPropertyMultiLogic(x => x.Smd4ComsSerialRsMode); }
            set { SetProperty(x => x.Smd4ComsSerialRsMode = value.Value); }
        }

        /// <summary>
        /// Shared confirmation dialog for the three protocol setters; they apply the change only
        /// when it returns OK.
        /// </summary>
        private MessageboxNew.ButtonResults? ComsProtocolChangeWarningMessage()
        {
            return Mk_MessageBox.Show("Are you sure you want to change communication protocol?\n\rThis could result in disconnecting the device.\n\rNote: This application does not support modbus communication!", Mk_MessageBox.MessageBoxIcons.Warning);
        }

        /// <summary>
        /// Only devices whose connection interface equals 0 get the warning, once per device.
        /// Cancelling calls GetDeviceProperties on that device instead of changing it. Devices on
        /// other interfaces are changed without asking.
        /// </summary>
        [DisplayName("USB Mode")]
        [Category("Communication")]
        [Description("USB communication protocol.\n\nWARNING: If changed while communicating over USB connection will be lost.")]
        public Equipment.SMD4Api.ComsProtocol? USBModeSMD4
        {
            get { return GetPropertyMultiLogic(x => x.Smd4ComsUsbProtocol); }
            set
            {
                foreach(var dev in SelectedDevices)
                {
                    if (dev.Device.connectDes.Interface == 0)
                    {
                        if (ComsProtocolChangeWarningMessage() == MessageboxNew.ButtonResults.OK)
                            dev.Smd4ComsUsbProtocol = (Equipment.SMD4Api.ComsProtocol)value;
                        else
                            dev.GetDeviceProperties();
                    }
                    else
                        dev.Smd4ComsUsbProtocol = (Equipment.SMD4Api.ComsProtocol)value;
                }
                OnPropertyChanged(nameof(USBModeSMD4));
            }
        }

        /// <summary>
        /// Same confirm-or-skip pattern; the warning goes to devices currently connected over the
        /// Serial interface.
        /// </summary>
        [DisplayName("Serial Mode")]
        [Category("Communication")]
        [Description("Serial communication protocol.\n\nWARNING: If changed while communicating over Serial connection will be lost.")]
        public Equipment.SMD4Api.ComsProtocol? SERModeSMD4
        {
            get { return GetPropertyMultiLogic(x => x.Smd4ComsSerialProtocol); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (dev.Device.connectDes.Interface == Equipment.SMD4Api.ComsInterface.Serial_COMs)
                    {
                        if (ComsProtocolChangeWarningMessage() == MessageboxNew.ButtonResults.OK)
                            dev.Smd4ComsSerialProtocol = (Equipment.SMD4Api.ComsProtocol)value;
                        else
                            dev.GetDeviceProperties();
                    }
                    else
                        dev.Smd4ComsSerialProtocol = (Equipment.SMD4Api.ComsProtocol)value;
                }
                OnPropertyChanged(nameof(SERModeSMD4));
            }
        }

        /// <summary>
        /// Same pattern; the warning goes to devices connected over TCP.
        /// </summary>
        [DisplayName("Ethernet Mode")]
        [Category("Communication")]
        [Description("Ethernet communication protocol.\n\nWARNING: If changed while communicating over ethernet connection will be lost.")]
        public Equipment.SMD4Api.ComsProtocol? ETHModeSMD4
        {
            get { return GetPropertyMultiLogic(x => x.Smd4ComsNetProtocol); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if (dev.Device.connectDes.Interface == Equipment.SMD4Api.ComsInterface.Tcp)
                    {
                        if (ComsProtocolChangeWarningMessage() == MessageboxNew.ButtonResults.OK)
                            dev.Smd4ComsNetProtocol = (Equipment.SMD4Api.ComsProtocol)value;
                        else
                            dev.GetDeviceProperties();
                    }
                    else
                        dev.Smd4ComsNetProtocol = (Equipment.SMD4Api.ComsProtocol)value;
                }
                OnPropertyChanged(nameof(ETHModeSMD4));
            }
        }
        /// <summary>
        /// Clamped to 1..247, so 0 becomes 1 and 250 becomes 247. Every selected device receives
        /// the same address.
        /// </summary>
        [DisplayName("Slave Address")]
        [Category("Communication")]
        [Description("Unique identifier for device on a shared communication bus.")]
        public byte? SlaveAddressSMD4
        {
            get { return GetPropertyMultiLogic(x => x.Smd4ComsSerialSlaveAddress); }
            set
            {
                foreach (var dev in SelectedDevices)
                {
                    if ((int?)value < 1)
                        value = (byte)1;
                    else if ((int?)value > _maxSlaveAddress)
                        value = (byte)_maxSlaveAddress;
                    dev.Smd4ComsSerialSlaveAddress = value.Value;
                }
                OnPropertyChanged(nameof(SlaveAddressSMD4));
            }
        }
        /// <summary>
        /// Uses the reference-type helper with a nullable cast. Disagreement therefore yields null,
        /// the default of BaudRateSMD4?, rather than the enum member whose value is zero.
        /// </summary>
        [DisplayName("Baud rate")]
        [Description("Specify the baud rate to use for serial communications.")]
        public Equipment.SMD4Api.BaudRateSMD4? BaudRateSMD4
        {
            get { return GetPropertyMultiLogicForRefType(x => (Equipment.SMD4Api.BaudRateSMD4?)x.Smd4ComsSerialBaud); }
            set { SetProperty(x => { x.Smd4ComsSerialBaud = value.Value; }); }
        }
        /// <summary>
        /// Ethernet link flag, written to every selected device like the other network settings.
        /// </summary>
        [DisplayName("Link")]
        [Category("Communication")]
        [Description("Ethernet interface link up.")]
        public bool? LinkSMD4
        {
            get { return GetPropertyMultiLogic(x => x.Smd4ComsNetLink); }
            set { SetProperty(x => x.Smd4ComsNetLink = value.Value); }
        }
        /// <summary>
        /// DHCP flag, written to all selected devices. The address fields below are still stored
        /// even while it is on.
        /// </summary>
        [DisplayName("DHCP")]
        [Category("Communication")]
        [Description("Dynamic Host Configuration Protocol (DHCP) is a network protocol used to automatically assign IP addresses, subnet mask, and gateway. If enabled, the SMD4 will obtain these settings automatically from the DHCP server.")]
        public bool? DHCPSMD4
        {
            get { return GetPropertyMultiLogic(x => x.Smd4ComsNetDHCP); }
            set { SetProperty(x => x.Smd4ComsNetDHCP = value.Value); }
        }
        /// <summary>
        /// IP address text, passed to every selected device as entered.
        /// </summary>
        [DisplayName("IP Address")]
        [Category("Communication")]
        [Description("The IP address of the SMD4 is a unique identifier assigned to it within a network, allowing the SMD4 to communicate with other devices and access network resources. This can be assigned dynamically via DHCP or set manually.")]
        public string IPSMD4
        {
            get { return GetPropertyMultiLogicForRefType(x => x.Smd4ComsNetIP); }
            set { SetProperty(x => x.Smd4ComsNetIP = value); }
        }
        /// <summary>
        /// Name stored in the device's Smd4Devicename field, a separate field from the DisplayName
        /// edited through DeviceName.
        /// </summary>
        public string SMD4DeviceName
        {
            get { return GetPropertyMultiLogicForRefType(x => x.Smd4Devicename); }
            set { SetProperty(x => x.Smd4Devicename = value); }
        }
        /// <summary>
        /// Subnet mask text, written to every selected device unchanged.
        /// </summary>
        [DisplayName("Subnet Mask")]
        [Category("Communication")]
        [Description("Network subnet mask. This can be assigned dynamically via DHCP or set manually.")]
        public string NetmaskSMD4
        {
            get { return GetPropertyMultiLogicForRefType(x => x.Smd4ComsNetNetmask); }
            set { SetProperty(x => x.Smd4ComsNetNetmask = value); }
        }
        /// <summary>
        /// Gateway text, written to every selected device unchanged.
        /// </summary>
        [DisplayName("Gateway")]
        [Category("Communication")]
        [Description("Network gateway. This can be assigned dynamically via DHCP or set manually.")]
        public string GatewaySMD4
        {
            get { return GetPropertyMultiLogicForRefType(x => x.Smd4ComsNetGateway); }
            set { SetProperty(x => x.Smd4ComsNetGateway = value); }
        }
        /// <summary>
        /// Formats the address bytes as two-digit uppercase hex joined by colons, e.g.
        /// 01:23:45:67:89:AB. With several devices selected, it returns an empty string unless
        /// every address equals the first one. An empty selection or a missing address also gives
        /// an empty string.
        /// </summary>
        [DisplayName("MAC Address")]
        [Category("Communication")]
        [Description("MAC address of the selected device.")]
        public string MACSMD4
        {
            get
            {
                if (SelectedDevices.Count > 1)
                {
                    for (int i = 0; i < SelectedDevices.Count; i++)
                    {
                        if (SelectedDevices[i].Smd4ComsNetMAC != SelectedDevices[0].Smd4ComsNetMAC)
                            return "";
                    }
                    if (SelectedDevices.First().Smd4ComsNetMAC == null)
                        return "";
                    return string.Join(":", SelectedDevices.First().Smd4ComsNetMAC.GetAddressBytes().Select(z => z.ToString("X2")).ToArray());
                }
                else if (SelectedDevices.Count == 0)
                    return "";
                else if (SelectedDevices.First().Smd4ComsNetMAC == null)
                    return "";
                return string.Join(":", SelectedDevices.First().Smd4ComsNetMAC.GetAddressBytes().Select(z => z.ToString("X2")).ToArray());
            }
            // Edits are discarded. The setter only re-raises the notification, so the control
            // shows the formatted address again.
            set
            {
                OnPropertyChanged(nameof(MACSMD4));
            }   
        }
        #endregion
        #region Encoder
        /// <summary>
        /// When a device has no encoder board serial, a new default BoardSerialNumber is formatted
        /// instead, so ToString is never called on null.
        /// </summary>
        [DisplayName("Serial")]
        [Category("Encoder")]
        [Description("Product serial number of the encoder module.")]
        public string EncoderBoardSerialNumber
        {
            get { return GetPropertyMultiLogicForRefType(x => (x.Smd4EncoderBoardSerialNumber ?? new Equipment.SMD4Api.BoardSerialNumber()).ToString()); }
            set { }
        }

        /// <summary>
        /// Same null fallback as the serial above, using a default FirmwareVersion instance.
        /// </summary>
        [DisplayName("Firmware")]
        [Category("Encoder")]
        [Description("Product firmware version of the encoder module.")]
        public string EncoderFirmwareVersion
        {
            get { return GetPropertyMultiLogicForRefType(x => (x.Smd4EncoderBoardFirmwareVersion ?? new Equipment.SMD4Api.FirmwareVersion()).ToString()); }
            set { }
        }

        /// <summary>
        /// Changing the encoder type requires every selected device to be in standby.
        /// </summary>
        [DisplayName("Type")]
        [Description("Absolute and incremental encoder types are supported. Absolute encoders give an absolute reading of position that is determined by the relationship between the readhead and the encoder scale, in the same way as you might read a measurement from a ruler. An incremental encoder only reads the difference in position between when it was last powered on or reset and now.\r\n\r\nThe SMD4 initialises incremental encoder position at startup to equal the saved step count, which results in a pseudo absolute reading. You can also use the offset setting to adjust the encoder position to a desired starting value.")]
        public Equipment.SMD4Api.EncoderType? EncoderTypeSelection
        {
            get { return GetPropertyMultiLogic(x => x.Smd4EncoderSelection); }
            set { SetPropertyRequiringMotorInStandby(x => x.Smd4EncoderSelection = value.Value); }
        }

        /// <summary>
        /// Position offset for the encoder readout, applied only when the whole selection is in
        /// standby.
        /// </summary>
        [DisplayName("Offset position")]
        [Description("Offset the encoder position readout to align it with your own reference. For example, absolute encoder scales are typically not aligned precisely the same on each copy of a mechanism. Use the offset to adjust the alignment as desired.")]
        public double? EncoderOffsetPosition
        {
            get { return GetPropertyMultiLogic(x => x.Smd4EncoderOffsetPosition); }
            set { SetPropertyRequiringMotorInStandby(x => x.Smd4EncoderOffsetPosition = (double)value); }
        }

        /// <summary>
        /// Speed offset, under the same all-in-standby rule.
        /// </summary>
        [DisplayName("Offset speed")]
        [Description("Offset the encoder speed readout.")]
        public double? EncoderOffsetSpeed
        {
            get { return GetPropertyMultiLogic(x => x.Smd4EncoderOffsetSpeed); }
            set { SetPropertyRequiringMotorInStandby(x => x.Smd4EncoderOffsetSpeed = (double)value); }
        }

        /// <summary>
        /// Relative position offset, under the same all-in-standby rule.
        /// </summary>
        [DisplayName("Offset position relative")]
        [Description("Offset used to generate the relative encoder position readout from the encoder readout.")]
        public double? EncoderOffsetPositionRelative
        {
            get { return GetPropertyMultiLogic(x => x.Smd4EncoderOffsetPositionRelative); }
            set { SetPropertyRequiringMotorInStandby(x => x.Smd4EncoderOffsetPositionRelative = (double)value); }
        }

        /// <summary>
        /// Relative speed offset, under the same all-in-standby rule.
        /// </summary>
        [DisplayName("Offset speed relative")]
        [Description("Offset used to generate the relative speed readout.")]
        public double? EncoderOffsetSpeedRelative
        {
            get { return GetPropertyMultiLogic(x => x.Smd4EncoderOffsetSpeedRelative); }
            set { SetPropertyRequiringMotorInStandby(x => x.Smd4EncoderOffsetSpeedRelative = (double)value); }
        }

        /// <summary>
        /// Encoder displacement per count, stored as entered once all selected devices are in
        /// standby.
        /// </summary>
        [DisplayName("Displacement per count")]
        [Description("Setup the distance that one encoder count represents. This information is typically found in the documentation for your mechanism and or encoder.\r\n\r\nIf the information is not available, it can be calculated. In the case of angular encoders, it is calculated (in degrees) as 360/(line_count * interpolation_factor). Line count is the number of pulses per revolution the encoder wheel generates. Readheads or interfaces can perform interpolation to obtain higher resolutions; interpolation factors in excess of 20x are common. A typical encoder wheel might have 8192 pulses per revolution, and be used with an interface with a 20x interpolation factor resulting in 8192 * 20 = 163840 pulses per revolution.\r\n\r\nSimilarly, for linear encoders, the scale will be specified typically in microns per count, and readheads or interfaces can perform interpolation to increase the resolution further. Divide the microns per count by the interpolation factor to get the displacement per count.")]
        public double? EncoderDisplacementPerCount
        {
            get { return GetPropertyMultiLogic(x => x.Smd4EncoderDisplacementPerCount); }
            set { SetPropertyRequiringMotorInStandby(x => x.Smd4EncoderDisplacementPerCount = (double)value); }
        }

        /// <summary>
        /// Changes the sign of the readout only when all selected devices are in standby.
        /// </summary>
        [DisplayName("Flip")]
        [Description("When enabled the sign on the encoder readout is inverted. Use this when the encoder count advances in the wrong direction relative to the motor. Note that you can reverse the motor direction by swapping the leads of one phase. For example, exchange the wires marked by the green and gray beads.\r\n\r\nWARNING: Be very cautious changing this setting manually because an incorrect setting can cause unpredictable behaviour, including but not limited to the motor travelling in the wrong direction, or further than you have commanded. It is safer and prefereable to use the 'autoset' button which will automatically determine flip and perform the necessary zeroing for you.\r\n\r\nAfter changing the flip direction manually, absolute and relative counters must be zeroed before performing the first move, otherwise unpredictable motion may result.")]
        public bool? EncoderFlip
        {
            get { return GetPropertyMultiLogic(x => x.Smd4EncoderFlip); }
            set { SetPropertyRequiringMotorInStandby(x => x.Smd4EncoderFlip = value.Value); }
        }

        /// <summary>
        /// E signal use, under the same all-in-standby rule as the other encoder settings.
        /// </summary>
        [DisplayName("Use incremental 'E' signal")]
        [Description("Enable this setting to use the optional error output signal included on some incremental encoders. If enabled and the error signal is set, the drive will respond by entering an error state, disabling the motor.")]
        public bool? EncoderUseIncrementalSignalE
        {
            get { return GetPropertyMultiLogic(x => x.Smd4EncoderUseIncrementalSignalE); }
            set { SetPropertyRequiringMotorInStandby(x => x.Smd4EncoderUseIncrementalSignalE = value.Value); }
        }
        #endregion

        #region Motion Control
        /// <summary>
        /// Acts only on a non-null value. Each selected device with any error flag gets an error
        /// toast. Otherwise, unless the preset's name is exactly "none", the preset is applied to
        /// that device, followed by a success toast; a device with errors does not get it.
        /// Exceptions are caught and discarded without a message.
        /// </summary>
        [DisplayName("Mechanism preset")]
        [Description("Gets or sets the selected mechanism preset. Selecting an entry will immediately commit the changes required to setup for that mechanism. Upon restarting the device, or any event causing the properties panel to be refreshed, the preset box will revert to displaying selection 'None'. To save the changes made by selecting a preset, be sure to use the save to device function.")]
        public Equipment.SMD4Api.MechPreset? Smd4MotionControlMechPreset { get => GetPropertyMultiLogic(x => x.Smd4MotionControlMechPreset); set { if (value is Equipment.SMD4Api.MechPreset) { try { foreach (var dev in SelectedDevices) { if (dev.Smd4ErrorFlags != Equipment.SMD4Api.DeviceErrorFlag.None) { _toastViewModel.ShowError("Preset failed to load. Clear faults and try again."); } else { if (value.ToString() != "none") { dev.Smd4MotionControlMechPreset = value.Value; OnPropertyChanged(nameof(Smd4MotionControlMechPreset)); } _toastViewModel.ShowSuccess("Preset loaded successfully."); } } } catch (Exception) { } } } }

        /// <summary>
        /// Scale used by the speed and acceleration setters to convert limits when units are not
        /// Step, and by the tolerance setter as the basis of its floor.
        /// </summary>
        [DisplayName("Displacement per step")]    
        [Description("Gets or sets the displacement per step of the mechanism in the current units. This must be configured correctly for units other than steps to read correctly. This figure is given as 'resolution' in the documentation for VALBERIO mechanisms.")]
        public double? Smd4MotionControlDisplacementPerStep { get => GetPropertyMultiLogic(x => x.Smd4MotionControlDisplacementPerStep); set => SetProperty(x => x.Smd4MotionControlDisplacementPerStep = (double)value); }

        /// <summary>
        /// Endpoint correction behaviour, changed only when all selected devices are in standby.
        /// </summary>
        [DisplayName("Endpoint correction behaviour")]
        [Description("Use an encoder to correct for positioning errors. Positioning is first completed open loop, then the encoder is used to adjust the final position to reduce error within a tolerance you specify.")]
        public Equipment.SMD4Api.MotionControlSubfunctionBehaviourOption? Smd4MotionControlSubfunctionEndpointCorrectionBehaviour { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionEndpointCorrectionBehaviour); set => SetPropertyRequiringMotorInStandby(x => x.Smd4MotionControlSubfunctionEndpointCorrectionBehaviour = value.Value); }

        /// <summary>
        /// Iteration count, stored unchanged for every device, including 0.
        /// </summary>
        [DisplayName("Maximum iterations")]
        [Description("Maximum number of consecutive moves endpoint correction will make to correct the position. If the target position cannot be achieved within this number of moves, then the device will enter a warning or fault state according to the behaviour setting.\r\n\r\nSet to zero for unlimited iterations. The inifinity symbol will be displayed in the input field.")]
        public uint? Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations); set => SetProperty(x => x.Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations = value.Value); }

        /// <summary>
        /// Floors the tolerance at half of each device's displacement per step. With 0.001 per
        /// step, 0.0002 becomes 0.0005 while 0.002 stays. The floor is per device, so one entry can
        /// leave devices with different resolutions holding different tolerances.
        /// </summary>
        [DisplayName("Tolerance")]
        [Description("Target position tolerance in the current units. This sets the threshold at which a correction will be made; if target and actual position deviate by more than this value then endpoint correction will make additional moves to attempt to minimise the error. This must be set in consideration of the resolution of your mechanism.")]
        public double? Smd4MotionControlSubfunctionEndpointCorrectionTolerance { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionEndpointCorrectionTolerance); set { foreach (var dev in SelectedDevices) { var smalloffset = dev.Smd4MotionControlDisplacementPerStep * 0.5; if (value < smalloffset) { dev.Smd4MotionControlSubfunctionEndpointCorrectionTolerance = smalloffset; } else { dev.Smd4MotionControlSubfunctionEndpointCorrectionTolerance = (double)value; } } OnPropertyChanged(nameof(Smd4MotionControlSubfunctionEndpointCorrectionTolerance)); } }

        /// <summary>
        /// Error guard flag, written to all selected devices with no standby check.
        /// </summary>
        [DisplayName("Error Guard")]
        [Description("Enabling EPC Error Guard will automatically disable End Point Correction if the error continues to worsen over time.")]
        public bool? Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard); set => SetProperty(x => x.Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard = value.Value); }

        /// <summary>
        /// Range-of-motion limiter behaviour, changed only when all selected devices are in
        /// standby.
        /// </summary>
        [DisplayName("Behaviour")]
        [Description("Allows virtual limits to be configured, restricting the range of motion and preventing accidental travel outside a prescribed range. Can be used open loop (without an encoder) or closed loop (with an encoder).")]
        public Equipment.SMD4Api.MotionControlSubfunctionBehaviourOption? Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour); set => SetPropertyRequiringMotorInStandby(x => x.Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour = value.Value); }

        /// <summary>
        /// Lower-end value of the limiter range, stored as entered on every selected device.
        /// </summary>
        [DisplayName("Limit value one")]
        [Description("First value in the current units. This is typically the lower limit of the desired range of motion.")]
        public double? Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne); set => SetProperty(x => x.Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne = (double)value); }

        /// <summary>
        /// Upper-end value of the limiter range, stored as entered on every selected device.
        /// </summary>
        [DisplayName("Limit value two")]
        [Description("Second value in the current units. This is typically the upper limit of the desired range of motion.")]
        public double? Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo); set => SetProperty(x => x.Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo = (double)value); }

        /// <summary>
        /// Flag stored on every selected device with no standby check.
        /// </summary>
        [DisplayName("Enable for Joystick and SDE triggered modes")]
        [Description("Set to enable the limiter function when in joystick mode and triggered SDE mode.\r\n\r\nWhen enabled, continuous motion in either mode is limited to the range of the step counter. This applies regardless of whether the range of motion limiter function is enabled. If you require true unlimited continuous motion beyond the range of the step counter then this option must be disabled.")]
        public bool? Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered); set => SetProperty(x => x.Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered = value.Value); }

        /// <summary>
        /// Guard behaviour, changed only when all selected devices are in standby.
        /// </summary>
        [DisplayName("Behaviour")]
        [Description("Raises a warning or fault if motion outside prescribed limits occurs, but does not validate commanded moves first.")]
        public Equipment.SMD4Api.MotionControlSubfunctionBehaviourOption? Smd4MotionControlSubfunctionGuardBehaviour { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionGuardBehaviour); set => SetPropertyRequiringMotorInStandby(x => x.Smd4MotionControlSubfunctionGuardBehaviour = value.Value); }

        /// <summary>
        /// First guard value, stored as entered on every selected device.
        /// </summary>
        [DisplayName("Guard value one")]
        [Description("First value in the current units. This is typically the lower limit of the desired range of motion.")]
        public double? Smd4MotionControlSubfunctionGuardValueOne { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionGuardValueOne); set => SetProperty(x => x.Smd4MotionControlSubfunctionGuardValueOne = (double)value); }

        /// <summary>
        /// Second guard value, stored as entered on every selected device.
        /// </summary>
        [DisplayName("Guard value two")]
        [Description("Second value in the current units. This is typically the upper limit of the desired range of motion.")]
        public double? Smd4MotionControlSubfunctionGuardValueTwo { get => GetPropertyMultiLogic(x => x.Smd4MotionControlSubfunctionGuardValueTwo); set => SetProperty(x => x.Smd4MotionControlSubfunctionGuardValueTwo = (double)value); }
        #endregion
        #endregion

        /// <summary>
        /// List of available mech preset settings
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.MechPreset> MechPresetValues => Enum.GetValues(typeof(Equipment.SMD4Api.MechPreset)).Cast<Equipment.SMD4Api.MechPreset>();

        /// <summary>
        /// List of available measurement unit settings
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.MeasuementUnits> MeasurementUnitValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.MeasuementUnits)).Cast<Equipment.SMD4Api.MeasuementUnits>();

        /// <summary>
        /// Every member of the SMD4 subfunction behaviour enum, for the behaviour combo boxes.
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.MotionControlSubfunctionBehaviourOption> MotionControlSubfunctionBehaviourValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.MotionControlSubfunctionBehaviourOption)).Cast<Equipment.SMD4Api.MotionControlSubfunctionBehaviourOption>();

        /// <summary>
        /// Declared No then Yes, so No is 0 and Yes is 1, and BooleanValues lists No first.
        /// </summary>
        public enum BoolValue { No, Yes }

        /// <summary>
        /// List of available yes/no settings
        /// </summary>
        public IEnumerable<BoolValue> BooleanValues => Enum.GetValues(typeof(BoolValue)).Cast<BoolValue>();

        /// <summary>
        /// Every SMD4 baud rate member, in declaration order.
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.BaudRateSMD4> BaudRateValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.BaudRateSMD4)).Cast<Equipment.SMD4Api.BaudRateSMD4>();

        /// <summary>
        /// Every member of the Protocol enum.
        /// </summary>
        public IEnumerable<Protocol> Protocols => Enum.GetValues(typeof(Protocol)).Cast<Protocol>();

        /// <summary>
        /// Every SMD4 encoder type member, for the encoder type choice.
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.EncoderType> EncoderTypeValues => Enum.GetValues(typeof(Equipment.SMD4Api.EncoderType)).Cast<Equipment.SMD4Api.EncoderType>();

        /// <summary>
        /// List of available serial communication protocols for SMD4
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.ComsProtocol> ProtocolsSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.ComsProtocol)).Cast<Equipment.SMD4Api.ComsProtocol>();

        /// <summary>
        /// Every SMD4 serial mode member, for RSModeSMD4.
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.SerialMode> RSValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.SerialMode)).Cast<Equipment.SMD4Api.SerialMode>();

        /// <summary>
        /// Device mode settings
        /// </summary>
		public IEnumerable<Equipment.SMD4Api.Mode> ModeValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.Mode)).Cast<Equipment.SMD4Api.Mode>().Where(x => x != Equipment.SMD4Api.Mode.StepDirection && x != Equipment.SMD4Api.Mode.Triggered);

        /// <summary>
        /// List of mode values
        /// </summary>
        public IEnumerable<Mode> ModeValues => Enum.GetValues(typeof(Mode)).Cast<Mode>();

        /// <summary>
        /// List of JS mode values
        /// </summary>
        public IEnumerable<Jsmode> JsmodeValues => Enum.GetValues(typeof(Jsmode)).Cast<Jsmode>();

        /// <summary>
        /// List of JS mode values for smd4
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.JoystickMode> JsmodeValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.JoystickMode)).Cast<Equipment.SMD4Api.JoystickMode>();

        /// <summary>
        /// Freewheel settings
        /// </summary>
		public IEnumerable<Freewheel> FreewheelValues => Enum.GetValues(typeof(Freewheel)).Cast<Freewheel>();

        /// <summary>
        /// Freewheel settings for smd4s
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.Freewheel> FreewheelValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.Freewheel)).Cast<Equipment.SMD4Api.Freewheel>();

        /// <summary>
        /// Same member list as EncoderTypeValues, exposed under a second name.
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.EncoderType> EncoderSelectionOptionValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.EncoderType)).Cast<Equipment.SMD4Api.EncoderType>();
        /// <summary>
        /// Same member list as MotionControlSubfunctionBehaviourValuesSMD4, exposed under a second
        /// name.
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.MotionControlSubfunctionBehaviourOption> EncoderEpcBehaviourOptionValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.MotionControlSubfunctionBehaviourOption)).Cast<Equipment.SMD4Api.MotionControlSubfunctionBehaviourOption>();

        /// <summary>
        /// List of temperature sensor settings
        /// </summary>
		public IEnumerable<Tsel> TselValues => Enum.GetValues(typeof(Tsel)).Cast<Tsel>();

        /// <summary>
        /// List of temperature sensor settings
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.TemperatureSensorType> TselValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.TemperatureSensorType)).Cast<Equipment.SMD4Api.TemperatureSensorType>();

        /// <summary>
        /// List of microstep resolution values
        /// </summary>
        public IEnumerable<Res> ResValues => Enum.GetValues(typeof(Res)).Cast<Res>();

        /// <summary>
        /// List of microstep resolution values
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.MicrostepResolution> ResValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.MicrostepResolution)).Cast<Equipment.SMD4Api.MicrostepResolution>();

        /// <summary>
        /// List of signal polarity values
        /// </summary>
        public IEnumerable<Polarity> PolarityValues => Enum.GetValues(typeof(Polarity)).Cast<Polarity>();
        
        /// <summary>
        /// List of signal polarity values for smd4s
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.SignalPolarity> PolarityValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.SignalPolarity)).Cast<Equipment.SMD4Api.SignalPolarity>();

        /// <summary>
        /// List of stop mode values
        /// </summary>
        public IEnumerable<StopMode> StopModeValues => Enum.GetValues(typeof(StopMode)).Cast<StopMode>();

        /// <summary>
        /// list of stop mode value for smd4s
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.LimitStopMode> StopModeValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.LimitStopMode)).Cast<Equipment.SMD4Api.LimitStopMode>();

        /// <summary>
        /// List of edge polarity values
        /// </summary>
        public IEnumerable<Edge> EdgeValues => Enum.GetValues(typeof(Edge)).Cast<Edge>();

        /// <summary>
        /// List of edge polarity values for forsmd4s
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.StepDirectionEdge> EdgeValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.StepDirectionEdge)).Cast<Equipment.SMD4Api.StepDirectionEdge>();
        /// <summary>
        /// Every SMD4 step/direction mode member, for StepDirectionModeSMD4.
        /// </summary>
        public IEnumerable<Equipment.SMD4Api.StepDirectionMode> StepDirectionModeValuesSMD4 => Enum.GetValues(typeof(Equipment.SMD4Api.StepDirectionMode)).Cast<Equipment.SMD4Api.StepDirectionMode>();

        /// <summary>
        /// List of step interpolation values
        /// </summary>
        public IEnumerable<Interp> InterpValues => Enum.GetValues(typeof(Interp)).Cast<Interp>();

        /// <summary>
        /// Help panel heading, set by UpdateHelpPanel from the clicked property's DisplayName.
        /// </summary>
        public string Title { get => title; set { title = value; OnPropertyChanged(nameof(Title)); } }

        /// <summary>
        /// Starting help text, shown until a property is clicked.
        /// </summary>
        private string description = "Click on a property above to read the help info for it...";
        public string Description { get => description; set { description = value; OnPropertyChanged(nameof(Description)); } }

        /// <summary>
        /// Takes the second underscore-separated part of the clicked element's Name, so an element
        /// named pg_RunCurrent maps to RunCurrent. It then reads that property's DisplayName and
        /// Description attributes through TypeDescriptor. A name that matches no property leaves
        /// the previous text. A sender that is not a FrameworkElement, or a name without an
        /// underscore, throws inside the try and clears both texts.
        /// </summary>
        public void UpdateHelpPanel(object sender)
        {
            try
            {
                var propertyName = ((FrameworkElement)sender).Name.Split('_')[1];
                var props = TypeDescriptor.GetProperties(typeof(DevicePropertiesViewModel));
                // Lookup is case-sensitive (ignoreCase false), so the part of the element name
                // after the underscore must match the property name exactly.
                var targetproperty = props.Find(propertyName, false);
                if (targetproperty != null)
                {
                    // A property without a DisplayName attribute shows its member name, and one
                    // without a Description attribute shows empty text.
                    Title = targetproperty.DisplayName;
                    Description = targetproperty.Description;
                }
            }
            catch(Exception)
            {
                Title = string.Empty;
                Description = string.Empty;
            }
        }
    }
}
