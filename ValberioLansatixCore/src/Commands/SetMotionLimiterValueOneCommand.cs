using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    public class SetMotionLimiterValueOneCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;

        private readonly DevicesViewModel _viewModel;

        public SetMotionLimiterValueOneCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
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
                    // If the user selected an encoder then we will use
                    // the embedded encoder (STEP[IN3] + DIR[IN4] feedback) as the units
                    // for the endpoint. If no encoder is selected we just use the position
                    // from the device.
                    if (d.Smd4EncoderSelection.ToString() != "None")
                    {
                        d.Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne = Convert.ToDouble(
                            d.Smd4EncoderReading.Displacements.Absolute.Position);
                    }
                    else
                    {
                        d.Smd4MotionControlSubfunctionRangeOfMotionLimiterValueOne = Convert.ToDouble(
                            d.AbsolutePosition);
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
