/*
 * Mirrors one SMD3 stepper controller as a bindable view model, and every device read and write
 * goes through smdService.Enqueue. InitDevice starts three timers. The half-second connection
 * timer reconnects the device or marks it faulted, ready or disconnected. The 50 ms widget timer
 * refreshes speed and positions, and the 100 ms steps timer turns the speed text into Start/Stop
 * button state. GetDeviceProperties reads every setting back while firstTime is true, so setters
 * don't echo those values to the device until StepInterpolation, read last, clears the flag.
 * ErrorsFlag and StatusFlag turn response bits into flag properties and the fault and state texts
 * that DeviceState shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using System.Windows.Threading;
using System.Windows;
using Valberio.Lansatix.Core.Services;
using SMD3API;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Commands;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Valberio.Lansatix.Core.Commands.Devices;

namespace Valberio.Lansatix.Core.ViewModels
{
    /// <summary>
    /// Overrides the members of DeviceBaseClassViewModel. smdService, the timers, the command
    /// properties and DeviceType are assigned here but not declared here, so they come from the
    /// base class.
    /// </summary>
    public class SMD3ViewModel : DeviceBaseClassViewModel
    {
        #region vars
        /// <summary>
        /// RemoveDeviceCommand receives this store, and RemoveDeviceThroughScript and RemoveAll use
        /// it directly to drop devices from the project.
        /// </summary>
        public IOwnedDevicesStore _ownedDeviceStore;
        DeviceModel device;
        /// <summary>
        /// identifying backs IdentifyFunctionEnabled. isRunning backs IsRunning, which
        /// StepsTimerTick sets from the displayed speed rather than from a device read.
        /// </summary>
        bool identifying = false, isRunning;
        bool selected;
        string tooltip;
        /// <summary>
        /// Fixed widget size. ActualHeight and ActualWidth only expose these two values, and
        /// nothing in this class changes them.
        /// </summary>
        int actualHeight = 314;
        int actualWidth = 400;
        DeviceBaseClassViewModel.MovementType _movement;
        DeviceBaseClassViewModel.Direction _velocity;
        /// <summary>
        /// Captured once in the constructor so SmdService_deviceDesync can show its message through
        /// the application's UI dispatcher.
        /// </summary>
        readonly Dispatcher uiDispatcher;
        bool startEnabled = true;
        bool stopEnabled = false;
        bool deviceConnected = false;
        int nudgeSteps;
        int _selectedOption;
        /// <summary>
        /// The speed and position texts start as "-" until the first queued read replaces them.
        /// StepsTimerTick cannot parse "-", so until then it treats the motor as stopped.
        /// </summary>
        string _absolutePosition = "-";
        string deviceStateColor = "Gray";
        string _actualStepFrequency = "-";
        string _relativePosition = "-";
        bool tabItemEnabled = true;
        bool tabControlEnabled = true;
        int _newAbsoluteSteps;
        int _newRelativeSteps;
        /// <summary>
        /// Set when the controller desynchronised or a connection tick threw. The next
        /// ConnectionTimerTick that finds the port open calls ReconnectMissingValues, which clears
        /// it and re-reads every setting.
        /// </summary>
        bool missing = false;
        /// <summary>
        /// fault and state hold the text of the last matching bit seen by ErrorsFlag and
        /// StatusFlag. DeviceState appends them after "Fault: " or "Status: ".
        /// </summary>
        string fault = "";
        string state = "";
        string temperature;
        double firmwareVersion;
        /// <summary>
        /// True while the reads queued by GetDeviceProperties flow back through the setters. Each
        /// device-backed setter skips its queued write while this is true, and the
        /// StepInterpolation setter clears it.
        /// </summary>
        bool firstTime = true;
        /// <summary>
        /// Defaults shown until GetDeviceProperties reads the real mode and resolution from the
        /// controller.
        /// </summary>
        SMD3API.Mode deviceMode = SMD3API.Mode.Remote;
        SMD3API.Jsmode deviceJoyStickMode;
        bool joystickAutoSelect;
        bool useExternal;
        SMD3API.Res microStepResolution = SMD3API.Res.MicroStep_8;
        double runCurrent;
        double holdCurrent;
        double accelerationCurrent;
        double currentReductionDelay;
        double powerDownDelay;
        double accelerationTime;
        double decelerationTime;
        double startFrequency;
        double acceleration;
        double stepFrequency;
        double deceleration;
        double stopFrequency;
        double waitTime;
        double fullStepTransition;
        double fullToMicroTransition;
        double microToFullTransition;
        SMD3API.Freewheel freewheel;
        bool globalLimits;
        bool limitPositiveEnable;
        SMD3API.Polarity limitPositivePolarity;
        /// <summary>
        /// Initial texts only. The LimitPositive and LimitNegative getters rebuild their text from
        /// the enable flag, polarity and tag, and never return these fields.
        /// </summary>
        string limitPositive = "True, Active High, Positive";
        /// <summary>
        /// The tags appear in the LimitPositive and LimitNegative texts and in the state text that
        /// StatusFlag builds, for example "Limit Positive Enabled".
        /// </summary>
        string positiveTag = "Positive";
        bool limitNegativeEnable;
        SMD3API.Polarity limitNegativePolarity;
        string limitNegative = "True, Active High, Negative";
        string negativeTag = "Negative";
        SMD3API.StopMode limitStopMode;
        int bakeTemp;
        SMD3API.Tsel temperatureSensor;
        SMD3API.Edge stepEdge;
        SMD3API.Interp stepInterpolation;
        string textColor = "Gray";
        /// <summary>
        /// The error flags mirror ResponseFlags.Errors bits and the status flags mirror
        /// ResponseFlags.States bits. ErrorsFlag and StatusFlag rewrite every one of them on each
        /// call.
        /// </summary>
        bool tshortErrorFlag;
        bool topenErrorFlag;
        bool tovrErrorFlag;
        bool externalDisableErrorFlag;
        bool motorShortErrorFlag;
        bool emergencyStopErrorFlag;
        bool configErrorFlag;
        bool jsconStatusFlag;
        bool limitPositiveStatusFlag;
        bool limitNegativeStatusFlag;
        bool extenStatusFlag;
        bool identStatusFlag;
        bool standbyStatusFlag;
        bool bakeStatusFlag;
        bool atSpeedStatusFlag;
        public bool UIrequest = true;
        /// <summary>
        /// Gate for WidgetTimerTick, so that at most one batch of widget reads from that timer
        /// waits in the service queue at a time.
        /// </summary>
        bool AllowedToGetMoreWidgetValues = true;
        #endregion
        /// <summary>
        /// Builds the view model for one controller. It takes the DevicePropertiesViewModel from
        /// the workspaces (LINQ First throws InvalidOperationException if there is none), creates
        /// its own SmdService, wires the commands and subscribes to desync reports. Timers are
        /// configured and started later by InitDevice, not here.
        /// </summary>
        public SMD3ViewModel(DeviceModel model, DevicesViewModel devicesViewModel, IOwnedDevicesStore ownedDevicesStore, WorkspacesViewModel workspaces, CandidatesViewModel.ControllerType controllerType)
        {
            DeviceType = controllerType;
            DevicePropertiesViewModel = workspaces.Workspaces.OfType<DevicePropertiesViewModel>().First();
            Device = model;
            Disconnect = false;
            // A new SmdService per instance, so actions queued for different controllers go
            // through different services.
            smdService = new SmdService();
            this.devicesViewModel = devicesViewModel;
            // Writes onto the shared DevicesViewModel, which the StepFrequency setter later uses
            // to find the ScriptingViewModel.
            this.devicesViewModel._workspacesViewModel = workspaces;
            this._ownedDeviceStore = ownedDevicesStore;

            // commands
            StartMotionSingle = new StartMotionSingleCommand(this, this.devicesViewModel);
            // The commands ending in Single, the nudge commands and the counter resets receive
            // this view model. The others receive the shared SelectedStepMotors collection, so
            // they work with whatever that collection holds when they run.
            StartMotion = new StartMotionCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
            StopMotion = new StopMotionCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
            StopMotionSingle = new StopMotionSingleCommand(this, this.devicesViewModel);
            RemoveDevice = new RemoveDeviceCommand(_ownedDeviceStore, this.devicesViewModel.SelectedStepMotors, this.devicesViewModel._projectModel, this.devicesViewModel);
            NudgeLeftCommand = new NudgeLeftCommand(this, this.devicesViewModel);
            NudgeRightCommand = new NudgeRightCommand(this, this.devicesViewModel);
            ClearFaultsCommand = new ClearFaultsCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
            ConnectCommand = new ConnectCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
            DisconnectCommand = new DisconnectCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
            IdentifyCommand = new IdentifyCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
            IdentifySingleCommand = new IdentifySingleCommand(this, this.devicesViewModel);
            IdentifySideBarCommand = new IdentifySideBarCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
            ResetAbsoluteCounter = new ResetAbsoluteCounterCommand(this);
            ResetRelativeCounter = new ResetRelativeCounterCommand(this);

            // Application.Current.Dispatcher is the application's UI dispatcher, whichever thread
            // runs this constructor.
            uiDispatcher = Application.Current.Dispatcher;
            // When the service reports the device out of sync, the handler warns the user and
            // marks the device missing, so the connection timer reloads it.
            smdService.DeviceComsDesynchronized += SmdService_deviceDesync;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the message box call on the UI dispatcher and blocks the raising
        /// thread until that delegate returns. Only then is missing set. The Action argument is not
        /// used.
        /// </summary>
        void SmdService_deviceDesync(Action a)
        {
            this.uiDispatcher.Invoke(new Action(() =>
            {
                Valberio.Lansatix.Core.Controls.Mk_MessageBox.Show(Controls.Mk_MessageBox.CannedMessages.FailedToAssignPropertyToDeviceAfterRetriesNowResyncing);
            }));
            missing = true;
        }


        /// <summary>
        /// Taken from the workspaces in the constructor. The view model does not create it.
        /// </summary>
        public override DevicePropertiesViewModel DevicePropertiesViewModel { get; set; }
        public override DevicesViewModel devicesViewModel { get; set; }

        public override int Order { get; set; }

        #region Flags

        // SystemResponse
        public override ResponseFlags.Errors errorFlags { get; set; }
        /// <summary>
        /// Stores the raw bits, then sets each error flag from its bit. Each matching bit
        /// overwrites fault, so the last one checked wins. With Tshort and MotorShort both set,
        /// fault ends as "Motor Shorted". With no bits set every flag goes false, and fault keeps
        /// its previous text, which DeviceState shows only while the status is Fault.
        /// </summary>
        public override void ErrorsFlag(ResponseFlags.Errors errors)
        {
            this.errorFlags = errors;
            // Each check masks out one bit and compares the result with that bit, so other bits
            // set alongside it don't change the outcome.
            if ((errors & ResponseFlags.Errors.Tshort) == ResponseFlags.Errors.Tshort)
            {
                fault = "Temperature Sensor Shorted";
                TshortErrorFlag = true;
            }
            else
                TshortErrorFlag = false;
            if ((errors & ResponseFlags.Errors.Topen) == ResponseFlags.Errors.Topen)
            {
                fault = "Temperature Sensor Open";
                TopenErrorFlag = true;
            }
            else
                TopenErrorFlag = false;
            if ((errors & ResponseFlags.Errors.Tovr) == ResponseFlags.Errors.Tovr)
            {
                fault = "Motor Over Temperature";
                TovrErrorFlag = true;
            }
            else
                TovrErrorFlag = false;
            if ((errors & ResponseFlags.Errors.MotorShort) == ResponseFlags.Errors.MotorShort)
            {
                fault = "Motor Shorted";
                MotorShortErrorFlag = true;
            }
            else
                MotorShortErrorFlag = false;
            if ((errors & ResponseFlags.Errors.ExternalDisable) == ResponseFlags.Errors.ExternalDisable)
            {
                fault = "Use External Disabled";
                ExternalDisableErrorFlag = true;
            }
            else
                ExternalDisableErrorFlag = false;
            if ((errors & ResponseFlags.Errors.EmergencyStop) == ResponseFlags.Errors.EmergencyStop)
            {
                fault = "Emergency Stop";
                EmergencyStopErrorFlag = true;
            }
            else
                EmergencyStopErrorFlag = false;
            if ((errors & ResponseFlags.Errors.ConfigError) == ResponseFlags.Errors.ConfigError)
            {
                fault = "Configuration Error";
                ConfigErrorFlag = true;
            }
            else
                ConfigErrorFlag = false;
        }

        /// <summary>
        /// True when any of the seven error flags is set. It reads the values ErrorsFlag last
        /// wrote, not the device.
        /// </summary>
        public override bool GetFault()
        {
            bool isFault = this.TshortErrorFlag ||
                 this.TopenErrorFlag ||
                 this.TovrErrorFlag ||
                 this.ExternalDisableErrorFlag ||
                 this.MotorShortErrorFlag ||
                 this.EmergencyStopErrorFlag ||
                 this.ConfigErrorFlag;
            return isFault;
        }
        public override ResponseFlags.States statusFlag { get; set; }
        /// <summary>
        /// Stores the raw bits and rewrites every status flag. Jscon, LimitNegative, LimitPositive
        /// and Bake overwrite state in that order, so Bake wins when several are set. Exten, Ident,
        /// Standby and AtSpeed set their flags without touching state. With no relevant bit set,
        /// state keeps its old text.
        /// </summary>
        public override void StatusFlag(ResponseFlags.States states)
        {
            this.statusFlag = states;
            if ((states & ResponseFlags.States.Jscon) == ResponseFlags.States.Jscon)
            {
                state = "Joystick Connected";
                JsconStatusFlag = true;
            }
            else
                JsconStatusFlag = false;
            // A limit counts only when the device reports the bit and both the per-side enable and
            // GlobalLimits are true. Otherwise the flag is cleared, even if the bit is set.
            if ((states & ResponseFlags.States.LimitNegative) == ResponseFlags.States.LimitNegative &&
                this.LimitNegativeEnable == true &&
                this.GlobalLimits == true)
            {
                state = "Limit " + this.NegativeTag + " Enabled";
                LimitNegativeStatusFlag = true;
            }
            else
                LimitNegativeStatusFlag = false;
            if ((states & ResponseFlags.States.LimitPositive) == ResponseFlags.States.LimitPositive &&
                this.LimitPositiveEnable == true &&
                this.GlobalLimits == true)
            {
                state = "Limit " + this.PositiveTag + " Enabled";
                LimitPositiveStatusFlag = true;
            }
            else
                LimitPositiveStatusFlag = false;
            if ((states & ResponseFlags.States.Exten) == ResponseFlags.States.Exten)
            {
                ExtenStatusFlag = true;
            }
            else
                ExtenStatusFlag = false;
            if ((states & ResponseFlags.States.Ident) == ResponseFlags.States.Ident)
            {
                IdentStatusFlag = true;
            }
            else
                IdentStatusFlag = false;
            if ((states & ResponseFlags.States.Standby) == ResponseFlags.States.Standby)
            {
                StandbyStatusFlag = true;
            }
            else
                StandbyStatusFlag = false;
            // Bake is checked after both limits, so while baking, state reads "Baking" even when a
            // limit is also active.
            if ((states & ResponseFlags.States.Bake) == ResponseFlags.States.Bake)
            {
                state = "Baking";
                BakeStatusFlag = true;
            }
            else
                BakeStatusFlag = false;
            // HasFlag gives the same result as the mask comparison used for the other bits.
            if ((states).HasFlag(ResponseFlags.States.AtSpeed))
            {
                AtSpeedStatusFlag = true;
            }
            else
                AtSpeedStatusFlag = false;
        }

        /// <summary>
        /// Decides whether DeviceState shows a "Status: " text. With GlobalLimits off the limit
        /// flags are left out, so only Bake or a connected joystick count.
        /// </summary>
        public override bool GetState()
        {
            bool IsState;
            if (this.GlobalLimits == true)
            {
                IsState = this.limitPositiveStatusFlag ||
                      this.limitNegativeStatusFlag ||
                      this.BakeStatusFlag ||
                      this.JsconStatusFlag;
            }
            else
                IsState = this.BakeStatusFlag || this.JsconStatusFlag;
            return IsState;
        }

        /// <summary>
        /// Copies the controller's current ResponseFlag into the flag properties without queueing
        /// any command, and does nothing while ResponseFlag is null. It reflects whatever the last
        /// exchange left there, so it can lag behind the device.
        /// </summary>
        public override void UpdateFlagsNoQueue()
        {
            if (Device.smdController.ResponseFlag != null)
            {
                ErrorsFlag(Device.smdController.ResponseFlag.Error);
                StatusFlag(Device.smdController.ResponseFlag.Status);
            }
        }

        /// <summary>
        /// The value read is thrown away. The read is queued only so that the flag copy follows a
        /// fresh exchange, in queue order with the other device commands.
        /// </summary>
        public override void QueueFlags()
        {
            smdService.Enqueue(() =>
            {
                // get a random smd command to update the flags
                string dummy = Device.smdController.ActualStepFrequency.ToString();
                UpdateFlagsNoQueue();
            });
        }


        #endregion

        #region Device Properties

        /// <summary>
        /// The model that holds Name, Resource, Status, Metadata and the smdController that every
        /// queued action talks to.
        /// </summary>
        public override DeviceModel Device
        {
            get { return device; }
            set
            {
                device = value;
                OnPropertyChanged("Device");
            }
        }

        /// <summary>
        /// Read-only, backed by the fixed field values.
        /// </summary>
        public override int ActualHeight
        {
            get { return actualHeight; }
        }

        public override int ActualWidth
        {
            get { return actualWidth; }
        }

        /// <summary>
        /// Set by StepsTimerTick on every 100 ms tick, so a value assigned elsewhere lasts only
        /// until the next tick.
        /// </summary>
        public override bool IsRunning
        {
            get { return this.isRunning; }
            set
            {
                this.isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        public override bool Selected
        {
            get { return this.selected; }
            set
            {
                selected = value;
                OnPropertyChanged("Selected");
            }
        }

        public override bool IdentifyFunctionEnabled
        {
            get { return identifying; }
            set
            {
                identifying = value;
                OnPropertyChanged("IdentifyFunctionEnabled");
            }
        }

        /// <summary>
        /// Reads and writes the model's field directly, so Device must be set before this is used.
        /// InitDevice fills a placeholder through it when the model has none.
        /// </summary>
        public override string Resource
        {
            get { return device.Resource; }
            set
            {
                device.Resource = value;
                OnPropertyChanged("Resource");
            }
        }

        /// <summary>
        /// Rebuilt from resource, serial and status by InitDevice and on every connection tick.
        /// </summary>
        public override string Tooltip
        {
            get { return tooltip; }
            set { tooltip = value; OnPropertyChanged("Tooltip"); }
        }


        /// <summary>
        /// The DeviceState getter also writes this each time it runs.
        /// </summary>
        public override string TextColor
        {
            get
            {

                return textColor;
            }
            set { textColor = value; OnPropertyChanged("TextColor"); }
        }

        /// <summary>
        /// ConnectionTimerTick writes the backing field directly and raises this name itself. The
        /// DeviceState getter writes through the property.
        /// </summary>
        public override string DeviceStateColor
        {
            get { return deviceStateColor; }
            set { deviceStateColor = value; OnPropertyChanged("DeviceStateColor"); }
        }

        /// <summary>
        /// Text form of the controller's speed. StepsTimerTick parses it back to decide whether the
        /// motor is running.
        /// </summary>
        public override string ActualStepFrequency
        {
            get { return _actualStepFrequency; }
            set
            {
                _actualStepFrequency = value;
                OnPropertyChanged("ActualStepFrequency");
            }
        }

        public override string AbsolutePosition
        {
            get { return _absolutePosition; }
            set
            {
                _absolutePosition = value;
                OnPropertyChanged("AbsolutePosition");
            }
        }

        public override string RelativePosition
        {
            get { return _relativePosition; }
            set
            {
                _relativePosition = value;
                OnPropertyChanged("RelativePosition");
            }
        }

        /// <summary>
        /// Names an unnamed device, fills a placeholder Resource, builds the tooltip, then
        /// configures and starts the three timers. Each call adds the tick handlers again, so the
        /// method is meant to run once per instance.
        /// </summary>
        public override void InitDevice()
        {
            // NameIndex lives on the shared DevicesViewModel and restarts at 0, so every search
            // begins from Device_0.
            devicesViewModel.NameIndex = 0;
            if (devicesViewModel.StepMotors.Count > 0)
            {
                bool nameAssigned = false;
                // Each inner pass moves NameIndex past names already taken, and once a free index
                // turns up while Device.Name is null, the device takes it. Example: with motors
                // named Device_0 and Device_1, the first pass pushes the index to 2, and in the
                // second pass Device_2 is free and becomes the name. A device that already has a
                // name only advances NameIndex.
                for (int i = 0; i < devicesViewModel.StepMotors.Count && !nameAssigned; i++)
                {
                    for (int j = 0; j < devicesViewModel.StepMotors.Count; j++)
                    {
                        if (devicesViewModel.StepMotors.Any(d => d.Device.Name == "Device_" + devicesViewModel.NameIndex.ToString()))
                        {
                            devicesViewModel.NameIndex++;
                        }
                        else if (Device.Name == null)
                        {
                            // The DisplayName setter writes Device.Name, so the null check after
                            // the loops sees the new name and skips the fallback.
                            DisplayName = "Device_" + devicesViewModel.NameIndex.ToString();
                            nameAssigned = true;
                            break;
                        }
                    }
                }
                // Fallback when every index the loops checked was taken. The name then uses the
                // value NameIndex stopped at.
                if (Device.Name == null)
                {
                    DisplayName = "Device_" + devicesViewModel.NameIndex.ToString();
                }
            }
            else
            {
                // With no motors registered, an unnamed device becomes Device_0.
                if (Device.Name == null)
                {
                    DisplayName = "Device_" + devicesViewModel.NameIndex.ToString();
                }
            }

            // Placeholder text used when the model has no Resource.
            if (Resource == null)
            {
                Resource = "ResourceName";
            }

            Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status.ToString();

            // Timers are disabled and given their intervals before handlers are attached and
            // started: connection every 0.5 s, widget readings every 50 ms, button state every 100
            // ms.
            WidgetTimer.IsEnabled = false;
            ConnectionTimer.IsEnabled = false;
            WidgetTimer.Interval = TimeSpan.FromMilliseconds(50);
            ConnectionTimer.Interval = TimeSpan.FromSeconds(0.5);
            StepsButtonTimer.Interval = TimeSpan.FromMilliseconds(100);
            WidgetTimer.Tick += WidgetTimerTick;
            StepsButtonTimer.Tick += StepsTimerTick;
            ConnectionTimer.Tick += ConnectionTimerTick;
            ConnectionTimer.Start();
            StepsButtonTimer.Start();
            WidgetTimer.Start();

        }

        /// <summary>
        /// Derives Start/Stop and IsRunning from the displayed speed text, not from a device read.
        /// "0" means stopped, "250" means running, and text that doesn't parse, such as the initial
        /// "-", counts as stopped.
        /// </summary>
        private void StepsTimerTick(object sender, EventArgs e)
        {
            if (double.TryParse(ActualStepFrequency, out var actualStep))
            {
                if (actualStep == 0)
                {
                    StartEnabled = true;
                    StopEnabled = false;
                    IsRunning = false;
                }
                else
                {
                    StartEnabled = false;
                    StopEnabled = true;
                    IsRunning = true;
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
        /// Registers this view model in the shared StepMotors and SMD3s lists. For a real
        /// connection it then queues the widget reads and the full settings read. A "Test"
        /// connection string skips all device traffic.
        /// </summary>
        public override void StartValues()
        {
            this.devicesViewModel.StepMotors.Add(this);
            this.devicesViewModel.SMD3s.Add(this);
            if(device.ConnectionString != "Test")
            {
                WidgetGetValues();
                GetDeviceProperties();
            }
        }

        /// <summary>
        /// Queues one read per setting and returns true straight away, before any read has run.
        /// Each read lands in a property setter. firstTime is set first, so those setters don't
        /// queue the values straight back to the device. StepInterpolation must stay the last read
        /// because its setter clears firstTime, and a read queued after it would be written back.
        /// </summary>
        public override bool GetDeviceProperties()
        {

            firstTime = true;

            // Assigning Device.Name to itself only raises DisplayName so bindings refresh.
            DisplayName = Device.Name;

            smdService.Enqueue(new Action(() =>
            {
                ActualStepFrequency = Device.smdController.ActualStepFrequency.ToString();
            }));
            smdService.Enqueue(new Action(() =>
            {
                // The position is cast to int before formatting, so the text is a whole step
                // count.
                AbsolutePosition = ((int)Device.smdController.ActualPosition).ToString();
            }));
            smdService.Enqueue(new Action(() =>
            {
                RelativePosition = ((int)Device.smdController.RelativePosition).ToString();
            }));
            smdService.Enqueue(new Action(() =>
            {
                // Only a read. The IdentifyFunctionEnabled setter queues nothing to the device.
                IdentifyFunctionEnabled = Device.smdController.Identify;
            }));
            smdService.Enqueue(new Action(() =>
            {
                FirmwareVersion = Device.smdController.FirmwareVersion;
            }));
            smdService.Enqueue(new Action(() =>
            {
                // The Smd3Mode setter queues no write here because firstTime is still true.
                Smd3Mode = Device.smdController.Mode;
            }));
            smdService.Enqueue(new Action(() =>
            {
                DeviceJoyStickMode = Device.smdController.JoyStickMode;
            }));
            smdService.Enqueue(new Action(() =>
            {
                JoystickEnable = Device.smdController.JoyStickAutoSelect;
            }));
            smdService.Enqueue(new Action(() =>
            {
                UseExternal = Device.smdController.UseExternalEnable;
            }));
            smdService.Enqueue(new Action(() =>
            {
                RunCurrent = Device.smdController.RunCurrent;
            }));
            smdService.Enqueue(new Action(() =>
            {
                HoldCurrent = Device.smdController.HoldCurrent;
            }));
            smdService.Enqueue(new Action(() =>
            {
                AccelerationCurrent = Device.smdController.AccelerationCurrent;
            }));
            smdService.Enqueue(new Action(() =>
            {
                CurrentReductionDelay = Device.smdController.CurrentReductionDelay;
            }));
            smdService.Enqueue(new Action(() =>
            {
                PowerDownDelay = Device.smdController.PowerdownDelay;
            }));
            smdService.Enqueue(new Action(() =>
            {
                Freewheel = Device.smdController.Freewheel;
            }));
            smdService.Enqueue(new Action(() =>
            {
                TemperatureSensor = Device.smdController.SensorSelect;
            }));
            smdService.Enqueue(new Action(() =>
            {
                // Ramp settings come from the .Real member of each value object. AccelerationTime
                // and DecelerationTime are not read back, so they keep their last local values.
                StartFrequency = Device.smdController.StartFrequencyValues.Real;
            }));
            smdService.Enqueue(new Action(() =>
            {
                Acceleration = Device.smdController.AccelerationValues.Real;
            }));
            smdService.Enqueue(new Action(() =>
            {
                // The StepFrequency setter has the extra motion branch, but firstTime being true
                // skips all of it during this read.
                StepFrequency = Device.smdController.StepFrequencyValues.Real;
            }));
            smdService.Enqueue(new Action(() =>
            {
                Deceleration = Device.smdController.DecelerationValues.Real;
            }));
            smdService.Enqueue(new Action(() =>
            {
                StopFrequency = Device.smdController.StopFrequencyValues.Real;
            }));
            smdService.Enqueue(new Action(() =>
            {
                WaitTime = Device.smdController.ZerowaitTime;
            }));
            smdService.Enqueue(new Action(() =>
            {
                // The device's MicrostepTransition feeds FullStepTransition. FullToMicroTransition
                // and MicroToFullTransition are never read from or written to the device in this
                // class.
                FullStepTransition = Device.smdController.MicrostepTransitionValues.Real;
            }));
            smdService.Enqueue(new Action(() =>
            {
                MicroStepResolution = Device.smdController.Resolution;
            }));
            smdService.Enqueue(new Action(() =>
            {
                // GlobalLimits and the per-side enables read here decide how StatusFlag and
                // GetState treat limit bits from then on.
                GlobalLimits = Device.smdController.LimitsEnable;
            }));
            smdService.Enqueue(new Action(() =>
            {
                LimitPositiveEnable = Device.smdController.LimitPositiveEnable;
            }));
            smdService.Enqueue(new Action(() =>
            {
                LimitPositivePolarity = Device.smdController.LimitPositivePolarity;
            }));
            smdService.Enqueue(new Action(() =>
            {
                LimitNegativeEnable = Device.smdController.LimitNegativeEnable;
            }));
            smdService.Enqueue(new Action(() =>
            {
                LimitNegativePolarity = Device.smdController.LimitNegativePolarity;
            }));
            smdService.Enqueue(new Action(() =>
            {
                LimitStopMode = Device.smdController.LimitsStopMode;
            }));
            smdService.Enqueue(new Action(() =>
            {
                BakeTemp = Device.smdController.BakeTemperature;
            }));
            smdService.Enqueue(new Action(() =>
            {
                StepEdge = Device.smdController.StepEdge;
            }));
            smdService.Enqueue(new Action(() =>
            {
                // The last queued read. Its setter ends the firstTime window, and the properties
                // view is flagged for refresh only after every earlier read has been applied,
                // given the service runs actions in order.
                StepInterpolation = Device.smdController.StepInterpolation;
                devicesViewModel.DevicePropertiesViewNeedsRefresh = true;
            }));

            // Raised at once, before any of the queued reads run.
            OnPropertyChanged("Resource");

            return true;
        }

        /// <summary>
        /// Queues the three readings the widget shows, then copies the response flags directly.
        /// That copy is not queued, so it does not wait for these reads and reflects the previous
        /// exchange.
        /// </summary>
        public override void WidgetGetValues()
        {
            smdService.Enqueue(new Action(() =>
            {
                ActualStepFrequency = Device.smdController.ActualStepFrequency.ToString();
            }));
            smdService.Enqueue(new Action(() =>
            {
                AbsolutePosition = ((int)Device.smdController.ActualPosition).ToString();

            }));
            smdService.Enqueue(new Action(() =>
            {
                RelativePosition = ((int)Device.smdController.RelativePosition).ToString();
            }));
            UpdateFlagsNoQueue();
        }
        /// <summary>
        /// Clears missing first so the next connection tick doesn't start another reload. It then
        /// re-queues every setting read, reports the reconnection to DevicesViewModel, and restarts
        /// the widget polling that the disconnect path had stopped.
        /// </summary>
        public override void ReconnectMissingValues()
        {
            missing = false;
            GetDeviceProperties();
            devicesViewModel.ReconnectedDevice(this);
            WidgetTimer.Start();
        }
        /// <summary>
        /// Runs every half second. With the port open and Disconnect false, it queues a temperature
        /// read, refreshes flags, reloads a device marked missing, and picks Fault or Ready from
        /// the error bits. Otherwise it stops widget polling, queues a reconnect unless Disconnect
        /// is set, and marks the device disconnected. Any exception marks it missing, so the next
        /// good tick reloads everything.
        /// </summary>
        private void ConnectionTimerTick(object sender, EventArgs e)
        {
            if (device.ConnectionString != "Test")
            {
                try
                {
                    // While Disconnect is true the open-port branch is skipped, even if the port
                    // is still open.
                    if (Device.smdController.PortIsOpen && !Disconnect)
                    {
                        smdService.Enqueue(new Action(() =>
                        {
                            // The value passes through the MotorTemperature setter, which adds the
                            // unit and converts to Fahrenheit when the setting asks for it.
                            MotorTemperature = Device.smdController.MotorTemperature.ToString();

                        }));
                        UpdateFlagsNoQueue();
                        if (missing)
                        {
                            // Dropped from SelectedStepMotors before the reload, so commands built
                            // over that collection no longer include this device. Nothing here
                            // adds it back.
                            devicesViewModel.SelectedStepMotors.Remove(this);
                            ReconnectMissingValues();
                        }
                        // Shared flags on DevicesViewModel. Every connected SMD3 sets them again
                        // on each of its ticks.
                        devicesViewModel.DevicesNeedConnecting = false;
                        devicesViewModel.DevicesNeedDisconnecting = true;
                        // Any nonzero error bit means Fault: the colour turns red, and the button
                        // timer stops, so Start and Stop keep their last state. The colour goes
                        // into the field, and the notifications at the end of the tick refresh the
                        // bindings.
                        if (Device.smdController.ResponseFlag.Error != 0)
                        {
                            DeviceConnected = true;
                            Device.Status = DeviceModel.State.Fault;;
                            deviceStateColor = "Red";
                            StepsButtonTimer.Stop();
                        }
                        else
                        {
                            DeviceConnected = true;
                            // Clean error bits mean Ready, with the green colour and button
                            // polling restarted.
                            Device.Status = DeviceModel.State.Ready;
                            deviceStateColor = "#5cb85c";
                            StepsButtonTimer.Start();
                        }
                    }
                    else
                    {
                        WidgetTimer.Stop();
                        if (!Disconnect)
                        {
                            // The reconnect attempt is queued, and widget and button polling
                            // restart only if Connect returns true. With Disconnect set no attempt
                            // is made, and the device stays disconnected.
                            smdService.Enqueue(new Action(() =>
                            {
                                if (Device.smdController.Connect(Device.ConnectionString))
                                {
                                    WidgetTimer.Start();
                                    StepsButtonTimer.Start();
                                }
                            }));
                        }
                        // These run right after the reconnect is queued, so the device shows
                        // Disconnected until a later tick finds the port open.
                        DeviceConnected = false;
                        StopEnabled = false;
                        Device.Status = DeviceModel.State.Disconnected;
                        deviceStateColor = "Gray";
                        StepsButtonTimer.Stop();
                    }
                    Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status.ToString();
                }
                catch (Exception)
                {
                    // Any failure while talking to the controller leaves the device marked
                    // missing, so the next tick with an open port runs ReconnectMissingValues.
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
                // For a "Test" connection string every timer stops, this one included, so this
                // branch runs once per start of the timer.
                WidgetTimer.Stop();
                ConnectionTimer.Stop();
                Device.Status = DeviceModel.State.Disconnected;
                DeviceConnected = false;
                deviceStateColor = "Gray";
                StepsButtonTimer.Stop();
                Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status.ToString();
            }
            // Raised on every tick because the mode text and DeviceState are computed on read, and
            // the colour was set through its field. DeviceState's getter may then override
            // DeviceStateColor with Blue.
            OnPropertyChanged("SMDMode");
            OnPropertyChanged("Tooltip");
            OnPropertyChanged("DeviceState");
            OnPropertyChanged("DeviceStateColor");
        }
        /// <summary>
        /// Fires every 50 ms, but a new batch is queued only after the trailing action of the
        /// previous batch has reset AllowedToGetMoreWidgetValues. A slow service therefore has at
        /// most one pending batch from this timer rather than a growing backlog.
        /// </summary>
        private void WidgetTimerTick(object sender, EventArgs e)
        {
            if (AllowedToGetMoreWidgetValues)
            {
                // Cleared before the reads are queued and restored by the action queued after
                // them.
                AllowedToGetMoreWidgetValues = false;
                WidgetGetValues();
                smdService.Enqueue(new Action(() =>
                {
                    AllowedToGetMoreWidgetValues = true;
                }));
            }
        }

        /// <summary>
        /// Start is offered only while both the stored flag and DeviceConnected are true. The
        /// DeviceConnected setter raises StartEnabled so bindings re-read it.
        /// </summary>
        public override bool StartEnabled
        {
            get
            {
                if (this.startEnabled == true && DeviceConnected == true)
                    return true;
                else
                    return false;
            }
            set
            {
                startEnabled = value;
                OnPropertyChanged("StartEnabled");
            }
        }

        /// <summary>
        /// Not gated by DeviceConnected. The disconnect path in ConnectionTimerTick clears it
        /// directly instead.
        /// </summary>
        public override bool StopEnabled
        {
            get { return stopEnabled; }
            set
            {
                stopEnabled = value;
                OnPropertyChanged("StopEnabled");
            }
        }

        /// <summary>
        /// Also raises TabControlEnabled and StartEnabled, because both getters combine their own
        /// flag with this one.
        /// </summary>
        public override bool DeviceConnected
        {
            get { return deviceConnected; }
            set
            {
                deviceConnected = value;
                OnPropertyChanged("DeviceConnected");
                OnPropertyChanged("TabControlEnabled");
                OnPropertyChanged("StartEnabled");
            }
        }

        public override int NudgeSteps
        {
            get { return nudgeSteps; }
            set
            {
                nudgeSteps = value;
                OnPropertyChanged("NudgeSteps");
            }
        }
        /// <summary>
        /// The constructor sets this to false. While it is true, ConnectionTimerTick treats the
        /// device as disconnected and queues no reconnect.
        /// </summary>
        public override bool Disconnect { get; set; }

        public override int SelectedOption
        {
            get { return _selectedOption; }
            set
            {
                _selectedOption = value;
                OnPropertyChanged("SelectedOption");
            }
        }

        public override bool TabItemEnabled
        {
            get { return tabItemEnabled; }
            set
            {
                this.tabItemEnabled = value;
                OnPropertyChanged("TabItemEnabled");
            }
        }

        /// <summary>
        /// Like StartEnabled, the tab control is enabled only while both its own flag and
        /// DeviceConnected are true.
        /// </summary>
        public override bool TabControlEnabled
        {
            get
            {
                if (this.tabControlEnabled == true && DeviceConnected == true)
                    return true;
                else
                    return false;
            }
            set
            {
                this.tabControlEnabled = value;
                OnPropertyChanged("TabControlEnabled");
            }
        }

        public override DeviceBaseClassViewModel.MovementType Movement
        {
            get { return this._movement; }
            set
            {
                this._movement = value;
                OnPropertyChanged("Movement");
            }
        }

        public override DeviceBaseClassViewModel.Direction Velocity
        {
            get { return this._velocity; }
            set
            {
                this._velocity = value;
                OnPropertyChanged("Velocity");
            }
        }

        /// <summary>
        /// The serial with "1" appended, so a serial of 1234 gives 12341.
        /// </summary>
        public override string GroupNameMovement
        {
            get
            {
                string name = Device.Metadata.Serial + "1";
                return name;
            }
        }

        /// <summary>
        /// DummySMD3 devices show "Dummy". Any other type shows the name of the mode last read or
        /// set.
        /// </summary>
        public override string SMDMode
        {
            get
            {
                if (DeviceType == CandidatesViewModel.ControllerType.DummySMD3)
                {
                    return "Dummy";
                }
                else
                {
                    return this.Smd3Mode.ToString();
                }
            }
        }

        //these are used to show the state of the device as a string in the widget
        public override string DeviceState
        {
            // Besides returning the text, this getter sets TextColor and, in the status case,
            // DeviceStateColor. Example: Ready with the Bake bit set gives "Status: Baking" in
            // blue, and Fault with only Tovr set gives "Fault: Motor Over Temperature". Raising
            // DeviceState therefore also refreshes the colours.
            get
            {
                if (GetState() == true && Device.Status == DeviceModel.State.Ready)
                {
                    TextColor = "#0078D7";
                    DeviceStateColor = "Blue";
                    return "Status: "+state;
                }
                else
                {
                    switch(Device.Status)
                    {
                        case DeviceModel.State.Disconnected:
                            TextColor = "Gray";
                            return "Disconnected";
                        case DeviceModel.State.Ready:
                            TextColor = "#0078D7";
                            return "Ready";
                        case DeviceModel.State.Fault:
                            TextColor = "#0078D7";
                            return "Fault: "+fault;
                        // Any other status reads as "Ready" and leaves TextColor unchanged.
                        default:
                            return "Ready";
                    }
                }
            }
        }

        public override int NewAbsoluteSteps
        {
            get { return this._newAbsoluteSteps; }
            set
            {
                this._newAbsoluteSteps = value;
                OnPropertyChanged("NewAbsoluteSteps");
            }
        }

        public override int NewRelativeSteps
        {
            get { return this._newRelativeSteps; }
            set
            {
                this._newRelativeSteps = value;
                OnPropertyChanged("NewRelativeSteps");
            }
        }

        /// <summary>
        /// With TemperatureSetting 0 the text is the raw value plus °C. Otherwise the value must be
        /// a whole-number string, converted with integer arithmetic: 25 gives 225 / 5 + 32 = 77°F,
        /// and 23 gives 207 / 5 = 41 (truncated), plus 32, so 73°F. int.Parse throws on text such
        /// as "23.5".
        /// </summary>
        public override string MotorTemperature
        {
            get
            {
                return temperature;
            }
            set
            {
                if (devicesViewModel.TemperatureSetting == 0)
                {
                    temperature = value + "°C";
                }
                else
                {
                    int ConvertedTemp = int.Parse(value);
                    ConvertedTemp = ((ConvertedTemp * 9) / 5) + 32;
                    temperature = ConvertedTemp.ToString() + "°F";
                }
                OnPropertyChanged("MotorTemperature");
            }
        }
        /// <summary>
        /// Stored on the model as Device.Name rather than in this class, so InitDevice's null
        /// checks and the name search see a new value at once.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return device.Name;
            }
            set
            {
                Device.Name = value;
                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Only set from the device read. Nothing here writes it back.
        /// </summary>
        public override double FirmwareVersion
        {
            get { return firmwareVersion; }
            set
            {
                firmwareVersion = value;
                OnPropertyChanged("FirmwareVersion");
            }
        }

        /// <summary>
        /// Same pattern as the device-backed setters below: store the field, queue a write unless
        /// firstTime is true, then raise the change. The queued lambda reads the field when it
        /// runs, so two quick changes both send the latest value.
        /// </summary>
        public override SMD3API.Mode Smd3Mode
        {
            get { return deviceMode; }
            set
            {
                this.deviceMode = value;

                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.Mode = this.deviceMode;
                    });
                }
                OnPropertyChanged("Smd3Mode");
            }
        }
        /// <summary>
        /// Joystick mode, written to the device's JoyStickMode outside the loading window.
        /// </summary>
        public override SMD3API.Jsmode DeviceJoyStickMode
        {
            get { return deviceJoyStickMode; }
            set
            {
                this.deviceJoyStickMode = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.JoyStickMode = this.deviceJoyStickMode;
                    });
                }
                OnPropertyChanged("DeviceJoyStickMode");
            }
        }
        public override bool JoystickEnable
        {
            get { return joystickAutoSelect; }
            set
            {
                joystickAutoSelect = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        // Convert.ToBoolean on a bool returns it unchanged.
                        Device.smdController.JoyStickAutoSelect = Convert.ToBoolean(joystickAutoSelect);
                    });
                }
                OnPropertyChanged("JoystickEnable");
            }
        }
        public override bool UseExternal
        {
            get { return useExternal; }
            set
            {
                useExternal = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.UseExternalEnable = Convert.ToBoolean(UseExternal);
                    });
                }
                OnPropertyChanged("UseExternal");
            }
        }
        #region Motor
        /// <summary>
        /// The run current is sent as the value held in the field when the queued write runs.
        /// </summary>
        public override double RunCurrent
        {
            get { return runCurrent; }
            set
            {
                runCurrent = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.RunCurrent = runCurrent;
                    });
                }
                OnPropertyChanged("RunCurrent");
            }
        }
        public override double HoldCurrent
        {
            get { return holdCurrent; }
            set
            {
                holdCurrent = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.HoldCurrent = holdCurrent;
                    });
                }
                OnPropertyChanged("HoldCurrent");
            }
        }
        /// <summary>
        /// Acceleration current follows the same skip-while-loading rule as the other currents.
        /// </summary>
        public override double AccelerationCurrent
        {
            get { return accelerationCurrent; }
            set
            {
                accelerationCurrent = value;

                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.AccelerationCurrent = accelerationCurrent;
                    });

                }

                OnPropertyChanged("AccelerationCurrent");
            }
        }
        public override double CurrentReductionDelay
        {
            get { return currentReductionDelay; }
            set
            {
                currentReductionDelay = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.CurrentReductionDelay = currentReductionDelay;
                    });
                }
                OnPropertyChanged("CurrentReductionDelay");
            }
        }

        /// <summary>
        /// Maps to the device's PowerdownDelay property, spelled differently from this one.
        /// </summary>
        public override double PowerDownDelay
        {
            get { return powerDownDelay; }
            set
            {
                powerDownDelay = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.PowerdownDelay = powerDownDelay;
                    });
                }
                OnPropertyChanged("PowerDownDelay");
            }
        }
        /// <summary>
        /// The freewheel setting passes straight through to the controller's Freewheel.
        /// </summary>
        public override SMD3API.Freewheel Freewheel
        {
            get { return freewheel; }
            set
            {
                freewheel = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.Freewheel = freewheel;
                    });
                }
                OnPropertyChanged("Freewheel");
            }
        }

        /// <summary>
        /// Maps to the device's SensorSelect.
        /// </summary>
        public override SMD3API.Tsel TemperatureSensor
        {
            get { return temperatureSensor; }
            set
            {
                temperatureSensor = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.SensorSelect = temperatureSensor;
                    });
                }
                OnPropertyChanged("TemperatureSensor");
            }
        }
        #endregion
        #region Ramp
        /// <summary>
        /// Never sent to the device itself. Zero or a negative value becomes 0.01, then
        /// Acceleration is set to stepFrequency divided by the time, and that setter queues the
        /// write. Example: a step frequency of 1000 over 0.5 gives 2000, and 0 gives 1000 / 0.01 =
        /// 100000.
        /// </summary>
        public override double AccelerationTime
        {
            get { return accelerationTime; }
            set
            {

                if (value <= 0)
                    value = .01;
                accelerationTime = value;
                this.Acceleration = stepFrequency / accelerationTime;


                OnPropertyChanged("AccelerationTime");
            }
        }
        /// <summary>
        /// Mirror of AccelerationTime: clamped to at least 0.01, then Deceleration = stepFrequency
        /// / decelerationTime.
        /// </summary>
        public override double DecelerationTime
        {
            get { return decelerationTime; }
            set
            {
                if (value <= 0)
                    value = .01;
                decelerationTime = value;
                // Uses the step frequency current at this moment. A later StepFrequency change
                // does not recompute Acceleration or Deceleration.
                this.Deceleration = stepFrequency / decelerationTime;


                OnPropertyChanged("DecelerationTime");
            }
        }
        public override double StartFrequency
        {
            get { return startFrequency; }
            set
            {
                startFrequency = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.StartFrequency = startFrequency;
                    });
                }
                OnPropertyChanged("StartFrequency");
            }
        }
        public override double Acceleration
        {
            get { return acceleration; }
            set
            {
                acceleration = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.Acceleration = acceleration;
                    });
                }
                OnPropertyChanged("Acceleration");
            }
        }
        /// <summary>
        /// Outside the loading window there are three paths. In standby the value is only written.
        /// With SelectedOption 0 and the scripting engine not Running, it is written and
        /// StartMotion runs inside the same queued action. Otherwise it is only written. The
        /// ScriptingViewModel lookup uses First, which throws if the workspaces hold none.
        /// </summary>
        public override double StepFrequency
        {
            get { return stepFrequency; }
            set
            {
                stepFrequency = value;
                if (firstTime != true)
                {
                    //only command smd if want to change to step mode (when in standby) or if want to go back to previous frequency when scripting has stopped
                    if (this.StandbyStatusFlag == true)
                    {
                        smdService.Enqueue(() =>
                         {
                             Device.smdController.StepFrequency = stepFrequency;
                         });
                    }
                    else if (this.SelectedOption == 0 && this.devicesViewModel._workspacesViewModel.Workspaces.OfType<ScriptingViewModel>().First().State != Core.Scripting.ScriptingEngineService.EngineState.Running)
                    {
                        smdService.Enqueue(() =>
                        {
                            Device.smdController.StepFrequency = stepFrequency;
                            // StartMotion was built over SelectedStepMotors, not over this view
                            // model.
                            this.StartMotion.Execute(null);
                        });
                    }
                    else
                    {
                        smdService.Enqueue(() =>
                        {
                            Device.smdController.StepFrequency = stepFrequency;
                        });
                    }
                }

                OnPropertyChanged("StepFrequency");
            }
        }

        /// <summary>
        /// Also set indirectly by DecelerationTime, which is the only path here that derives it.
        /// </summary>
        public override double Deceleration
        {
            get { return deceleration; }
            set
            {
                deceleration = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.Deceleration = deceleration;
                    });

                }
                OnPropertyChanged("Deceleration");
            }
        }
        public override double StopFrequency
        {
            get { return stopFrequency; }
            set
            {
                stopFrequency = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.StopFrequency = stopFrequency;
                    });
                }
                OnPropertyChanged("StopFrequency");
            }
        }
        /// <summary>
        /// Maps to the device's ZerowaitTime.
        /// </summary>
        public override double WaitTime
        {
            get { return waitTime; }
            set
            {
                waitTime = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.ZerowaitTime = waitTime;
                    });
                }
                OnPropertyChanged("WaitTime");
            }
        }
        /// <summary>
        /// Maps to the device's MicrostepTransition, the same value GetDeviceProperties reads into
        /// this property.
        /// </summary>
        public override double FullStepTransition
        {
            get { return fullStepTransition; }
            set
            {
                fullStepTransition = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.MicrostepTransition = fullStepTransition;
                    });
                }
                OnPropertyChanged("FullStepTransition");
            }
        }
        /// <summary>
        /// Held only in this view model. No device read or write uses it here.
        /// </summary>
        public override double FullToMicroTransition
        {
            get { return fullToMicroTransition; }
            set
            {
                fullToMicroTransition = value;
                OnPropertyChanged("FullToMicroTransition");
            }
        }
        /// <summary>
        /// Local value only, like FullToMicroTransition.
        /// </summary>
        public override double MicroToFullTransition
        {
            get { return microToFullTransition; }
            set
            {
                microToFullTransition = value;
                OnPropertyChanged("MicroToFullTransition");
            }
        }
        #endregion
        #region Step
        public override SMD3API.Res MicroStepResolution
        {
            get { return microStepResolution; }
            set
            {
                microStepResolution = value;
                //only set the value on the device if the object has already been created
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.Resolution = microStepResolution;
                    });
                }
                OnPropertyChanged("MicroStepResolution");
            }
        }
        #endregion
        #region Limit
        /// <summary>
        /// Besides the device write to LimitsEnable, this gates StatusFlag and GetState, which
        /// ignore limit bits while it is false.
        /// </summary>
        public override bool GlobalLimits
        {
            get { return globalLimits; }
            set
            {
                globalLimits = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.LimitsEnable = Convert.ToBoolean(globalLimits);
                    });
                }
                OnPropertyChanged("GlobalLimits");
            }
        }
        /// <summary>
        /// Text built on each read from enable, polarity and tag: the first part is the bool's
        /// ToString, "True" or "False", then the polarity name, then PositiveTag.
        /// </summary>
        public override string LimitPositive
        {
            get
            {
                return Convert.ToBoolean(this.LimitPositiveEnable) + ", " + this.LimitPositivePolarity.ToString() + ", " + this.PositiveTag;
            }
            set
            {
                //no need to do anything gets called to udpate string. stored inside string
                this.limitPositive = value;
                OnPropertyChanged("LimitPositive");
            }
        }
        /// <summary>
        /// Also one of the three conditions StatusFlag needs before LimitPositiveStatusFlag can be
        /// set.
        /// </summary>
        public override bool LimitPositiveEnable
        {
            get { return limitPositiveEnable; }
            set
            {
                limitPositiveEnable = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.LimitPositiveEnable = Convert.ToBoolean(limitPositiveEnable);
                    });
                }
                OnPropertyChanged("LimitPositiveEnable");
            }
        }
        public override SMD3API.Polarity LimitPositivePolarity
        {
            get { return limitPositivePolarity; }
            set
            {
                limitPositivePolarity = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.LimitPositivePolarity = limitPositivePolarity;
                    });
                }
                OnPropertyChanged("LimitPositivePolarity");
            }
        }
        /// <summary>
        /// Local only. It changes the LimitPositive text and the "Limit … Enabled" state text, and
        /// is never sent to the device.
        /// </summary>
        public override string PositiveTag
        {
            get { return positiveTag; }
            set { positiveTag = value; OnPropertyChanged("PositiveTag"); }
        }

        /// <summary>
        /// Built like LimitPositive, from the negative side's enable, polarity and tag.
        /// </summary>
        public override string LimitNegative
        {
            get
            {
                return Convert.ToBoolean(this.LimitNegativeEnable) + ", " + this.LimitNegativePolarity.ToString() + ", " + this.NegativeTag;
            }
            set
            {
                //no need to do anything gets called to udpate string. stored inside string
                this.limitNegative = value;
                OnPropertyChanged("LimitNegative");
            }
        }

        /// <summary>
        /// Written to the device's LimitNegativeEnable, and also checked by StatusFlag before the
        /// negative limit flag is set.
        /// </summary>
        public override bool LimitNegativeEnable
        {
            get { return limitNegativeEnable; }
            set
            {
                limitNegativeEnable = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.LimitNegativeEnable = Convert.ToBoolean(limitNegativeEnable);
                    });
                }
                OnPropertyChanged("LimitNegativeEnable");
            }
        }
        public override SMD3API.Polarity LimitNegativePolarity
        {
            get { return limitNegativePolarity; }
            set
            {
                limitNegativePolarity = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.LimitNegativePolarity = limitNegativePolarity;
                    });
                }
                OnPropertyChanged("LimitNegativePolarity");
            }
        }
        public override string NegativeTag
        {
            get { return negativeTag; }
            set { negativeTag = value; OnPropertyChanged("NegativeTag"); }
        }
        /// <summary>
        /// Maps to the device's LimitsStopMode.
        /// </summary>
        public override SMD3API.StopMode LimitStopMode
        {
            get { return limitStopMode; }
            set
            {
                limitStopMode = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.LimitsStopMode = limitStopMode;
                    });
                }
                OnPropertyChanged("LimitStopMode");
            }
        }
        #endregion
        #region Misc
        /// <summary>
        /// Bake temperature, sent as an int outside the loading window.
        /// </summary>
        public override int BakeTemp
        {
            get { return bakeTemp; }
            set
            {
                bakeTemp = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.BakeTemperature = bakeTemp;
                    });
                }
                OnPropertyChanged("BakeTemp");
            }
        }
        /// <summary>
        /// Step edge, written to the device's StepEdge once loading is over.
        /// </summary>
        public override SMD3API.Edge StepEdge
        {
            get { return stepEdge; }
            set
            {
                stepEdge = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.StepEdge = stepEdge;
                    });
                }
                OnPropertyChanged("StepEdge");
            }
        }
        /// <summary>
        /// firstTime is cleared after the write check, so the value GetDeviceProperties reads back
        /// is not sent again, while every later assignment to any device-backed setter is queued to
        /// the device. A setter call during loading, including one from the UI, is only kept
        /// locally.
        /// </summary>
        public override SMD3API.Interp StepInterpolation
        {
            get { return stepInterpolation; }
            set
            {
                stepInterpolation = value;
                if (firstTime != true)
                {
                    smdService.Enqueue(() =>
                    {
                        Device.smdController.StepInterpolation = stepInterpolation;
                    });
                }
                firstTime = false;
                OnPropertyChanged("StepInterpolation");
            }
        }
        #endregion
        #region ErrorFlags
        /// <summary>
        /// Error flag setters raise a change only when the value actually changes, so ErrorsFlag
        /// running on every tick does not flood the bindings.
        /// </summary>
        public override bool TshortErrorFlag
        {
            get { return tshortErrorFlag; }
            set
            {
                if (value != tshortErrorFlag)
                {
                    tshortErrorFlag = value;
                    OnPropertyChanged("TshortErrorFlag");
                }
            }
        }
        public override bool TopenErrorFlag
        {
            get { return topenErrorFlag; }
            set
            {
                if (value != topenErrorFlag)
                {
                    topenErrorFlag = value;
                    OnPropertyChanged("TopenErrorFlag");
                }
            }
        }
        public override bool TovrErrorFlag
        {
            get { return tovrErrorFlag; }
            set
            {
                if (value != tovrErrorFlag)
                {
                    tovrErrorFlag = value;
                    OnPropertyChanged("TovrErrorFlag");
                }
            }
        }
        public override bool ExternalDisableErrorFlag
        {
            get { return externalDisableErrorFlag; }
            set
            {
                if (value != externalDisableErrorFlag)
                {
                    externalDisableErrorFlag = value;
                    OnPropertyChanged("ExternalDisableErrorFlag");
                }
            }
        }
        public override bool MotorShortErrorFlag
        {
            get { return motorShortErrorFlag; }
            set
            {
                if (value != motorShortErrorFlag)
                {
                    motorShortErrorFlag = value;
                    OnPropertyChanged("MotorShortErrorFlag");
                }
            }
        }
        public override bool EmergencyStopErrorFlag
        {
            get { return emergencyStopErrorFlag; }
            set
            {
                if (value != emergencyStopErrorFlag)
                {
                    emergencyStopErrorFlag = value;
                    OnPropertyChanged("EmergencyStopErrorFlag");
                }
            }
        }
        public override bool ConfigErrorFlag
        {
            get { return configErrorFlag; }
            set
            {
                if (value != configErrorFlag)
                {
                    configErrorFlag = value;
                    OnPropertyChanged("ConfigErrorFlag");
                }
            }
        }
        #endregion
        #region StateFlags
        /// <summary>
        /// Unlike the error flags, status flag setters raise a change on every call, even with an
        /// unchanged value, and StatusFlag rewrites all of them each time flags are updated.
        /// </summary>
        public override bool JsconStatusFlag
        {
            get { return jsconStatusFlag; }
            set
            {
                jsconStatusFlag = value;
                OnPropertyChanged("JsconStatusFlag");
            }
        }
        public override bool LimitPositiveStatusFlag
        {
            get { return limitPositiveStatusFlag; }
            set
            {
                limitPositiveStatusFlag = value;
                OnPropertyChanged("LimitPositiveStatusFlag");
            }
        }
        public override bool LimitNegativeStatusFlag
        {
            get { return limitNegativeStatusFlag; }
            set
            {
                limitNegativeStatusFlag = value;
                OnPropertyChanged("LimitNegativeStatusFlag");
            }
        }
        public override bool ExtenStatusFlag
        {
            get { return extenStatusFlag; }
            set
            {
                extenStatusFlag = value;
                OnPropertyChanged("ExtenStatusFlag");
            }
        }
        public override bool IdentStatusFlag
        {
            get { return identStatusFlag; }
            set
            {
                identStatusFlag = value;
                OnPropertyChanged("IdentStatusFlag");
            }
        }
        /// <summary>
        /// The StepFrequency setter reads this to pick its write-only path.
        /// </summary>
        public override bool StandbyStatusFlag
        {
            get { return standbyStatusFlag; }
            set
            {
                standbyStatusFlag = value;
                OnPropertyChanged("StandbyStatusFlag");
            }
        }
        public override bool BakeStatusFlag
        {
            get { return bakeStatusFlag; }
            set
            {
                bakeStatusFlag = value;
                OnPropertyChanged("BakeStatusFlag");
            }
        }
        public override bool AtSpeedStatusFlag
        {
            get { return atSpeedStatusFlag; }
            set
            {
                atSpeedStatusFlag = value;
                OnPropertyChanged("AtSpeedStatusFlag");
            }
        }
        #endregion
        #endregion

        #region Functions called from scripting

        /// <summary>
        /// Wraps this single view model in a list so the store's bulk RemoveDevice removes just
        /// this device from the project.
        /// </summary>
        public override void RemoveDeviceThroughScript()
        {
            ObservableCollection<DeviceBaseClassViewModel> motorToRemove = new ObservableCollection<DeviceBaseClassViewModel>();
            motorToRemove.Add(this);
            _ownedDeviceStore.RemoveDevice(devicesViewModel._projectModel, motorToRemove.ToList<DeviceBaseClassViewModel>());
        }

        /// <summary>
        /// ToList hands the store a snapshot of StepMotors rather than the live collection.
        /// </summary>
        public override void RemoveAll()
        {
            _ownedDeviceStore.RemoveDevice(devicesViewModel._projectModel, devicesViewModel.StepMotors.ToList<DeviceBaseClassViewModel>());
        }
        #endregion
    }
}
