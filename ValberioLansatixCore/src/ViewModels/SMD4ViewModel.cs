/*
 * Presents one SMD4 stepper motor controller as a bindable view model. Hardware-backed properties
 * cache their values in backing fields. A get that needs fresh data enqueues a read on this
 * instance's device service, which later stores the result and raises PropertyChanged; a set
 * stores the value at once and enqueues the write. Marker attributes group properties so a whole
 * group can be re-read through reflection after a unit, preset or network change. InitDevice
 * starts timers that check the connection, queue live readouts and derive the start and stop
 * button states, and queued flag reads feed ErrorsFlag and StatusFlag, which keep the fault and
 * warning lists and display flags current.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Equipment.SMD4Api;
using CommunityToolkit.Mvvm.Input;
using System.Reflection;

namespace Valberio.Lansatix.Core.ViewModels
{
         public class SMD4ViewModel : DeviceBaseClassViewModel
        {
            
            /// <summary>
            /// Store of owned devices; the remove command built in the constructor and both script
            /// removal methods pass their device lists to it.
            /// </summary>
            public IOwnedDevicesStore _ownedDeviceStore;
            /// <summary>
            /// Backing field for Device; the constructor assigns Device before it reads
            /// device.smd4Controller into smd4, so that order must be kept.
            /// </summary>
            private DeviceModel device;
            public override DevicePropertiesViewModel DevicePropertiesViewModel { get; set; }
            /// <summary>
            /// Running state shown to the UI, set by StepsTimerTick from the parsed step frequency.
            /// </summary>
            private bool isRunning = false;
            private bool selected = false;
            public override int Order {get; set;}
            /// <summary>
            /// Tooltip text, rebuilt by InitTooltip on every connection timer tick so it follows
            /// the current device status.
            /// </summary>
            private string tooltip;
            /// <summary>
            /// Captured in the constructor so the desync handler can show its message box on the UI
            /// thread, whichever thread raises the service event.
            /// </summary>
            private readonly System.Windows.Threading.Dispatcher uiDispatcher;
            /// <summary>
            /// Controller instance taken from the device model. Every queued hardware read and
            /// write lambda reads this field through the instance when the service runs the lambda,
            /// not when the lambda is queued.
            /// </summary>
            private Valberio.Equipment.SMD4Api.SMD4 smd4;

            #region Device_Properties_Infrastructure

            /// <summary>
            /// A type containing metadata about a DeviceProperty
            /// </summary>
            private class DevicePropertyMetadata
            {
                /// <summary>
                /// A flag indicating whether this device property must be read from hardware
                /// </summary>
                public bool ReadFromHardwareRequired { get; set; }

                /// <summary>
                /// DevicePropertyMetadata constructor - defines default values for the DevicePropertyMetadata's properties
                /// </summary>
                public DevicePropertyMetadata()
                {
                    // Default values
                    ReadFromHardwareRequired = true;    // Always read the first time
                }
            }

            /// <summary>
            /// A dictionary keyed by a PropertyInfo's Name
            /// With values containing the proper metadata type for that PropertyInfo's data.
            /// </summary>
            private Dictionary<string, DevicePropertyMetadata> DevicePropertyMetadataDictionary;

            /// <summary>
            /// Returns the per-property metadata, creating the dictionary and the entry on first
            /// use. A new entry starts with ReadFromHardwareRequired true, so the first get of any
            /// device property queues a hardware read. Keys are the property names supplied by
            /// CallerMemberName in the getters, so the names passed to ReadPropertyFromHardware
            /// must match the property names exactly to reach the same entry.
            /// </summary>
            private DevicePropertyMetadata GetPropertyMetadata(string propertyName)
            {
                // Create the dictionary if it doesn't exist
                if (DevicePropertyMetadataDictionary == null)
                {
                    DevicePropertyMetadataDictionary = new Dictionary<string, DevicePropertyMetadata>();
                }

                // Create the specific metadata entry for this property, if it doesn't exist already
                if (!DevicePropertyMetadataDictionary.ContainsKey(propertyName))
                {
                    DevicePropertyMetadataDictionary.Add(propertyName, new DevicePropertyMetadata());
                }

                // Return it
                return DevicePropertyMetadataDictionary[propertyName];
            }

            /// <summary>
            /// Provides the getter block logic for device service-backed properties
            /// </summary>
            /// <typeparam name="T">The type of the property being accessed</typeparam>
            /// <param name="ReadPropertyFromHardware">A function that reads the property from the hardware perspective</param>
            /// <param name="GetBackingProperty">A function that retrieves the property backing field</param>
            /// <param name="SetBackingProperty">A delegate that writes to the property backing field</param>
            /// <param name="propertyName">The name of the property being accessed</param>
            /// <returns>The current value of the backing property</returns>
            private T GetDevicePropertyLogic<T>(
                Func<T> ReadPropertyFromHardware, 
                Func<T> GetBackingProperty, 
                Action<T> SetBackingProperty,  
                [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
            {
                // get metadata for this property
                DevicePropertyMetadata metadata = GetPropertyMetadata(propertyName);

                // read from hardware
                if (metadata.ReadFromHardwareRequired)
                {
                    // The flag is cleared before the read is queued, so repeated gets from
                    // bindings queue a single read; nothing queues another until
                    // ReadPropertyFromHardware sets the flag again. Until the read runs, the
                    // getter returns the current backing value, such as the "-" placeholder of the
                    // position strings.
                    metadata.ReadFromHardwareRequired = false;

                    // Enqueue the hardware read; the backing property and the ui are updated once it has run
                    smdService.Enqueue(new Action(() =>
                    {
                        // Runs when the service executes the action. The hardware value goes
                        // through SetBackingProperty, which for some properties also updates
                        // derived state; for example, ActualStepFrequency also updates
                        // Smd4ActualSpeed there.
                        SetBackingProperty(ReadPropertyFromHardware());
                        // Raising PropertyChanged makes bound views get the property again; that
                        // get finds the flag cleared and returns the fresh backing value without
                        // queuing another read.
                        OnPropertyChanged(propertyName);
                    }));
                }

                // Return whatever value exists in the backing property at the time of this getter
                return GetBackingProperty();
            }

            /// <summary>
            /// Provides the setter block logic for device service-backed properties
            /// </summary>
            /// <typeparam name="T">The type of the property being accessed</typeparam>
            /// <param name="value">The value to set</param>
            /// <param name="WritePropertyToHardware">A function that writes the property to the hardware perspective</param>
            /// <param name="SetBackingProperty">A delegate that writes to the property backing field</param>
            /// <param name="propertyName">The name of the property being accessed</param>
            private void SetDevicePropertyLogic<T>(
                T value, 
                Action<T> WritePropertyToHardware,
                Action<T> SetBackingProperty,
                [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
            {
                // Update the local, immediate reference
                SetBackingProperty(value);

                // Enqueue the write to the hardware
                smdService.Enqueue(new Action(() =>
                {
                    // The write uses the value captured at the time of the set. The backing field
                    // and UI were already updated, and the metadata flag is left alone, so the
                    // hardware value is only read back when a refresh method re-reads the
                    // property.
                    WritePropertyToHardware(value);
                }));

                // Raise the ui event associated with this property
                OnPropertyChanged(propertyName);
            }

            /// <summary>
            /// Provides for updating a backing field without any device service logic (use only for outputs or other things where it doesn't make any sense to offer)
            /// </summary>
            /// <typeparam name="T">The type of the property being accessed</typeparam>
            /// <param name="value">The value to set</param>
            /// <param name="SetBackingProperty">A delegate that writes to the property backing field</param>
            /// <param name="propertyName">The name of the property being accessed</param>
            private void SetDeviceReadOnlyPropertyLogic<T>(
                T value,
                Action<T> SetBackingProperty,
                [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
            {
                // Update the local, immediate reference
                SetBackingProperty(value);

                // Raise the ui event associated with this property
                OnPropertyChanged(propertyName);
            }

            //Updates a property that is only held locally, raising the ui event when its value changes
            private void SetPropertyLogic<T>(
                T value,
                Func<T> GetBackingProperty,
                Action<T> SetBackingProperty,
                [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
            {
                // If the value is different from what is stored in the backing property,
                if (!value.Equals(GetBackingProperty()))
                {
                    // update the backing property
                    SetBackingProperty(value);

                    // And raise the ui event offered
                    OnPropertyChanged(propertyName);
                }
            }

            /// <summary>
            /// Forces a fresh read of one property: it marks the metadata as needing a read, then
            /// calls the property getter through reflection, which queues the read and returns a
            /// value that is discarded. The name must be a public property of this class, because
            /// Type.GetProperty returns null for an unknown name and the GetValue call then throws.
            /// </summary>
            private void ReadPropertyFromHardware(string propertyName)
            {
                GetPropertyMetadata(propertyName).ReadFromHardwareRequired = true;
                typeof(SMD4ViewModel).GetProperty(propertyName).GetValue(this);
            }

            /// <summary>
            /// Queues a re-read of each property in the set, then queues the panel refresh behind
            /// them, so DevicePropertiesViewNeedsRefresh is set from the service queue after the
            /// reads were added. With an empty set only the refresh is queued.
            /// </summary>
            private void ReadAllPropertiesInCollectionAndTriggerPropertiesPanelRefresh(
                IEnumerable<PropertyInfo> collection)
            {
                // Queue reads for all properties in the collection
                foreach (PropertyInfo p in collection)
                {
                    ReadPropertyFromHardware(p.Name);
                }

                // And schedule the update of the device properties panel
                TriggerRefreshOfDevicePropertiesPanel();
            }
            #endregion

            #region Network_Property_Methods
            /// <summary>
            /// All smd4 properties that need to refresh upon link up
            /// </summary>
            private readonly IEnumerable<PropertyInfo> PropertiesWithNetworkPropertyAttribute = typeof(SMD4ViewModel)
                .GetProperties()
                .Where(prop => System.Attribute.IsDefined(prop, typeof(NetworkPropertyAttribute)));

            /// <summary>
            /// Marker with no members; properties carrying it form the set re-read by
            /// RefreshNetworkProperties. Each property set above is a deferred LINQ query, so
            /// GetProperties and the attribute filter run again on every enumeration.
            /// </summary>
            private class NetworkPropertyAttribute : Attribute
            {
                public NetworkPropertyAttribute() { }
            }

            /// <summary>
            /// Force a refresh of network properties and device property panel, if currently visible
            /// </summary>
            public void RefreshNetworkProperties()
            {
                // Re-reads every property marked with NetworkPropertyAttribute, such as the link,
                // DHCP and address settings, then schedules the panel refresh.
                ReadAllPropertiesInCollectionAndTriggerPropertiesPanelRefresh(PropertiesWithNetworkPropertyAttribute);
            }
            #endregion

            #region ValueDependsOnSmd4Unit_Methods
            /// <summary>
            /// All smd4 properties that need to refresh upon change of the device unit setting
            /// </summary>
            private readonly IEnumerable<PropertyInfo> PropertiesWithValueDependsOnSmd4UnitAttribute = typeof(SMD4ViewModel)
                .GetProperties()
                .Where(prop => System.Attribute.IsDefined(prop, typeof(ValueDependsOnSmd4UnitAttribute)));

            /// <summary>
            /// Marker for properties whose values depend on the unit setting; the Smd4Units,
            /// override and displacement-per-step setters re-read this set after their own write is
            /// queued.
            /// </summary>
            private class ValueDependsOnSmd4UnitAttribute : Attribute
            {
                public ValueDependsOnSmd4UnitAttribute() { }
            }

            /// <summary>
            /// Called after a units or override write; because that write was enqueued first, the
            /// re-reads are added to the queue after it.
            /// </summary>
            public void RefreshPropertiesWithValueDependsOnSmd4UnitAttribute()
            {
                ReadAllPropertiesInCollectionAndTriggerPropertiesPanelRefresh(PropertiesWithValueDependsOnSmd4UnitAttribute);
            }
            #endregion

            #region PropertiesWithDevicePropertyAttribute_Methods
            /// <summary>
            /// All SMD4 custom properties mapped to physical props
            /// </summary>
            private readonly IEnumerable<PropertyInfo> PropertiesWithDevicePropertyAttribute = typeof(SMD4ViewModel)
                .GetProperties()
                .Where(prop => System.Attribute.IsDefined(prop, typeof(DevicePropertyAttribute)));
            
            /// <summary>
            /// Marker for properties mapped to hardware values; GetDeviceProperties and the
            /// mechanism preset setter re-read the whole set.
            /// </summary>
            private class DevicePropertyAttribute : Attribute
            {
                public DevicePropertyAttribute() { }
            }

            /// <summary>
            /// Sets the refresh flag from a queued action rather than directly, placing it on the
            /// service queue behind any reads enqueued just before it.
            /// </summary>
            public void TriggerRefreshOfDevicePropertiesPanel()
            {
                smdService.Enqueue(new Action(() =>
                {
                    devicesViewModel.DevicePropertiesViewNeedsRefresh = true;
                }));
            }
            #endregion

            #region EncoderProps_PostfixMethods
            /// <summary>
            /// Formats a hardware displacement with no decimals when Smd4Units holds the default
            /// enum value and with four decimals otherwise, using the invariant culture so the
            /// decimal point is always a dot. For example 1234.56789 becomes "1235" with default
            /// units and "1234.5679" otherwise. Reading Smd4Units here may itself queue a units
            /// read the first time.
            /// </summary>
            private string DisplacementToString(double displacement)
            {
                string s = "F0";
                if (Smd4Units != default(MeasuementUnits))
                {
                    s = "F4";
                }
                return displacement.ToString(s, System.Globalization.CultureInfo.InvariantCulture);
            }
            #endregion

            #region Smd4EncoderBoardEncoderFlip
            /// <summary>
            /// Assigned in the constructor to the encoder flip autoset command, which receives this
            /// view model and the devices view model.
            /// </summary>
            public virtual ICommand EncoderFlipAutosetDeviceCommand { get; protected set; }
            #endregion Smd4EncoderBoardEncoderFlip

            #region Backing stores for device state recolouring
            /// <summary>
            /// The connection timer writes this field directly, bypassing the DeviceStateColor
            /// setter, and then raises DeviceStateColor itself at the end of each tick.
            /// </summary>
            private string deviceStateColor = "Gray";
            private string textColor = "Gray";
            #endregion Backing stores for device state recolouring
            public bool UIrequest = true;
            /// <summary>
            /// Gate for WidgetTimerTick: cleared when a batch of widget reads is queued and set
            /// again by an action queued behind them, so the 50 ms timer does not queue a new batch
            /// until the service has reached that action.
            /// </summary>
            private bool AllowedToGetMoreWidgetValues = true;
            /// <summary>
            /// Requested start button state; the StartEnabled getter also requires DeviceConnected,
            /// so the button reads as disabled while disconnected whatever this holds.
            /// </summary>
            private bool startEnabled = true;
            private bool stopEnabled = false;
            private bool tabItemEnabled = true;
            /// <summary>
            /// Requested tab state; TabControlEnabled combines it with DeviceConnected in the same
            /// way as StartEnabled.
            /// </summary>
            private bool tabControlEnabled = true;
            private bool deviceConnected = false;
            private double _nudgeStepsSMD4;
            /// <summary>
            /// Warning text set by StatusFlag when the encoder-not-ready status bit is on and
            /// cleared when it is off; DeviceState shows it while the device is Ready.
            /// </summary>
            private string warning = "";
            /// <summary>
            /// Status text set by StatusFlag for an active enabled limit or for baking; DeviceState
            /// shows it only when GetState is true and the device is Ready.
            /// </summary>
            private string state = "";
            /// <summary>
            /// Fixed widget size reported through ActualHeight and ActualWidth; nothing in this
            /// class changes it.
            /// </summary>
            private readonly int actualHeight = 314;
            private readonly int actualWidth = 400;
            /// <summary>
            /// Builds the view model for one device model and wires it to the shared devices view
            /// model and stores. Timers are not started here; InitDevice does that, and StartValues
            /// adds the device to the lists and queues the first reads.
            /// </summary>
            public SMD4ViewModel(DeviceModel model, DevicesViewModel devicesViewModel, IOwnedDevicesStore ownedDevicesStore, WorkspacesViewModel workspaces, CandidatesViewModel.ControllerType controllerType)
            {
                DeviceType = controllerType;
                // First throws InvalidOperationException when the workspaces hold no
                // DevicePropertiesViewModel, so one must exist before any device is created.
                DevicePropertiesViewModel = workspaces.Workspaces.OfType<DevicePropertiesViewModel>().First();
                Device = model;
                Disconnect = false;
                // Each device gets its own service instance, so hardware work for one controller
                // is queued separately from other devices.
                smdService = new Services.SmdService();
                this.devicesViewModel = devicesViewModel;
                // Overwrites the shared devices view model's workspace reference with the one
                // passed in; every device constructed sets it again.
                this.devicesViewModel._workspacesViewModel = workspaces;
                _ownedDeviceStore = ownedDevicesStore;
                // Single-device commands receive this instance, while selection commands receive
                // the shared SelectedStepMotors collection, so they act on whatever is selected
                // when they execute.
                StartMotionSingle = new Commands.StartMotionSingleCommand(this, this.devicesViewModel);
                StartMotion = new Commands.StartMotionCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
                StopMotion = new Commands.StopMotionCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
                StopMotionSingle = new Commands.StopMotionSingleCommand(this, this.devicesViewModel);
                RemoveDevice = new Commands.RemoveDeviceCommand(_ownedDeviceStore, this.devicesViewModel.SelectedStepMotors, this.devicesViewModel._projectModel, this.devicesViewModel);
                NudgeLeftCommand = new Commands.Devices.NudgeNegativeCommand(this, this.devicesViewModel);
                NudgeRightCommand = new Commands.Devices.NudgePositiveCommand(this, this.devicesViewModel);
                SpinCcwCommand = new Commands.Devices.SpinCcwCommand(this, this.devicesViewModel);
                SpinCwCommand = new Commands.Devices.SpinCwCommand(this, this.devicesViewModel);
                MoveToZeroCommand = new Commands.Devices.MoveToZeroCommand(this, this.devicesViewModel);
                ResetHardwareCommand = new Commands.ResetHardwareCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
                ClearFaultsCommand = new Commands.Devices.ClearFaultsCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
                ConnectCommand = new Commands.Devices.ConnectCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
                DisconnectCommand = new Commands.Devices.DisconnectCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
                IdentifyCommand = new Commands.Devices.IdentifyCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
                IdentifySingleCommand = new Commands.Devices.IdentifySingleCommand(this, this.devicesViewModel);
                IdentifySideBarCommand = new Commands.Devices.IdentifySideBarCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
                ResetAbsoluteCounter = new Commands.Devices.ResetAbsoluteCounterCommand(this);
                ResetRelativeCounter = new Commands.Devices.ResetRelativeCounterCommand(this);
                Smd4EncoderIncrementalResetZCommand = new Commands.IncrementalEncoderResetZCommand(this.devicesViewModel.SelectedStepMotors, this.devicesViewModel);
                EncoderFlipAutosetDeviceCommand = new Commands.Devices.EncoderFlipAutosetDeviceCommand(this, this.devicesViewModel); 
                // Application.Current must exist when the constructor runs, since its dispatcher
                // is stored here for the desync handler.
                uiDispatcher = Application.Current.Dispatcher;
                smdService.DeviceComsDesynchronized += smdService_deviceDesync;
                // Must follow the Device assignment above, because device is null until then and
                // this line would throw.
                smd4 = device.smd4Controller;
                Smd4EncoderBoardSerialNumber = new BoardSerialNumber();
                Smd4EncoderBoardFirmwareVersion = new FirmwareVersion();
            }

            //If the device desyncs with the host, we get an alert using this method
            private void smdService_deviceDesync(Action action)
            {
                // Invoke runs the message box on the UI thread and returns only after that
                // delegate finishes, so the thread that raised the event waits for it.
                uiDispatcher.Invoke(new Action(() => 
                {
                    Controls.Mk_MessageBox.Show(Controls.Mk_MessageBox.CannedMessages.FailedToAssignPropertyToDeviceAfterRetriesNowResyncing);
                }));
                // The next connection timer tick that finds the connection open sees this flag and
                // calls ReconnectMissingValues, which re-reads every device property.
                missing = true; //trigger a full resync on the next connection timer tick
            }

            /// <summary>
            /// Builds the tooltip from the resource, serial number and status name; for example
            /// resource COM3, serial 1234 and status Ready give "COM3, S/N 1234: Ready".
            /// Device.Metadata must be set or this throws.
            /// </summary>
            private void InitTooltip()
            {
                Tooltip = string.Format("{0}, S/N {1}: {2}", Device.Resource, Device.Metadata.Serial, Device.Status);
            }
            
            /// <summary>
            /// Gives the device a unique default name if it has none, sets a placeholder resource,
            /// then configures and starts the timers. Each call adds another handler to each
            /// timer's Tick event, so it is meant to run once per instance.
            /// </summary>
            public override void InitDevice()
            {
                devicesViewModel.NameIndex = 0;
                if (devicesViewModel.StepMotors.Count > 0)
                {
                    bool named = false;
                    // The search restarts at zero, and each inner step either skips a taken
                    // Device_N by incrementing NameIndex or, when Device_N is free and the device
                    // is unnamed, takes it. For example, with two motors named Device_0 and
                    // Device_1, the first pass steps past both and the second outer pass names
                    // this device Device_2. A device that already has a name only advances
                    // NameIndex and keeps its name.
                    for (int c = 0; c < devicesViewModel.StepMotors.Count && !named; c++)
                    {
                        for (int i = 0; i < devicesViewModel.StepMotors.Count; i++)
                        {
                            if (devicesViewModel.StepMotors.Any(d => d.Device.Name == "Device_" + devicesViewModel.NameIndex.ToString()))
                            {
                                devicesViewModel.NameIndex++;
                            }
                            else if (Device.Name == null)
                            {
                                DisplayName = "Device_" + devicesViewModel.NameIndex.ToString();
                                named = true;
                                break;
                            }
                        }
                    }
                    // Covers the loops ending before naming, for example with one existing motor
                    // named Device_0: the single pass increments NameIndex to 1 and ends, and this
                    // line assigns Device_1.
                    if (Device.Name == null)
                    {
                        DisplayName = "Device_" + devicesViewModel.NameIndex.ToString();
                    }
                }
                else if (Device.Name == null)
                {
                    // No other motors exist, so the first default name Device_0 is used.
                    DisplayName = "Device_" + devicesViewModel.NameIndex.ToString();
                }
                if (Resource == null)
                {
                    // Placeholder resource so the tooltip and Resource bindings have text when the
                    // model carries none.
                    Resource = "ResourceName";
                }

                InitTooltip();

                //Initialisiation of timers for the device to update itself in the background
                WidgetTimer.IsEnabled = false;
                // Setting IsEnabled false stops both timers before their intervals and handlers
                // are changed; all three are started again below.
                ConnectionTimer.IsEnabled = false;
                // Widget readouts every 50 ms, connection checks every 0.5 s and button-state
                // checks every 100 ms.
                WidgetTimer.Interval = TimeSpan.FromMilliseconds(50);
                ConnectionTimer.Interval = TimeSpan.FromSeconds(0.5);
                StepsButtonTimer.Interval = TimeSpan.FromMilliseconds(100);
                WidgetTimer.Tick += WidgetTimerTick;
                StepsButtonTimer.Tick += StepsTimerTick;
                ConnectionTimer.Tick += ConnectionTimerTick;
                // The connection timer starts first; its ticks may stop the steps and widget
                // timers again when the device is disconnected or faulted.
                ConnectionTimer.Start();
                StepsButtonTimer.Start();
                WidgetTimer.Start();

            }

            /// <summary>
            /// Identify state read from the controller; its setter only updates the cached field
            /// and notifies, so setting it sends nothing to the hardware.
            /// </summary>
            [DevicePropertyAttribute]
            public override bool IdentifyFunctionEnabled
            {
                get => GetDevicePropertyLogic(() => smd4.Identify, () => _IdentifyFunctionEnabled, x => _IdentifyFunctionEnabled = x);
                set => SetDeviceReadOnlyPropertyLogic(value, x => _IdentifyFunctionEnabled = x);
            }

            private bool _IdentifyFunctionEnabled;
            //Disables the start button when motors are running
            private void StepsTimerTick(object sender, EventArgs e)
            {
                // In Bake mode the start, stop and running states are left as they are. Reading
                // Smd4Mode may queue a mode read the first time.
                if (Smd4Mode.ToString() != "Bake")
                {
                    // ActualStepFrequency holds the text produced by DisplacementToString. Any
                    // nonzero parsed value, such as "1200", marks the motor running and swaps the
                    // buttons, while "0" marks it stopped.
                    if (double.TryParse(ActualStepFrequency, out double result))
                    {
                        if (double.Parse(ActualStepFrequency) != 0)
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
                        // An unparsable value, such as the "-" placeholder before the first read,
                        // is treated as stopped.
                        StartEnabled = true;
                        StopEnabled = false;
                        IsRunning = false;
                    }
                }
            }

            //Adds device to the Device viewmodel lists, does an initial get of the device properties and then updates the properties
            public override void StartValues()
            {
                // Adds the device to both the step motor and SMD4 lists; StepMotors is the list
                // InitDevice scans for taken default names.
                devicesViewModel.StepMotors.Add(this);
                devicesViewModel.SMD4s.Add(this);

                // Devices with the "Test" connection string skip all hardware reads; the
                // connection timer also stops itself for them.
                if (device.ConnectionString != "Test")
                {
                    WidgetGetValues();
                    GetDeviceProperties();
                }
            }

            /// <summary>
            /// Reassigns DisplayName to Device.Name through the setter, which raises DisplayName,
            /// then queues a re-read of every DevicePropertyAttribute property and the panel
            /// refresh. It always returns true because the reads only happen later on the service.
            /// </summary>
            public override bool GetDeviceProperties()
            {
                DisplayName = Device.Name;
                ReadAllPropertiesInCollectionAndTriggerPropertiesPanelRefresh(PropertiesWithDevicePropertyAttribute);
                OnPropertyChanged("Resource");
                return true;
            }
            
            //Queues reads of the values shown in the widget
            public override void WidgetGetValues()
            {
                // Forces fresh reads of the four live readouts by name, then queues a flag read;
                // the names must match the property names because ReadPropertyFromHardware finds
                // them through reflection.
                ReadPropertyFromHardware("ActualStepFrequency");
                ReadPropertyFromHardware("AbsolutePosition");
                ReadPropertyFromHardware("RelativePosition");
                ReadPropertyFromHardware("Smd4EncoderReading");
                QueueFlags();
            }
            
            //Reconnect to device, get all of the device properties, start the widget timer again if it was stopped.
            public override void ReconnectMissingValues()
            {
                // The flag is cleared before the re-read so the next connection tick does not
                // start another full resync.
                missing = false;
                GetDeviceProperties();

                // Restarts the widget timer, which the connection timer stops when the link is
                // lost or an exception occurs.
                if (WidgetTimer.IsEnabled == false)
                {
                    WidgetTimer.Start();
                }
            }
            //Timer to check the connection, if the device is disconnected - the tab is disabled, if the connection is lost - the tab is disabled
            //Also the connection light is updated to show the current connection state
            bool missing = false;
            /// <summary>
            /// Runs every 0.5 s. For a real device it checks whether the port or socket is open and
            /// the user has not disconnected, then updates connection state, fault state, light
            /// colour and timers, queues a reconnect when the link has dropped, and at the end
            /// raises change events for the state-related properties.
            /// </summary>
            private void ConnectionTimerTick(object sender, EventArgs e)
            {
                if (device.ConnectionString != "Test")
                {
                    try
                    {
                        // && binds tighter than ||, so this reads as (port open and not
                        // disconnected) or (socket open and not disconnected).
                        if (Device.smd4Controller.PortIsOpen && Disconnect == false ||
                            Device.smd4Controller.SocketIsOpen && Disconnect == false)
                        {
                            // Temperature is re-read on every tick, so a change of the temperature
                            // unit setting shows within about half a second.
                            ReadPropertyFromHardware("MotorTemperature");

                            // After a lost link or desync the device is removed from the current
                            // selection and all its device properties are re-read.
                            if (missing)
                            {
                                devicesViewModel.SelectedStepMotors.Remove(this);
                                ReconnectMissingValues();
                            }

                            // Marks connecting as not needed and disconnecting as available on the
                            // devices view model while this device is reachable.
                            devicesViewModel.DevicesNeedConnecting = false;
                            devicesViewModel.DevicesNeedDisconnecting = true;

                            // Queues the flag read that runs ErrorsFlag and StatusFlag later; the
                            // fault test below does not wait for it.
                            QueueFlags();

                            // Decides fault state from Local_Flags as it stands at this moment;
                            // any nonzero error value gives Fault, a red light, and stops the
                            // steps timer so the buttons keep their last state.
                            if (Device.smd4Controller.Local_Flags.Error != 0)
                            {                                
                                DeviceConnected = true;
                                Device.Status = DeviceModel.State.Fault;
                                deviceStateColor = "Red";
                                StepsButtonTimer.Stop();
                            }
                            else
                            {                                
                                DeviceConnected = true;
                                Device.Status = DeviceModel.State.Ready;
                                // No error: Ready with a green light and the steps timer running
                                // again.
                                deviceStateColor = "#5cb85c";
                                StepsButtonTimer.Start();

                                // An encoder-not-ready status bit turns the light orange while the
                                // state stays Ready; DeviceState then shows the warning text.
                                if (device.smd4Controller.Local_Flags.Status.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.EncoderNotReady))
                                {
                                    deviceStateColor = "Orange";
                                }
                            }
                        }
                        else
                        {
                            //If and when connection stops
                            if (!Disconnect)
                            {
                                // try to connect again
                                smdService.Enqueue(() =>
                                {
                                    // Queued rather than called here, so the reconnect attempt
                                    // runs on the service and this tick continues; missing is set
                                    // so a later successful tick performs the full re-read.
                                    Device.smd4Controller.Connect(Device.connectDes);
                                });
                                missing = true;

                            }
                            
                            // Runs both for a dropped link and for a user disconnect: the device
                            // shows as disconnected and the steps and widget timers stop, while
                            // the connection timer keeps ticking.
                            DeviceConnected = false;
                            Device.Status = DeviceModel.State.Disconnected;
                            deviceStateColor = "Gray";
                            StepsButtonTimer.Stop();
                            WidgetTimer.Stop();
                        }

                        // The tooltip is rebuilt after the status change so it shows the new
                        // state.
                        InitTooltip();
                    }
                    catch (System.Exception)
                    {
                        // Any exception while checking the controller is treated as a lost
                        // connection; missing is set so recovery triggers a full re-read.
                        missing = true;
                        WidgetTimer.Stop();
                        Device.Status = DeviceModel.State.Disconnected;
                        deviceStateColor = "Gray";
                        StepsButtonTimer.Stop();
                        DeviceConnected = false;
                        InitTooltip();
                    }
                }
                else
                {
                    // Test devices stop even the connection timer, so this branch runs once per
                    // start and the device stays Disconnected.
                    WidgetTimer.Stop();
                    ConnectionTimer.Stop();
                    Device.Status = DeviceModel.State.Disconnected;
                    DeviceConnected = false;
                    deviceStateColor = "Gray";
                    StepsButtonTimer.Stop();
                    InitTooltip();
                }

                // These notifications are raised on every tick; DeviceState is re-evaluated from
                // Device.Status, and its getter may itself set DeviceStateColor to blue before
                // DeviceStateColor is raised below.
                OnPropertyChanged("SMDMode");
                OnPropertyChanged("Tooltip");
                OnPropertyChanged("DeviceState");
                OnPropertyChanged("SMD4Faults");
                OnPropertyChanged("SMD4Warnings");
                OnPropertyChanged("DeviceStateColor");

            }

            /// <summary>
            /// Runs every 50 ms. A new batch of widget reads is queued only after the previous
            /// batch's trailing action has reopened the gate, so batches do not pile up behind a
            /// slow service.
            /// </summary>
            private void WidgetTimerTick(object sender, EventArgs e)
            {
                if (AllowedToGetMoreWidgetValues)
                {
                    AllowedToGetMoreWidgetValues = false;

                    WidgetGetValues();

                    // Queued after the reads and the flag request, so the gate opens only once the
                    // service has reached this action.
                    smdService.Enqueue(() =>
                    {
                        AllowedToGetMoreWidgetValues = true;
                    });
                }
            }

            //Start button is enabled for no motors running and with the device connected
            public override bool StartEnabled
            {
                // True only when both the requested state and DeviceConnected are true; for
                // example, StepsTimerTick can request true while the link is down and the button
                // still reads false.
                get
                {
                    if (startEnabled && DeviceConnected)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                set
                {
                    startEnabled = value;
                    OnPropertyChanged("StartEnabled");
                }
            }

            //Stop button is enabled for when motors are running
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

            //Device connected is declared
            public override bool DeviceConnected
            {
                get
                {
                    return deviceConnected;
                }
                // Raises TabControlEnabled and StartEnabled as well, since both getters combine
                // their own flag with this value.
                set
                {
                    deviceConnected = value;
                    OnPropertyChanged("DeviceConnected");
                    OnPropertyChanged("TabControlEnabled");
                    OnPropertyChanged("StartEnabled");
                }
            }

            //Nudge steps are used for the nudge up/down functions. Moves the device by a specified amount of steps
            //This variable sets the amount of steps
            //Only updates the SMD devices
            public override double NudgeStepsSMD4
            {
                get
                {
                    return _nudgeStepsSMD4;
                }
                set
                {
                    _nudgeStepsSMD4 = value;
                    OnPropertyChanged("NudgeStepsSMD4");
                }
            }

            /// <summary>
            /// Variable set to true if the disconnect button is pressed
            /// This variable is used in the connection timer to modify whether it stops when disconnect is hit
            /// </summary>
            public override bool Disconnect { get; set; }

            //This only applies to SMD controllers
            //Modes for Relative and Absolute movement
            /// <summary>
            /// An integer describing an option index, SMD Specific: points to the selected mode option radio-button
            /// </summary>
            private int _selectedOption = 0;
            /// <summary>
            /// An integer describing an option index, SMD Specific: points to the selected mode option radio-button
            /// </summary>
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

            /// <summary>
            /// Enable and disable the SMD device tabs
            /// </summary>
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

            //Tab enabled, only has to update once connected
            //Enable tabs until connection and/or read
            public override bool TabControlEnabled
            {
                // Same pattern as StartEnabled: the tab control is enabled only when both the
                // requested flag and DeviceConnected are true.
                get
                {
                    if (tabControlEnabled && DeviceConnected)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                set
                {
                    tabControlEnabled = value;
                    OnPropertyChanged("TabControlEnabled");
                }
            }

            //Forward or backwards motor motion
            private DeviceBaseClassViewModel.MovementType _movement;
            //Forward or backwards motor motion
            public override DeviceBaseClassViewModel.MovementType Movement
            {
                get
                {
                    return _movement;
                }
                set
                {
                    _movement = value;
                    OnPropertyChanged("Movement");
                }
            }

            //Motor controller velocity (Direction)
            private DeviceBaseClassViewModel.Direction _velocity;
            //Motor controller velocity (Direction)
            public override DeviceBaseClassViewModel.Direction Velocity
            {
                get
                {
                    return _velocity;
                }
                set
                {
                    _velocity = value;
                    OnPropertyChanged("Velocity");
                }
            }

            //The direction the result of the home command will end in
            /// <summary>
            /// Enum to store the home direction
            /// <see cref="DeviceBaseClassViewModel.Direction"/>
            /// </summary>
            private DeviceBaseClassViewModel.Direction _homeDirection;
            /// <summary>
            /// The direction the result of the home command will end in
            /// </summary>
            public override DeviceBaseClassViewModel.Direction HomeDirection
            {
                get
                {
                    return _homeDirection;
                }
                set
                {
                    _homeDirection = value;
                    OnPropertyChanged("HomeDirection");
                }
            }

            public override string GroupNameMovement
            {
                get
                {
                    // Serial number with "1" appended, for example serial 1234 gives "12341";
                    // distinct serials give each device a distinct group name.
                    return Device.Metadata.Serial + "1";
                }
            }

            //Grabs the SMD mode
            public override string SMDMode
            {
                get
                {
                    // Dummy controllers report "Dummy"; other devices report the mode name, which
                    // may queue a mode read the first time.
                    return DeviceType == CandidatesViewModel.ControllerType.DummySMD4? "Dummy": Smd4Mode.ToString();
                }
            }

            //Controls the opacity of the SMD controller widget in the device tabs space
            private float _Smd4ControlWindowOpacity;
            
            //Controls the opacity of the SMD controller widget in the device tabs space
            public float Smd4ControlWindowOpacity
            {
                get => _Smd4ControlWindowOpacity;
                // Uses SetPropertyLogic, which stores and notifies only when the new value differs
                // according to Equals.
                set => SetPropertyLogic(value, () => _Smd4ControlWindowOpacity, x => _Smd4ControlWindowOpacity = x);
            }


            //Texts for the connection light, disconnected = disconnected and as stated
            public override string DeviceState
            {
                // The getter has side effects: each evaluation resets the widget opacity to full
                // and the text colour, then may dim the widget or turn the state light blue. The
                // text is chosen in order: an active limit or baking while Ready, then the plain
                // device status.
                get
                {
                    Smd4ControlWindowOpacity = 1.0f;
                    TextColor = "#0078D7";

                    // GetState is true for an active enabled limit with global limits on, or for
                    // baking; while Ready this shows, for example, "Status: Baking" with a blue
                    // light.
                    if (GetState())
                    {
                        if (Device.Status == DeviceModel.State.Ready)
                        {
                            DeviceStateColor = "Blue";
                            return "Status: " + state;
                        }
                    }

                    switch (Device.Status)
                    {
                        case DeviceModel.State.Disconnected:
                            // Disconnected devices are drawn at 40 percent opacity.
                            Smd4ControlWindowOpacity = 0.4f;
                            return "Disconnected";
                        case DeviceModel.State.Ready:
                            // Ready with the encoder-not-ready bit set shows the warning text kept
                            // by StatusFlag.
                            if (device.smd4Controller.Local_Flags.Status.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.EncoderNotReady))
                            {
                                return "Warning: " + warning;
                            }
                            return "Ready";
                        case DeviceModel.State.Fault:
                            // Shows only the fault last passed to addtofaultslist. ErrorsFlag
                            // checks faults in a fixed order, so with both CurrentFault and
                            // VoltageFault active this shows VoltageFault; SMD4Faults lists all
                            // active faults.
                            return "Fault: " + GetEnumDescription(fault);
                        default:
                            return "Ready";
                    }
                }
            }

            /// <summary>
            /// A property containing a newline-separated list of device fault descriptions
            /// </summary>
            public string SMD4Faults
            {
                // One line per active fault, using each flag's Description attribute or its name;
                // an empty collection gives an empty string.
                get => string.Join(Environment.NewLine, Faults.Select(f => GetEnumDescription(f)));
            }

            /// <summary>
            /// Most recent fault added by addtofaultslist; it is not cleared when faults clear, and
            /// DeviceState only shows it while the status is Fault.
            /// </summary>
            private Equipment.SMD4Api.DeviceErrorFlag fault;


            /// <summary>
            /// Perform a reflection lookup to get the enum's description, if it has one,
            /// or to just ToString it if it doesn't.
            /// </summary>
            /// <param name="flag">the flag whose description you seek</param>
            /// <returns>The description of the flag</returns>
            private string GetEnumDescription(Equipment.SMD4Api.DeviceErrorFlag flag)
            {
                // Looks up the enum field named by the flag and reads its DescriptionAttribute.
                // The flag must be a single named member: a combined value's ToString is a
                // comma-separated list, GetField returns null for it, and GetCustomAttribute then
                // throws.
                string description = ((DescriptionAttribute)Attribute.GetCustomAttribute(
                        flag.GetType().GetField(flag.ToString()),
                        typeof(DescriptionAttribute)))
                    ?.Description;

                // Without a Description attribute the member name is used instead.
                if (description == null)
                {
                    return flag.ToString();
                }
                else
                {
                    return description;
                }
            }

            /// <summary>
            /// A property containing a newline-separated list of device warnings
            /// </summary>
            public string SMD4Warnings
            {
                get
                {
                    // Warnings already holds display strings, so they are joined directly, one per
                    // line.
                    return string.Join(Environment.NewLine, Warnings);
                }
            }

            /// <summary>
            /// Backing field for absolute steps
            /// </summary>
            private double _newAbsoluteStepsSMD4;
            /// <summary>
            /// Absolute steps for SMD controllers
            /// Has to be configured this way to distinguish between absolute and relative steps
            /// </summary>
            public override double NewAbsoluteStepsSMD4
            {
                get
                {
                    return _newAbsoluteStepsSMD4;
                }
                set
                {
                    _newAbsoluteStepsSMD4 = value;
                    OnPropertyChanged("NewAbsoluteStepsSMD4");
                }
            }

            /// <summary>
            /// Backing field for the new relative steps
            /// </summary>
            private double _newRelativeStepsSMD4;
            /// <summary>
            /// Number of relative steps to move
            /// </summary>
            public override double NewRelativeStepsSMD4
            {
                get
                {
                    return _newRelativeStepsSMD4;
                }
                set
                {
                    _newRelativeStepsSMD4 = value;
                    OnPropertyChanged("NewRelativeStepsSMD4");
                }
            }

            /// <summary>
            /// Interface for accessing the device properties panel.
            /// </summary>
            public override DevicesViewModel devicesViewModel { get; set; }
            /// <summary>
            /// The relevant device model for this device.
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


            //Height and width of the SMD widgets
            /// <summary>
            /// The height of the SMD widget
            /// </summary>
            public override int ActualHeight
            {
                get { return actualHeight; }
            }
            /// <summary>
            /// The width of the SMD Widget
            /// </summary>
            public override int ActualWidth
            {
                get { return actualWidth; }
            }

            /// <summary>
            /// Checks to see if any motors are running
            /// </summary>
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

            /// <summary>
            /// C# property to hold the local controller's Selected state
            /// </summary>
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
            /// <summary>
            /// Gets the serial port of the device: i.e. COM9
            /// </summary>
            public override string Resource
            {
                get
                {
                    // Proxies the model's resource, so InitDevice's placeholder is written into
                    // the model itself.
                    return Device.Resource;
                }
                set
                {
                    Device.Resource = value;
                    OnPropertyChanged("Resource");
                }
            }

            /// <summary>
            /// Hover tip for the device state light. Displays the device resource, the serial number, and the device status
            /// </summary>
            public override string Tooltip
            {
                get
                {
                    return tooltip;
                }
                set
                {
                    tooltip = value;
                    OnPropertyChanged("Tooltip");
                }
            }

            /// <summary>
            /// Controls the color of the tab's text.
            /// </summary>
            public override string TextColor
            {
                get
                {
                    return textColor;
                }
                set
                {
                    textColor = value;
                    OnPropertyChanged("TextColor");
                }
            }

            /// <summary>
            /// Controls the color of the device state light.
            /// </summary>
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
            /// Backing field for Smd4Devicename
            /// </summary>
            private string _Smd4Devicename;
            /// <summary>
            /// The device name
            /// </summary>
            [DevicePropertyAttribute]
            public override string Smd4Devicename
            {
                get
                {
                    // Each get mirrors the cached hardware name into DisplayName and so into
                    // Device.Name. Before the first read completes the cache is null, so the
                    // getter returns an empty string and leaves DisplayName unchanged.
                    string name = GetDevicePropertyLogic(() => smd4.DeviceName, () => _Smd4Devicename, x => _Smd4Devicename = x);
                    if (name != null)
                    {
                        DisplayName = name;
                    }
                    return name ?? string.Empty;
                }
                // The setter stores the name and DisplayName immediately, then queues the hardware
                // write of the same name.
                set => SetDevicePropertyLogic(value, x => smd4.DeviceName = x, x => 
                {
                    _Smd4Devicename = x;
                    DisplayName = x;
                });
            }

            /// <summary>
            /// Backing field for motor temperature
            /// Different to regular Mechatronics devices, conversion is done here
            /// </summary>
            private string _MotorTempeature;
            /// <summary>
            /// String property for motor temperature
            /// Convert temp to celsius or fahrenheit
            /// </summary>
            [DevicePropertyAttribute]
            public override string MotorTemperature
            {
                // Only a getter is defined here: it queues a read that converts the controller
                // temperature to display text at read time, so the shown unit follows
                // TemperatureSetting as of the last read.
                get => GetDevicePropertyLogic(() =>
                {
                    string temperature = Device.smd4Controller.MotorTemperature.ToString();
                    // Setting 0 appends degrees Celsius; any other value converts to Fahrenheit.
                    if (devicesViewModel.TemperatureSetting == 0)
                    {
                        temperature += "°C";
                    }
                    else
                    {
                        // Integer arithmetic on the parsed reading: 25 gives 25*9/5+32 = 77 °F,
                        // and 21 gives 189/5 = 37 after truncation, plus 32 = 69 °F. The reading's
                        // text must parse as an integer, or int.Parse throws when the queued read
                        // runs.
                        temperature = (int.Parse(temperature) * 9 / 5 + 32).ToString() + "°F";
                    }
                    return temperature;
                }, () => _MotorTempeature, x => _MotorTempeature = x);
            }

            /// <summary>
            /// Display name of device
            /// </summary>
            public override string DisplayName
            {
                // Stored on the model's Name, so Device.Name and DisplayName are the same value.
                get { return Device.Name; }
                set
                {
                    Device.Name = value;
                    OnPropertyChanged("DisplayName");
                }
            }

            /// <summary>
            /// Backing field for firmwareversion
            /// </summary>
            private double _FirmwareVersion;
            /// <summary>
            /// Firmware version for the SMD controller, grabbed from the controller
            /// </summary>
            [DevicePropertyAttribute]
            public override double FirmwareVersion
            {
                // The controller's firmware version is converted through its text form with the
                // invariant culture; that text must be a plain number, such as "1.2", or the parse
                // throws when the queued read runs.
                get => GetDevicePropertyLogic(() => double.Parse(Device.smd4Controller.FirmwareVersion.ToString(), System.Globalization.CultureInfo.InvariantCulture), () => _FirmwareVersion, x => _FirmwareVersion = x);
            }
            
            /// <summary>
            /// Backing field for Smd4Units
            /// </summary>
            private MeasuementUnits _Smd4Units;

            /// <summary>
            /// Unit to display for speed and acceleration values: the default unit when the
            /// override-with-steps setting is on, otherwise the device unit. The Smd4Units and
            /// override getters recompute it on each get.
            /// </summary>
            private MeasuementUnits _Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting;
            public override MeasuementUnits Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting
            {
                get => _Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting;
                set
                {
                    // Raises only when the value changes, so the recomputation on every get does
                    // not flood the UI with notifications.
                    if (value != _Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting)
                    {
                        _Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting = value;
                        OnPropertyChanged("Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting");
                    }
                }
            }

            /// <summary>
            /// Units for SMD controller
            /// </summary>
            [DevicePropertyAttribute]
            public override MeasuementUnits Smd4Units
            {
                get
                {
                    MeasuementUnits units = GetDevicePropertyLogic(() => smd4.Units, () => _Smd4Units, x => _Smd4Units = x);
                    // Uses the override backing field rather than its getter, so no extra read is
                    // queued here; the override getter performs the mirror computation with
                    // _Smd4Units.
                    Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting = _Smd4OverrideUnitsWithStepsForSpeedAndAcceleration ? default(MeasuementUnits) : units;
                    return units;
                }
                set
                {
                    // The unit write is queued before the re-reads below, so the unit-dependent
                    // values are fetched after the queued unit write.
                    SetDevicePropertyLogic(value, x => smd4.Units = x, x => _Smd4Units = x);

                    RefreshPropertiesWithValueDependsOnSmd4UnitAttribute();
                }
            }

            /// <summary>
            /// Backing field for Smd4OverrideUnitsWithStepsForSpeedAndAcceleration
            /// </summary>
            private bool _Smd4OverrideUnitsWithStepsForSpeedAndAcceleration;
            [DevicePropertyAttribute]
            public override bool Smd4OverrideUnitsWithStepsForSpeedAndAcceleration
            {
                get
                {
                    bool overrideUnits = GetDevicePropertyLogic(() => smd4.OverrideUnitsWithStepsForProfile, () => _Smd4OverrideUnitsWithStepsForSpeedAndAcceleration, x => _Smd4OverrideUnitsWithStepsForSpeedAndAcceleration = x);
                    Smd4UnitsWhereDependsOnOverrideUnitsWithStepsSetting = overrideUnits ? default(MeasuementUnits) : _Smd4Units;
                    return overrideUnits;
                }
                set
                {
                    // As with Smd4Units, the write is queued first and the unit-dependent set is
                    // re-read after it.
                    SetDevicePropertyLogic(value, x => smd4.OverrideUnitsWithStepsForProfile = x, x => _Smd4OverrideUnitsWithStepsForSpeedAndAcceleration = x);
                    RefreshPropertiesWithValueDependsOnSmd4UnitAttribute();
                }
            }

            /// <summary>
            /// Off until the first mode read completes; StepsTimerTick compares this mode's name
            /// with "Bake".
            /// </summary>
            private Mode _Smd4Mode = Mode.Off;
            [DevicePropertyAttribute]
            public override Mode Smd4Mode
            {
                get => GetDevicePropertyLogic(() => smd4.Mode, () => _Smd4Mode, x => _Smd4Mode = x);
                // The mode setter queues the write like the others; the running-state check in
                // StepsTimerTick depends on this cached mode.
                set => SetDevicePropertyLogic(value, x => smd4.Mode = x, x => _Smd4Mode = x);
            }

            /// <summary>
            /// Backing field for UseExternal
            /// </summary>
            private bool _UseExternal;
            [DevicePropertyAttribute]
            public override bool UseExternal
            {
                get => GetDevicePropertyLogic(() => smd4.UseExternalEnable, () => _UseExternal, x => _UseExternal = x);
                set => SetDevicePropertyLogic(value, x => smd4.UseExternalEnable = x, x => _UseExternal = x);
            }

            /// <summary>
            /// Backing field for RunCurrent
            /// </summary>
            private double _RunCurrent;
            [DevicePropertyAttribute]
            public override double RunCurrent
            {
                // RunCurrent, HoldCurrent and AccelerationCurrent follow the standard pattern: the
                // get reads through the cache, the set stores the value and queues the write.
                get => GetDevicePropertyLogic(() => smd4.RunCurrent, () => _RunCurrent, x => _RunCurrent = x);
                set => SetDevicePropertyLogic(value, x => smd4.RunCurrent = (double)x, x => _RunCurrent = x);
            }

            /// <summary>
            /// Backing field for HoldCurrent
            /// </summary>
            private double _HoldCurrent;
            [DevicePropertyAttribute]
            public override double HoldCurrent
            {
                get => GetDevicePropertyLogic(() => smd4.HoldCurrent, () => _HoldCurrent, x => _HoldCurrent = x);
                set => SetDevicePropertyLogic(value, x =>  smd4.HoldCurrent = (double)x, x => _HoldCurrent = x);
            }
            
            /// <summary>
            /// Backing field for AccelerationCurrent
            /// </summary>
            private double _AccelerationCurrent;
            [DevicePropertyAttribute]
            public override double AccelerationCurrent
            {
                get => GetDevicePropertyLogic(() => smd4.AccelerationCurrent, () => _AccelerationCurrent, x => _AccelerationCurrent = x);
                set => SetDevicePropertyLogic(value, x => smd4.AccelerationCurrent = (double)x, x => _AccelerationCurrent = x);
            }

            /// <summary>
            /// Backing field for CurrentReductionDelay
            /// </summary>
            private double _CurrentReductionDelay;
            [DevicePropertyAttribute]
            public override double CurrentReductionDelay
            {
                // The property name differs from the controller member it maps to,
                // DelayPerCurrentReductionStep.
                get => GetDevicePropertyLogic(() => smd4.DelayPerCurrentReductionStep, () => _CurrentReductionDelay, x => _CurrentReductionDelay = x);
                set => SetDevicePropertyLogic(value, x => smd4.DelayPerCurrentReductionStep = x, x => _CurrentReductionDelay = x);
            }

            /// <summary>
            /// Backing field for PowerDownDelay
            /// </summary>
            private double _PowerDownDelay;
            
            [DevicePropertyAttribute]
            public override double PowerDownDelay
            {
                get => GetDevicePropertyLogic(() => smd4.PowerdownDelay, () => _PowerDownDelay, x => _PowerDownDelay = x);
                set => SetDevicePropertyLogic(value, x => smd4.PowerdownDelay = x, x => _PowerDownDelay = x);
            }

            private Freewheel _FreewheelSMD4;
            [DevicePropertyAttribute]
            public override Freewheel FreewheelSMD4
            {
                get => GetDevicePropertyLogic(() => smd4.Freewheel, () => _FreewheelSMD4, x => _FreewheelSMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.Freewheel = x, x => _FreewheelSMD4 = x);
            }

            private TemperatureSensorType _TemperatureSensorSMD4;
            [DevicePropertyAttribute]
            public override TemperatureSensorType TemperatureSensorSMD4
            {
                // The controller's sensor type is cast to TemperatureSensorType on read, while the
                // setter hands the enum value to the controller directly.
                get => GetDevicePropertyLogic(() => (TemperatureSensorType)smd4.MotorTemperatureSensorType, () => _TemperatureSensorSMD4, x => _TemperatureSensorSMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotorTemperatureSensorType = x, x => _TemperatureSensorSMD4 = x);
            }

            /// <summary>
            /// Backing field for ActualStepFrequency
            /// </summary>
            private string _ActualStepFrequency = "-";
            /// <summary>
            /// Backing field for Smd4ActualSpeed
            /// </summary>
            private double _Smd4ActualSpeed;
            /// <summary>
            /// Property representing the speed of the device, encoder-measured when encoder readouts are shown.
            /// </summary>
            public double Smd4ActualSpeed
            {
                // Numeric speed for display. It comes from the step frequency text when encoder
                // readouts are hidden and from the encoder's absolute speed when they are shown.
                get => _Smd4ActualSpeed;
                set => SetPropertyLogic(value, () => _Smd4ActualSpeed, x => _Smd4ActualSpeed = x);
            }

            /// <summary>
            /// Actual step frequency of the device, as reported by the hardware
            /// </summary>
            [DevicePropertyAttribute]
            public override string ActualStepFrequency
            {
                // The cache starts as the "-" placeholder until the first read. Each read formats
                // the controller's step frequency with DisplacementToString and, unless encoder
                // readouts are shown, converts the same text back with the invariant culture into
                // Smd4ActualSpeed, for example "1234.5679" becomes 1234.5679.
                get => GetDevicePropertyLogic(() => DisplacementToString(smd4.ActualStepFrequency), () => _ActualStepFrequency, x =>
                {
                    _ActualStepFrequency = x;
                    if (!Smd4EncoderShowReadouts)
                    {
                        Smd4ActualSpeed = Convert.ToDouble(x, System.Globalization.CultureInfo.InvariantCulture);
                    }
                });
                // Setting only changes the cached text and notifies; nothing is sent to the
                // controller.
                set => SetDeviceReadOnlyPropertyLogic(value, x => _ActualStepFrequency = x);
            }

            /// <summary>
            /// Backing field for AbsolutePosition
            /// </summary>
            private string _AbsolutePosition = "-";
            private double _Smd4AbsolutePosition;


            /// <summary>
            /// Numeric absolute position, fed either from AbsolutePosition's text or from the
            /// encoder readout, in the same way as Smd4ActualSpeed.
            /// </summary>
            public double Smd4AbsolutePosition
            {
                get => _Smd4AbsolutePosition;
                set => SetPropertyLogic(value, () => _Smd4AbsolutePosition, x => _Smd4AbsolutePosition = x);
            }

            [DevicePropertyAttribute]
            public override string AbsolutePosition
            {
                // Cached text starts as "-"; reads format the controller position and, while
                // encoder readouts are hidden, parse it back into Smd4AbsolutePosition.
                get => GetDevicePropertyLogic(() => DisplacementToString(smd4.ActualPosition), () => _AbsolutePosition, x => 
                {
                    _AbsolutePosition = x;
                    if (!Smd4EncoderShowReadouts)
                    {
                        Smd4AbsolutePosition = Convert.ToDouble(x, System.Globalization.CultureInfo.InvariantCulture);
                    }
                });
                set => SetDeviceReadOnlyPropertyLogic(value, x => _AbsolutePosition = x);
            }

            /// <summary>
            /// Backing field for RelativePosition
            /// </summary>
            private string _RelativePosition = "-";
            private double _Smd4RelativePosition;


            /// <summary>
            /// Numeric relative position, fed from RelativePosition's text or from the encoder
            /// readout.
            /// </summary>
            public double Smd4RelativePosition
            {
                get => _Smd4RelativePosition;
                set => SetPropertyLogic(value, () => _Smd4RelativePosition, x => _Smd4RelativePosition = x);
            }
            
            [DevicePropertyAttribute]
            public override string RelativePosition
            {
                // Same as AbsolutePosition but for the relative counter; the "-" placeholder stays
                // until the first read.
                get => GetDevicePropertyLogic(() => DisplacementToString(smd4.RelativePosition), () => _RelativePosition, x => 
                {
                    _RelativePosition = x;
                    if (!Smd4EncoderShowReadouts)
                    {
                        Smd4RelativePosition = Convert.ToDouble(x, System.Globalization.CultureInfo.InvariantCulture);
                    }
                });
                set => SetDeviceReadOnlyPropertyLogic(value, x => _RelativePosition = x);
            }

            /// <summary>
            /// Backing field for AccelerationTime
            /// </summary>
            private double accelerationTime;
            /// <summary>
            /// Device profile settings
            /// </summary>
            public override double AccelerationTime
            {
                get
                {
                    return accelerationTime;
                }
                set
                {
                    // Zero or negative times are replaced by 0.01 so the division below never
                    // divides by zero.
                    if (value <= 0)
                    {
                        value = 0.01;
                    }
                    accelerationTime = value;
                    // Derives the acceleration from the cached step frequency and this time, and
                    // the Acceleration setter queues it to the controller. For example a step
                    // frequency of 1000 and a time of 0.5 give 2000; a time entered as 0 becomes
                    // 0.01 and gives 100000. The time itself is kept only here and is not read
                    // from the hardware.
                    Acceleration = _StepFrequency / accelerationTime;
                    OnPropertyChanged("AccelerationTime");
                }
            }
            
            /// <summary>
            /// Backing field for DecelerationTime
            /// </summary>
            private double decelerationTime;
            public override double DecelerationTime
            {
                get
                {
                    return decelerationTime;
                }
                set
                {
                    if (value <= 0)
                    {
                        value = 0.01;
                    }
                    decelerationTime = value;
                    // Same derivation as AccelerationTime but writing Deceleration; a cached step
                    // frequency of 0 gives a deceleration of 0.
                    Deceleration = _StepFrequency / decelerationTime;
                    OnPropertyChanged("DecelerationTime");
                }
            }

            /// <summary>
            /// Backing field for StartFrequency
            /// </summary>
            private double _StartFrequency;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double StartFrequency
            {
                // Marked as unit dependent, so it is re-read whenever the units, the override
                // setting or the displacement per step is changed.
                get => GetDevicePropertyLogic(() => smd4.StartFrequency, () => _StartFrequency, x => _StartFrequency = x);
                set => SetDevicePropertyLogic(value, x => smd4.StartFrequency = x, x => _StartFrequency = x);
            }

            /// <summary>
            /// Backing field for Acceleration
            /// </summary>
            private double _Acceleration;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Acceleration
            {
                get => GetDevicePropertyLogic(() => smd4.Acceleration, () => _Acceleration, x => _Acceleration = x);
                set => SetDevicePropertyLogic(value, x => smd4.Acceleration = x, x => _Acceleration = x);
            }

            /// <summary>
            /// Backing field for StepFrequency
            /// </summary>
            private double _StepFrequency;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double StepFrequency
            {
                // AccelerationTime and DecelerationTime divide this cached value, so their derived
                // rates use whatever frequency was last read or set.
                get => GetDevicePropertyLogic(() => smd4.StepFrequency, () => _StepFrequency, x => _StepFrequency = x);
                set => SetDevicePropertyLogic(value, x => smd4.StepFrequency = x, x => _StepFrequency = x);
            }

            /// <summary>
            /// Backing field for Deceleration
            /// </summary>
            private double _Deceleration;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Deceleration
            {
                get => GetDevicePropertyLogic(() => smd4.Deceleration, () => _Deceleration, x => _Deceleration = x);
                set => SetDevicePropertyLogic(value, x => smd4.Deceleration = x, x => _Deceleration = x);
            }
            
            /// <summary>
            /// Backing field for StopFrequency
            /// </summary>
            private double _StopFrequency;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double StopFrequency
            {
                get => GetDevicePropertyLogic(() => smd4.StopFrequency, () => _StopFrequency, x => _StopFrequency = x);
                set => SetDevicePropertyLogic(value, x => smd4.StopFrequency = x, x => _StopFrequency = x);

            }
            
            /// <summary>
            /// Backing field for WaitTime
            /// </summary>
            private double _WaitTime;
            [DevicePropertyAttribute]
            public override double WaitTime
            {
                // Maps to the controller's ZerowaitTime member.
                get => GetDevicePropertyLogic(() => smd4.ZerowaitTime, () => _WaitTime, x => _WaitTime = x);
                set => SetDevicePropertyLogic(value, x => smd4.ZerowaitTime = x, x => _WaitTime = x);
            }

            /// <summary>
            /// Backing field for FullStepTransition
            /// </summary>
            private double _FullStepTransition;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double FullStepTransition
            {
                // Maps to the controller's TransitionToMicrostep member.
                get => GetDevicePropertyLogic(() => smd4.TransitionToMicrostep, () => _FullStepTransition, x => _FullStepTransition = x);
                set => SetDevicePropertyLogic(value, x => smd4.TransitionToMicrostep = x, x => _FullStepTransition = x);
            }

            /// <summary>
            /// Backing field for FullToMicroTransition
            /// </summary>
            private double _FullToMicroTransition;
            /// <summary>
            /// Held only in this view model; it has no hardware read or write, and neither has
            /// MicroToFullTransition below.
            /// </summary>
            public override double FullToMicroTransition
            {
                get
                {
                    return _FullToMicroTransition;
                }
                set
                {
                    _FullToMicroTransition = value;
                    OnPropertyChanged("FullToMicroTransition");
                }
            }

            /// <summary>
            /// Backing field for MicroToFullTransition
            /// </summary>
            private double microToFullTransition;
            public override double MicroToFullTransition
            {
                get
                {
                    return microToFullTransition;
                }
                set
                {
                    microToFullTransition = value;
                    OnPropertyChanged("MicroToFullTransition");
                }
            }

            /// <summary>
            /// Backing field for MicroStepResolutionSMD4
            /// </summary>
            private MicrostepResolution _MicroStepResolutionSMD4 = MicrostepResolution._8;
            /// <summary>
            /// Shows the _8 resolution until the first read replaces it.
            /// </summary>
            [DevicePropertyAttribute]
            public override MicrostepResolution MicroStepResolutionSMD4
            {
                get => GetDevicePropertyLogic(() => smd4.Resolution, () => _MicroStepResolutionSMD4, x => _MicroStepResolutionSMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.Resolution = x, x => _MicroStepResolutionSMD4 = x);
            }

            /// <summary>
            /// Backing field for GlobalLimits
            /// </summary>
            private bool _GlobalLimits;
            [DevicePropertyAttribute]
            public override bool GlobalLimits
            {
                // Global limit enable; StatusFlag and GetState read this cached value to decide
                // whether limit bits count.
                get => GetDevicePropertyLogic(() => smd4.LimitsEnable, () => _GlobalLimits, x => _GlobalLimits = x);
                set => SetDevicePropertyLogic(value, x => smd4.LimitsEnable = x, x => _GlobalLimits = x);
            }

            public override string LimitPositive
            {
                get
                {
                    // Built from the enable flag, the polarity enum name and PositiveTag on each
                    // get, in the form "enable, polarity, tag"; reading it may queue reads of the
                    // enable and polarity properties.
                    return Convert.ToBoolean(LimitPositiveEnable) + ", " + LimitPositivePolaritySMD4.ToString() + ", " + PositiveTag;
                }
                set
                {
                    limitPositiveSMD4 = value;
                    OnPropertyChanged("LimitPositive");
                }
            }

            /// <summary>
            /// Backing field for LimitPositive
            /// </summary>
            private string limitPositiveSMD4 = "True, Active High, Positive";
            /// <summary>
            /// Backing field for LimitPositiveEnable
            /// </summary>
            private bool _LimitPositiveEnable;
            [DevicePropertyAttribute]
            public override bool LimitPositiveEnable
            {
                // Positive limit enable; StatusFlag requires it, along with GlobalLimits, before
                // reporting the high limit as active.
                get => GetDevicePropertyLogic(() => smd4.LimitPositiveEnable, () => _LimitPositiveEnable, x => _LimitPositiveEnable = x);
                set => SetDevicePropertyLogic(value, x => smd4.LimitPositiveEnable = x, x => _LimitPositiveEnable = x);
            }

            /// <summary>
            /// Backing field for LimitPositivePolaritySMD4
            /// </summary>
            private SignalPolarity _LimitPositivePolaritySMD4;
            [DevicePropertyAttribute]
            public override SignalPolarity LimitPositivePolaritySMD4
            {
                get => GetDevicePropertyLogic(() => smd4.LimitPositivePolarity, () => _LimitPositivePolaritySMD4, x => _LimitPositivePolaritySMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.LimitPositivePolarity = x, x => _LimitPositivePolaritySMD4 = x);
            }
            
            /// <summary>
            /// Backing field for PositiveTag
            /// </summary>
            private string positiveTag = "Positive";
            /// <summary>
            /// Label used in LimitPositive's text and in the limit state text built by StatusFlag.
            /// </summary>
            public override string PositiveTag
            {
                get
                {
                    return positiveTag;
                }
                set
                {
                    positiveTag = value;
                    OnPropertyChanged("PositiveTag");
                }
            }

            public override string LimitNegative
            {
                get
                {
                    // Same composition as LimitPositive, using the negative enable, polarity and
                    // NegativeTag.
                    return Convert.ToBoolean(LimitNegativeEnable) + ", " + LimitNegativePolaritySMD4.ToString() + ", " + NegativeTag;
                }
                set
                {
                    limitNegativeSMD4 = value;
                    OnPropertyChanged("LimitNegative");
                }
            }

            /// <summary>
            /// Backing field for LimitNegative
            /// </summary>
            private string limitNegativeSMD4 = "True, Active High, Negative";
            /// <summary>
            /// Backing field for LimitNegativeEnable
            /// </summary>
            private bool _LimitNegativeEnable;
            [DevicePropertyAttribute]
            public override bool LimitNegativeEnable
            {
                // Negative limit enable, required together with GlobalLimits before StatusFlag
                // reports the low limit as active.
                get => GetDevicePropertyLogic(() => smd4.LimitNegativeEnable, () => _LimitNegativeEnable, x => _LimitNegativeEnable = x);
                set => SetDevicePropertyLogic(value, x => smd4.LimitNegativeEnable = x, x => _LimitNegativeEnable = x);
            }
            
            /// <summary>
            /// Backing field for LimitNegativePolaritySMD4
            /// </summary>
            private SignalPolarity _LimitNegativePolaritySMD4;
            [DevicePropertyAttribute]
            public override SignalPolarity LimitNegativePolaritySMD4
            {
                get => GetDevicePropertyLogic(() => smd4.LimitNegativePolarity, () => _LimitNegativePolaritySMD4, x => _LimitNegativePolaritySMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.LimitNegativePolarity = x, x => _LimitNegativePolaritySMD4 = x);
            }

            /// <summary>
            /// Backing field for NegativeTag
            /// </summary>
            private string negativeTag = "Negative";
            public override string NegativeTag
            {
                get
                {
                    return negativeTag;
                }
                set
                {
                    negativeTag = value;
                    OnPropertyChanged("NegativeTag");
                }
            }

            /// <summary>
            /// Backing field for LimitStopModeSMD4
            /// </summary>
            private LimitStopMode _LimitStopModeSMD4;
            [DevicePropertyAttribute]
            public override LimitStopMode LimitStopModeSMD4
            {
                get => GetDevicePropertyLogic(() => smd4.LimitsStopMode, () => _LimitStopModeSMD4, x => _LimitStopModeSMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.LimitsStopMode = x, x => _LimitStopModeSMD4 = x);
            }

            /// <summary>
            /// Backing field for BakeTemp
            /// </summary>
            private int _BakeTemp;
            [DevicePropertyAttribute]
            public override int BakeTemp
            {
                get => GetDevicePropertyLogic(() => smd4.BakeTemperature, () => _BakeTemp, x => _BakeTemp = x);
                // The (ushort) cast keeps only the low 16 bits in the default unchecked context,
                // so for example 70000 would be sent as 4464.
                set => SetDevicePropertyLogic(value, x => smd4.BakeTemperature = (ushort)x, x => _BakeTemp = x);
            }

            /// <summary>
            /// Backing field for StepDirectionModeSMD4
            /// </summary>
            private StepDirectionMode _StepDirectionModeSMD4;
            [DevicePropertyAttribute]
            public override StepDirectionMode StepDirectionModeSMD4
            {
                get => GetDevicePropertyLogic(() => smd4.StepDirectionMode, () => _StepDirectionModeSMD4, x => _StepDirectionModeSMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.StepDirectionMode = x, x => _StepDirectionModeSMD4 = x);
            }

            /// <summary>
            /// Backing field for StepEdgeSMD4
            /// </summary>
            private StepDirectionEdge _StepEdgeSMD4;
            [DevicePropertyAttribute]
            public override StepDirectionEdge StepEdgeSMD4
            {
                get => GetDevicePropertyLogic(() => smd4.StepEdge, () => _StepEdgeSMD4, x => _StepEdgeSMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.StepEdge = x, x => _StepEdgeSMD4 = x);
            }

            /// <summary>
            /// Backing field for StepInterpolationSMD4
            /// </summary>
            private bool _StepInterpolationSMD4;
            [DevicePropertyAttribute]
            public override bool StepInterpolationSMD4
            {
                get => GetDevicePropertyLogic(() => smd4.StepInterpolation, () => _StepInterpolationSMD4, x => _StepInterpolationSMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.StepInterpolation = x, x => _StepInterpolationSMD4 = x);
            }

            /// <summary>
            /// Backing field for BoostEnableSMD4
            /// </summary>
            private bool _BoostEnableSMD4;
            [DevicePropertyAttribute]
            public override bool BoostEnableSMD4
            {
                // Boost enable setting on the controller; the boost status display flags come
                // separately from StatusFlag.
                get => GetDevicePropertyLogic(() => smd4.BoostEnable, () => _BoostEnableSMD4, x => _BoostEnableSMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.BoostEnable = x, x => _BoostEnableSMD4 = x);
            }

            /// <summary>
            /// Backing field for DisableBoostJumperFittedSMD4
            /// </summary>
            private bool _DisableBoostJumperFittedSMD4;
            public override bool DisableBoostJumperFittedSMD4
            {
                // The getter reads the jumper state from the controller, and the setter only
                // updates the cache and notifies.
                get => GetDevicePropertyLogic(() => smd4.BoostDisableJumperFitted, () => _DisableBoostJumperFittedSMD4, x => _DisableBoostJumperFittedSMD4 = x);
                set => SetDeviceReadOnlyPropertyLogic(value, x => _DisableBoostJumperFittedSMD4 = x);
            }

            /// <summary>
            /// Backing field for SMD4DeviceJoyStickMode
            /// </summary>
            private JoystickMode _SMD4DeviceJoyStickMode;
            [DevicePropertyAttribute]
            public override JoystickMode SMD4DeviceJoyStickMode
            {
                get => GetDevicePropertyLogic(() => smd4.JoystickMode, () => _SMD4DeviceJoyStickMode, x => _SMD4DeviceJoyStickMode = x);
                set => SetDevicePropertyLogic(value, x => smd4.JoystickMode = x, x => _SMD4DeviceJoyStickMode = x);
            }

            /// <summary>
            /// Backing field for JoystickEnable
            /// </summary>
            private bool _JoystickEnable;
            [DevicePropertyAttribute]
            public override bool JoystickEnable
            {
                get => GetDevicePropertyLogic(() => smd4.JoystickEnable, () => _JoystickEnable, x => _JoystickEnable = x);
                set => SetDevicePropertyLogic(value, x => smd4.JoystickEnable = x, x => _JoystickEnable = x);
            }

            /// <summary>
            /// Backing field for TerminationSMD4
            /// </summary>
            private bool _TerminationSMD4;
            [DevicePropertyAttribute]
            public override bool TerminationSMD4
            {
                get => GetDevicePropertyLogic(() => smd4.SerialTermination, () => _TerminationSMD4, x => _TerminationSMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.SerialTermination = x, x => _TerminationSMD4 = x);
            }

            /// <summary>
            /// Backing field for TurnaroundTimeSMD4
            /// </summary>
            private uint _TurnaroundTimeSMD4;
            [DevicePropertyAttribute]
            public override uint TurnaroundTimeSMD4
            {
                get => GetDevicePropertyLogic(() => smd4.TurnaroundDelay, () => _TurnaroundTimeSMD4, x => _TurnaroundTimeSMD4 = x);
                set => SetDevicePropertyLogic(value, x => smd4.TurnaroundDelay = x, x => _TurnaroundTimeSMD4 = x);
            }

            /// <summary>
            /// Backing field for Smd4ComsSerialRsMode
            /// </summary>
            private SerialMode _Smd4ComsSerialRsMode;
            [DevicePropertyAttribute]
            public override SerialMode Smd4ComsSerialRsMode
            {
                get => GetDevicePropertyLogic(() => smd4.SerialComsMode, () => _Smd4ComsSerialRsMode, x => _Smd4ComsSerialRsMode = x);
                set => SetDevicePropertyLogic(value, x => smd4.SerialComsMode = x, x => _Smd4ComsSerialRsMode = x);
            }

            /// <summary>
            /// Backing field for Smd4ComsSerialSlaveAddress
            /// </summary>
            private byte _Smd4ComsSerialSlaveAddress;
            [DevicePropertyAttribute]
            public override byte Smd4ComsSerialSlaveAddress
            {
                // Serial slave address held as a byte, so the property only carries values from 0
                // to 255.
                get => GetDevicePropertyLogic(() => smd4.SlaveAddress, () => _Smd4ComsSerialSlaveAddress, x => _Smd4ComsSerialSlaveAddress = x);
                set => SetDevicePropertyLogic(value, x => smd4.SlaveAddress = x, x => _Smd4ComsSerialSlaveAddress = x);
            }

            /// <summary>
            /// Backing field for Smd4ComsSerialBaud
            /// </summary>
            private BaudRateSMD4 _Smd4ComsSerialBaud;
            [DevicePropertyAttribute]
            public override BaudRateSMD4 Smd4ComsSerialBaud
            {
                // The controller reports the baud rate as an int, so the shared logic runs on int
                // and the backing accessors convert between int and the enum; a hardware value
                // becomes a named member only when it equals one of the enum's numeric values.
                get => (BaudRateSMD4)GetDevicePropertyLogic(() => smd4.BaudRate, () => (int)_Smd4ComsSerialBaud, x => _Smd4ComsSerialBaud = (BaudRateSMD4)x);
                set => SetDevicePropertyLogic(value, x => smd4.BaudRate = (int)x, x => _Smd4ComsSerialBaud = x);
            }

            /// <summary>
            /// Backing field for Smd4ComsNetLink
            /// </summary>
            private bool _Smd4ComsNetLink;
            /// <summary>
            /// Read-only
            /// </summary>
            [DevicePropertyAttribute]
            [NetworkPropertyAttribute]
            public override bool Smd4ComsNetLink
            {
                // The setter only touches the cache, so link state is never written to the
                // controller; it is one of the network properties re-read by
                // RefreshNetworkProperties.
                get => GetDevicePropertyLogic(() => smd4.EthernetLinkUp, () => _Smd4ComsNetLink, x => _Smd4ComsNetLink = x);
                set => SetDeviceReadOnlyPropertyLogic(value, x => _Smd4ComsNetLink = x);
            }

            /// <summary>
            /// Backing field for Smd4ComsNetDHCP
            /// </summary>
            private bool _Smd4ComsNetDHCP;
            [DevicePropertyAttribute]
            [NetworkPropertyAttribute]
            public override bool Smd4ComsNetDHCP
            {
                // DHCP setting, part of the network set re-read by RefreshNetworkProperties.
                get => GetDevicePropertyLogic(() => smd4.DHCP, () => _Smd4ComsNetDHCP, x => _Smd4ComsNetDHCP = x);
                set => SetDevicePropertyLogic(value, x => smd4.DHCP = x, x => _Smd4ComsNetDHCP = x);
            }

            /// <summary>
            /// Backing field for Smd4ComsNetIP
            /// </summary>
            private string _Smd4ComsNetIP;
            [DevicePropertyAttribute]
            [NetworkPropertyAttribute]
            public override string Smd4ComsNetIP
            {
                // Addresses are cached as text. The setter stores the text and updates the UI at
                // once, while IPAddress.Parse runs only in the queued write, so invalid text
                // throws FormatException when the service runs it.
                get => GetDevicePropertyLogic(() => smd4.IP.ToString(), () => _Smd4ComsNetIP, x => _Smd4ComsNetIP = x);
                set => SetDevicePropertyLogic(value, x => smd4.IP = System.Net.IPAddress.Parse(x), x => _Smd4ComsNetIP = x);
            }

            /// <summary>
            /// Backing field for Smd4ComsNetNetmask
            /// </summary>
            private string _Smd4ComsNetNetmask;
            [DevicePropertyAttribute]
            [NetworkPropertyAttribute]
            public override string Smd4ComsNetNetmask
            {
                // Same text caching and queued parse as the IP address, for the subnet mask.
                get => GetDevicePropertyLogic(() => smd4.SubnetMask.ToString(), () => _Smd4ComsNetNetmask, x => _Smd4ComsNetNetmask = x);
                set => SetDevicePropertyLogic(value, x => smd4.SubnetMask = System.Net.IPAddress.Parse(x), x => _Smd4ComsNetNetmask = x);
            }

            /// <summary>
            /// Backing field for Smd4ComsNetGateway
            /// </summary>
            private string _Smd4ComsNetGateway;
            [DevicePropertyAttribute]
            [NetworkPropertyAttribute]
            public override string Smd4ComsNetGateway
            {
                // Same text caching and queued parse as the IP address, for the gateway.
                get => GetDevicePropertyLogic(() => smd4.Gateway.ToString(), () => _Smd4ComsNetGateway, x => _Smd4ComsNetGateway = x);
                set => SetDevicePropertyLogic(value, x => smd4.Gateway = System.Net.IPAddress.Parse(x), x => _Smd4ComsNetGateway = x);
            }

            /// <summary>
            /// Backing field for Smd4ComsNetMAC
            /// </summary>
            private System.Net.NetworkInformation.PhysicalAddress _Smd4ComsNetMAC;
            /// <summary>
            /// Read-only
            /// </summary>
            [DevicePropertyAttribute]
            [NetworkPropertyAttribute]
            public override System.Net.NetworkInformation.PhysicalAddress Smd4ComsNetMAC
            {
                // The setter only changes the cached address, so nothing is written to the
                // controller.
                get => GetDevicePropertyLogic(() => smd4.MAC, () => _Smd4ComsNetMAC, x => _Smd4ComsNetMAC = x);
                set => SetDeviceReadOnlyPropertyLogic(value, x => _Smd4ComsNetMAC = x);
            }

            /// <summary>
            /// Backing field for Smd4EncoderBoardFirmwareVersion
            /// </summary>
            private FirmwareVersion _Smd4EncoderBoardFirmwareVersion;
            [DevicePropertyAttribute]
            public override FirmwareVersion Smd4EncoderBoardFirmwareVersion
            {
                // Firmware version of the encoder board, read through the cache like the other
                // device properties; only a getter is defined here.
                get => GetDevicePropertyLogic(() => smd4.Encoder.FirmwareVersion, () => _Smd4EncoderBoardFirmwareVersion, x => _Smd4EncoderBoardFirmwareVersion = x);
            }

            /// <summary>
            /// Backing field for Smd4EncoderBoardSerialNumber
            /// </summary>
            private BoardSerialNumber _Smd4EncoderBoardSerialNumber;
            [DevicePropertyAttribute]
            public override BoardSerialNumber Smd4EncoderBoardSerialNumber
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.BoardSerialNumber, () => _Smd4EncoderBoardSerialNumber, x => _Smd4EncoderBoardSerialNumber = x);
            }

            /// <summary>
            /// Backing store
            /// </summary>
            private bool _Smd4EncoderShowReadouts;
            /// <summary>
            /// True when the encoder readout flags report installed and available and an encoder
            /// type is selected; while true, the encoder readout supplies the numeric position and
            /// speed values instead of the step counters. Only the encoder reading handler sets it.
            /// </summary>
            public bool Smd4EncoderShowReadouts
            {
                get => _Smd4EncoderShowReadouts;
                private set => SetPropertyLogic(value, () => _Smd4EncoderShowReadouts, x => _Smd4EncoderShowReadouts = x);
            }

            /// <summary>
            /// Backing store
            /// </summary>
            private bool _Smd4EncoderReadoutsNotValid;
            public bool Smd4EncoderReadoutsNotValid
            {
                get => _Smd4EncoderReadoutsNotValid;
                private set => SetPropertyLogic(value, () => _Smd4EncoderReadoutsNotValid, x => _Smd4EncoderReadoutsNotValid = x);
            }

            /// <summary>
            /// Backing store
            /// </summary>
            private string _Smd4EncoderInfoMessageText;
            /// <summary>
            /// Short status text for the encoder area, set by the encoder reading handler to "Not
            /// installed", "None selected" or empty.
            /// </summary>
            public string Smd4EncoderInfoMessageText
            {
                get => _Smd4EncoderInfoMessageText;
                private set => SetPropertyLogic(value, () => _Smd4EncoderInfoMessageText, x => _Smd4EncoderInfoMessageText = x);
            }

            /// <summary>
            /// Backing field for Smd4EncoderReading
            /// </summary>
            private EncoderData _Smd4EncoderReading;
            [DevicePropertyAttribute]
            public override EncoderData Smd4EncoderReading
            {
                // Read on every widget tick. Each completed read updates the readout flags, the
                // information text and, when readouts are shown, the three numeric position and
                // speed values.
                get => GetDevicePropertyLogic(() => smd4.Encoder.Readout, () => _Smd4EncoderReading, x =>
                {
                    _Smd4EncoderReading = x;
                    // Reading Smd4EncoderSelection here may queue a selection read the first time;
                    // until that completes, the cached selection is used.
                    Smd4EncoderShowReadouts = x.Flags.HasFlag(EncoderFlag.Installed) && x.Flags.HasFlag(EncoderFlag.Available) && Smd4EncoderSelection != EncoderType.None;
                    Smd4EncoderReadoutsNotValid = Smd4EncoderShowReadouts && !x.Flags.HasFlag(EncoderFlag.Available);
                    // Message priority: not installed first, then installed with no encoder
                    // selected, otherwise no message.
                    if(!x.Flags.HasFlag(EncoderFlag.Installed))
                    {
                        Smd4EncoderInfoMessageText = "Not installed";
                    }
                    else if(x.Flags.HasFlag(EncoderFlag.Installed) && Smd4EncoderSelection == EncoderType.None)
                    {
                        Smd4EncoderInfoMessageText = "None selected";
                    }
                    else
                    {
                        Smd4EncoderInfoMessageText = "";
                    }
                    if(Smd4EncoderShowReadouts)
                    {
                        // The step-based readouts skip these numbers while Smd4EncoderShowReadouts
                        // is true, so only the encoder writes them then.
                        Smd4AbsolutePosition = x.Displacements.Absolute.Position;
                        Smd4RelativePosition = x.Displacements.Relative.Position;
                        Smd4ActualSpeed = x.Displacements.Absolute.Speed;
                    }
                });
            }

            /// <summary>
            /// Backing field for Smd4EncoderSelection
            /// </summary>
            private EncoderType _Smd4EncoderSelection;
            [DevicePropertyAttribute]
            public override EncoderType Smd4EncoderSelection
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.Selection, () => _Smd4EncoderSelection, x => _Smd4EncoderSelection = x);
                // Changing the selection writes it to the encoder; the readout handler uses the
                // new cached selection on its next completed read.
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.Selection = x, x => _Smd4EncoderSelection = x);
            }

            /// <summary>
            /// Backing field for Smd4EncoderUseIncrementalSignalE
            /// </summary>
            private bool _Smd4EncoderUseIncrementalSignalE;
            [DevicePropertyAttribute]
            public override bool Smd4EncoderUseIncrementalSignalE
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.UseIncrementalSignalE, () => _Smd4EncoderUseIncrementalSignalE, x => _Smd4EncoderUseIncrementalSignalE = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.UseIncrementalSignalE = x, x => _Smd4EncoderUseIncrementalSignalE = x);
            }

            private double _Smd4EncoderDisplacementPerCount;
            
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4EncoderDisplacementPerCount
            {
                // Unit-dependent encoder scaling, re-read together with the other unit-dependent
                // values.
                get => GetDevicePropertyLogic(() => smd4.Encoder.DisplacementPerCount, () => _Smd4EncoderDisplacementPerCount, x => _Smd4EncoderDisplacementPerCount = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.DisplacementPerCount = x, x => _Smd4EncoderDisplacementPerCount = x);
            }
            
            /// <summary>
            /// Backing field for Smd4EncoderOffsetPosition
            /// </summary>
            private double _Smd4EncoderOffsetPosition;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4EncoderOffsetPosition
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.OffsetPosition, () => _Smd4EncoderOffsetPosition, x => _Smd4EncoderOffsetPosition = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.OffsetPosition = x, x => _Smd4EncoderOffsetPosition = x);
            }
            
            /// <summary>
            /// Backing field for Smd4EncoderOffsetPositionRelative
            /// </summary>
            private double _Smd4EncoderOffsetPositionRelative;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4EncoderOffsetPositionRelative
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.OffsetPositionRelative, () => _Smd4EncoderOffsetPositionRelative, x => _Smd4EncoderOffsetPositionRelative = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.OffsetPositionRelative = x, x => _Smd4EncoderOffsetPositionRelative = x);
            }
            
            /// <summary>
            /// Backing field for Smd4EncoderOffsetSpeed
            /// </summary>
            private double _Smd4EncoderOffsetSpeed;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4EncoderOffsetSpeed
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.OffsetSpeed, () => _Smd4EncoderOffsetSpeed, x => _Smd4EncoderOffsetSpeed = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.OffsetSpeed = x, x => _Smd4EncoderOffsetSpeed = x);
            }
            
            /// <summary>
            /// Backing field for Smd4EncoderOffsetSpeedRelative
            /// </summary>
            private double _Smd4EncoderOffsetSpeedRelative;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4EncoderOffsetSpeedRelative
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.OffsetSpeedRelative, () => _Smd4EncoderOffsetSpeedRelative, x => _Smd4EncoderOffsetSpeedRelative = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.OffsetSpeedRelative = x, x => _Smd4EncoderOffsetSpeedRelative = x);
            }
            
            /// <summary>
            /// Backing field for Smd4EncoderFlip
            /// </summary>
            private bool _Smd4EncoderFlip;
            [DevicePropertyAttribute]
            public override bool Smd4EncoderFlip
            {
                // Also re-read when the device reports an EncoderFlipChanged outbound message.
                get => GetDevicePropertyLogic(() => smd4.Encoder.Flip, () => _Smd4EncoderFlip, x => _Smd4EncoderFlip = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.Flip = x, x => _Smd4EncoderFlip = x);
            }

            /// <summary>
            /// Backing field for Smd4EncoderIncrementalPqLimitsEnable
            /// </summary>
            private bool _Smd4EncoderIncrementalPqLimitsEnable;
            [DevicePropertyAttribute]
            public override bool Smd4EncoderIncrementalPqLimitsEnable
            {
                // The P/Q limit settings map one-to-one onto the controller's IncrementalPqLimits
                // members.
                get => GetDevicePropertyLogic(() => smd4.Encoder.IncrementalPqLimits.Enable, () => _Smd4EncoderIncrementalPqLimitsEnable, x => _Smd4EncoderIncrementalPqLimitsEnable = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.IncrementalPqLimits.Enable = x, x => _Smd4EncoderIncrementalPqLimitsEnable = x);
            }

            /// <summary>
            /// Backing field for Smd4EncoderIncrementalPqLimitsUsePsignal
            /// </summary>
            private bool _Smd4EncoderIncrementalPqLimitsUsePsignal;
            [DevicePropertyAttribute]
            public override bool Smd4EncoderIncrementalPqLimitsUsePsignal
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.IncrementalPqLimits.UsePsignal, () => _Smd4EncoderIncrementalPqLimitsUsePsignal, x => _Smd4EncoderIncrementalPqLimitsUsePsignal = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.IncrementalPqLimits.UsePsignal = x, x => _Smd4EncoderIncrementalPqLimitsUsePsignal = x);
            }

            /// <summary>
            /// Backing field for Smd4EncoderIncrementalPqLimitsUseQsignal
            /// </summary>
            private bool _Smd4EncoderIncrementalPqLimitsUseQsignal;
            [DevicePropertyAttribute]
            public override bool Smd4EncoderIncrementalPqLimitsUseQsignal
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.IncrementalPqLimits.UseQsignal, () => _Smd4EncoderIncrementalPqLimitsUseQsignal, x => _Smd4EncoderIncrementalPqLimitsUseQsignal = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.IncrementalPqLimits.UseQsignal = x, x => _Smd4EncoderIncrementalPqLimitsUseQsignal = x);
            }

            /// <summary>
            /// Backing field for Smd4EncoderIncrementalPqLimitsSwap
            /// </summary>
            private bool _Smd4EncoderIncrementalPqLimitsSwap;
            [DevicePropertyAttribute]
            public override bool Smd4EncoderIncrementalPqLimitsSwap
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.IncrementalPqLimits.Swap, () => _Smd4EncoderIncrementalPqLimitsSwap, x => _Smd4EncoderIncrementalPqLimitsSwap = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.IncrementalPqLimits.Swap = x, x => _Smd4EncoderIncrementalPqLimitsSwap = x);
            }
            
            /// <summary>
            /// Backing field for Smd4EncoderIncrementalPqLimitsStopMode
            /// </summary>
            private LimitStopMode _Smd4EncoderIncrementalPqLimitsStopMode;
            [DevicePropertyAttribute]
            public override LimitStopMode Smd4EncoderIncrementalPqLimitsStopMode
            {
                get => GetDevicePropertyLogic(() => smd4.Encoder.IncrementalPqLimits.StopMode, () => _Smd4EncoderIncrementalPqLimitsStopMode, x => _Smd4EncoderIncrementalPqLimitsStopMode = x);
                set => SetDevicePropertyLogic(value, x => smd4.Encoder.IncrementalPqLimits.StopMode = x, x => _Smd4EncoderIncrementalPqLimitsStopMode = x);
            }

            /// <summary>
            /// Backing field for Smd4MotionControlMechPreset
            /// </summary>
            private MechPreset _Smd4MotionControlMechPreset;
            [DevicePropertyAttribute]
            public override MechPreset Smd4MotionControlMechPreset
            {
                get => GetDevicePropertyLogic(() => smd4.MotionControl.MechanismPreset, () => _Smd4MotionControlMechPreset, x => _Smd4MotionControlMechPreset = x);
                set
                {
                    // The preset write is queued before the re-reads, and every
                    // DevicePropertyAttribute property is re-read after it; Where(x => true)
                    // passes the whole set unchanged.
                    SetDevicePropertyLogic(value, x => smd4.MotionControl.MechanismPreset = x, x => _Smd4MotionControlMechPreset = x);

                    // Refresh all values that might depend on preset settings
                    ReadAllPropertiesInCollectionAndTriggerPropertiesPanelRefresh(
                        PropertiesWithDevicePropertyAttribute.Where(x => true)); // Any value with the DevicePropertyAttribute
                }
            }
            
            /// <summary>
            /// Backing field for Smd4MotionControlDisplacementPerStep
            /// </summary>
            private double _Smd4MotionControlDisplacementPerStep;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4MotionControlDisplacementPerStep
            {
                get => GetDevicePropertyLogic(() => smd4.MotionControl.DisplacementPerStep, () => _Smd4MotionControlDisplacementPerStep, x => _Smd4MotionControlDisplacementPerStep = x);
                set
                {
                    // This property is itself unit dependent, so it is re-read along with the rest
                    // of that set after the write.
                    SetDevicePropertyLogic(value, x => smd4.MotionControl.DisplacementPerStep = x, x => _Smd4MotionControlDisplacementPerStep = x);

                    // Refresh all values that depend on unit settings
                    ReadAllPropertiesInCollectionAndTriggerPropertiesPanelRefresh(PropertiesWithValueDependsOnSmd4UnitAttribute);
                }
            }

            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionEndpointCorrectionBehaviour
            /// </summary>
            private MotionControlSubfunctionBehaviourOption _Smd4MotionControlSubfunctionEndpointCorrectionBehaviour;
            [DevicePropertyAttribute]
            public override MotionControlSubfunctionBehaviourOption Smd4MotionControlSubfunctionEndpointCorrectionBehaviour
            {
                // Endpoint correction settings map onto the controller's EndpointCorrection
                // members; the tolerance is unit dependent, the other three are not.
                get => GetDevicePropertyLogic(() => smd4.MotionControl.EndpointCorrection.Behaviour, () => _Smd4MotionControlSubfunctionEndpointCorrectionBehaviour, x => _Smd4MotionControlSubfunctionEndpointCorrectionBehaviour = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.EndpointCorrection.Behaviour = x, x => _Smd4MotionControlSubfunctionEndpointCorrectionBehaviour = x);
            }

            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations
            /// </summary>
            private uint _Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations;
            [DevicePropertyAttribute]
            public override uint Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations
            {
                // Maps to the controller member NumberOfOfIterations.
                get => GetDevicePropertyLogic(() => smd4.MotionControl.EndpointCorrection.NumberOfOfIterations, () => _Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations, x => _Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.EndpointCorrection.NumberOfOfIterations = x, x => _Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations = x);
            }
            
            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionEndpointCorrectionTolerance
            /// </summary>
            private double _Smd4MotionControlSubfunctionEndpointCorrectionTolerance;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4MotionControlSubfunctionEndpointCorrectionTolerance
            {
                get => GetDevicePropertyLogic(() => smd4.MotionControl.EndpointCorrection.Tolerance, () => _Smd4MotionControlSubfunctionEndpointCorrectionTolerance, x => _Smd4MotionControlSubfunctionEndpointCorrectionTolerance = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.EndpointCorrection.Tolerance = x, x => _Smd4MotionControlSubfunctionEndpointCorrectionTolerance = x);
            }
            
            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard
            /// </summary>
            private bool _Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard;
            [DevicePropertyAttribute]
            public override bool Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard
            {
                get => GetDevicePropertyLogic(() => smd4.MotionControl.EndpointCorrection.ErrorGuard, () => _Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard, x => _Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.EndpointCorrection.ErrorGuard = x, x => _Smd4MotionControlSubfunctionEndpointCorrectionErrorGuard = x);
            }

            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour
            /// </summary>
            private MotionControlSubfunctionBehaviourOption _Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour;
            [DevicePropertyAttribute]
            public override MotionControlSubfunctionBehaviourOption Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour
            {
                // Range-of-motion limiter behaviour; its two values are unit dependent and re-read
                // after a unit change.
                get => GetDevicePropertyLogic(() => smd4.MotionControl.RangeOfMotionLimiter.Behaviour, () => _Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour, x => _Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.RangeOfMotionLimiter.Behaviour = x, x => _Smd4MotionControlSubfunctionRangeOfMotionLimiterBehaviour = x);
            }
            
            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne
            /// </summary>
            private double _Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne
            {
                get => GetDevicePropertyLogic(() => smd4.MotionControl.RangeOfMotionLimiter.ValueOne, () => _Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne, x => _Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.RangeOfMotionLimiter.ValueOne = x, x => _Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne = x);
            }
            
            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo
            /// </summary>
            private double _Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo
            {
                get => GetDevicePropertyLogic(() => smd4.MotionControl.RangeOfMotionLimiter.ValueTwo, () => _Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo, x => _Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.RangeOfMotionLimiter.ValueTwo = x, x => _Smd4MotionControlSubfunctionRangeOfMotionLimiterValueTwo = x);
            }
            
            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered
            /// </summary>
            private bool _Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered;
            [DevicePropertyAttribute]
            public override bool Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered
            {
                get => GetDevicePropertyLogic(() => smd4.MotionControl.RangeOfMotionLimiter.EnableForJoystickAndSdeTriggered, () => _Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered, x => _Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.RangeOfMotionLimiter.EnableForJoystickAndSdeTriggered = x, x => _Smd4MotionControlSubfunctionRangeOfMotionLimiterEnableForJoystickAndSdeTriggered = x);
            }

            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionGuardBehaviour
            /// </summary>
            private MotionControlSubfunctionBehaviourOption _Smd4MotionControlSubfunctionGuardBehaviour;
            [DevicePropertyAttribute]
            public override MotionControlSubfunctionBehaviourOption Smd4MotionControlSubfunctionGuardBehaviour
            {
                // Motion guard behaviour; its two values are unit dependent like the limiter
                // values.
                get => GetDevicePropertyLogic(() => smd4.MotionControl.MotionGuard.Behaviour, () => _Smd4MotionControlSubfunctionGuardBehaviour, x => _Smd4MotionControlSubfunctionGuardBehaviour = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.MotionGuard.Behaviour = x, x => _Smd4MotionControlSubfunctionGuardBehaviour = x);
            }
            
            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionGuardValueOne
            /// </summary>
            private double _Smd4MotionControlSubfunctionGuardValueOne;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4MotionControlSubfunctionGuardValueOne
            {
                get => GetDevicePropertyLogic(() => smd4.MotionControl.MotionGuard.ValueOne, () => _Smd4MotionControlSubfunctionGuardValueOne, x => _Smd4MotionControlSubfunctionGuardValueOne = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.MotionGuard.ValueOne = x, x => _Smd4MotionControlSubfunctionGuardValueOne = x);
            }
            
            /// <summary>
            /// Backing field for Smd4MotionControlSubfunctionGuardValueTwo
            /// </summary>
            private double _Smd4MotionControlSubfunctionGuardValueTwo;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4MotionControlSubfunctionGuardValueTwo
            {
                get => GetDevicePropertyLogic(() => smd4.MotionControl.MotionGuard.ValueTwo, () => _Smd4MotionControlSubfunctionGuardValueTwo, x => _Smd4MotionControlSubfunctionGuardValueTwo = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.MotionGuard.ValueTwo = x, x => _Smd4MotionControlSubfunctionGuardValueTwo = x);
            }

            /// <summary>
            /// Backing field for Smd4MotionControlNudgeValue
            /// </summary>
            private double _Smd4MotionControlNudgeValue;
            [DevicePropertyAttribute]
            [ValueDependsOnSmd4UnitAttribute]
            public override double Smd4MotionControlNudgeValue
            {
                // Nudge distance stored on the controller; unit dependent like the other
                // displacement settings.
                get => GetDevicePropertyLogic(() => smd4.MotionControl.Nudge.Value, () => _Smd4MotionControlNudgeValue, x => _Smd4MotionControlNudgeValue = x);
                set => SetDevicePropertyLogic(value, x => smd4.MotionControl.Nudge.Value = x, x => _Smd4MotionControlNudgeValue = x);
            }

            /// <summary>
            /// Executes an outbound message request.
            /// </summary>
            private void GetOutboundMessage()
            {
                // Fetches one outbound message on the service. Only EncoderFlipChanged is handled,
                // by re-reading the flip setting and refreshing the panel; other messages are read
                // and ignored. StatusFlag calls this whenever the pending-message bit is set.
                smdService.Enqueue(new Action(() =>
                {
                    switch (smd4.OutboundMessaging.GetMessage())
                    {
                        case (Equipment.SMD4Api.OutboundMessagingMessage.EncoderFlipChanged):
                            // Called from inside a queued action, so it queues a further read that
                            // runs after this one, and the panel refresh is queued after that
                            // read.
                            ReadPropertyFromHardware("Smd4EncoderFlip");
                            TriggerRefreshOfDevicePropertiesPanel();
                            break;
                        default:
                            break;
                    }
                }));
            }

            #region DeviceFaultMonitor
            /// <summary>
            /// Over current fault flag, for display purposes.
            /// </summary>
            private bool tshortErrorFlag;
            /// <summary>
            /// Over current fault flag, for display purposes.
            /// </summary>
            public override bool TshortErrorFlag
            {
                get
                {
                    return tshortErrorFlag;
                }
                set
                {
                    // These fault display setters raise PropertyChanged only when the value
                    // changes, so ErrorsFlag can assign every flag on each flag read without
                    // repeated notifications.
                    if (value != tshortErrorFlag)
                    {
                        tshortErrorFlag = value;
                        OnPropertyChanged("TshortErrorFlag");
                    }
                }
            }

            /// <summary>
            /// Motor Connection fault flag, for display purposes.
            /// </summary>
            private bool topenErrorFlag;
            /// <summary>
            /// Motor Connection fault flag, for display purposes.
            /// </summary>
            public override bool TopenErrorFlag
            {
                get
                {
                    return topenErrorFlag;
                }
                set
                {
                    if (value != topenErrorFlag)
                    {
                        topenErrorFlag = value;
                        OnPropertyChanged("TopenErrorFlag");
                    }
                }
            }

            /// <summary>
            /// Over voltage fault flag, for display purposes.
            /// </summary>
            private bool tovrErrorFlag;
            /// <summary>
            /// Over voltage fault flag, for display purposes.
            /// </summary>
            public override bool TovrErrorFlag
            {
                get
                {
                    return tovrErrorFlag;
                }
                set
                {
                    if (value != tovrErrorFlag)
                    {
                        tovrErrorFlag = value;
                        OnPropertyChanged("TovrErrorFlag");
                    }
                }
            }

            /// <summary>
            /// External disable fault flag, for display purposes.
            /// </summary>
            private bool externalDisableErrorFlag;
            /// <summary>
            /// External disable fault flag, for display purposes.
            /// </summary>
            public override bool ExternalDisableErrorFlag
            {
                get
                {
                    return externalDisableErrorFlag;
                }
                set
                {
                    if (value != externalDisableErrorFlag)
                    {
                        externalDisableErrorFlag = value;
                        OnPropertyChanged("ExternalDisableErrorFlag");
                    }
                }
            }

            /// <summary>
            /// Motor short fault flag, for display purposes.
            /// </summary>
            private bool motorShortErrorFlag;
            /// <summary>
            /// Motor short fault flag, for display purposes.
            /// </summary>
            public override bool MotorShortErrorFlag
            {
                get
                {
                    return motorShortErrorFlag;
                }
                set
                {
                    if (value != motorShortErrorFlag)
                    {
                        motorShortErrorFlag = value;
                        OnPropertyChanged("MotorShortErrorFlag");
                    }
                }
            }

            /// <summary>
            /// Emergency stop fault flag, for display purposes.
            /// </summary>
            private bool emergencyStopErrorFlag;
            /// <summary>
            /// Emergency stop fault flag, for display purposes.
            /// </summary>
            public override bool EmergencyStopErrorFlag
            {
                get
                {
                    return emergencyStopErrorFlag;
                }
                set
                {
                    if (value != emergencyStopErrorFlag)
                    {
                        emergencyStopErrorFlag = value;
                        OnPropertyChanged("EmergencyStopErrorFlag");
                    }
                }
            }

            /// <summary>
            /// Configuration fault flag, for display purposes.
            /// </summary>
            private bool configErrorFlag;
            /// <summary>
            /// Configuration fault flag, for display purposes.
            /// </summary>
            public override bool ConfigErrorFlag
            {
                get
                {
                    return configErrorFlag;
                }
                set
                {
                    if (value != configErrorFlag)
                    {
                        configErrorFlag = value;
                        OnPropertyChanged("ConfigErrorFlag");
                    }
                }
            }

            /// <summary>
            /// Set by StatusFlag from the BoostUVLO status bit, not by ErrorsFlag, and included in
            /// GetFault.
            /// </summary>
            private bool boostUVLOFlag;
            public override bool BoostUVLOFlag
            {
                get
                {
                    return boostUVLOFlag;
                }
                set
                {
                    if (value != boostUVLOFlag)
                    {
                        boostUVLOFlag = value;
                        OnPropertyChanged("BoostUVLOFlag");
                    }
                }
            }
            #endregion

            #region DeviceStatusMonitor
            /// <summary>
            /// JSCON enable status flag, for display purposes.
            /// </summary>
            private bool jsconStatusFlag = false;
            /// <summary>
            /// JSCON enable status flag, for display purposes.
            /// </summary>
            public override bool JsconStatusFlag
            {
                get
                {
                    return jsconStatusFlag;
                }
                set
                {
                    // Status display setters notify on every assignment, even when the value is
                    // unchanged, so each StatusFlag call raises all of them.
                    jsconStatusFlag = value;
                    OnPropertyChanged("JsconStatusFlag");
                }
            }

            /// <summary>
            /// Positive limit status flag, for display purposes.
            /// </summary>
            private bool limitPositiveStatusFlag = false;
            /// <summary>
            /// Positive limit status flag, for display purposes.
            /// </summary>
            public override bool LimitPositiveStatusFlag
            {
                get
                {
                    return limitPositiveStatusFlag;
                }
                set
                {
                    limitPositiveStatusFlag = value;
                    OnPropertyChanged("LimitPositiveStatusFlag");
                }
            }

            /// <summary>
            /// Negative limit status flag, for display purposes.
            /// </summary>
            private bool limitNegativeStatusFlag = false;
            /// <summary>
            /// Negative limit status flag, for display purposes.
            /// </summary>
            public override bool LimitNegativeStatusFlag
            {
                get
                {
                    return limitNegativeStatusFlag;
                }
                set
                {
                    limitNegativeStatusFlag = value;
                    OnPropertyChanged("LimitNegativeStatusFlag");
                }
            }


            /// <summary>
            /// External enable status flag, for display purposes.
            /// </summary>
            private bool extenStatusFlag = false;
            /// <summary>
            /// External enable status flag, for display purposes.
            /// </summary>
            public override bool ExtenStatusFlag
            {
                get
                {
                    return extenStatusFlag;
                }
                set
                {
                    extenStatusFlag = value;
                    OnPropertyChanged("ExtenStatusFlag");
                }
            }

            /// <summary>
            /// Identify status flag, for display purposes.
            /// </summary>
            private bool identStatusFlag = false;
            /// <summary>
            /// Identify status flag, for display purposes.
            /// </summary>
            public override bool IdentStatusFlag
            {
                get
                {
                    return identStatusFlag;
                }
                set
                {
                    identStatusFlag = value;
                    OnPropertyChanged("IdentStatusFlag");
                }
            }

            /// <summary>
            /// Standby status flag, for display purposes.
            /// </summary>
            private bool standbyStatusFlag = false;
            /// <summary>
            /// Standby status flag, for display purposes.
            /// </summary>
            public override bool StandbyStatusFlag
            {
                get
                {
                    return standbyStatusFlag;
                }
                set
                {
                    standbyStatusFlag = value;
                    OnPropertyChanged("StandbyStatusFlag");
                }
            }

            /// <summary>
            /// Bake status flag, for display purposes.
            /// </summary>
            private bool bakeStatusFlag = false;
            /// <summary>
            /// Bake status flag, for display purposes.
            /// </summary>
            public override bool BakeStatusFlag
            {
                get
                {
                    return bakeStatusFlag;
                }
                set
                {
                    bakeStatusFlag = value;
                    OnPropertyChanged("BakeStatusFlag");
                }
            }

            /// <summary>
            /// At speed status flag, for display purposes.
            /// </summary>
            private bool atSpeedStatusFlag = false;
            /// <summary>
            /// At speed status flag, for display purposes.
            /// </summary>
            public override bool AtSpeedStatusFlag
            {
                get
                {
                    return atSpeedStatusFlag;
                }
                set
                {
                    atSpeedStatusFlag = value;
                    OnPropertyChanged("AtSpeedStatusFlag");
                }
            }
            
            private bool encoderPresentStatusFlag = false;
            public override bool Smd4EncoderPresentStatusFlag
            {
                get
                {
                    return encoderPresentStatusFlag;
                }
                set
                {
                    encoderPresentStatusFlag = value;
                    OnPropertyChanged("Smd4EncoderPresentStatusFlag");
                }
            }

            private bool boostOperationalStatusFlag = false;
            public override bool BoostOperationalStatusFlag
            {
                get
                {
                    return boostOperationalStatusFlag;
                }
                set
                {
                    boostOperationalStatusFlag = value;
                    OnPropertyChanged("BoostOperationalStatusFlag");
                }
            }

            private bool boostDisableJumperFittedStatusFlag = false;
            public override bool BoostDisableJumperFittedStatusFlag
            {
                get
                {
                    return boostDisableJumperFittedStatusFlag;
                }
                set
                {
                    boostDisableJumperFittedStatusFlag = value;
                    OnPropertyChanged("BoostDisableJumperFittedStatusFlag");
                }
            }

            /// <summary>
            /// A bindable Observable Collection containing the faults of the device
            /// Note: because this is an observable collection, we have to use the CollectionChanged event
            /// when we wish to redraw the faults and warnings boxes
            /// not OnDevicePropertyChanged("SMD4Faults")
            /// </summary>
            private ObservableCollection<Equipment.SMD4Api.DeviceErrorFlag> _faults = new ObservableCollection<Equipment.SMD4Api.DeviceErrorFlag>();
            /// <summary>
            /// Holds each active fault once; ErrorsFlag adds and removes members through
            /// addtofaultslist and removefromfaultslist, which raises CollectionChanged, while
            /// replacing the whole collection raises Faults.
            /// </summary>
            public ObservableCollection<Equipment.SMD4Api.DeviceErrorFlag> Faults
            {
                get { return _faults; }
                set
                {
                    if (_faults != value)
                    {
                        _faults = value;
                        OnPropertyChanged(nameof(Faults));
                    }
                }
            }

            private ObservableCollection<string> _warnings = new ObservableCollection<string>();
            /// <summary>
            /// In this class only StatusFlag adds or removes warnings, and only the encoder warning
            /// text.
            /// </summary>
            public ObservableCollection<string> Warnings
            {
                get { return _warnings; }
                set
                {
                    if (_warnings != value)
                    {
                        _warnings = value;
                        OnPropertyChanged(nameof(Warnings));
                    }
                }
            }
            //Errors for SMD device
            public override void ErrorsFlag(Equipment.SMD4Api.DeviceErrorFlag errors)
            {
                // Stores the raw flags, then for each known fault bit adds or removes it in Faults
                // and sets the matching display flag. For example CurrentFault|ConfigFault leaves
                // both in Faults, TshortErrorFlag and ConfigErrorFlag true, the others false, and
                // fault set to ConfigFault because it is checked later.
                Smd4ErrorFlags = errors;
                if (errors.HasFlag(Equipment.SMD4Api.DeviceErrorFlag.CurrentFault))
                {
                    addtofaultslist(Equipment.SMD4Api.DeviceErrorFlag.CurrentFault);
                    TshortErrorFlag = true;
                }
                else
                {
                    removefromfaultslist(Equipment.SMD4Api.DeviceErrorFlag.CurrentFault);
                    TshortErrorFlag = false;
                }
                if (errors.HasFlag(Equipment.SMD4Api.DeviceErrorFlag.MotorConnectionFault))
                {
                    addtofaultslist(Equipment.SMD4Api.DeviceErrorFlag.MotorConnectionFault);
                    TopenErrorFlag = true;
                }
                else
                {
                    removefromfaultslist(Equipment.SMD4Api.DeviceErrorFlag.MotorConnectionFault);
                    TopenErrorFlag = false;
                }
                if (errors.HasFlag(Equipment.SMD4Api.DeviceErrorFlag.VoltageFault))
                {
                    addtofaultslist(Equipment.SMD4Api.DeviceErrorFlag.VoltageFault);
                    TovrErrorFlag = true;
                }
                else
                {
                    removefromfaultslist(Equipment.SMD4Api.DeviceErrorFlag.VoltageFault);
                    TovrErrorFlag = false;
                }
                if (errors.HasFlag(Equipment.SMD4Api.DeviceErrorFlag.MotorConnectionShortFault))
                {
                    addtofaultslist(Equipment.SMD4Api.DeviceErrorFlag.MotorConnectionShortFault);
                    MotorShortErrorFlag = true;
                }
                else
                {
                    removefromfaultslist(Equipment.SMD4Api.DeviceErrorFlag.MotorConnectionShortFault);
                    MotorShortErrorFlag = false;
                }
                if (errors.HasFlag(Equipment.SMD4Api.DeviceErrorFlag.ExternalDisableFault))
                {
                    addtofaultslist(Equipment.SMD4Api.DeviceErrorFlag.ExternalDisableFault);
                    ExternalDisableErrorFlag = true;
                }
                else
                {
                    removefromfaultslist(Equipment.SMD4Api.DeviceErrorFlag.ExternalDisableFault);
                    ExternalDisableErrorFlag = false;
                }
                if (errors.HasFlag(Equipment.SMD4Api.DeviceErrorFlag.EmergencyStop))
                {
                    addtofaultslist(Equipment.SMD4Api.DeviceErrorFlag.EmergencyStop);
                    EmergencyStopErrorFlag = true;
                }
                else
                {
                    removefromfaultslist(Equipment.SMD4Api.DeviceErrorFlag.EmergencyStop);
                    EmergencyStopErrorFlag = false;
                }
                if (errors.HasFlag(Equipment.SMD4Api.DeviceErrorFlag.ConfigFault))
                {
                    addtofaultslist(Equipment.SMD4Api.DeviceErrorFlag.ConfigFault);
                    ConfigErrorFlag = true;
                }
                else
                {
                    removefromfaultslist(Equipment.SMD4Api.DeviceErrorFlag.ConfigFault);
                    ConfigErrorFlag = false;
                }
                if (errors.HasFlag(Equipment.SMD4Api.DeviceErrorFlag.BoostUVLO))
                {
                    // BoostUVLO only changes the list here; its display flag is driven by
                    // StatusFlag.
                    addtofaultslist(Equipment.SMD4Api.DeviceErrorFlag.BoostUVLO);
                }
                else
                {
                    removefromfaultslist(Equipment.SMD4Api.DeviceErrorFlag.BoostUVLO);
                }
            }

            /// <summary>
            /// Private helper function for dealing with the observable collection
            /// </summary>
            /// <param name="value">The fault to add</param>
            private void addtofaultslist(Equipment.SMD4Api.DeviceErrorFlag value)
            {
                // Records the fault even if it is already listed, so fault names the last active
                // fault passed in during the current ErrorsFlag call.
                fault = value;
                // The Contains check keeps each fault listed once across repeated flag reads.
                if (!Faults.Contains(value))
                {
                    Faults.Add(value);
                }
            }

            /// <summary>
            /// Private helper function for dealing with the observable collection
            /// </summary>
            /// <param name="value">The fault to remove</param>
            private void removefromfaultslist(Equipment.SMD4Api.DeviceErrorFlag value)
            {
                // Removing an absent fault does nothing, so cleared bits can be removed on every
                // read.
                if (Faults.Contains(value))
                {
                    Faults.Remove(value);
                }
            }

            public Mode lastDeviceMode { get; private set; }

            /// <summary>
            /// SMD4 status flags, typed enum
            /// </summary>
            public override Equipment.SMD4Api.DeviceStatusFlag Smd4StatusFlags { get; set; }
            //Status for SMD device
            public override void StatusFlag(Equipment.SMD4Api.DeviceStatusFlag states)
            {
                // Stores the raw status, then sets each status display flag from its bit, builds
                // the state and warning text, fetches any pending outbound message and raises
                // Smd4StatusFlags.
                Smd4StatusFlags = states;
                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.ExternalSignalJoystickEnable))
                {
                    JsconStatusFlag = true;
                }
                else
                {
                    JsconStatusFlag = false;
                }

                // A limit counts only when its own enable and global limits are on; these getters
                // return cached values and may queue reads. When several conditions hold, the last
                // one wins for the state text: with an active positive limit and baking, state
                // ends as "Baking".
                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.LowLimitActive) && LimitNegativeEnable && GlobalLimits)
                {
                    state = "Limit " + NegativeTag + " Enabled";
                    LimitNegativeStatusFlag = true;
                }
                else
                {
                    LimitNegativeStatusFlag = false;
                }

                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.HighLimitActive) && LimitPositiveEnable && GlobalLimits)
                {
                    state = "Limit " + PositiveTag + " Enabled";
                    LimitPositiveStatusFlag = true;
                }
                else
                {
                    LimitPositiveStatusFlag = false;
                }

                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.ExtenFunction))
                {
                    ExtenStatusFlag = true;
                }
                else
                {
                    ExtenStatusFlag = false;
                }

                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.IdentFunction))
                {
                    IdentStatusFlag = true;
                }
                else
                {
                    IdentStatusFlag = false;
                }

                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.Standby))
                {
                    StandbyStatusFlag = true;
                }
                else
                {
                    StandbyStatusFlag = false;
                }

                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.Bake))
                {
                    state = "Baking";
                    BakeStatusFlag = true;
                }
                else
                {
                    BakeStatusFlag = false;
                }

                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.AtSpeedLimit))
                {
                    AtSpeedStatusFlag = true;
                }
                else
                {
                    AtSpeedStatusFlag = false;
                }

                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.BoostModeOperational))
                {
                    BoostOperationalStatusFlag = true;
                }
                else
                {
                    BoostOperationalStatusFlag = false;
                }

                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.BoostModeDisableJumperFitted))
                {
                    BoostDisableJumperFittedStatusFlag = true;
                }
                else
                {
                    BoostDisableJumperFittedStatusFlag = false;
                }

                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.BoostUVLO))
                {
                    BoostUVLOFlag = true;
                }
                else
                {
                    BoostUVLOFlag = false;
                }

                // The encoder warning is added once while the bit is set and removed by its exact
                // text when it clears, and the warning field follows the same state.
                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.EncoderNotReady))
                {
                    warning = "Motion controller disabled until next move";
                    if (!Warnings.Contains(warning))
                    {
                        Warnings.Add(warning);
                    }
                }
                else
                {
                    if (Warnings.Contains("Motion controller disabled until next move"))
                    {
                        Warnings.Remove("Motion controller disabled until next move");       
                    }
                    warning = "";
                }

                // A pending outbound message is fetched through the service on each status read
                // that reports the bit.
                if (states.HasFlag(Equipment.SMD4Api.DeviceStatusFlag.OutboundMessagingPending))
                {
                    GetOutboundMessage();
                }

                OnPropertyChanged(nameof(Smd4StatusFlags));
            }


            //Returns true if any fault flag is set
            public override bool GetFault()
            {
                // Bitwise | evaluates every flag; any true fault display flag, including the boost
                // undervoltage flag from StatusFlag, makes this true.
                return tshortErrorFlag | topenErrorFlag | tovrErrorFlag | externalDisableErrorFlag | motorShortErrorFlag | emergencyStopErrorFlag | configErrorFlag | BoostUVLOFlag;
            }

            //Grabs state flags to determine if device is not completely operational.
            public override bool GetState()
            {
                // With global limits on, an active limit or baking counts; with them off only
                // baking does. GlobalLimits is read through the cache and may queue a read.
                if (GlobalLimits)
                {
                    return limitPositiveStatusFlag || limitNegativeStatusFlag || bakeStatusFlag;
                }
                else
                {
                    return bakeStatusFlag;
                }
            }

            /// <summary>
            /// Query the Smd4 for its state via the network.
            /// This method should not be used by the GUI, as delays in completion would cause the GUI to hang.
            /// </summary>
            public override void UpdateFlagsNoQueue()
            {
                // Calls Flags() up to three times, so the error and status values come from
                // separate calls; when the first call gives null nothing is updated.
                if (Device.smd4Controller.Flags() != null)
                {
                    ErrorsFlag(Device.smd4Controller.Flags().Error);
                    StatusFlag(Device.smd4Controller.Flags().Status);
                }
            }

            /// <summary>
            /// Queue a network request for the device state, which will execute later.
            /// This method is intended for use by the GUI
            /// </summary>
            public override void QueueFlags()
            {
                // Wraps UpdateFlagsNoQueue in a queued action, so ErrorsFlag and StatusFlag run
                // when the service reaches it; the widget reads and the connection timer both call
                // this.
                smdService.Enqueue(new Action(() =>
                {
                    Device.smd4Controller.ActualStepFrequency.ToString();

                    UpdateFlagsNoQueue();
                }));
            }
            #endregion

            #region Script Functions

            //Removes the selected device
            public override void RemoveDeviceThroughScript()
            {
                // Wraps this device in a one-element list for the store's removal call.
                ObservableCollection<DeviceBaseClassViewModel> singledevicelist = new ObservableCollection<DeviceBaseClassViewModel> { this };
                _ownedDeviceStore.RemoveDevice(devicesViewModel._projectModel, singledevicelist.ToList());
            }

            //Removes all devices
            public override void RemoveAll()
            {
                // ToList passes a snapshot of all step motors, so changes the store makes to
                // StepMotors do not affect the list being removed.
                _ownedDeviceStore.RemoveDevice(devicesViewModel._projectModel, devicesViewModel.StepMotors.ToList());
            }
            #endregion
        }
}
