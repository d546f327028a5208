using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Base of the SMD4 quick-set commands below it (SetAccelerationToMaxCommand and the others):
    /// the pattern of SetStepFreqToMaxCommand, with the change to one device in Apply.
    /// </summary>
    public abstract class Smd4SelectionCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;

        private readonly DevicesViewModel _viewModel;

        protected Smd4SelectionCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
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
                    if (d.Device.smd4Controller != null)
                    {
                        Apply(d);

                        // send the trigger to update the form
                        ((SMD4ViewModel)d).TriggerRefreshOfDevicePropertiesPanel();
                    }
                }
            }
            else
            {
                // no selected devices display a message
                Controls.Mk_MessageBox.Show(Controls.Mk_MessageBox.CannedMessages.SelectDeviceFirst);
            }
        }

        /// <summary>
        /// The change made to one selected SMD4.
        /// </summary>
        protected abstract void Apply(DeviceBaseClassViewModel d);
    }
}
