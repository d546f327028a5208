/*
 * Turns the identify indicator of all devices in the collection on or off together. If the devices
 * disagree, they are all switched off; if they agree, each one is toggled. Every controller change
 * is queued on the device's smdService, and the device's IdentifyFunctionEnabled is then updated
 * from the controller's Identify value. The enabled state follows the devices view model's
 * isSelected flag.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class IdentifyCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        private readonly DevicesViewModel _viewModel;

        public IdentifyCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
        {
            _devices = devices;
            _viewModel = viewModel;
            _viewModel.PropertyChanged +=
                //this will register for command propertychanged event and execute method onCanEcecuteCompleted 
                _viewmodel_PropertyChanged;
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
            if (_devices.Count > 0)
            {
                // check stays true only if every device's IdentifyFunctionEnabled equals that of
                // the first device. For example, [on, off] gives false and [off, off] gives true.
                var check = true;
                foreach (var item in _devices)
                {
                    if (item.IdentifyFunctionEnabled != _devices[0].IdentifyFunctionEnabled)
                        check = false;
                }
                foreach (var item in _devices)
                {
                    // Mixed states are brought into step by switching all of them off. With [on,
                    // off], both end up off, and a second click then turns both on.
                    if(!check)
                        item.smdService.Enqueue(() =>
                        {
                            // The SMD4 controller is preferred, and the older controller is used
                            // only when it is null. A device with neither controller keeps its
                            // flag.
                            if (item.Device.smd4Controller != null)
                            {
                                item.Device.smd4Controller.Identify = false;
                                item.IdentifyFunctionEnabled = false;
                            }
                            else
                            {
                                if (item.Device.smdController != null)
                                {
                                    item.Device.smdController.Identify = false;
                                    item.IdentifyFunctionEnabled = false;
                                }
                            }
                        });
                    else
                        item.smdService.Enqueue(() =>
                        {
                            if (item.Device.smd4Controller != null)
                            {
                                // The new flag is read back from the controller after the toggle,
                                // so [off, off] becomes [on, on].
                                item.Device.smd4Controller.Identify = !item.Device.smd4Controller.Identify;
                                item.IdentifyFunctionEnabled = item.Device.smd4Controller.Identify;

                            }
                            else
                            {
                                if (item.Device.smdController != null)
                                {
                                    item.Device.smdController.Identify = !item.Device.smdController.Identify;
                                    item.IdentifyFunctionEnabled = item.Device.smdController.Identify;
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
