/*
 * Sets HoldCurrent to 0 on every device in the supplied collection, then asks each one that is an
 * SMD4ViewModel to refresh its properties panel. It is enabled only while the devices view model
 * lists at least one step motor, and every PropertyChanged from that view model re-runs that
 * check.
 */
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// set hold current to minimum.  value is an approximation
    /// </summary>
    public class SetHoldCurrentToMinCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;

        private readonly DevicesViewModel _viewModel;

        public SetHoldCurrentToMinCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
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
            // With no devices in the collection, nothing is written and a canned message asks the
            // user to select a device.
            if (_devices.Count > 0)
            {
                foreach (DeviceBaseClassViewModel d in _devices)
                {
                    // Non-SMD4 view models still receive the zero; only the panel refresh below is
                    // skipped for them.
                    d.HoldCurrent = 0;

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
