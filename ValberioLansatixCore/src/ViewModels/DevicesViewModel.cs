/*
 * Keeps one mixed list of every device view model and one list of the user's selection, and works
 * out from them the flags, count labels and per-type lists that the UI binds to. Change handlers
 * on both lists raise property-change notifications, and the derived getters recompute on every
 * read, so nothing is cached. The constructor hands the list instances to the command objects:
 * motion and stop commands get every device, and most other commands get only the selection. Port
 * and status changes on the devices are not watched here, so callers run UpdateDevices to refresh
 * the bindings. The command class at the end hands a gauge start action to the work queue of each
 * NGC3 that is in remote mode and is not a dummy.
 */
using Valberio.Lansatix.Core.Commands;
using Valberio.Lansatix.Core.Commands.Devices;
using Valberio.Lansatix.Core.Commands.Devices.NGC3Commands;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Properties;
using Valberio.Lansatix.Core.Stores;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Valberio.Lansatix.Core.ViewModels
{
    /// <summary>
    /// The view model behind the device panel. Its public properties are read by bindings and by
    /// the command classes, which are given this instance.
    /// </summary>
    public class DevicesViewModel : ViewModelBase
    {
        /// <summary>
        /// Only passed on to RemoveDeviceCommand; nothing else in this class reads it.
        /// </summary>
        private readonly IOwnedDevicesStore _ownedDevicesStore;


        /// <summary>
        /// Passed to RemoveDeviceCommand in the constructor. Because it is a public field, other
        /// code can swap it, but the command keeps the instance it was given.
        /// </summary>
        public ProjectModel _projectModel;
        public WorkspacesViewModel _workspacesViewModel;

        public bool DevicePropertiesViewNeedsRefresh;

        public int NameIndex;

        public DevicesViewModel(ProjectModel projectModel, IOwnedDevicesStore ownedDevicesStore)
        {
            _ownedDevicesStore = ownedDevicesStore;
            _projectModel = projectModel;

            // Both lists must exist before the handlers are attached and before the commands are
            // built, because the commands keep the instances passed to them here.
            SelectedStepMotors = new ObservableCollection<DeviceBaseClassViewModel>();
            StepMotors = new ObservableCollection<DeviceBaseClassViewModel>();

            // The selection handler below clears and fills SelectedSMD210, which is only created
            // further down this constructor. No item may be added to SelectedStepMotors before
            // that collection exists, or the handler throws.
            StepMotors.CollectionChanged += StepMotors_CollectionChanged;
            SelectedStepMotors.CollectionChanged += SelectedStepMotors_CollectionChanged;

            // RemoveDevice works on the selection and is also given the store, the project and
            // this view model.
            RemoveDevice = new RemoveDeviceCommand(_ownedDevicesStore, SelectedStepMotors, this._projectModel, this);
            // The quick stop, emergency stop and the two motion commands receive StepMotors, so
            // they act on every listed device, selected or not.
            QuickStop = new QuickStopCommand(StepMotors);
            EmergencyStop = new EmergencyStopCommand(StepMotors);
            StartMotionCommand = new StartMotionCommand(StepMotors, this);
            StopMotionCommand = new StopMotionCommand(StepMotors, this);
            // From here on, commands receive SelectedStepMotors and so only see the current
            // selection. They hold this exact collection object. Replacing it through the setter
            // would leave them, and the CollectionChanged handler, on the old instance.
            ResetHardwareCommand = new ResetHardwareCommand(SelectedStepMotors, this);
            ClearFaultCommand = new ClearFaultsCommand(SelectedStepMotors, this);
            ConnectCommand = new ConnectCommand(SelectedStepMotors, this);
            DisconnectCommand = new DisconnectCommand(SelectedStepMotors, this);
            IdentifyCommand = new IdentifyCommand(SelectedStepMotors, this);
            StoreSettingsCommand = new StoreSettingsCommand(SelectedStepMotors, this);
            FactoryResetCommand = new ResetToFactoryCommand(SelectedStepMotors, this);

            /*SMD4*/

            SetEpcToleranceToMinimumCommand = new SetEpcToleranceToMinimumCommand(SelectedStepMotors, this);
            // The SMD4 setting commands follow the same pattern: each one gets the live selection
            // and this view model, and is created once because its property is get-only.
            RefreshNetworkPropertiesCommand = new RefreshNetworkPropertiesCommand(SelectedStepMotors, this);
            SetStepFreqToMaxCommand = new SetStepFreqToMaxCommand(SelectedStepMotors, this);
            SetStepFreqToMinCommand = new SetStepFreqToMinCommand(SelectedStepMotors, this);
            SetAccelerationToMaxCommand = new SetAccelerationToMaxCommand(SelectedStepMotors, this);
            SetAccelerationToMinCommand = new SetAccelerationToMinCommand(SelectedStepMotors, this);
            SetStartFreqToMaxCommand = new SetStartFreqToMaxCommand(SelectedStepMotors, this);
            SetStartFreqToMinCommand = new SetStartFreqToMinCommand(SelectedStepMotors, this);
            SetRunCurrentToMaxCommand = new SetRunCurrentToMaxCommand(SelectedStepMotors, this);
            SetRunCurrentToMinCommand = new SetRunCurrentToMinCommand(SelectedStepMotors, this);
            SetHoldCurrentToMaxCommand = new SetHoldCurrentToMaxCommand(SelectedStepMotors, this);
            SetHoldCurrentToMinCommand = new SetHoldCurrentToMinCommand(SelectedStepMotors, this);
            SetAccelerationCurrentToMaxCommand = new SetAccelerationCurrentToMaxCommand(SelectedStepMotors, this);
            SetAccelerationCurrentToMinCommand = new SetAccelerationCurrentToMinCommand(SelectedStepMotors, this);
            SetCurrentReductionDelayToMaxCommand = new SetCurrentReductionDelayToMaxCommand(SelectedStepMotors, this);
            SetCurrentReductionDelayToMinCommand = new SetCurrentReductionDelayToMinCommand(SelectedStepMotors, this);
            SetGuardValueOneCommand = new SetGuardValueOneCommand(SelectedStepMotors, this);
            SetGuardValueTwoCommand = new SetGuardValueTwoCommand(SelectedStepMotors, this);
            SetMotionLimiterValueTwoCommand = new SetMotionLimiterValueTwoCommand(SelectedStepMotors, this);
            SetMotionLimiterValueOneCommand=new SetMotionLimiterValueOneCommand(SelectedStepMotors, this);
            SetIterationstoMaxCommand = new SetIterationstoMaxCommand(SelectedStepMotors, this);

            SelectedSMD4 = new ObservableCollection<SMD4ViewModel>();
            SMD4s = new ObservableCollection<SMD4ViewModel>();

            /*SMD3*/

            SelectedSMD3 = new ObservableCollection<SMD3ViewModel>();
            // The per-type lists start out empty. Of the selected lists, only SelectedSMD210 is
            // kept in step with the selection by the handler below.
            SMD3s = new ObservableCollection<SMD3ViewModel>();

            /*SMD210*/
            SelectedSMD210 = new ObservableCollection<SMD210ViewModel>();
            SMD210s = new ObservableCollection<SMD210ViewModel>();
       
            /*NGCs*/
            SelectedNGC3 = new ObservableCollection<NGC3ViewModel>();
            // The NGC3s list is what the three gauge commands below go through when they execute.
            NGC3s = new ObservableCollection<NGC3ViewModel>();

            // These three commands receive only this view model, so they read NGC3s when they run.
            // Gauges added after construction are therefore included.
            OffAllCommand = new OffAllCommand(this);
            OnFiveAllCommand = new OnFiveAllCommand(this);
            OnPointFiveAllCommand = new OnPointFiveAllCommand(this);
        }

        #region Global

        /// <summary>
        /// Holds devices of every controller type, including dummies. The getters below tell them
        /// apart by DeviceType rather than by list.
        /// </summary>
        public ObservableCollection<DeviceBaseClassViewModel> StepMotors { get; set; }

        private ObservableCollection<DeviceBaseClassViewModel> _selectedStepMotors;

        /// <summary>
        /// This is the list the UI edits to change the selection. Its CollectionChanged handler
        /// keeps each device's Selected flag and SelectedSMD210 in line with it.
        /// </summary>
        public ObservableCollection<DeviceBaseClassViewModel> SelectedStepMotors
        {
            get
            {
                return _selectedStepMotors;
            }
            // Assigning a new collection raises a change for this property only. The
            // CollectionChanged handler from the constructor is not moved to the new instance, and
            // neither are the commands.
            set
            {
                _selectedStepMotors = value;

                OnPropertyChanged(nameof(SelectedStepMotors));
            }
        }
        /// <summary>
        /// Runs on every add, remove or reset of the selection, so selecting five devices one at a
        /// time rebuilds the derived state five times.
        /// </summary>
        private void SelectedStepMotors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // SelectedSMD210 is rebuilt from scratch on every change rather than updated item by
            // item.
            SelectedSMD210.Clear();//GUI Bug Fix

            // Every device is first marked unselected, so a device that has just left the
            // selection loses its flag. Without this reset, a removed device would stay marked as
            // selected.
            foreach(DeviceBaseClassViewModel stepMotor in StepMotors)
            {
                stepMotor.Selected = false;   
            }

            // Devices in the selection are marked afterwards. A selected device that is not in
            // StepMotors still gets Selected set to true.
            foreach (DeviceBaseClassViewModel stepMotor in SelectedStepMotors)
            {
                stepMotor.Selected = true;   

                // Only real SMD210 entries are copied; DummySMD210 entries are not. The cast
                // assumes every item whose DeviceType is SMD210 is an SMD210ViewModel, and throws
                // InvalidCastException otherwise.
                if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD210)
                {
                    SelectedSMD210.Add((SMD210ViewModel)stepMotor);
                }
            }

            // The selection-based getters do not track changes on their own, so each one is named
            // here to make the bindings read it again.
            OnPropertyChanged(nameof(SelectedSMD4Count));
            OnPropertyChanged(nameof(SelectedSMD3Count));
            OnPropertyChanged(nameof(SelectedNGCCount));
            OnPropertyChanged(nameof(SelectedSMD210Count));
            OnPropertyChanged(nameof(SelectedStepMotors));
            OnPropertyChanged(nameof(SelectedStepMotorsCount));
            OnPropertyChanged(nameof(StepMotorsSelected));
            OnPropertyChanged(nameof(AnyDeviceSelected));
            OnPropertyChanged(nameof(StepMotorsAndDummiesSelected));
            OnPropertyChanged(nameof(NGCsSelected));
            OnPropertyChanged(nameof(NGCsConnected));
            OnPropertyChanged(nameof(SMD210Selected));
            OnPropertyChanged(nameof(SelectedSMD210));
            OnPropertyChanged(nameof(DevicesNeedConnecting));
            OnPropertyChanged(nameof(DevicesNeedDisconnecting));
            OnPropertyChanged(nameof(Identifying));
        }

        /// <summary>
        /// When devices are added to or removed from the full list, only the properties that depend
        /// on it are raised, not the selection-based ones.
        /// </summary>
        private void StepMotors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(StepMotors));
            OnPropertyChanged(nameof(StepMotorsPresent));
            OnPropertyChanged(nameof(DevicesNeedConnecting));
            OnPropertyChanged(nameof(DevicesNeedDisconnecting));
        }

        /// <summary>
        /// Nothing in this class watches a device's port, socket or status, so code that connects
        /// or disconnects a device calls this to refresh the bindings. It does not raise the
        /// selection flags such as StepMotorsSelected or NGCsConnected.
        /// </summary>
        public void UpdateDevices()
        {
            OnPropertyChanged(nameof(DevicesNeedDisconnecting));
            OnPropertyChanged(nameof(DevicesNeedConnecting));
            OnPropertyChanged(nameof(SMD4s));
            OnPropertyChanged(nameof(SMD3s));
            OnPropertyChanged(nameof(StepMotors));
            OnPropertyChanged(nameof(StepMotorsPresent));
            OnPropertyChanged(nameof(SMD210s));
            OnPropertyChanged(nameof(NGC3s));
        }

        /// <summary>
        /// Raised with the reconnected SMD3ViewModel as sender and empty EventArgs.
        /// </summary>
        public event EventHandler StepMotorsReconnected;

        /// <summary>
        /// With no subscribers, the null-conditional call does nothing.
        /// </summary>
        public void ReconnectedDevice(SMD3ViewModel viewModel)
        {
            StepMotorsReconnected?.Invoke(viewModel, new EventArgs());

        }

        public int TemperatureSetting { get; set; }

        /// <summary>
        /// True when at least one real SMD4 or SMD3 is open and its status is not Disconnected.
        /// NGC3, SMD210 and dummy entries never make it true. For example, an SMD4 with a closed
        /// port but an open socket and status not Disconnected counts as present.
        /// </summary>
        public bool StepMotorsPresent
        {
            get
            {
                // The count check only returns early; an empty loop would give false as well.
                if (this.StepMotors.Count > 0)
                {
                    foreach (DeviceBaseClassViewModel stepMotor in this.StepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                        {
                            // An SMD4 can be reached through either a port or a socket, so either
                            // one being open is enough. Status is compared against the SMD3 status
                            // enum for every device type in this class.
                            if (stepMotor.Device.smd4Controller.PortIsOpen || stepMotor.Device.smd4Controller.SocketIsOpen)
                            {
                                if (stepMotor.Device.Status != DeviceModel.State.Disconnected)
                                {
                                    return true;
                                }
                            }
                        }

                        // SMD3 devices are checked by port only.
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                        {
                            if (stepMotor.Device.smdController.PortIsOpen)
                            {
                                if (stepMotor.Device.Status != DeviceModel.State.Disconnected)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            // The assigned value is ignored. Assigning anything simply makes bindings re-read the
            // computed value, and the other setters of this kind below work the same way.
            set
            {
                OnPropertyChanged(nameof(StepMotorsPresent));
            }
        }

        /// <summary>
        /// Gives a label such as "(3)" for three selected devices and an empty string when nothing
        /// is selected. Unlike the per-type labels, a single selection still shows "(1)".
        /// </summary>
        public string SelectedStepMotorsCount
        {
            get
            {
                if (this.SelectedStepMotors.Count > 0)
                {

                    return "(" + this.SelectedStepMotors.Count.ToString() + ")";

                }
                else
                {
                    return "";
                }
            }

        }

        /// <summary>
        /// True if any selected entry is an SMD4 or SMD3, real or dummy. Connection state is not
        /// checked, unlike in StepMotorsSelected.
        /// </summary>
        public bool StepMotorsAndDummiesSelected
        {
            get
            {
                if (this.SelectedStepMotors.Count > 0)
                {
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD4 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummySMD4)
                        {
                            return true;
                        }

                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD3 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummySMD3)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                OnPropertyChanged(nameof(StepMotorsAndDummiesSelected));
            }
        }

        /// <summary>
        /// True only for a real SMD4 or SMD3 in the selection whose DeviceConnected is true.
        /// Dummies and other controller types are ignored.
        /// </summary>
        public bool StepMotorsSelected
        {
            get
            {
                if (this.SelectedStepMotors.Count > 0)
                {
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                        {
                            if (stepMotor.DeviceConnected)
                            {
                                return true;
                            }
                        }

                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                        {
                            if (stepMotor.DeviceConnected)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                OnPropertyChanged(nameof(StepMotorsSelected));
            }
        }

        /// <summary>
        /// True if the selection holds any of the eight listed real or dummy types. A selection
        /// made up only of other DeviceType values gives false even though it is not empty.
        /// </summary>
        public bool AnyDeviceSelected
        {
            get
            {
                if (this.SelectedStepMotors.Count > 0)
                {
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD4 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummySMD4)
                        {
                            return true;
                        }

                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD3 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummySMD3)
                        {
                            return true;
                        }

                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.NGC3 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummyNGC3)
                        {
                            return true;
                        }

                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD210 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummySMD210)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                OnPropertyChanged(nameof(AnyDeviceSelected));
            }
        }

        /// <summary>
        /// True as soon as one selected real device is disconnected and its link is not open.
        /// Dummies never count. Both this and DevicesNeedDisconnecting can be true at once: with
        /// one connected SMD3 and one disconnected SMD3 selected, both return true.
        /// </summary>
        public bool DevicesNeedConnecting
        {
            get
            {
                if (this.SelectedStepMotors.Count > 0)
                {
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                        {
                            // For an SMD4, either the port or the socket being closed meets the
                            // first test. An SMD4 with an open socket and a closed port therefore
                            // still counts when its status is Disconnected.
                            if (!stepMotor.Device.smd4Controller.PortIsOpen || !stepMotor.Device.smd4Controller.SocketIsOpen)
                            {
                                if (stepMotor.Device.Status == DeviceModel.State.Disconnected)
                                {
                                    return true;
                                }
                            }
                        }

                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                        {
                            if (!stepMotor.Device.smdController.PortIsOpen)
                            {
                                if (stepMotor.Device.Status == DeviceModel.State.Disconnected)
                                {
                                    return true;
                                }
                            }
                        }

                        // NGC3 and SMD210 devices are checked by their own controller's port,
                        // together with the same status test.
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.NGC3)
                        {
                            if (!stepMotor.Device.ngc3controller.PortIsOpen)
                            {
                                if (stepMotor.Device.Status == DeviceModel.State.Disconnected)
                                {
                                    return true;
                                }
                            }
                        }

                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD210)
                        {
                            if (!stepMotor.Device.smd210Controller.PortIsOpen)
                            {
                                if (stepMotor.Device.Status == DeviceModel.State.Disconnected)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                OnPropertyChanged(nameof(DevicesNeedConnecting));
            }
        }

        /// <summary>
        /// The mirror of DevicesNeedConnecting: true when any selected real device has an open link
        /// and a status other than Disconnected. Dummies are skipped.
        /// </summary>
        public bool DevicesNeedDisconnecting
        {
            get
            {
                if (this.SelectedStepMotors.Count > 0)
                {
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                        {
                            // For an SMD4, either an open port or an open socket is enough.
                            if (stepMotor.Device.smd4Controller.PortIsOpen || stepMotor.Device.smd4Controller.SocketIsOpen)
                            {
                                if (stepMotor.Device.Status != DeviceModel.State.Disconnected)
                                {
                                    return true;
                                }
                            }
                        }

                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                        {
                            if (stepMotor.Device.smdController.PortIsOpen)
                            {
                                if (stepMotor.Device.Status != DeviceModel.State.Disconnected)
                                {
                                    return true;
                                }
                            }
                        }

                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.NGC3)
                        {
                            if (stepMotor.Device.ngc3controller.PortIsOpen)
                            {
                                //Fine to close the port if it's failed to attach. It makes it easier.
                                if (stepMotor.Device.Status != DeviceModel.State.Disconnected)
                                {
                                    return true;
                                }
                            }
                        }

                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD210)
                        {
                            if (stepMotor.Device.smd210Controller.PortIsOpen)
                            {
                                //Fine to close the port if it's failed to attach. It makes it easier.
                                if (stepMotor.Device.Status != DeviceModel.State.Disconnected)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                OnPropertyChanged(nameof(DevicesNeedDisconnecting));
            }
        }

        /// <summary>
        /// True if any selected device has IdentifyFunctionEnabled set. An empty selection gives
        /// false without needing a count check.
        /// </summary>
        public bool Identifying
        {
            get
            {
                foreach (DeviceBaseClassViewModel deviceBaseClassViewModel in SelectedStepMotors)
                {
                    if (deviceBaseClassViewModel.IdentifyFunctionEnabled)
                    {
                        return true;
                    }
                }

                return false;
            }
            set
            {
                OnPropertyChanged(nameof(Identifying));
            }
        }

        /// <summary>
        /// Recomputed on every read. No change notification for it is raised anywhere in this
        /// class, so a binding to it is not refreshed when the selection changes.
        /// </summary>
        public bool isSelected
        {

            get
            {
                return this.SelectedStepMotors.Count > 0;
            }

        }

        #endregion

        #region SMD4 Controller/General Settings

        /// <summary>
        /// The SMD4-only lists, SMD4s and SelectedSMD4, are only read or replaced here. The
        /// selection handler does not fill SelectedSMD4.
        /// </summary>
        public ObservableCollection<SMD4ViewModel> SMD4s { get; set; }

        private ObservableCollection<SMD4ViewModel> _selectedSMD4;

        public ObservableCollection<SMD4ViewModel> SelectedSMD4
        {
            get
            {
                return _selectedSMD4;
            }
            set
            {
                this._selectedSMD4 = value;

                OnPropertyChanged(nameof(SelectedSMD4));
            }
        }

        /// <summary>
        /// Shows a count only when the whole selection has more than one item and more than one of
        /// them is an SMD4 or DummySMD4. For example, two SMD4s and one NGC3 selected give "(2)",
        /// while one SMD4 and one SMD3 give "".
        /// </summary>
        public string SelectedSMD4Count
        {
            get
            {
                // With one or zero items selected, the type count cannot exceed one, so the loop
                // is skipped.
                if (this.SelectedStepMotors.Count > 1)
                {
                    int counter = 0;
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD4 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummySMD4)
                        {
                            counter++;
                        }


                    }

                    // A single matching device gives an empty label, so a count is only shown for
                    // groups of two or more.
                    if (counter > 1)
                    {
                        return "(" + counter.ToString() + ")";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            set
            {
                OnPropertyChanged(nameof(SelectedSMD4Count));
            }
        }

        /// <summary>
        /// The SMD4 setting commands are get-only and set once in the constructor, so a binding
        /// always sees the same command object.
        /// </summary>
        public ICommand SetEpcToleranceToMinimumCommand { get; }

        public ICommand SetStepFreqToMaxCommand { get; }

        public ICommand SetStepFreqToMinCommand { get; }

        public ICommand SetAccelerationToMaxCommand { get; }

        public ICommand SetStartFreqToMaxCommand { get; }

        public ICommand SetStartFreqToMinCommand { get; }

        public ICommand SetAccelerationToMinCommand { get; }

        public ICommand SetRunCurrentToMaxCommand { get; }

        public ICommand SetRunCurrentToMinCommand { get; }

        public ICommand SetHoldCurrentToMaxCommand { get; }

        public ICommand SetHoldCurrentToMinCommand { get; }

        public ICommand SetAccelerationCurrentToMaxCommand { get; }

        public ICommand SetAccelerationCurrentToMinCommand { get; }

        public ICommand SetCurrentReductionDelayToMaxCommand { get; }

        public ICommand SetCurrentReductionDelayToMinCommand { get; }

        public ICommand SetGuardValueOneCommand { get; }

        public ICommand SetGuardValueTwoCommand { get; }

        public ICommand SetMotionLimiterValueOneCommand { get; }

        public ICommand SetMotionLimiterValueTwoCommand { get; }

        public ICommand SetIterationstoMaxCommand { get; }

        public ICommand RefreshNetworkPropertiesCommand { get; } 

        public ICommand ResetHardwareCommand { get; }
        #endregion

        #region SMD3 Controller/General Settings

        public ObservableCollection<SMD3ViewModel> SMD3s { get; set; }

        private ObservableCollection<SMD3ViewModel> _selectedSMD3;

        /// <summary>
        /// Like SelectedSMD4, this list is only created and replaced here; the selection handler
        /// does not add to it.
        /// </summary>
        public ObservableCollection<SMD3ViewModel> SelectedSMD3
        {
            get
            {
                return _selectedSMD3;
            }
            set
            {
                this._selectedSMD3 = value;

                OnPropertyChanged(nameof(SelectedSMD3));


            }
        }

        /// <summary>
        /// Same rule as SelectedSMD4Count, applied to SMD3 and DummySMD3 entries.
        /// </summary>
        public string SelectedSMD3Count
        {
            get
            {
                if (this.SelectedStepMotors.Count > 1)
                {
                    int counter = 0;
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD3 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummySMD3)
                        {
                            counter++;
                        }


                    }

                    if (counter > 1)
                    {
                        return "(" + counter.ToString() + ")";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            set
            {
                OnPropertyChanged(nameof(SelectedSMD3Count));
            }
        }

        #endregion

        #region SMD210 Controller Settings

        public ObservableCollection<SMD210ViewModel> SMD210s { get; set; }

        private ObservableCollection<SMD210ViewModel> _selectedSMD210;

        public ObservableCollection<SMD210ViewModel> SelectedSMD210
        {
            get
            {
                return _selectedSMD210;
            }
            set
            {
                _selectedSMD210 = value;

                OnPropertyChanged(nameof(SelectedSMD210));
            }
        }

        /// <summary>
        /// True if any selected entry is an SMD210 or DummySMD210. SelectedSMD210 itself only ever
        /// holds the real ones, so this flag can be true while that list is empty.
        /// </summary>
        public bool SMD210Selected
        {
            get
            {
                if (this.SelectedStepMotors.Count > 0)
                {
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD210 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummySMD210)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                OnPropertyChanged(nameof(SMD210Selected));
            }
        }

        /// <summary>
        /// Same counting rule as the other per-type labels, applied to SMD210 and DummySMD210.
        /// </summary>
        public string SelectedSMD210Count
        {
            get
            {
                if (this.SelectedStepMotors.Count > 1)
                {
                    int counter = 0;
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.SMD210 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummySMD210)
                        {
                            counter++;
                        }


                    }

                    if (counter > 1)
                    {
                        return "(" + counter.ToString() + ")";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            set
            {
                OnPropertyChanged(nameof(SelectedSMD210Count));
            }
        }



        #endregion

        #region NGC Controller Settings

        public ObservableCollection<NGC3ViewModel> NGC3s { get; set; }

        private ObservableCollection<NGC3ViewModel> _selectedNGC3;

        public ObservableCollection<NGC3ViewModel> SelectedNGC3
        {
            get
            {
                return _selectedNGC3;
            }
            set
            {
                this._selectedNGC3 = value;

                OnPropertyChanged(nameof(SelectedNGC3));
            }
        }

        /// <summary>
        /// Same counting rule, applied to NGC3 and DummyNGC3. Three devices selected with only one
        /// NGC3 among them give "".
        /// </summary>
        public string SelectedNGCCount
        {
            get
            {
                if (this.SelectedStepMotors.Count > 1)
                {
                    int counter = 0;
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.NGC3 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummyNGC3)
                        {
                            counter++;
                        }


                    }

                    if (counter > 1)
                    {
                        return "(" + counter.ToString() + ")";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            set
            {
                OnPropertyChanged(nameof(SelectedNGCCount));
            }
        }

        /// <summary>
        /// True if the selection holds any NGC3, real or dummy.
        /// </summary>
        public bool NGCsSelected
        {
            get
            {
                if (this.SelectedStepMotors.Count > 0)
                {
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.NGC3 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummyNGC3)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                OnPropertyChanged(nameof(NGCsSelected));
            }
        }

        /// <summary>
        /// True if a selected NGC3 or DummyNGC3 has a status other than Disconnected. Unlike
        /// DevicesNeedDisconnecting, the port is not checked here, and dummies are included.
        /// </summary>
        public bool NGCsConnected
        {
            get
            {
                if (this.SelectedStepMotors.Count > 0)
                {
                    foreach (DeviceBaseClassViewModel stepMotor in this.SelectedStepMotors)
                    {
                        // The first matching gauge that is not disconnected ends the search.
                        // Disconnected gauges are skipped, and the search goes on to the next one.
                        if (stepMotor.DeviceType == CandidatesViewModel.ControllerType.NGC3 || stepMotor.DeviceType == CandidatesViewModel.ControllerType.DummyNGC3)
                        {
                            if (stepMotor.Device.Status != DeviceModel.State.Disconnected)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                OnPropertyChanged(nameof(NGCsConnected));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command property is get-only and set in the constructor; which collection a command
        /// acts on depends on what it was given there.
        /// </summary>
        public ICommand RemoveDevice { get; }

        public ICommand QuickStop { get; } 

        public ICommand EmergencyStop { get; }

        public ICommand StartMotionCommand { get; }

        public ICommand StopMotionCommand { get; }

        public ICommand ConnectCommand { get; }

        public ICommand DisconnectCommand { get; }

        public ICommand ClearFaultCommand { get; }

        public ICommand IdentifyCommand { get; }

        public ICommand StoreSettingsCommand { get; }

        public ICommand FactoryResetCommand { get; }

        /// <summary>
        /// The three gauge commands take the whole view model rather than a collection.
        /// </summary>
        public ICommand OnPointFiveAllCommand { get; }

        public ICommand OnFiveAllCommand { get; }

        public ICommand OffAllCommand { get; }

        #endregion
    }

    /// <summary>
    /// Calls StartIg with each gauge's PreSelectedIg on every gauge in NGC3s, whether or not it is
    /// selected.
    /// </summary>
    public class OnPointFiveAllCommand : BaseCommand
    {
        private readonly DevicesViewModel _viewmodel;

        public OnPointFiveAllCommand(DevicesViewModel viewmodel)
        {

            _viewmodel = viewmodel;
        }

        /// <summary>
        /// Returns once every gauge has been checked. The StartIg calls themselves run inside the
        /// queued actions, not here.
        /// </summary>
        public override void Execute(object parameter)
        {

            // Reads NGC3s at execution time, so the set of gauges is whatever the list holds when
            // the command runs.
            foreach (NGC3ViewModel ngc in _viewmodel.NGC3s)
            {
                // A gauge needs both Remote set and isDummy false. A dummy gauge falls into the
                // else branch even when it is in remote mode.
                if (ngc.Remote && ngc.isDummy == false)
                {
                    // Each loop pass gets its own ngc variable, so each queued lambda targets its
                    // own gauge. PreSelectedIg is read when the action runs, not when it is
                    // queued.
                    ngc.smdService.Enqueue(() => 
                    {
                        // The second argument is always false for this command.
                        ngc.Device.ngc3controller.StartIg(ngc.PreSelectedIg, false);
                        // Holds the queued action for 100 ms after StartIg returns, before the
                        // action completes.
                        System.Threading.Thread.Sleep(100);
                    });

                }
                else
                {
                    // Shown once for each gauge that fails the test. Three gauges with two of them
                    // not in remote mode give two message boxes, while the remote one is still
                    // queued.
                    Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.DeviceNeedsToBeInRemoteMode);
                }
            }
        }
    }
}
