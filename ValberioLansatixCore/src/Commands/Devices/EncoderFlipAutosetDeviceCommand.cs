/*
 * Queues an encoder flip autoset on a single device's service queue. The command is enabled only
 * while the devices view model reports a selection, and this is checked again on each of its
 * property changes. Execution needs an SMD4 controller in Normal mode with the serial port or the
 * network socket open.
 */
using Valberio.Equipment.SMD4Api;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class EncoderFlipAutosetDeviceCommand : BaseCommand
    {
        private readonly DeviceBaseClassViewModel _device;
        private readonly DevicesViewModel _viewModel;

        public EncoderFlipAutosetDeviceCommand(DeviceBaseClassViewModel device, DevicesViewModel viewModel)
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
            return _viewModel.isSelected;
        }

        public override void Execute(object parameter)
        {
            // If any condition fails, the method returns without queuing anything and without a
            // message.
            if (_device.Device.smd4Controller != null && _device.Smd4Mode == Mode.Normal)
            {
                if (_device.Device.smd4Controller.PortIsOpen || _device.Device.smd4Controller.SocketIsOpen)
                {
                    // The controller call is handed to the device's smdService instead of being
                    // made on the calling thread here.
                    _device.smdService.Enqueue(() =>
                    {
                        _device.Device.smd4Controller.Encoder.FlipAutoset();
                    });
                }
            }
        }
    }
}
