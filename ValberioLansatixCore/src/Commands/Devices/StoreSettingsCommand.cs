/*
 * Queues a store of the current settings on every device in the collection passed in. It uses the
 * SMD4 controller when one exists and the SMD3 controller otherwise. The command is enabled while
 * the devices view model reports a selection. With an empty collection it shows the
 * select-device-first message instead of queuing anything.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using static Valberio.Lansatix.Core.Controls.Mk_MessageBox;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class StoreSettingsCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        private readonly DevicesViewModel _viewModel;

        public StoreSettingsCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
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
            // The emptiness test looks at the collection given to the constructor, not at
            // isSelected, so an enabled command can still reach the message branch.
            if (_devices.Count > 0)
            {
                foreach (var device in _devices)
                {
                    // The controller check runs inside the queued work, so it sees the controllers
                    // as they are when the queue runs, not when the command was clicked.
                    device.smdService.Enqueue(() =>
                    {
                        // A device with neither controller has an empty action queued and stores
                        // nothing.
                        if (device.Device.smd4Controller != null)
                        {
                            device.Device.smd4Controller.Store();
                        }
                        else if (device.Device.smdController != null)
                        {
                            device.Device.smdController.Store();
                        }
                    });
                }
            }
            else
            {
                // A fixed message from CannedMessages is shown, and nothing is queued.
                Mk_MessageBox.Show(CannedMessages.SelectDeviceFirst);
            }
        }
    }
}
