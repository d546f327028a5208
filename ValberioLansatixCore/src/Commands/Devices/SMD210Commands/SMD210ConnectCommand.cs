/*
 * Connects every SMD210 in the supplied collection that reports itself as disconnected. Execute
 * marks the device view model as identifying and queues a connect attempt on each such device's
 * own smdService, using the controller's port name plus " Text". A successful attempt records the
 * connection details on the device and starts its connection timer at 100 ms, while a failed one
 * leaves the device as it was. With an empty collection, it only shows a prompt to select a device
 * first.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class SMD210ConnectCommand : BaseCommand
    {
        /// <summary>
        /// Devices to connect; the same collection is walked on every Execute.
        /// </summary>
        private readonly ObservableCollection<SMD210ViewModel> _devices;
        private readonly DevicesViewModel _viewModel;

        public SMD210ConnectCommand(ObservableCollection<SMD210ViewModel> devices, DevicesViewModel viewmodel)
        {
            _viewModel = viewmodel;
            _devices = devices;
            // Any property change on the device view model re-queries CanExecute.
            _viewModel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewModel.SMD210Selected;
        }

        public override void Execute(object parameter)
        {
            if (_devices.Count > 0)
            {
                // Set before any connect is queued and not cleared here.
                _viewModel.Identifying = true;

                foreach (var device in _devices)
                {
                    // Only devices whose state string is exactly "Disconnected" are tried; any
                    // other state is skipped.
                    if (device.DeviceState == "Disconnected")
                    {
                        device.smdService.Enqueue(delegate
                        {
                            if (device.Device.smd210Controller.Connect(device.Device.smd210Controller.PortName + " Text"))
                            {
                                device.Device.Connection = device.Device.smd210Controller.PortName;
                                // ConnectionString repeats the " Text" suffix used in the Connect
                                // call, so port "COM3" gives "COM3 Text".
                                device.Device.ConnectionString = device.Device.Connection + " Text";
                                device.Device.Resource = "SMD210 connected (" + device.Device.Connection + ")";
                                device.Disconnect = false;

                                // Start device timer
                                device.ConnectionTimer.Interval = TimeSpan.FromMilliseconds(100);
                                device.ConnectionTimer.Start();
                            }
                        });                        
                    }
                }
            }
            else
            {
                Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.SelectDeviceFirst);
            }
        }
    }
}
