/*
 * Writes 0 to the endpoint correction iteration count of each device in the supplied collection
 * that has an SMD4 controller, then refreshes the properties panel of each SMD4 view model.
 * Enablement needs at least one step motor in the devices view model and is rechecked on any of
 * its property changes; an empty collection shows the select-device message.
 */
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    public class SetIterationstoMaxCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;

        private readonly DevicesViewModel _viewModel;

        public SetIterationstoMaxCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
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
            // only necessary for SMD4.
            // check if any device has been selected      
            if (_devices.Count > 0)
            {
                foreach (DeviceBaseClassViewModel d in _devices)
                {
                    // Devices without an SMD4 controller are left unchanged, but the refresh below
                    // still runs for every device, since it sits outside this check.
                    if (d.Device.smd4Controller != null)
                    {
                        d.Smd4MotionControlSubfunctionEndpointCorrectionNumberOfIterations = 0;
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
