/*
 * Queues a fault clear on every device in the collection it was given. The clear is not done
 * inside the click handler; it is queued on each device's smdService. The button's enabled state
 * follows the devices view model's isSelected flag, and it is re-read whenever that view model
 * raises PropertyChanged.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class ClearFaultsCommand : BaseCommand
    {

        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        private readonly DevicesViewModel _viewModel;
        public ClearFaultsCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
        {
            _devices = devices;
            _viewModel = viewModel;
            _viewModel.PropertyChanged +=
                //this will register for command and execute method onCanEcecuteCompleted.
                _viewmodel_PropertyChanged;

        }
        private void _viewmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This runs for every property name the view model raises, not only isSelected, so
            // CanExecute is re-read after any change there.
            OnCanExecuteChanged();
        }
        public override bool CanExecute(object parameter)

        {
            return _viewModel.isSelected;
        }

        public override void Execute(object parameter)
        {
            // An empty collection queues nothing and shows the select-a-device prompt instead.
            if (_devices.Count > 0)
            {
                foreach (var item in _devices)
                {
                    // The lambda runs later on this device's queue. The SMD4 controller is tried
                    // first, and the older controller is used only when the SMD4 one is null. A
                    // device with neither controller is left alone, and nothing is reported for
                    // it.
                    item.smdService.Enqueue(() =>
                    {
                        if (item.Device.smd4Controller != null)
                        {
                            item.Device.smd4Controller.Clear();
                        }
                        else
                        {
                            if (item.Device.smdController != null)
                            {
                                item.Device.smdController.Clear();
                            }
                        }
                    });
                }
            }
            else
            {
                Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.SelectDeviceFirst);
            }
        }
    }
}
