/*
 * After a confirmation box, factory resets every device in the collection passed in, then takes
 * step motors out of the selection. The command is enabled while the devices view model reports a
 * selection. Each device has a reset queued on its own service, with SMD4 taking priority over
 * SMD3 when both controllers exist. Each device then has its widget values and missing values
 * reloaded.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Data;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using static Valberio.Lansatix.Core.Controls.Mk_MessageBox;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class ResetToFactoryCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        private readonly DevicesViewModel _viewModel;

        public ResetToFactoryCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
        {
            _devices = devices;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewModel.isSelected;
        }

        public override void Execute(object parameter)
        {
            // Any result other than OK cancels the whole operation and leaves every device
            // untouched.
            if (Mk_MessageBox.Show("Are you sure you want to factory reset this device?", MessageBoxIcons.Info) == MessageboxNew.ButtonResults.OK
                )
            {
                foreach (var device in _devices)
                {
                    if (device.Device.smd4Controller != null)
                    {
                        // The device variable is declared inside the foreach, so each queued
                        // lambda captures its own device.
                        device.smdService.Enqueue(() =>
                        {
                            device.Device.smd4Controller.FactoryReset();
                        });
                    }
                    else if(device.Device.smdController != null)
                    {
                        device.smdService.Enqueue(() =>
                        {
                            device.Device.smdController.FactoryReset();
                        });
                    }
                    // These reload calls run here rather than in the queued work, and they also
                    // run for a device that has neither controller.
                    device.WidgetGetValues();
                    device.ReconnectMissingValues();
                }
                // Each item in StepMotors is also removed from SelectedStepMotors, so no step
                // motor stays selected after the reset.
                foreach (var device in _viewModel.StepMotors)
                {
                    if (_viewModel.StepMotors.Contains(device))
                    {
                        _viewModel.SelectedStepMotors.Remove(device);
                    }
                }
            }
        }
    }
}
