/*
 * Binds one Upsilon20 motor controller to the UI. Each setting keeps a backing field and raises
 * change notification, and once loading is done it also queues a write of the new value to
 * Device.upsilonController through smdService. Device reads go through the same queue, except the
 * response flags, which UpdateFlagsNoQueue reads directly. InitDevice names the device and starts
 * three timers; StartValues registers the instance with DevicesViewModel and loads every setting.
 * The 500 ms connection timer tracks link state and reconnects, the 50 ms widget timer refreshes
 * speed and positions, and the 100 ms steps timer derives the running state from the reported
 * speed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Services;
using SMD3API;
using System.Windows.Threading;
using Upsilon20API;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.Commands;
using Valberio.Lansatix.Core.Commands.Devices;

namespace Valberio.Lansatix.Core.ViewModels
{
    /// <summary>
    /// The timers, smdService, DeviceType, errorsFlags and statusFlags are not declared in this
    /// class and are used as inherited state. Most members override the bindable surface that
    /// DevicesViewModel and the commands work through.
    /// </summary>
    public class Upsilon20ViewModel : DeviceBaseClassViewModel
    {
        #region Properties

        private DeviceModel device;

        public override DeviceModel Device
        {
            get { return device; }
            set { device = value; OnPropertyChanged(nameof(Device)); }
        }


        private bool selected;

        public override bool Selected
        {
            get { return selected; }
            set { selected = value; OnPropertyChanged(nameof(Selected)); }
        }

        public bool UIrequest = true;

        /// <summary>
        /// Stores the model and the shared DevicesViewModel first, because every command below is
        /// built from devicesViewModel. The multi-device commands receive
        /// devicesViewModel.SelectedStepMotors. The Single, Nudge and counter-reset commands
        /// receive this instance alone.
        /// </summary>
        public Upsilon20ViewModel(UpsilonDeviceModel model, DevicesViewModel dvm, IOwnedDevicesStore ownedDevicesStore, WorkspacesViewModel workspacesViewModel, CandidatesViewModel.ControllerType uPSILON20)
        {
            Device = model;
            devicesViewModel = dvm;
            OwnedDevicesStore = ownedDevicesStore;
            // The controller type passed in becomes DeviceType; SMDMode compares it with
            // DummyUPSILON20.
            DeviceType = uPSILON20;
            // With Disconnect false, ConnectionTimerTick queues a Connect call whenever it finds
            // the port closed.
            Disconnect = false;
            // Each instance creates its own SmdService, so this device's queued reads and writes
            // are held apart from those of other view models.
            smdService = new SmdService();
            // Holds the same store instance as OwnedDevicesStore; RemoveDeviceThroughScript and
            // RemoveAll call it through this field.
            _ownedDeviceStore = ownedDevicesStore;
            StartMotionSingle = new StartMotionSingleCommand(this, devicesViewModel);
            StartMotion = new StartMotionCommand(devicesViewModel.SelectedStepMotors, devicesViewModel);
            StopMotion = new StopMotionCommand(devicesViewModel.SelectedStepMotors, devicesViewModel);
            StopMotionSingle = new StopMotionSingleCommand(this, devicesViewModel);
            RemoveDevice = new RemoveDeviceCommand(_ownedDeviceStore, devicesViewModel.SelectedStepMotors, devicesViewModel._projectModel, devicesViewModel);
            NudgeLeftCommand = new NudgeLeftCommand(this, devicesViewModel);
            NudgeRightCommand = new NudgeRightCommand(this, devicesViewModel);
            ClearFaultsCommand = new ClearFaultsCommand(devicesViewModel.SelectedStepMotors, devicesViewModel);
            ConnectCommand = new ConnectCommand(devicesViewModel.SelectedStepMotors, devicesViewModel);
            DisconnectCommand = new DisconnectCommand(devicesViewModel.SelectedStepMotors, devicesViewModel);
            IdentifyCommand = new IdentifyCommand(devicesViewModel.SelectedStepMotors, devicesViewModel);
            IdentifySingleCommand = new IdentifySingleCommand(this, devicesViewModel);
            IdentifySideBarCommand = new IdentifySideBarCommand(devicesViewModel.SelectedStepMotors, devicesViewModel);
            ResetAbsoluteCounter = new ResetAbsoluteCounterCommand(this);
            ResetRelativeCounter = new ResetRelativeCounterCommand(this);
        }

        private bool identifying;

        public override bool Identifying
        {
            get { return identifying; }
            set { identifying = value; OnPropertyChanged(nameof(Identifying)); }
        }

        public IOwnedDevicesStore _ownedDeviceStore;
        public IOwnedDevicesStore OwnedDevicesStore { get; }
        public override DevicePropertiesViewModel DevicePropertiesViewModel { get; set; }
        public override DevicesViewModel devicesViewModel { get; set; }
        public override int Order { get; set; }

        /// <summary>
        /// Fixed values reported through ActualHeight and ActualWidth; nothing in the class changes
        /// them.
        /// </summary>
        private readonly int actualHeight = 314;
        public override int ActualHeight { get { return actualHeight; } }

        private readonly int actualWidth = 400;
        public override int ActualWidth { get { return actualWidth; } }

        private bool isRunning;

        public override bool IsRunning
        {
            get { return isRunning; }
            set { isRunning = value; OnPropertyChanged(nameof(IsRunning)); }
        }

        /// <summary>
        /// Forwards to Device.Resource, so the tooltip text built from Device.Resource always shows
        /// the same value.
        /// </summary>
        public override string Resource { get { return Device.Resource; } set { Device.Resource = value; OnPropertyChanged(nameof(Resource)); } }

        private string tooltip;
        public override string Tooltip { get { return tooltip; } set { tooltip = value; OnPropertyChanged(nameof(Tooltip)); } }

        /// <summary>
        /// StartEnabled also requires DeviceConnected, so this default of true only takes effect
        /// once a connection is seen.
        /// </summary>
        private bool startEnabled = true;
        private bool stopEnabled = false;
        private bool deviceConnected;
        private bool tabItemEnabled = true;
        private bool tabControlEnabled = true;

        /// <summary>
        /// Hold the last text written by ErrorsFlag and StatusFlag; DeviceState appends them after
        /// "Fault: " or "Status: ".
        /// </summary>
        private string fault = "";
        private string state = "";

        /// <summary>
        /// Colours are kept as strings, either colour names or hex codes such as "#0078D7", for the
        /// view to bind to.
        /// </summary>
        private string textColor = "Gray";
        public override string TextColor { get { return textColor; } set { textColor = value; OnPropertyChanged(nameof(TextColor)); } }
        private string deviceStateColor = "Gray";
        public override string DeviceStateColor { get { return deviceStateColor; } set { deviceStateColor = value; OnPropertyChanged(nameof(DeviceStateColor)); } }
        /// <summary>
        /// "-" stays until the first read replaces it; StepsTimerTick cannot parse "-" as a double
        /// and so treats the motor as stopped.
        /// </summary>
        private string _actualStepFrequency = "-";
        private string _relativePosition = "-";

        /// <summary>
        /// While true, setters only store and notify and do not queue a write to the controller.
        /// This keeps values read from the device from being echoed back. GetDeviceProperties sets
        /// it to true, and only the StepInterpolation setter clears it.
        /// </summary>
        bool firstTime = true;

        private string _absolutePosition = "-";
        public override string ActualStepFrequency { get { return _actualStepFrequency; } set { _actualStepFrequency = value; OnPropertyChanged(nameof(ActualStepFrequency)); } }
        public override string AbsolutePosition { get { return _absolutePosition; } set { _absolutePosition = value; OnPropertyChanged(nameof(AbsolutePosition)); } }
        public override string RelativePosition { get { return _relativePosition; } set { _relativePosition = value; OnPropertyChanged(nameof(RelativePosition)); } }

        public override ICommand RemoveDevice { get; }
        public override ICommand StartMotion { get; }
        public override ICommand StartMotionSingle { get; }
        public override ICommand StopMotion { get; }
        public override ICommand StopMotionSingle { get; }
        public override ICommand NudgeLeftCommand { get; }
        public override ICommand NudgeRightCommand { get; }
        public override ICommand ConnectCommand { get; }
        public override ICommand DisconnectCommand { get; }
        public override ICommand ClearFaultsCommand { get; }
        public override ICommand IdentifyCommand { get; }
        public override ICommand IdentifySingleCommand { get; }
        public override ICommand IdentifySideBarCommand { get; }
        public override ICommand ResetAbsoluteCounter { get; }
        public override ICommand ResetRelativeCounter { get; }

        /// <summary>
        /// Picks a "Device_N" name when the model has none. It also fills in a default Resource,
        /// builds the tooltip, and configures and starts the widget, connection and steps timers.
        /// </summary>
        public override void InitDevice()
        {
            //set the device Name ex: Device_0...
            devicesViewModel.NameIndex = 0;

            // Only the existing Upsilon20s entries are checked. This instance is part of that list
            // only if StartValues has already added it.
            if (devicesViewModel.Upsilon20s.Count > 0)
            {
                bool named = false;
                // Scans the list up to Count times, stepping NameIndex past any index that appears
                // in an existing name. Example: with Device_0 and Device_1, the first pass raises
                // the index to 2. The second pass finds that Device_0 does not contain "2" and
                // names this device Device_2.
                for (int j = 0; j < devicesViewModel.Upsilon20s.Count && !named; j++)
                {
                    for (int i = 0; i < devicesViewModel.Upsilon20s.Count; i++)
                    {
                        // Contains matches digits anywhere in the name, so the index "1" also
                        // matches a name such as "Device_10".
                        if (devicesViewModel.Upsilon20s[i].Device.Name.Contains(devicesViewModel.NameIndex.ToString()))
                        {
                            devicesViewModel.NameIndex++;
                            continue;
                        }
                        else
                        {
                            // Only a device without a name is renamed. Because DisplayName writes
                            // Device.Name, the check fails on any later pass once a name is set.
                            if (Device.Name == null)
                            {
                                DisplayName = "Device_" + devicesViewModel.NameIndex.ToString();
                                named = true;
                                break;
                            }
                        }
                    }
                }
                // Covers the case where every scan found the index in use: the name takes whatever
                // NameIndex reached.
                if (Device.Name == null)
                {
                    DisplayName = "Device_" + devicesViewModel.NameIndex.ToString();
                }
            }
            else
            {
                // With no Upsilon20s registered, NameIndex is still 0, so an unnamed device
                // becomes Device_0.
                if (Device.Name == null)
                {
                    DisplayName = "Device_" + devicesViewModel.NameIndex.ToString();
                }
            }

            // Placeholder text so the tooltip and bindings never show an empty Resource.
            if (Resource == null)
                Resource = "ResourceName";
            Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status.ToString();

            //SMD Timers
            //WidgetTimer used to update the actual step frequency, absolute and relative positions
            WidgetTimer.IsEnabled = false;
            ConnectionTimer.IsEnabled = false;
            // Widget values are refreshed every 50 ms, connection state every 500 ms, and running
            // state every 100 ms.
            WidgetTimer.Interval = TimeSpan.FromMilliseconds(50);
            ConnectionTimer.Interval = TimeSpan.FromMilliseconds(500);
            StepsButtonTimer.Interval = TimeSpan.FromMilliseconds(100);
            // Each call adds another handler to each Tick event, so calling InitDevice twice would
            // make every tick run its handler twice.
            WidgetTimer.Tick += WidgetTimerTick;
            StepsButtonTimer.Tick += StepsTimerTick;
            ConnectionTimer.Tick += ConnectionTimerTick;
            ConnectionTimer.Start();
            StepsButtonTimer.Start();
            WidgetTimer.Start();
        }
        /// <summary>
        /// Derives the running state from the last reported speed rather than from the device's
        /// status flags. A nonzero speed means moving: Stop is enabled and Start is disabled. Zero
        /// or unparsable text means idle.
        /// </summary>
        private void StepsTimerTick(object sender, EventArgs e)
        {
            double val;
            // ActualStepFrequency is text from the queued reads; "-" or any non-numeric text fails
            // TryParse and falls to the idle branch.
            if (double.TryParse(ActualStepFrequency, out val))
            {
                if (val != 0)
                {
                    StartEnabled = false;
                    StopEnabled = true;
                    IsRunning = true;
                }
                else
                {
                    StartEnabled = true;
                    StopEnabled = false;
                    IsRunning = false;
                }

            }
            else
            {
                StartEnabled = true;
                StopEnabled = false;
                IsRunning = false;
            }


        }


        /// <summary>
        /// Registers the view model in both DevicesViewModel lists, then loads the widget values
        /// and the full settings from the device.
        /// </summary>
        public override void StartValues()
        {

            devicesViewModel.StepMotors.Add(this);
            devicesViewModel.Upsilon20s.Add(this);

            // The "Test" connection string marks a device without hardware, so the device reads
            // are skipped and the fields keep their defaults.
            if(device.ConnectionString != "Test")
            { 
                WidgetGetValues();
                GetDeviceProperties();
            }
        }

        /// <summary>
        /// Re-reads the five motion-profile values from the controller without touching the other
        /// settings.
        /// </summary>
        public override void GetFrequencyProperties()
        {

            smdService.Enqueue(() => StartFrequency = Device.upsilonController.StartFrequencyValues.Real);
            smdService.Enqueue(() => Acceleration = Device.upsilonController.AccelerationValues.Real);
            // Assigns the field and raises notification by hand, which skips the StepFrequency
            // setter; that setter could queue a write and start motion.
            smdService.Enqueue(() => { stepFrequency = Device.upsilonController.StepFrequecyValues.Real; OnPropertyChanged(nameof(StepFrequency)); });
            smdService.Enqueue(() => Deceleration = Device.upsilonController.DecelerationValues.Real);
            // Bundled with the last read so StepMotorsNeedUpdating is raised after the other four
            // values, as long as smdService runs actions in the order they were queued.
            smdService.Enqueue(() => { StopFrequency = Device.upsilonController.StopFrequencyValues.Real; devicesViewModel.StepMotorsNeedUpdating = true; });

        }
        /// <summary>
        /// Sets firstTime, then queues one read per setting. Each read assigns through the property
        /// setter, so the UI is notified. Reads run with write-back off until the StepInterpolation
        /// setter clears firstTime. Always returns true; the values arrive later, when the queue
        /// runs.
        /// </summary>
        public override bool GetDeviceProperties()
        {
            firstTime = true;
            // Assigning Device.Name back to itself only raises DisplayName change notification.
            DisplayName = Device.Name;
            smdService.Enqueue(() => ActualStepFrequency = Device.upsilonController.ActualStepFrequency.ToString());
            smdService.Enqueue(() => AbsolutePosition = ((int)Device.upsilonController.ActualPosition).ToString());
            smdService.Enqueue(() => RelativePosition = ((int)Device.upsilonController.RelativePosition).ToString());
            smdService.Enqueue(() => Identifying = Device.upsilonController.Identify);
            smdService.Enqueue(() => DeviceMode = Device.upsilonController.Mode);
            smdService.Enqueue(() => DeviceJoyStickMode = Device.upsilonController.JoyStickMode);
            smdService.Enqueue(() => JoystickAutoSelect = Convert.ToInt32(Device.upsilonController.JoyStickAutoSelect));
            smdService.Enqueue(() => UseExternal = Convert.ToInt32(Device.upsilonController.UseExternalEnable));
            // The controller's RunCurrent is cast to double to match the view-model property.
            smdService.Enqueue(() => RunCurrent = (double)Device.upsilonController.RunCurrent);
            smdService.Enqueue(() => HoldCurrent = Device.upsilonController.HoldCurrent);
            smdService.Enqueue(() => AccelerationCurrent = Device.upsilonController.AccelerationCurrent);
            smdService.Enqueue(() => CurrentReductionDelay = Device.upsilonController.CurrentReductionDelay);
            smdService.Enqueue(() => PowerDownDelay = Device.upsilonController.PowerdownDelay);
            smdService.Enqueue(() => Freewheel = Device.upsilonController.Freewheel);
            smdService.Enqueue(() => TemperatureSensor = Device.upsilonController.SensorSelect);
            smdService.Enqueue(() => StartFrequency = Device.upsilonController.StartFrequencyValues.Real);
            smdService.Enqueue(() => Acceleration = Device.upsilonController.AccelerationValues.Real);
            // With firstTime still true, this setter neither writes to the device nor executes
            // StartMotion.
            smdService.Enqueue(() => StepFrequency = Device.upsilonController.StepFrequecyValues.Real);
            smdService.Enqueue(() => Deceleration = Device.upsilonController.DecelerationValues.Real);
            smdService.Enqueue(() => StopFrequency = Device.upsilonController.StopFrequencyValues.Real);
            smdService.Enqueue(() => WaitTime = Device.upsilonController.ZerowaitTime);
            smdService.Enqueue(() => FullStepTransition = Device.upsilonController.MicrostepTransitionValues.Real);
            smdService.Enqueue(() => MicroStepResolution = Device.upsilonController.Resolution);
            smdService.Enqueue(() => GlobalLimits = Convert.ToInt32(Device.upsilonController.LimitsEnable));
            smdService.Enqueue(() => LimitPositiveEnable = Convert.ToInt32(Device.upsilonController.LimitPositiveEnable));
            // Assigns the backing field directly, so no write-back is queued and no change
            // notification is raised for the polarity.
            smdService.Enqueue(() => limitPositivePolarity = Device.upsilonController.LimitPositivePolarity);
            smdService.Enqueue(() => LimitNegativeEnable = Convert.ToInt32(Device.upsilonController.LimitNegativeEnable));
            smdService.Enqueue(() => limitNegativePolarity = Device.upsilonController.LimitNegativePolarity);
            smdService.Enqueue(() => LimitStopMode = Device.upsilonController.LimitsStopMode);
            smdService.Enqueue(() => BakeTemp = Device.upsilonController.BakeTemperature);
            smdService.Enqueue(() => StepEdge = Device.upsilonController.StepEdge);
            // Its setter clears firstTime. Every read queued after this one, from BoostEnable
            // through Gateway, runs with firstTime false and so also queues a write of the value
            // just read. Moving this line changes which reads are echoed back.
            smdService.Enqueue(() => StepInterpolation = Device.upsilonController.StepInterpolation);
            smdService.Enqueue(() => BoostEnable = Device.upsilonController.BoostEnable);
            smdService.Enqueue(() => BoostJumper = Device.upsilonController.BoostJumper);
            smdService.Enqueue(() => RsMode = Device.upsilonController.RSMode);
            smdService.Enqueue(() => UsbCom = Device.upsilonController.USBCom);
            smdService.Enqueue(() => SerCom = Device.upsilonController.SERCom);
            smdService.Enqueue(() => EthCom = Device.upsilonController.ETHCom);
            smdService.Enqueue(() => SlaveAddress = Device.upsilonController.SlaveAddress);
            smdService.Enqueue(() => BaudRate = Device.upsilonController.Baud);
            smdService.Enqueue(() => DHCP = Device.upsilonController.DHCP);
            smdService.Enqueue(() => IP = Device.upsilonController.IP);
            smdService.Enqueue(() => Netmask = Device.upsilonController.Netmask);
            smdService.Enqueue(() => Gateway = Device.upsilonController.Gateway);
            // MAC has no write-back. StepMotorsNeedUpdating is raised with the final read of the
            // batch.
            smdService.Enqueue(() => { MAC = Device.upsilonController.MAC; devicesViewModel.StepMotorsNeedUpdating = true; });
            // Raised directly rather than queued, so it fires before any of the queued reads have
            // run.
            OnPropertyChanged(nameof(Resource));
            return true;
        }
        /// <summary>
        /// Called by the 50 ms widget timer. Queues reads of speed and both positions; positions
        /// are cast to int, so 1234.7 shows as "1234". The flags are then read immediately.
        /// </summary>
        public override void WidgetGetValues()
        {
            smdService.Enqueue(() => ActualStepFrequency = Device.upsilonController.ActualStepFrequency.ToString());
            smdService.Enqueue(() => AbsolutePosition = ((int)Device.upsilonController.ActualPosition).ToString());
            smdService.Enqueue(() => RelativePosition = ((int)Device.upsilonController.RelativePosition).ToString());
            UpdateFlagsNoQueue();
        }

        /// <summary>
        /// Set when a connection tick throws; the next healthy tick clears it through
        /// ReconnectMissingValues.
        /// </summary>
        bool missing = false;

        /// <summary>
        /// Reloads every setting and restarts the widget timer after a tick threw an exception.
        /// Both connection branches stop the widget timer, and only this method restarts it after
        /// InitDevice.
        /// </summary>
        public override void ReconnectMissingValues()
        {
            missing = false;
            GetDeviceProperties();
            WidgetTimer.Start();
        }

        /// <summary>
        /// Runs every 500 ms. It decides whether the device is connected and sets Status, colour
        /// and tooltip to match. On a lost link it queues a reconnect, and on the first healthy
        /// tick after a failure it reloads settings. Any exception marks the device missing.
        /// </summary>
        private void ConnectionTimerTick(object sender, EventArgs e)
        {
            if (device.ConnectionString != "Test")
            { 
                try
                {
                    // Counts as connected when the port is open, or for Ethernet when IsConnected
                    // is true, and the user has not asked to disconnect.
                    if ((Device.upsilonController.PortIsOpen || (Device.upsilonController._connection == ConectionType.ETHERNET && Device.upsilonController.IsConnected)) && !Disconnect)
                    {
                        // Temperature is read through the queue so it is not read while another
                        // queued call is talking to the device.
                        smdService.Enqueue(() => Temperature = Device.upsilonController.MotorTemperature.ToString());
                        UpdateFlagsNoQueue();
                        // After a tick that threw, the device is taken out of SelectedU20 before
                        // its values are reloaded.
                        if (missing)
                        {
                            devicesViewModel.SelectedU20.Remove(this);
                            ReconnectMissingValues();
                        }
                        devicesViewModel.DevicesNeedConnecting = false;
                        devicesViewModel.DevicesNeedDisconnecting = true;
                        // Any nonzero error value marks the device Fault and stops the steps
                        // timer, so Start and Stop keep the state they had at that moment.
                        if (Device.upsilonController.ResponseFlag.Error != 0)
                        {
                            DeviceConnected = true;
                            Device.Status = DeviceModel.State.Fault;
                            // The field is written instead of the property, so the colour change
                            // only reaches the UI through the notifications at the end of this
                            // method.
                            deviceStateColor = "Red";
                            StepsButtonTimer.Stop();
                        }
                        else
                        {
                            DeviceConnected = true;
                            Device.Status = DeviceModel.State.Ready;
                            deviceStateColor = "#5cb85c";
                            StepsButtonTimer.Start();
                        }
                    }
                    else
                    {
                        // On a lost link, the speed and position polling stops until
                        // ReconnectMissingValues restarts it.
                        WidgetTimer.Stop();
                        if (!Disconnect)
                            smdService.Enqueue(() => Device.upsilonController.Connect(Device.ConnectionString));
                        DeviceConnected = false;
                        Device.Status = DeviceModel.State.Disconnected;
                        deviceStateColor = "Gray";
                        StepsButtonTimer.Stop();
                    }
                    Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status.ToString();
                }
                catch (Exception)
                {
                    missing = true;
                    WidgetTimer.Stop();
                    Device.Status = DeviceModel.State.Disconnected;
                    deviceStateColor = "Gray";
                    StepsButtonTimer.Stop();
                    DeviceConnected = false;

                    Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status.ToString();
                }
            }
            else
            {
                // A "Test" device has no hardware, so all timers stop and it stays Disconnected,
                // including the connection timer that runs this method.
                WidgetTimer.Stop();
                ConnectionTimer.Stop();
                Device.Status = DeviceModel.State.Disconnected;
                DeviceConnected = false;
                deviceStateColor = "Gray";
                StepsButtonTimer.Stop();
                Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status.ToString();

            }
            // DeviceState is recomputed by its getter, which can also change TextColor and
            // DeviceStateColor.
            OnPropertyChanged(nameof(Tooltip));
            OnPropertyChanged(nameof(DeviceState));
            OnPropertyChanged(nameof(DeviceStateColor));
            // Both flags end each tick as true, whatever the branches above assigned to them.
            devicesViewModel.DevicesNeedDisconnecting = true;
            devicesViewModel.DevicesNeedConnecting = true;
        }
        private void WidgetTimerTick(object sender, EventArgs e)
        {
            WidgetGetValues();
        }

        /// <summary>
        /// True only when Start is allowed and the device is connected, so a disconnected device
        /// never enables Start.
        /// </summary>
        public override bool StartEnabled
        {
            get { if (startEnabled && DeviceConnected) { return true; } else { return false; } }
            set { startEnabled = value; OnPropertyChanged(nameof(StartEnabled)); }
        }
        public override bool StopEnabled
        {
            get { return stopEnabled; }
            set { stopEnabled = value; OnPropertyChanged(nameof(StopEnabled)); }
        }
        public override bool DeviceConnected
        {
            get { return deviceConnected; }
            // TabControlEnabled and StartEnabled both depend on DeviceConnected, so their
            // notifications are raised here as well.
            set { deviceConnected = value; OnPropertyChanged(nameof(DeviceConnected)); OnPropertyChanged(nameof(TabControlEnabled)); OnPropertyChanged(nameof(StartEnabled)); }
        }

        private int nudgeSteps;
        public override int NudgeSteps { get { return nudgeSteps; } set { nudgeSteps = value; OnPropertyChanged(nameof(NudgeSteps)); } }
        public override bool Disconnect { get; set; }

        private int _selectedOption;

        public override int SelectedOption
        { get => _selectedOption; set { _selectedOption = value; OnPropertyChanged(nameof(SelectedOption)); } }

        public override bool TabItemEnabled { get { return tabItemEnabled; } set { tabItemEnabled = value; OnPropertyChanged(nameof(TabItemEnabled)); } }
        /// <summary>
        /// Like StartEnabled, it reads false whenever the device is disconnected, whatever the
        /// stored value.
        /// </summary>
        public override bool TabControlEnabled
        {
            get { if (tabControlEnabled && DeviceConnected) { return true; } else { return false; } }
            set { tabControlEnabled = value; OnPropertyChanged(nameof(TabControlEnabled)); }
        }
        private MovementType _movement;
        public override MovementType Movement { get => _movement; set { _movement = value; OnPropertyChanged(nameof(Movement)); } }
        private Direction _velocity;
        public override Direction Velocity { get => _velocity; set { _velocity = value; OnPropertyChanged(nameof(Velocity)); } }


        /// <summary>
        /// Built from the serial number, so each device's group name differs from the others while
        /// serials differ.
        /// </summary>
        public override string GroupNameMovement => Device.Metadata.Serial + "1";

        /// <summary>
        /// The dummy controller type reports "Dummy"; every other device reports DeviceMode's
        /// ToString text.
        /// </summary>
        public override string SMDMode
        {
            get
            {
                if (DeviceType == CandidatesViewModel.ControllerType.DummyUPSILON20)
                {
                    return "Dummy";
                }
                else
                    return DeviceMode.ToString();
            }
        }

        /// <summary>
        /// Builds the status text, and while doing so sets TextColor, plus DeviceStateColor in the
        /// status branch. Every read of this property can therefore change the colours.
        /// </summary>
        public override string DeviceState
        {
            get
            {

                // An active state (limit, bake or joystick) on a Ready device shows the last state
                // text in blue. Otherwise the text comes from Device.Status alone.
                if (GetState() && Device.Status == DeviceModel.State.Ready)
                {
                    TextColor = "#0078D7";
                    DeviceStateColor = "Blue";
                    return "Status: " + state;
                }

                else
                {
                    switch (Device.Status)
                    {
                        case DeviceModel.State.Disconnected:
                            TextColor = "Gray";
                            return "Disconnected";
                        case DeviceModel.State.Ready:
                            TextColor = "#0078D7";
                            return "Ready";
                        case DeviceModel.State.Fault:
                            TextColor = "#0078D7";
                            return "Fault: " + fault;
                        // Any other Status value shows "Ready" and leaves TextColor unchanged.
                        default:
                            return "Ready";
                    }
                }

            }
        }

        private int _newAbsoluteSteps;
        private int _newRelativeSteps;

        public override int NewAbsoluteSteps { get { return _newAbsoluteSteps; } set { _newAbsoluteSteps = value; OnPropertyChanged(nameof(NewAbsoluteSteps)); } }
        public override int NewRelativeSteps { get { return _newRelativeSteps; } set { _newRelativeSteps = value; OnPropertyChanged(nameof(NewRelativeSteps)); } }

        private string temperature;
        /// <summary>
        /// The setter receives the raw reading and stores it with a unit suffix, so the getter
        /// returns display text rather than a number.
        /// </summary>
        public override string Temperature
        {
            get { return temperature; }
            set
            {
                // A TemperatureSetting of 0 keeps Celsius; any other value converts to Fahrenheit.
                if (devicesViewModel.TemperatureSetting == 0)
                {
                    temperature = value + "\u00b0C";
                }
                else
                {
                    // Integer arithmetic, so the result is whole: 25 gives 225/5 = 45, plus 32 is
                    // 77. 26 gives 234/5 = 46, plus 32 is 78. int.Parse throws on text that is not
                    // a whole number.
                    double valueConvert = (int.Parse(value) * 9 / 5) + 32;
                    temperature = valueConvert.ToString() + "\u00b0F";
                }
                OnPropertyChanged(nameof(Temperature));
            }
        }


        /// <summary>
        /// Reads and writes Device.Name, so naming in InitDevice and the name check there act on
        /// the same value.
        /// </summary>
        public override string DisplayName { get { return Device.Name; } set { Device.Name = value; OnPropertyChanged(nameof(DisplayName)); } }

        private double firmwareVersion; 
        public override double FirmwareVersion { get { return firmwareVersion; } set { firmwareVersion = value; OnPropertyChanged(nameof(FirmwareVersion)); } }

        /// <summary>
        /// Typed as object for the override; the setter casts it back to Mode when writing to the
        /// controller.
        /// </summary>
        private object deviceMode = Mode.JOGMODE;
        /// <summary>
        /// Same pattern as most settings below: store, queue a device write unless firstTime is
        /// set, then notify. The queued lambda reads the field when it runs, so a later change made
        /// before the queue runs is the value sent.
        /// </summary>
        public override object DeviceMode
        {
            get { return deviceMode; }
            set
            {
                deviceMode = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.Mode = (Mode)deviceMode);
                OnPropertyChanged(nameof(DeviceMode));
            }
        }

        private SMD3API.Jsmode deviceJoyStickMode;
        public override Jsmode DeviceJoyStickMode
        {
            get { return deviceJoyStickMode; }
            set
            {
                deviceJoyStickMode = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.JoyStickMode = deviceJoyStickMode);
                OnPropertyChanged(nameof(DeviceJoyStickMode));
            }
        }
        private int joystickAutoSelect;
        /// <summary>
        /// The UI binds an int, and the controller takes a bool. Convert.ToBoolean turns 0 into
        /// false and any other value into true.
        /// </summary>
        public override int JoystickAutoSelect
        {
            get { return joystickAutoSelect; }
            set
            {
                joystickAutoSelect = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.JoyStickAutoSelect = Convert.ToBoolean(joystickAutoSelect));
                OnPropertyChanged(nameof(JoystickAutoSelect));
            }
        }
        private int useExternal;
        public override int UseExternal
        {
            get { return useExternal; }
            set
            {
                useExternal = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.UseExternalEnable = Convert.ToBoolean(UseExternal));
                OnPropertyChanged(nameof(UseExternal));
            }
        }

        private double runCurrent;
        public override double RunCurrent
        {
            get { return runCurrent; }
            set
            {
                runCurrent = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.RunCurrent = runCurrent);
                OnPropertyChanged(nameof(RunCurrent));
            }
        }
        private double holdCurrent;
        public override double HoldCurrent
        {
            get { return holdCurrent; }
            set
            {
                holdCurrent = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.HoldCurrent = holdCurrent);
                OnPropertyChanged(nameof(HoldCurrent));

            }
        }
        private double accelerationCurrent;
        public override double AccelerationCurrent
        {
            get { return accelerationCurrent; }
            set
            {
                accelerationCurrent = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.AccelerationCurrent = accelerationCurrent);
                OnPropertyChanged(nameof(AccelerationCurrent));

            }
        }
        private double currentReductionDelay;
        public override double CurrentReductionDelay
        {
            get { return currentReductionDelay; }
            set
            {
                currentReductionDelay = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.CurrentReductionDelay = currentReductionDelay);
                OnPropertyChanged(nameof(CurrentReductionDelay));

            }
        }
        private double powerDownDelay;
        public override double PowerDownDelay
        {
            get { return powerDownDelay; }
            set
            {
                powerDownDelay = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.PowerdownDelay = powerDownDelay);
                OnPropertyChanged(nameof(PowerDownDelay));

            }
        }

        private SMD3API.Freewheel freewheel;
        public override Freewheel Freewheel
        {
            get { return freewheel; }
            set
            {
                freewheel = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.Freewheel = freewheel);
                OnPropertyChanged(nameof(Freewheel));
            }
        }
        private SMD3API.Tsel temperatureSensor;
        public override Tsel TemperatureSensor
        {
            get { return temperatureSensor; }
            set
            {
                temperatureSensor = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.SensorSelect = temperatureSensor);
                OnPropertyChanged(nameof(TemperatureSensor));
            }
        }

        private double accelerationTime;
        private double decelerationTime;

        /// <summary>
        /// Has no device counterpart. It converts a ramp time into the Acceleration rate using the
        /// current step frequency, and Acceleration's setter does the device write.
        /// </summary>
        public override double AccelerationTime
        {
            get { return accelerationTime; }
            set
            {
                // Zero or negative times are raised to 0.01 so the division below never divides by
                // zero and never gives a negative rate.
                if (value <= 0.0)
                {
                    value = 0.01;
                }
                accelerationTime = value;
                // Example: a step frequency of 1000 and a time of 0.5 give an acceleration of
                // 2000; a time of 0 is clamped and gives 100000.
                Acceleration = stepFrequency / accelerationTime;
                OnPropertyChanged(nameof(AccelerationTime));
            }
        }

        public override double DecelerationTime
        {
            get { return decelerationTime; }
            set
            {
                if (value <= 0.0)
                {
                    value = 0.01;
                }
                decelerationTime = value;
                // Same conversion for deceleration: 1000 over 2 gives 500.
                Deceleration = stepFrequency / decelerationTime;
                OnPropertyChanged(nameof(DecelerationTime));
            }
        }

        private double startFrequency;
        public override double StartFrequency
        {
            get { return startFrequency; }
            set
            {
                startFrequency = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.StartFrequency = startFrequency);
                OnPropertyChanged(nameof(StartFrequency));
            }
        }
        private double acceleration;
        public override double Acceleration
        {
            get { return acceleration; }
            set
            {
                acceleration = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.Acceleration = acceleration);
                OnPropertyChanged(nameof(Acceleration));

            }
        }
        private double stepFrequency;
        /// <summary>
        /// Besides storing the value, this setter can start the motor. In standby it only writes
        /// the new speed. Otherwise, with SelectedOption 0, it writes the speed and executes
        /// StartMotion in the same queued action. With any other option and no standby, nothing is
        /// sent.
        /// </summary>
        public override double StepFrequency
        {
            get { return stepFrequency; }
            set
            {
                stepFrequency = value;
                if (!firstTime)
                {
                    // StandbyStatusFlag comes from the last StatusFlag call, so it can lag behind
                    // the device by one poll.
                    if (StandbyStatusFlag)
                    {
                        smdService.Enqueue(() => Device.upsilonController.StepFrequecy = stepFrequency);
                    }
                    else if (SelectedOption == 0)
                    {

                        // The speed write and the start share one queued action, so StartMotion
                        // runs after the new frequency has been set.
                        smdService.Enqueue(() =>
                        {
                            Device.upsilonController.StepFrequecy = stepFrequency;
                            StartMotion.Execute(null);
                        }
                        );
                    }
                }
                OnPropertyChanged(nameof(StepFrequency));
            }
        }
        private double deceleration;
        public override double Deceleration
        {
            get { return deceleration; }
            set
            {
                deceleration = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.Deceleration = deceleration);
                OnPropertyChanged(nameof(Deceleration));

            }
        }
        private double stopFrequency;
        public override double StopFrequency
        {
            get { return stopFrequency; }
            set
            {
                stopFrequency = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.StopFrequency = stopFrequency);
                OnPropertyChanged(nameof(StopFrequency));

            }
        }

        private double waitTime;
        public override double WaitTime
        {
            get { return waitTime; }
            set
            {
                waitTime = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.ZerowaitTime = waitTime);
                OnPropertyChanged(nameof(WaitTime));
            }
        }
        private double fullStepTransition;
        public override double FullStepTransition
        {
            get { return fullStepTransition; }
            set
            {
                fullStepTransition = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.MicrostepTransition = fullStepTransition);
                OnPropertyChanged(nameof(FullStepTransition));

            }
        }

        private double fullToMicroTransition;
        public override double FullToMicroTransition { get { return fullToMicroTransition; } set { fullToMicroTransition = value; OnPropertyChanged(nameof(FullToMicroTransition)); } }

        private double microToFullTransition;
        public override double MicroToFullTransition { get { return microToFullTransition; } set { microToFullTransition = value; OnPropertyChanged(nameof(MicroToFullTransition)); } }

        /// <summary>
        /// Defaults to 256 microsteps until GetDeviceProperties reads the device value.
        /// </summary>
        private SMD3API.Res microStepResolution = Res.MicrostepsPerStep_256;
        public override Res MicroStepResolution
        {
            get { return microStepResolution; }
            set
            {
                microStepResolution = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.Resolution = microStepResolution);
                OnPropertyChanged(nameof(MicroStepResolution));
            }
        }

        /// <summary>
        /// Defaults to enabled. StatusFlag and GetState only count limit states while this is 1.
        /// </summary>
        private int globalLimits = 1;
        public override int GlobalLimits
        {
            get { return globalLimits; }
            set
            {
                globalLimits = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.LimitsEnable = Convert.ToBoolean(globalLimits));
                OnPropertyChanged(nameof(GlobalLimits));
            }
        }
        private string limitPositive = "True, Active High, Positive";
        /// <summary>
        /// The getter builds the text from the current enable, polarity and tag. Example: enable 1,
        /// tag "Positive" gives "True, &lt;polarity name&gt;, Positive".
        /// </summary>
        public override string LimitPositive { get { return Convert.ToBoolean(LimitPositiveEnable).ToString() + ", " + LimitPositivePolarity.ToString() + ", " + PositiveTag; } set { limitPositive = value; OnPropertyChanged(nameof(LimitPositive)); } }

        private int limitPositiveEnable;
        public override int LimitPositiveEnable
        {
            get { return limitPositiveEnable; }
            set
            {
                limitPositiveEnable = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.LimitPositiveEnable = Convert.ToBoolean(limitPositiveEnable));
                OnPropertyChanged(nameof(LimitPositiveEnable));

            }
        }
        private SMD3API.Polarity limitPositivePolarity;
        public override Polarity LimitPositivePolarity
        {
            get { return limitPositivePolarity; }
            set
            {
                limitPositivePolarity = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.LimitPositivePolarity = limitPositivePolarity);
                OnPropertyChanged(nameof(LimitPositivePolarity));
            }
        }

        private string positiveTag = "Positive";
        public override string PositiveTag { get { return positiveTag; } set { positiveTag = value; OnPropertyChanged(nameof(PositiveTag)); } }

        private string limitNegative = "True, Active High, Negative";
        /// <summary>
        /// Built the same way as LimitPositive, from the negative enable, polarity and tag.
        /// </summary>
        public override string LimitNegative { get { return Convert.ToBoolean(LimitNegativeEnable).ToString() + ", " + LimitNegativePolarity.ToString() + ", "+NegativeTag; } set { limitNegative = value; OnPropertyChanged(nameof(LimitNegative)); } }

        private int limitNegativeEnable;
        public override int LimitNegativeEnable
        {
            get { return limitNegativeEnable; }
            set
            {
                limitNegativeEnable = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.LimitNegativeEnable = Convert.ToBoolean(limitNegativeEnable));
                OnPropertyChanged(nameof(LimitNegativeEnable));

            }
        }

        private SMD3API.Polarity limitNegativePolarity;
        public override Polarity LimitNegativePolarity
        {
            get { return limitNegativePolarity; }
            set
            {
                limitNegativePolarity = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.LimitNegativePolarity = limitNegativePolarity);
                OnPropertyChanged(nameof(LimitNegativePolarity));
            }
        }

        private string negativeTag = "Negative";
        public override string NegativeTag { get { return negativeTag; } set { negativeTag = value; OnPropertyChanged(nameof(NegativeTag)); } }


        private SMD3API.StopMode limitStopMode;
        public override StopMode LimitStopMode
        {
            get { return limitStopMode; }
            set
            {
                limitStopMode = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.LimitsStopMode = limitStopMode);
                OnPropertyChanged(nameof(LimitStopMode));
            }
        }

        private int bakeTemp;
        public override int BakeTemp
        {
            get { return bakeTemp; }
            set
            {
                bakeTemp = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.BakeTemperature = bakeTemp);
                OnPropertyChanged(nameof(BakeTemp));
            }
        }

        private SMD3API.Edge stepEdge;
        public override Edge StepEdge
        {
            get { return stepEdge; }
            set
            {
                stepEdge = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.StepEdge = stepEdge);
                OnPropertyChanged(nameof(StepEdge));

            }
        }

        private SMD3API.Interp stepInterpolation;
        public override Interp StepInterpolation
        {
            get { return stepInterpolation; }
            set
            {
                stepInterpolation = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.StepInterpolation = stepInterpolation);
                // Clears firstTime even on the loading pass, which turns write-back on for every
                // setter that runs after this one.
                firstTime = false;
                OnPropertyChanged(nameof(StepInterpolation));

            }
        }

        private int boostEnable;
        public override int BoostEnable
        {
            get { return boostEnable; }
            set
            {
                boostEnable = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.BoostEnable = boostEnable);
                OnPropertyChanged(nameof(BoostEnable));

            }
        }

        private int boostJumper;
        /// <summary>
        /// Stored and shown only; no write to the controller is queued.
        /// </summary>
        public override int BoostJumper { get { return boostJumper; } set { boostJumper = value; OnPropertyChanged(nameof(BoostJumper)); } }

        private Upsilon20API.RS rsMode;
        public override RS RsMode
        {
            get { return rsMode; }
            set
            {
                rsMode = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.RSMode = rsMode);
                OnPropertyChanged(nameof(RsMode));
            }
        }

        private SMD3API.Protocol usbCom;
        public override Protocol UsbCom
        {
            get { return usbCom; }
            set
            {
                usbCom = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.USBCom = usbCom);
                OnPropertyChanged(nameof(UsbCom));
            }
        }
        private SMD3API.Protocol serCom;
        public override Protocol SerCom
        {
            get { return serCom; }
            set
            {
                serCom = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.SERCom = serCom);
                OnPropertyChanged(nameof(SerCom));
            }
        }
        private SMD3API.Protocol ethCom;
        public override Protocol EthCom
        {
            get { return ethCom; }
            set
            {
                ethCom = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.ETHCom = ethCom);
                OnPropertyChanged(nameof(EthCom));
            }
        }

        private string slaveAddress;
        public override string SlaveAddress
        {
            get { return slaveAddress; }
            set
            {
                slaveAddress = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.SlaveAddress = slaveAddress);
                OnPropertyChanged(nameof(SlaveAddress));
            }
        }
        private Upsilon20API.BaudRate baudRate;
        public override BaudRate BaudRate
        {
            get { return baudRate; }
            set
            {
                baudRate = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.Baud = baudRate);
                OnPropertyChanged(nameof(BaudRate));
            }
        }
        private int link;
        /// <summary>
        /// Writes to the controller when set after loading, but GetDeviceProperties does not read
        /// it back.
        /// </summary>
        public override int Link
        {
            get { return link; }
            set
            {
                link = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.Link = link);
                OnPropertyChanged(nameof(Link));
            }
        }
        private int dhcp;
        public override int DHCP
        {
            get { return dhcp; }
            set
            {
                dhcp = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.DHCP = dhcp);
                OnPropertyChanged(nameof(DHCP));
            }
        }
        private string ip;
        public override string IP
        {
            get { return ip; }
            set
            {
                ip = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.IP = ip);
                OnPropertyChanged(nameof(IP));
            }
        }
        private string netmask;
        public override string Netmask
        {
            get { return netmask; }
            set
            {
                netmask = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.Netmask = netmask);
                OnPropertyChanged(nameof(Netmask));
            }
        }
        private string gateway;
        public override string Gateway
        {
            get { return gateway; }
            set
            {
                gateway = value;
                if (!firstTime)
                    smdService.Enqueue(() => Device.upsilonController.Gateway = gateway);
                OnPropertyChanged(nameof(Gateway));
            }
        }
        private string mac;
        /// <summary>
        /// Display only; nothing here writes the MAC to the device.
        /// </summary>
        public override string MAC
        {
            get { return mac; }
            set
            {
                mac = value;
                OnPropertyChanged(nameof(MAC));
            }
        }
        private int bump;
        /// <summary>
        /// Stored without change notification, so bound views do not refresh when it changes.
        /// </summary>
        public override int Bump
        {
            get { return bump; }
            set
            {
                bump = value;
            }
        }
        private bool tshortErrorFlag;
        /// <summary>
        /// The error-flag setters notify only when the value actually changes, so polling every 50
        /// to 500 ms does not raise repeated events.
        /// </summary>
        public override bool TshortErrorFlag
        {
            get { return tshortErrorFlag; }
            set
            {
                if (value != this.tshortErrorFlag)
                {
                    this.tshortErrorFlag = value;
                    OnPropertyChanged(nameof(TshortErrorFlag));
                }
            }
        }

        private bool topenErrorFlag;
        public override bool TopenErrorFlag
        {
            get { return topenErrorFlag; }
            set
            {
                if (value != this.topenErrorFlag)
                {
                    this.topenErrorFlag = value;
                    OnPropertyChanged(nameof(TopenErrorFlag));
                }
            }
        }

        private bool tovrErrorFlag;
        public override bool TovrErrorFlag
        {
            get { return tovrErrorFlag; }
            set
            {
                if (value != this.tovrErrorFlag)
                {
                    this.tovrErrorFlag = value;
                    OnPropertyChanged(nameof(TovrErrorFlag));
                }
            }
        }


        private bool externalDisableErrorFlag;
        public override bool ExternalDisableErrorFlag
        {
            get { return externalDisableErrorFlag; }
            set
            {
                if (value != this.externalDisableErrorFlag)
                {
                    this.externalDisableErrorFlag = value;
                    OnPropertyChanged(nameof(ExternalDisableErrorFlag));
                }
            }
        }


        private bool motorShortErrorFlag;
        public override bool MotorShortErrorFlag
        {
            get { return motorShortErrorFlag; }
            set
            {
                if (value != this.motorShortErrorFlag)
                {
                    this.motorShortErrorFlag = value;
                    OnPropertyChanged(nameof(MotorShortErrorFlag));
                }
            }
        }

        private bool emergencyStopErrorFlag;
        public override bool EmergencyStopErrorFlag
        {
            get { return emergencyStopErrorFlag; }
            set
            {
                if (value != this.emergencyStopErrorFlag)
                {
                    this.emergencyStopErrorFlag = value;
                    OnPropertyChanged(nameof(EmergencyStopErrorFlag));
                }
            }
        }

        private bool configErrorFlag;
        public override bool ConfigErrorFlag
        {
            get { return configErrorFlag; }
            set
            {
                if (value != this.configErrorFlag)
                {
                    this.configErrorFlag = value;
                    OnPropertyChanged(nameof(ConfigErrorFlag));
                }
            }
        }

        private bool boostUVLOFlag;
        public override bool BoostUVLOFlag
        {
            get { return boostUVLOFlag; }
            set
            {
                if (value != this.boostUVLOFlag)
                {
                    this.boostUVLOFlag = value;
                    OnPropertyChanged(nameof(BoostUVLOFlag));
                }
            }
        }

        private bool encoderErrorFlag;
        public override bool EncoderErrorFlag
        {
            get { return encoderErrorFlag; }
            set
            {
                if (value != this.encoderErrorFlag)
                {
                    this.encoderErrorFlag = value;
                    OnPropertyChanged(nameof(EncoderErrorFlag));
                }
            }
        }

        private bool jsconStatusFlag;
        /// <summary>
        /// The status-flag setters notify on every assignment, even when the value is unchanged.
        /// </summary>
        public override bool JsconStatusFlag
        {
            get { return jsconStatusFlag; }
            set
            {
                this.jsconStatusFlag = value;
                OnPropertyChanged(nameof(JsconStatusFlag));

            }
        }

        private bool limitPositiveStatusFlag;
        public override bool LimitPositiveStatusFlag
        {
            get { return limitPositiveStatusFlag; }
            set
            {
                this.limitPositiveStatusFlag = value;
                OnPropertyChanged(nameof(LimitPositiveStatusFlag));

            }
        }

        private bool limitNegativeStatusFlag;
        public override bool LimitNegativeStatusFlag
        {
            get { return limitNegativeStatusFlag; }
            set
            {
                this.limitNegativeStatusFlag = value;
                OnPropertyChanged(nameof(LimitNegativeStatusFlag));

            }
        }

        private bool extenStatusFlag;
        public override bool ExtenStatusFlag
        {
            get { return extenStatusFlag; }
            set
            {
                this.extenStatusFlag = value;
                OnPropertyChanged(nameof(ExtenStatusFlag));

            }
        }

        private bool identStatusFlag;
        public override bool IdentStatusFlag
        {
            get { return identStatusFlag; }
            set
            {
                this.identStatusFlag = value;
                OnPropertyChanged(nameof(IdentStatusFlag));

            }
        }

        private bool standbyStatusFlag;
        /// <summary>
        /// Read by the StepFrequency setter to choose between writing only and writing then
        /// starting motion.
        /// </summary>
        public override bool StandbyStatusFlag
        {
            get { return standbyStatusFlag; }
            set
            {
                this.standbyStatusFlag = value;
                OnPropertyChanged(nameof(StandbyStatusFlag));

            }
        }

        private bool bakeStatusFlag;
        public override bool BakeStatusFlag
        {
            get { return bakeStatusFlag; }
            set
            {
                this.bakeStatusFlag = value;
                OnPropertyChanged(nameof(BakeStatusFlag));

            }
        }

        private bool atSpeedStatusFlag;
        public override bool AtSpeedStatusFlag
        {
            get { return atSpeedStatusFlag; }
            set
            {
                this.atSpeedStatusFlag = value;
                OnPropertyChanged(nameof(AtSpeedStatusFlag));

            }
        }

        //Functions to set flags

        public override void ErrorsFlag(U20ResponseFlags.Errors errors)
        {

            // Stores the raw flags, then tests each bit in turn, setting its bool and overwriting
            // fault. When several errors are set, the last one tested names the fault. Example:
            // TempSensorOpenError with EncoderError gives "Encoder Error". With no bits set, all
            // flags go false and fault keeps its old text.
            errorsFlags = errors;

            // To future maintainers, this is for multiple flag logic, since Errors is a flag enum, it can be or’ed together. 
            // U20ResponseFlags.Errors.TShortError | U20ResponseFlags.Errors.TOpenError
            // This reads the logical ‘and’ to detect the flag then it equate it to itself. 
            if ((errors & U20ResponseFlags.Errors.TempSensorShortsError) == U20ResponseFlags.Errors.TempSensorShortsError)
            {
                fault = "Temperature Sensor Shorted";
                this.TshortErrorFlag = true;
            }
            else
                this.TshortErrorFlag = false;
            if ((errors & U20ResponseFlags.Errors.TempSensorOpenError) == U20ResponseFlags.Errors.TempSensorOpenError)
            {
                fault = "Temperature Sensor Open";
                this.TopenErrorFlag = true;
            }
            else
                this.TopenErrorFlag = false;
            if ((errors & U20ResponseFlags.Errors.MotorOverTempError) == U20ResponseFlags.Errors.MotorOverTempError)
            {
                fault= "Motor Over Temperature";
                this.TovrErrorFlag = true;
            }
            else
                this.TovrErrorFlag = false;
            if ((errors & U20ResponseFlags.Errors.MotorShortError) == U20ResponseFlags.Errors.MotorShortError)
            {
                fault = "Motor Shorted";
                this.MotorShortErrorFlag = true;
            }
            else
                this.MotorShortErrorFlag = false;
            if ((errors & U20ResponseFlags.Errors.UseExternalDisableError) == U20ResponseFlags.Errors.UseExternalDisableError)
            {
                fault = "Use External Disabled";
                this.ExternalDisableErrorFlag = true;
            }
            else
                this.ExternalDisableErrorFlag = false;
            if ((errors & U20ResponseFlags.Errors.EmergencyStopError) == U20ResponseFlags.Errors.EmergencyStopError)
            {
                fault = "Emergency Stop";
                this.EmergencyStopErrorFlag = true;
            }
            else
                this.EmergencyStopErrorFlag = false;
            if ((errors & U20ResponseFlags.Errors.ConfigError) == U20ResponseFlags.Errors.ConfigError)
            {
                fault = "Configuration Error";
                this.ConfigErrorFlag = true;
            }
            else
                this.ConfigErrorFlag = false;
            if ((errors & U20ResponseFlags.Errors.BoostUVLOError) == U20ResponseFlags.Errors.BoostUVLOError)
            {
                fault = "Boost UVLO";
                this.BoostUVLOFlag = true;
            }
            else
                this.BoostUVLOFlag = false;
            // Tested last, so its text takes precedence over every other error in fault.
            if ((errors & U20ResponseFlags.Errors.EncoderError) == U20ResponseFlags.Errors.EncoderError)
            {
                fault = "Encoder Error";
                this.EncoderErrorFlag = true;
            }
            else
                this.EncoderErrorFlag = false;
        }

        public override void StatusFlag(U20ResponseFlags.States states)
        {

            // Stores the raw states and sets one bool per state bit. Later matches overwrite
            // state, so Bake beats the limits, the positive limit beats the negative, and limits
            // beat the joystick. If no text-bearing bit is set, state keeps its previous text.
            statusFlags = states;

            if ((states & U20ResponseFlags.States.JOYCONPresent) == U20ResponseFlags.States.JOYCONPresent)
            {
                state = "Joystick Connected";
                this.JsconStatusFlag = true;
            }
            else
                this.JsconStatusFlag = false;

            // A limit only counts as active when the device reports it, its enable is 1 and
            // GlobalLimits is 1; otherwise its flag is cleared.
            if ((states & U20ResponseFlags.States.LimitNegativeEnabled) == U20ResponseFlags.States.LimitNegativeEnabled && LimitNegativeEnable == 1 && GlobalLimits == 1)
            {
                state = "Limit " + NegativeTag+" Enabled";
                this.LimitNegativeStatusFlag = true;
            }
            else
                this.LimitNegativeStatusFlag = false;
            if ((states & U20ResponseFlags.States.LimitPositiveEnabled) == U20ResponseFlags.States.LimitPositiveEnabled && LimitPositiveEnable == 1 && GlobalLimits == 1)
            {
                state = "Limit "+PositiveTag+" Enabled";
                this.LimitPositiveStatusFlag = true;
            }
            else
                this.LimitPositiveStatusFlag = false;
            if ((states & U20ResponseFlags.States.ExtenEnabled) == U20ResponseFlags.States.ExtenEnabled)
            {
                this.ExtenStatusFlag = true;
            }
            else
                this.ExtenStatusFlag = false;
            if ((states & U20ResponseFlags.States.Identify) == U20ResponseFlags.States.Identify)
            {
                this.IdentStatusFlag = true;
            }
            else
                this.IdentStatusFlag = false;
            if ((states & U20ResponseFlags.States.Standby) == U20ResponseFlags.States.Standby)
            {
                this.StandbyStatusFlag = true;
            }
            else
                this.StandbyStatusFlag = false;
            // Checked after the limits, so "Baking" replaces any limit or joystick text.
            if ((states & U20ResponseFlags.States.Bake) == U20ResponseFlags.States.Bake)
            {
                state = "Baking";
                this.BakeStatusFlag = true;
            }

            else
                this.BakeStatusFlag = false;
            if ((states & U20ResponseFlags.States.AtSpeed) == U20ResponseFlags.States.AtSpeed)
            {
                this.AtSpeedStatusFlag = true;
            }
            else
                this.AtSpeedStatusFlag = false;
        }

        /// <summary>
        /// True if any of these seven error flags is set; the boost UVLO and encoder flags are not
        /// part of this result.
        /// </summary>
        public override bool GetFault()
        {
            return (tshortErrorFlag || topenErrorFlag || tovrErrorFlag || externalDisableErrorFlag || motorShortErrorFlag || emergencyStopErrorFlag
                || configErrorFlag);
        }

        /// <summary>
        /// Reports whether a state worth showing is active; DeviceState uses it to pick the blue
        /// "Status:" text.
        /// </summary>
        public override bool GetState()
        {
            bool result;
            // With GlobalLimits 1, an active limit, bake or joystick counts; otherwise only bake
            // or joystick. Example: only the positive limit set and GlobalLimits 0 gives false.
            result = GlobalLimits == 1 ? limitPositiveStatusFlag || limitNegativeStatusFlag || bakeStatusFlag || jsconStatusFlag : bakeStatusFlag || jsconStatusFlag;

            return result;
        }

        /// <summary>
        /// Reads the response flags straight from the controller without the queue, then updates
        /// the error and status properties.
        /// </summary>
        public override void UpdateFlagsNoQueue()
        {
            // Skips the update while the controller has no response flags yet, leaving the
            // previous flags in place.
            if(Device.upsilonController.ResponseFlag != null)
            {
                ErrorsFlag(Device.upsilonController.ResponseFlag.Error);
                StatusFlag(Device.upsilonController.ResponseFlag.Status);
            }
        }

        /// <summary>
        /// Queued variant: speed and flags are read in one action, so both come from the same point
        /// in the queue.
        /// </summary>
        public override void QueueFlags()
        {
            smdService.Enqueue(() =>
            {
                ActualStepFrequency = Device.upsilonController.ActualStepFrequency.ToString();
                UpdateFlagsNoQueue();
            });
        }


        public override void RemoveDeviceThroughScript()
        {
            // Wraps this instance in a one-item collection because the store's RemoveDevice takes
            // a list of devices.
            ObservableCollection<DeviceBaseClassViewModel> devices = new ObservableCollection<DeviceBaseClassViewModel>
            {
                this
            };
            _ownedDeviceStore.RemoveDevice(devicesViewModel._projectModel, devices.ToList());
        }

        /// <summary>
        /// Passes a ToList copy of StepMotors, so the store gets a fixed list even if it changes
        /// StepMotors while removing.
        /// </summary>
        public override void RemoveAll()
        {
            _ownedDeviceStore.RemoveDevice(devicesViewModel._projectModel, devicesViewModel.StepMotors.ToList());
        }

        #endregion
    }
}
