/*
 * Adds devices picked in the add-devices view to the project's owned-device store. Execute uses
 * the view model's Selected list when it has entries, and otherwise every entry in Candidates. For
 * each entry, DeviceType decides which controller is asked to connect and which view model type
 * the entry is cast to before it goes, with the project model, to the store. Real hardware types
 * are added only when their controller's Connect returns true; dummy types are added with no
 * connect attempt. Once every entry has been tried, the view model's threads are stopped.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using System;
using static Valberio.Lansatix.Core.ViewModels.CandidatesViewModel;

namespace Valberio.Lansatix.Core.Commands
{
    public class AddNewDeviceCommand : BaseCommand
    {
        /// <summary>
        /// Project model passed to the store along with every added device.
        /// </summary>
        private readonly ProjectModel _model;
        private readonly IOwnedDevicesStore _ownedDevicesStore;
        private readonly AddDevicesViewModel _viewmodel;

        /// <summary>
        /// Only stores references; no device is contacted until Execute runs.
        /// </summary>
        public AddNewDeviceCommand(IOwnedDevicesStore ownedDevicesStore, ProjectModel model, AddDevicesViewModel adddevices)
        {
            _ownedDevicesStore = ownedDevicesStore;
            _viewmodel = adddevices;
            _model = model;
        }

        /// <summary>
        /// Shared by every real-device branch and shown once per failed device, so three selected
        /// devices that all fail to connect produce three message boxes in a row.
        /// </summary>
        private void ShowCantConnectMessage()
        {
            Mk_MessageBox.Show("Couldn't connect to the device. Check device is plugged in, powered on, and that the connection details are correct.", Mk_MessageBox.MessageBoxIcons.Error);
        }
        /// <summary>
        /// Add a New Device Object to the device ViewModel Device list
        /// </summary>
        public override void Execute(object parameter)
        {
            // Any selection takes priority: with at least one entry selected, only the selected
            // entries are added, and with none selected every candidate is tried.
            if (_viewmodel.Selected.Count != 0)
            {
                // Entries are handled one at a time in list order, so each connect attempt
                // finishes before the next entry starts.
                for (int i = 0; i < _viewmodel.Selected.Count; i++)
                {
                    // DeviceType values without a case here are skipped silently, since the switch
                    // has no default.
                    switch (_viewmodel.Selected[i].DeviceType)
                    {
                        // SMD4 connects with connectDes, while the other real types pass
                        // ConnectionString.
                        case ControllerType.SMD4:
                            if (_viewmodel.Selected[i].Device.smd4Controller.Connect(_viewmodel.Selected[i].Device.connectDes))
                            {
                                // The cast must agree with DeviceType; an entry of another runtime
                                // type throws InvalidCastException here, and the remaining entries
                                // are not processed.
                                _ownedDevicesStore.AddNewDevice((SMD4ViewModel)_viewmodel.Selected[i], _model);
                            }
                            else
                            {
                                // A failed connect skips only this entry; the loop carries on with
                                // the next one.
                                ShowCantConnectMessage();
                            }
                            break;

                        case ControllerType.SMD3:
                            if (_viewmodel.Selected[i].Device.smdController.Connect(_viewmodel.Selected[i].Device.ConnectionString))
                            {
                                _ownedDevicesStore.AddNewDevice((SMD3ViewModel)_viewmodel.Selected[i], _model);
                            }
                            else
                            {
                                ShowCantConnectMessage();
                            }
                            break;

                        case ControllerType.NGC3:
                            if (_viewmodel.Selected[i].Device.ngc3controller.Connect(_viewmodel.Selected[i].Device.ConnectionString))
                            {
                                _ownedDevicesStore.AddNewDevice((NGC3ViewModel)_viewmodel.Selected[i], _model);
                            }
                            else
                            {
                                ShowCantConnectMessage();
                            }
                            break;

                        case ControllerType.SMD210:
                            if (_viewmodel.Selected[i].Device.smd210Controller.Connect(_viewmodel.Selected[i].Device.ConnectionString))
                            {
                                _ownedDevicesStore.AddNewDevice((SMD210ViewModel)_viewmodel.Selected[i], _model);
                            }
                            else
                            {
                                ShowCantConnectMessage();
                            }
                            break;

                        // Dummy types need no hardware, so they are added to the store directly
                        // without any connect step.
                        case ControllerType.DummySMD4:
                            _ownedDevicesStore.AddNewDevice((SMD4ViewModel)_viewmodel.Selected[i], _model);
                            break;

                        case ControllerType.DummySMD3:
                            _ownedDevicesStore.AddNewDevice((SMD3ViewModel)_viewmodel.Selected[i], _model);
                            break;

                        case ControllerType.DummyNGC3:
                            _ownedDevicesStore.AddNewDevice((NGC3ViewModel)_viewmodel.Selected[i], _model);
                            break;

                        case ControllerType.DummySMD210:
                            _ownedDevicesStore.AddNewDevice((SMD210ViewModel)_viewmodel.Selected[i], _model);
                            break;
                    }
                }
            }
            else
            {
                // Same dispatch as the Selected branch, applied to every candidate.
                for (int i = 0; i < _viewmodel.Candidates.Count; i++)
                {
                    switch (_viewmodel.Candidates[i].DeviceType)
                    {
                        case ControllerType.SMD4:
                            if (_viewmodel.Candidates[i].Device.smd4Controller.Connect(_viewmodel.Candidates[i].Device.connectDes))
                            {
                                _ownedDevicesStore.AddNewDevice((SMD4ViewModel)_viewmodel.Candidates[i], _model);
                            }
                            else
                            {
                                ShowCantConnectMessage();
                            }
                            break;

                        case ControllerType.SMD3:
                            if (_viewmodel.Candidates[i].Device.smdController.Connect(_viewmodel.Candidates[i].Device.ConnectionString))
                            {
                                _ownedDevicesStore.AddNewDevice((SMD3ViewModel)_viewmodel.Candidates[i], _model);
                            }
                            else
                            {
                                ShowCantConnectMessage();
                            }
                            break;

                        case ControllerType.NGC3:
                            if (_viewmodel.Candidates[i].Device.ngc3controller.Connect(_viewmodel.Candidates[i].Device.ConnectionString))
                            {
                                _ownedDevicesStore.AddNewDevice((NGC3ViewModel)_viewmodel.Candidates[i], _model);
                            }
                            else
                            {
                                ShowCantConnectMessage();
                            }
                            break;

                        case ControllerType.SMD210:
                            if (_viewmodel.Candidates[i].Device.smd210Controller.Connect(_viewmodel.Candidates[i].Device.ConnectionString))
                            {
                                _ownedDevicesStore.AddNewDevice((SMD210ViewModel)_viewmodel.Candidates[i], _model);
                            }
                            else
                            {
                                ShowCantConnectMessage();
                            }
                            break;

                        case ControllerType.DummySMD4:
                            _ownedDevicesStore.AddNewDevice((SMD4ViewModel)_viewmodel.Candidates[i], _model);
                            break;

                        case ControllerType.DummySMD3:
                            _ownedDevicesStore.AddNewDevice((SMD3ViewModel)_viewmodel.Candidates[i], _model);
                            break;

                        case ControllerType.DummyNGC3:
                            _ownedDevicesStore.AddNewDevice((NGC3ViewModel)_viewmodel.Candidates[i], _model);
                            break;

                        case ControllerType.DummySMD210:
                            _ownedDevicesStore.AddNewDevice((SMD210ViewModel)_viewmodel.Candidates[i], _model);
                            break;
                    }
                }
            }

            // Runs after either branch, including when every connect fails or both lists are
            // empty.
            _viewmodel.StopThreads();
        }
    }
}
