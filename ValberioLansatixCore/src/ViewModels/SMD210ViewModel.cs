/*
 * Presents one SMD210 controller as a bindable device entry. It gives the device a default name,
 * polls its connection and position, and exposes state text, colours and motion flags to the UI.
 * The constructor wires the model, controller, a per-instance SmdService queue and the start/stop
 * commands. InitDevice then picks a free "SMD210_n" name and starts a five-second connection timer
 * whose ticks run ConnectionCheck. Controller reads are pushed through the service queue and land
 * in Position or AbsolutePosition. Several getters derive from shared state: StartEnabled and
 * TabControlEnabled both require DeviceConnected, and DeviceState formats Device.Status while also
 * setting TextColor.
 */
namespace Valberio.Lansatix.Core.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    using Valberio.Lansatix.Core.Commands;
    using Valberio.Lansatix.Core.Models;
    using Valberio.Lansatix.Core.Stores;
    using Valberio.Lansatix.Core.Services;

    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.ComponentModel;
    using SMD210API;


    public class SMD210ViewModel : DeviceBaseClassViewModel
    {
        /// <summary>
        /// The constructor sets this field and the public _ownedDeviceStore below to the same store
        /// instance.
        /// </summary>
        private readonly IOwnedDevicesStore _ownedDevicesStore;

        public IOwnedDevicesStore _ownedDeviceStore;
        private DeviceModel device;
        private bool isRunning;
        private bool startEnabled = true;
        private bool stopEnabled;
        private bool selected;
        private int nudgeSteps;
        private int _selectedOption = 0;
        private DeviceBaseClassViewModel.MovementType _movement;
        private DeviceBaseClassViewModel.Direction _velocity;

        // Properties ----------------------------------------------------------
        public override DevicesViewModel devicesViewModel { set; get; }
        /// <summary>
        /// Resets the shared NameIndex to 0 and, when SMD210 entries exist, counts it upward past
        /// every taken "SMD210_n" name until it finds a free one for a device that has no name yet.
        /// Example: with SMD210_0 and SMD210_1 listed (Count 2), the first inner pass raises the
        /// index to 2. The second outer pass then finds SMD210_2 free and assigns it.
        /// </summary>
        public override void InitDevice()
        {
            devicesViewModel.NameIndex = 0;

            if (devicesViewModel.SMD210s.Count > 0)
            {
                bool nameFound = false;
                for (int j = 0; j < devicesViewModel.SMD210s.Count && !nameFound; j++)
                {
                    // The inner pass only advances NameIndex on a taken name. A free name on a
                    // device whose Name is already set leaves the index unchanged.
                    for (int i = 0; i < devicesViewModel.SMD210s.Count; i++)
                    {
                        if (!devicesViewModel.SMD210s.Any(d => d.Device.Name == "SMD210_" + Convert.ToString(devicesViewModel.NameIndex)))
                        {
                            // Assigning DisplayName writes Device.Name, so once a name is given,
                            // the later null checks skip reassignment.
                            if (Device.Name == null)
                            {
                                DisplayName = "SMD210_" + Convert.ToString(devicesViewModel.NameIndex);
                                nameFound = true;
                                break;
                            }
                        }
                        else devicesViewModel.NameIndex++;
                    }
                }
                // Fallback for when the loops ended without assigning a name; it uses whatever
                // NameIndex they reached.
                if (Device.Name == null)
                {
                    DisplayName = "SMD210_" + Convert.ToString(devicesViewModel.NameIndex);
                }
            }
            else
            {
                // With no SMD210 entries listed, NameIndex is still 0, so the name becomes
                // SMD210_0.
                if (Device.Name == null)
                {
                    DisplayName = "SMD210_" + Convert.ToString(devicesViewModel.NameIndex);
                }
            }
            // A null resource gets a placeholder text so the tooltip built next has a value to
            // show.
            if (Resource == null) Resource = "ResourceName";
            Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status;
            // Widget polling stays off. Only the connection timer is started, with a five-second
            // interval.
            WidgetTimer.IsEnabled = false;
            ConnectionTimer.IsEnabled = false;
            ConnectionTimer.Interval = TimeSpan.FromSeconds(5);
            // Each call adds one more handler to each timer, so calling InitDevice again on the
            // same instance would run every tick handler twice.
            WidgetTimer.Tick += new EventHandler(WidgetTimerTick);
            StepsButtonTimer.Tick += new EventHandler(StepsTimerTick);
            ConnectionTimer.Tick += new EventHandler(ConnectionTimerTick);
            ConnectionTimer.Start();
        }
        private void ConnectionTimerTick(object sender, EventArgs e) => ConnectionCheck();
        /// <summary>
        /// Derives Device.Status and the status colour from the controller. It reports Ready only
        /// when the port is open, the position string is non-empty and the controller's
        /// _disconnected flag is false; otherwise it reports Disconnected. A "Test" connection
        /// string or any exception stops the timer. Every path ends by setting the parent's
        /// connect, disconnect and SMD210 flags and raising Tooltip, DeviceState and
        /// DeviceStateColor.
        /// </summary>
        public void ConnectionCheck()
        {
            if (Device.ConnectionString != "Test")
            {
                try
                {
                    if (Device.smd210Controller.PortIsOpen == true)
                    {
                        // The position read goes through the service queue. The check below tests
                        // Position as it stands once Enqueue has returned.
                        smdService.Enqueue(() => { Position = Device.smd210Controller.ActualPosition; });
                        if ((Position != null) && (Position != "") && (Device.smd210Controller._disconnected == false))
                        {
                            Device.Status = DeviceModel.State.Ready;
                            DeviceStateColor = "#5cb85c";
                        }
                        else
                        {
                            Device.Status = DeviceModel.State.Disconnected;
                            DeviceStateColor = "Gray";
                        }
                    }
                    else
                    {
                        Device.Status = DeviceModel.State.Disconnected;
                        DeviceStateColor = "Gray";
                    }
                    Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status; ;
                }
                catch (Exception) 
                { 
                    // An exception stops further polling until something starts the timer again.
                    ConnectionTimer.Stop();
                    Device.Status = DeviceModel.State.Disconnected;
                    // The field is written directly here. The DeviceStateColor notification raised
                    // at the end of the method brings bindings up to date.
                    deviceStateColor = "Gray";
                    Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status; ;
                }
            }
            else
            {
                // Test devices are not polled: the timer is stopped and the entry shows as
                // disconnected.
                ConnectionTimer.Stop();
                Device.Status = DeviceModel.State.Disconnected;
                deviceStateColor = "Gray";
            }
            devicesViewModel.DevicesNeedConnecting = true;
            devicesViewModel.DevicesNeedDisconnecting = true;
            devicesViewModel.SMD210Selected = true;
            OnPropertyChanged(nameof(Tooltip));
            // Raising DeviceState makes bindings re-read its getter, which also resets TextColor
            // for the new status.
            OnPropertyChanged(nameof(DeviceState));
            OnPropertyChanged(nameof(DeviceStateColor));
            ConnectionTimer.Interval = TimeSpan.FromSeconds(5);
        }

        /// <summary>
        /// Treats any parsable, nonzero ActualStepFrequency as a running motor and sets the
        /// start/stop flags to match. Example: "120" turns Start off and Stop on. "0" or the
        /// initial "-" falls through to the stopped state.
        /// </summary>
        private void StepsTimerTick(object sender, EventArgs e)
        {
            if (double.TryParse(ActualStepFrequency, out _))
            {
                if (double.Parse(ActualStepFrequency) != 0)
                {
                    StartEnabled = false;
                    StopEnabled = true;
                    IsRunning = true;

                    return;
                }
            }

            StartEnabled = true;
            StopEnabled = false;
            IsRunning = false;
        }

        /// <summary>
        /// Registers this entry in the parent's step motor list and its SMD210 list. It then queues
        /// one position read unless the device is a test device.
        /// </summary>
        public override void StartValues()
        {
            devicesViewModel.StepMotors.Add(this);
            devicesViewModel.SMD210s.Add(this);
            if (device.ConnectionString != "Test") WidgetGetValues();
        }

        private string motorTemperature;
        /// <summary>
        /// The setter takes a Celsius string and stores a display string. When TemperatureSetting
        /// is 0, the value is kept with a degree sign; otherwise it is converted to Fahrenheit with
        /// integer arithmetic. Example: "25" gives 25*9/5+32 = 77°F, while "21" gives 189/5 = 37,
        /// plus 32 = 69°F, dropping the fraction. In Fahrenheit mode, a non-integer value makes
        /// Int32.Parse throw.
        /// </summary>
        public override string MotorTemperature
        {
            get
            {
                return motorTemperature;
            }
            set
            {
                if (devicesViewModel.TemperatureSetting == 0)
                {
                    motorTemperature = value + Convert.ToChar(176) + "C";
                }
                else
                {
                    int temp = (Int32.Parse(value) * 9 / 5) + 32;
                    motorTemperature = Convert.ToString(temp) + Convert.ToChar(176) + "F";
                }
                OnPropertyChanged(nameof(MotorTemperature));
            }
        }
        /// <summary>
        /// Reads true only when both the stored flag and DeviceConnected are true; the setter
        /// stores the flag alone.
        /// </summary>
        public override bool StartEnabled
        {
            get
            {
                if (startEnabled)
                    if (DeviceConnected == true) return true; return false;
            }
            set
            {
                startEnabled = value;
                OnPropertyChanged("StartEnabled");
            }
        }
        public override bool StopEnabled
        {
            get
            {
                return stopEnabled;
            }
            set
            {
                stopEnabled = value;
                OnPropertyChanged("StopEnabled");
            }
        }
        private bool deviceConnected = true;
        /// <summary>
        /// A connection change also re-notifies TabControlEnabled and StartEnabled, because both
        /// getters read DeviceConnected.
        /// </summary>
        public override bool DeviceConnected
        {
            get { return deviceConnected; }
            set
            {
                deviceConnected = value;
                OnPropertyChanged(nameof(DeviceConnected));
                OnPropertyChanged(nameof(TabControlEnabled));
                OnPropertyChanged(nameof(StartEnabled));
            }
        }
        public override int NudgeSteps
        {
            get
            {
                return nudgeSteps;
            }
            set
            {
                nudgeSteps = value;
                OnPropertyChanged("NudgeSteps");
            }
        }

        public override bool Disconnect { get; set; }

        public override int SelectedOption
        {
            get
            {
                return _selectedOption;
            }
            set
            {
                _selectedOption = value;
                OnPropertyChanged("SelectedOption");
            }
        }

        private bool tabItemEnabled = true;
        public override bool TabItemEnabled
        {
            get
            {
                return tabItemEnabled;
            }
            set
            {
                tabItemEnabled = value;
                OnPropertyChanged("TabItemEnabled");
            }
        }

        private bool tabControlEnabled = true;
        /// <summary>
        /// Uses the same gating as StartEnabled: the stored flag combined with DeviceConnected.
        /// </summary>
        public override bool TabControlEnabled
        {
            get
            {
                if (tabControlEnabled)
                    if (DeviceConnected == true) return true; return false;
            }
            set
            {
                tabControlEnabled = value;
                OnPropertyChanged("TabControlEnabled");
            }
        }

        public override MovementType Movement
        {
            get { return _movement; }
            set
            {
                _movement = value;
                OnPropertyChanged("Movement");
            }
        }
        public override Direction Velocity
        {
            get { return _velocity; }
            set
            {
                _velocity = value;
                OnPropertyChanged("Velocity");
            }
        }
        /// <summary>
        /// Built from the serial number, so each device's movement option group gets its own name.
        /// </summary>
        public override string GroupNameMovement
        {
            get
            {
                return Device.Metadata.Serial + "1";
            }
        }
        private void WidgetTimerTick(object sender, EventArgs e) => WidgetGetValues();
        /// <summary>
        /// Queues a controller position read whose result is written to AbsolutePosition.
        /// </summary>
        public override void WidgetGetValues()
        {
            smdService.Enqueue(() => { AbsolutePosition = Device.smd210Controller.ActualPosition; });
        }

        /// <summary>
        /// Backed directly by Device.Name, so the naming in InitDevice and its null checks see the
        /// same value.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return Device.Name;
            }
            set
            {
                Device.Name = value;
                OnPropertyChanged("DisplayName");
            }
        }
        public override int Order { get; set; }
        public override DeviceModel Device
        {
            get
            {
                return this.device;
            }

            set
            {
                this.device = value;
                OnPropertyChanged("Device");
            }
        }

        /// <summary>
        /// Binds the model, creating an SMD210 controller only when the model has none, and gives
        /// each view model its own SmdService queue. The initial status is Ready with "#5cb85c"
        /// when the controller type is SMD210, and Disconnected with gray otherwise.
        /// ConnectionCheck later replaces this status.
        /// </summary>
        public SMD210ViewModel(DeviceModel model, DevicesViewModel devicesViewModel, IOwnedDevicesStore ownedDevicesStore, CandidatesViewModel.ControllerType controllerType)
        {
            this.DeviceType = controllerType;
            this.Device = model;
            if (this.Device.smd210Controller == null)
            {
                this.Device.smd210Controller = new SMD210();
            }
            this.smdService = new SmdService();
            // Both store fields receive the same instance.
            this._ownedDeviceStore = this._ownedDevicesStore = ownedDevicesStore;
            this.devicesViewModel = devicesViewModel;
            //---Start values for status---
            if (controllerType == CandidatesViewModel.ControllerType.SMD210)
            { 
                this.Device.Status = DeviceModel.State.Ready;
                this.DeviceStateColor = "#5cb85c";
            }
            else
            {
                this.Device.Status = DeviceModel.State.Disconnected;
                this.DeviceStateColor = "Gray";
            }
            // The start and stop commands receive this instance and the parent view model.
            StartMotionSingle = new StartMotionSingleCommand(this, devicesViewModel);
            StopMotionSingle = new StopMotionSingleCommand(this, devicesViewModel);
        }

        private readonly int actualHeight;
        readonly int actualWidth;

        public override int ActualHeight
        {
            get
            {
                return actualHeight;
            }
        }
        public override int ActualWidth
        {
            get
            {
                return actualWidth;
            }
        }
        public override bool IsRunning
        {
            get
            {
                return isRunning;
            }
            set
            {
                isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        public override bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
                OnPropertyChanged("Selected");
            }
        }
        public override string Resource
        {
            get
            {
                return Device.Resource;
            }
            set
            {
                Device.Resource = value;
                OnPropertyChanged("Resource");
            }
        }
        private string tooltip;
        public override string Tooltip
        {
            get
            {
                return tooltip;
            }
            set 
            { 
                tooltip = value; 
                OnPropertyChanged(nameof(Tooltip));
            }
        }
        private string textColor = "Gray";
        public override string TextColor
        {
            get
            {
                return textColor;
            }
            set 
            { 
                textColor = value; 
                OnPropertyChanged(nameof(TextColor));
            }
        }
        private string deviceStateColor = "Gray";
        public override string DeviceStateColor
        {
            get
            {
                return deviceStateColor;
            }
            set 
            { 
                deviceStateColor = value; 
                OnPropertyChanged("DeviceStateColor");
            }
        }
        /// <summary>
        /// The "-" placeholder does not parse as a number, so StepsTimerTick treats a frequency
        /// that has not been read as stopped.
        /// </summary>
        private string _actualStepFrequency = "-";
        public override string ActualStepFrequency
        {
            get
            {
                return _actualStepFrequency;
            }
            set { 
                _actualStepFrequency = value; 
                OnPropertyChanged("ActualStepFrequency");
            }
        }
        private string _absolutePosition = "-";
        /// <summary>
        /// Values containing "B" are dropped: the previous position is kept and no change
        /// notification is raised.
        /// </summary>
        public override string AbsolutePosition
        {
            get
            {
                return _absolutePosition;
            }
            set 
            {
                if(!value.Contains("B"))
                {
                    _absolutePosition = value;
                    OnPropertyChanged("AbsolutePosition");
                }
            }
        }
        private string position;
        /// <summary>
        /// Holds the latest read made by ConnectionCheck; a null or empty value makes that check
        /// report Disconnected.
        /// </summary>
        public string Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                OnPropertyChanged("Position");
            }
        }

        private string _relativePosition = "-";
        public override string RelativePosition
        {
            get
            {
                return _relativePosition;
            }
            set { _relativePosition = value; OnPropertyChanged("RelativePosition"); }
        }
        /// <summary>
        /// Maps Device.Status to display text and sets TextColor as a side effect: gray for
        /// Disconnected, "#0078D7" for Ready and Fault. Any other status reads as "Ready" and
        /// leaves TextColor as it was.
        /// </summary>
        public override string DeviceState
        {
            get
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
                        return "Fault";
                    default:
                        return "Ready";
                }
            }
        }
    }
}
