using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;


namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Set run current to the maximum. SMD4 only.
    /// </summary>
    public class SetRunCurrentToMaxCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;

        private readonly DevicesViewModel _viewModel;

        public SetRunCurrentToMaxCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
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
            // if the device is connected
            return _viewModel.StepMotors.Count > 0;
        }

        public override void Execute(object parameter)
        {
            // check if any device has been selected      
            if (_devices.Count > 0)
            {
                foreach (DeviceBaseClassViewModel d in _devices)
                {
                    d.RunCurrent = 1.044;

                    if (d.RunCurrent > d.AccelerationCurrent)
                    {
                        d.RunCurrent = d.AccelerationCurrent;
                    }

                    // send the trigger to update the form
                    (d as SMD4ViewModel)?.TriggerRefreshOfDevicePropertiesPanel();
                }
            }
            else
            {
                // no selected devices display a message
                Controls.Mk_MessageBox.Show(Controls.Mk_MessageBox.CannedMessages.SelectDeviceFirst);
            }
        }
    }
}
