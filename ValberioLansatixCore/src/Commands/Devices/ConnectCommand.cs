/*
 * Connects each disconnected, non-test device in the collection, using the controller that matches
 * its DeviceType. Each connect attempt is queued on the device's own smdService, so Execute
 * returns before any device is connected. A successful connect rewrites the device's Connection,
 * ConnectionString and Resource labels, clears its Disconnect flag, starts its polling timers,
 * loads its properties and flags the properties view for refresh. A failed connect changes nothing
 * and shows no message. The enabled state follows the devices view model's isSelected flag, which
 * is re-read on any of its property changes.
 */
using Valberio.Equipment.SMD4Api;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Services;
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class ConnectCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        private readonly DevicesViewModel _viewModel;
        public ConnectCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
        {
            _devices = devices;
            _viewModel = viewModel;

            _viewModel.PropertyChanged +=
                //this will register for command and execute method onCanEcecuteCompleted.
                _viewmodel_PropertyChanged;

        }

        private void _viewmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            // Only the view model flag is checked here; the state of each device is checked in
            // Execute.
            return _viewModel.isSelected;
        }

        public override void Execute(object parameter)
        {
            if(_devices.Count > 0)
            {
                // This is set before any connect is queued and is not reset here, even when every
                // device is skipped.
                _viewModel.Identifying = true;
                foreach(var item in _devices)
                {
                    // Devices already connected are skipped, so clicking again does not reconnect
                    // them.
                    if(item.DeviceState == "Disconnected")
                    {
                        // Entries whose ConnectionString is exactly "Test" are never connected.
                        // After a successful connect the string becomes "<connection> Text", so it
                        // no longer matches this check.
                        if(item.Device.ConnectionString != "Test")
                        {
                            // A DeviceType not named in this switch queues nothing.
                            switch (item.DeviceType)
                            {
                                case CandidatesViewModel.ControllerType.SMD4:
                                    item.smdService.Enqueue(() => 
                                    {
                                        // The connect descriptor decides the interface. A TCP
                                        // connection is labelled with the IP address, and any
                                        // other connection is labelled with the controller's port
                                        // name.
                                        if (item.Device.smd4Controller.Connect(item.Device.connectDes))
                                        {
                                            if (item.Device.connectDes.Interface == ComsInterface.Tcp)
                                            {
                                                item.Device.Connection = item.Device.connectDes.IpAddress.ToString();
                                            }
                                            else
                                            {
                                                item.Device.Connection = item.Device.smd4Controller.PortName;
                                            }
                                            // For example, port COM3 gives Connection "COM3",
                                            // ConnectionString "COM3 Text" and Resource "SMD4
                                            // connected (COM3)".
                                            item.Device.ConnectionString = item.Device.Connection + " Text";
                                            item.Device.Resource = "SMD4 connected (" + item.Device.Connection + ")";
                                            item.Disconnect = false;
                                            // These timers start only after a successful connect,
                                            // so a device that failed to connect is never polled.
                                            item.ConnectionTimer.Start();
                                            item.WidgetTimer.Start();
                                            item.GetDeviceProperties();
                                            item.devicesViewModel.DevicePropertiesViewNeedsRefresh = true;
                                        }
                                    });
                                    break;
                                case CandidatesViewModel.ControllerType.SMD3:
                                    item.smdService.Enqueue(() => 
                                    {
                                        // SMD3 connects by serial number on its known port, using
                                        // the serial from the device metadata rather than
                                        // ConnectionString.
                                        if (item.Device.smdController.ConnectSerialNumber(item.Device.smdController.PortName,
                                        item.Device.Metadata.Serial))
                                        {
                                            item.Device.Connection = item.Device.smdController.PortName;
                                            item.Device.ConnectionString = item.Device.Connection + " Text";
                                            item.Device.Resource = "SMD3 connected (" + item.Device.Connection + ")";
                                            item.Disconnect = false;
                                            item.ConnectionTimer.Start();
                                            item.GetDeviceProperties();
                                            item.devicesViewModel.DevicePropertiesViewNeedsRefresh = true;
                                            // SMD3 is the only type that also starts
                                            // StepsButtonTimer. It starts its widget timer after
                                            // the properties are loaded, while SMD4 starts it
                                            // before.
                                            item.WidgetTimer.Start();
                                            item.StepsButtonTimer.Start();
                                        }
                                    });
                                    break;
                                case CandidatesViewModel.ControllerType.NGC3:
                                    item.smdService.Enqueue(() =>
                                    {
                                        // NGC3 and SMD210 are passed the current ConnectionString.
                                        // It is read before the success branch overwrites it with
                                        // the "<port> Text" form.
                                        if (item.Device.ngc3controller.Connect(item.Device.ConnectionString))
                                        {
                                            item.Device.Connection = item.Device.ngc3controller.PortName;
                                            item.Device.ConnectionString = item.Device.Connection + " Text";
                                            item.Device.Resource = "NGC3 connected (" + item.Device.Connection + ")";
                                            item.Disconnect = false;
                                            item.ConnectionTimer.Start();
                                            item.GetDeviceProperties();
                                            item.devicesViewModel.DevicePropertiesViewNeedsRefresh = true;
                                        }
                                    });
                                    break;
                                case CandidatesViewModel.ControllerType.SMD210:
                                    item.smdService.Enqueue(() =>
                                    {
                                        if(item.Device.smd210Controller.Connect(item.Device.ConnectionString))
                                        {
                                            item.Device.Connection = item.Device.smd210Controller.PortName;
                                            item.Device.ConnectionString = item.Device.Connection + " Text";
                                            item.Device.Resource = "SMD210 connected (" + item.Device.Connection + ")";
                                            item.Disconnect = false;
                                            // SMD210 polls its connection every 100 ms; the other
                                            // types keep whatever interval their timer already
                                            // has.
                                            item.ConnectionTimer.Interval = TimeSpan.FromMilliseconds(100);
                                            item.ConnectionTimer.Start();
                                            item.GetDeviceProperties();
                                            item.devicesViewModel.DevicePropertiesViewNeedsRefresh = true;
                                        }
                                    });
                                    break;
                            }
                        }
                        
                    }
                }
            }
            else
            {
                // Reached only for an empty collection; no device is touched.
                Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.SelectDeviceFirst);
            }
        }
    }
}
