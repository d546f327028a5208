/*
 * Toggles the identify indicator of one device. It is enabled only while that device is selected
 * and connected. CanExecuteChanged is raised on property changes of the devices view model, not of
 * the device itself, so the button is re-evaluated only when that view model raises an event.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class IdentifySingleCommand : BaseCommand
    {
        private readonly DeviceBaseClassViewModel _device;
        private readonly DevicesViewModel _viewModel;

        public IdentifySingleCommand(DeviceBaseClassViewModel device, DevicesViewModel viewModel)
        {
            _device = device;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            // These are the device's own properties, so other devices' states have no effect.
            return _device.Selected && _device.DeviceConnected;
        }
        public override void Execute(object parameter)
        {
            // The outer queued job only queues a second job, and the controller toggle and the
            // flag read-back happen in that inner job.
            _device.smdService.Enqueue(() =>
            {
                _device.smdService.Enqueue(() =>
                {
                    // As in the other identify commands, the SMD4 controller is preferred, and a
                    // device with neither controller is unchanged.
                    if (_device.Device.smd4Controller != null)
                    {
                        _device.Device.smd4Controller.Identify = !_device.Device.smd4Controller.Identify;
                        _device.IdentifyFunctionEnabled = _device.Device.smd4Controller.Identify;

                    }
                    else
                    {
                        if (_device.Device.smdController != null)
                        {
                            _device.Device.smdController.Identify = !_device.Device.smdController.Identify;
                            _device.IdentifyFunctionEnabled = _device.Device.smdController.Identify;
                        }
                    }
                });
            });
        }
    }
}
