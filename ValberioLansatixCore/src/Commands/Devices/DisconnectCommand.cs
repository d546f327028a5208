/*
 * Disconnects every device in the collection, whatever its current state. Each controller call is
 * queued on the device's smdService, while the view model's Identifying flag, each device's
 * Disconnect flag and the view model's SelectedStepMotors list are updated at once on the calling
 * thread. The enabled state follows the devices view model's isSelected flag.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class DisconnectCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        private readonly DevicesViewModel _viewModel;
        public DisconnectCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
        {
            _devices = devices;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += _viewmodel_PropertyChanged;
        }
        private void _viewmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }
        public override bool CanExecute(object parameter)
        {
            return _viewModel.isSelected;
        }

        public override void Execute(object parameter)
        {
            if(_devices.Count > 0)
            {
                // Cleared before anything is queued, the reverse of what ConnectCommand sets.
                _viewModel.Identifying = false;
                foreach(var item in _devices)
                {
                    item.smdService.Enqueue( () =>
                    {
                        // For SMD4 and SMD3 the identify indicator is cleared after the
                        // disconnect. NGC3 only disconnects. SMD210 also resets its connection
                        // timer to 100 ms and sets Disconnect again from inside the queued job.
                        // Any other type does nothing.
                        switch (item.DeviceType)
                        {
                            case CandidatesViewModel.ControllerType.SMD4:
                                item.Device.smd4Controller.Disconnect();
                                item.IdentifyFunctionEnabled = false;
                                break;
                            case CandidatesViewModel.ControllerType.SMD3:
                                item.Device.smdController.Disconnect();
                                item.IdentifyFunctionEnabled = false;
                                break;
                            case CandidatesViewModel.ControllerType.NGC3:
                                item.Device.ngc3controller.Disconnect();
                                break;
                            case CandidatesViewModel.ControllerType.SMD210:
                                item.ConnectionTimer.Interval = TimeSpan.FromMilliseconds(100);
                                item.Device.smd210Controller.Disconnect();
                                item.Disconnect = true;
                                break;
                        }
                    });
                    // This is set right after queuing, without waiting for the queued disconnect
                    // to run.
                    item.Disconnect = true;
                }

                // The selected step motors are emptied once, after every device has been queued.
                _viewModel.SelectedStepMotors.Clear();
            }
            else
            {
                Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.SelectDeviceFirst);
            }
        }
    }
}
