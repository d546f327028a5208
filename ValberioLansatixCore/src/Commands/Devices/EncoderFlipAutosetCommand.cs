/*
 * Runs the encoder flip autoset on each selected SMD4 step motor, one device at a time. For each
 * match it first requires no error flags, then requires the mode to read Normal, and only then
 * hands off to that device's own EncoderFlipAutosetDeviceCommand. Otherwise a toast explains why
 * that device was skipped. CanExecute stays true, yet any property change on the properties view
 * model still raises CanExecuteChanged.
 */
using Valberio.Equipment.SMD4Api;
using Valberio.Lansatix.Core.ViewModels;
using System.ComponentModel;
using System.Linq;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class EncoderFlipAutosetCommand : BaseCommand
    {
        private readonly DevicePropertiesViewModel vm;
        /// <summary>
        /// Created here rather than passed in, so every toast from this command goes through this
        /// one instance.
        /// </summary>
        private readonly ToastViewModel _toastViewModel = new ToastViewModel();

        public EncoderFlipAutosetCommand(DevicePropertiesViewModel dpvm)
        {
            vm = dpvm;
            vm.PropertyChanged += Vm_PropertyChanged;
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // Selected devices of any other controller type are passed over without a message.
            foreach (var device in vm.ProjectViewModel.Dvm.SelectedStepMotors.Where(x => x.DeviceType == CandidatesViewModel.ControllerType.SMD4))
            {
                if (device.Smd4ErrorFlags == DeviceErrorFlag.NoErrors)
                {
                    // The mode is compared by its text, so it must print exactly as "Normal".
                    if (device.Smd4Mode.ToString() == "Normal")
                    {
                        (device as SMD4ViewModel).EncoderFlipAutosetDeviceCommand.Execute(parameter);
                    }
                    else
                    {
                        _toastViewModel.ShowInformation("Autoset Flip can not be used in " + device.Smd4Mode.ToString() + " mode.");
                    }
                }
                else
                {
                    // A faulted device gets an error toast and is skipped; the loop carries on
                    // with the next selected device.
                    _toastViewModel.ShowError("Autoset Flip cannot be used when there are faults. Clear faults and try again.");
                }
            }

        }
    }
}
