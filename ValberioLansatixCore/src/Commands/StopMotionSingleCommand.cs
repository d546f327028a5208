using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Command to stop the motor.  This command is used by the stop buttons in the
    /// device widgets.
    /// </summary>
    public class StopMotionSingleCommand : BaseCommand
    {
        private readonly DeviceBaseClassViewModel _device;

        private readonly DevicesViewModel _viewModel;

        public StopMotionSingleCommand(DeviceBaseClassViewModel device, DevicesViewModel viewModel)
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
            // if the device is connected
            return _viewModel.isSelected;
        }

        /// <summary>  MEMBER USE ONLY - DO NOT MODIFY  </summary>
        /// <param name="parameter"></param>
        public override void Execute(object parameter)
        {
            // set start stop button enabled states for the current device.
            _device.StartEnabled = true;
            _device.StopEnabled = false;

            _device.smdService.Enqueue(() =>
            {
                if (_device.Device.smd4Controller != null)
                {
                    _device.Device.smd4Controller.Stop();
                }
                else if (_device.Device.smdController != null)
                {
                    _device.Device.smdController.Stop();
                }
                else if (_device.Device.smd210Controller != null)
                {
                    _device.Device.smd210Controller.Kill();
                }
            });
        }
    }
}
