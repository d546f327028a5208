/*
 * Adds a device reached over a serial COM port. Execute opens a connection through the controller
 * API for the selected type. Only when that succeeds does it wrap the live controller in a model
 * and device view model and register it with the owned-devices store together with the project
 * model. SMD3, NGC3 and SMD210 connect with a string made of the port followed by " Text". SMD4
 * instead gets a ConnectionDescriptor for the serial interface and text protocol. Success is
 * judged by the Connect return value for SMD4, SMD3 and SMD210, and by the PortIsOpen flag for
 * NGC3; a failed connection adds nothing.
 */
using System;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using Valberio.Equipment.SMD4Api;
using SMD3API;
using SMD210API;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class AddSerialDeviceCommand : BaseCommand
    {
        private readonly ProjectModel _model;
        private readonly OwnedDevicesStore _store;
        private readonly AddDevicesViewModel _viewmodel;



        public AddSerialDeviceCommand(OwnedDevicesStore ownedDevicesStore,ProjectModel projectModel, AddDevicesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
            _store = ownedDevicesStore;
            _model = projectModel;

        }


        public override void Execute(object parameter)
        {
            // Example: if ComPort prints as COM3, the string is "COM3 Text". It is passed to
            // Connect for SMD3, NGC3 and SMD210 and stored as ConnectionString on every model
            // built here.
            var connectionstring = _viewmodel.ComPort.ToString() + " Text";
            switch (_viewmodel.DeviceType)
            {
                case AddDevicesViewModel.ControllerType.SMD4:
                    var ctl4 = new SMD4();
                    var smd4 = new ConnectionDescriptor()
                    {
                        Interface = ComsInterface.Serial_COMs,
                        Protocol = ComsProtocol.Text,
                        PortName = _viewmodel.ComPort

                    };
                    // Only the SMD4 case reports a failed connection, and only on the console; the
                    // other cases end silently.
                    if (ctl4.Connect(smd4))
                    {
                        // connectDes is read from ctl4.ConDescriptor after Connect, so the model
                        // stores the descriptor the controller holds once connected rather than
                        // the request object built above.
                        var candidateViewModel4 = new SMD4ViewModel(new SMD4Model(ctl4)
                        {
                            Connection = _viewmodel.ComPort.ToString(),connectDes = ctl4.ConDescriptor,ConnectionString = connectionstring,Name = _viewmodel.Name
                        }, _viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore,_viewmodel._projectViewModel.WorkspacesViewModel, CandidatesViewModel.ControllerType.SMD4);
                        // AddNewDevice gets both the view model and the project model. Unlike
                        // AddDummyDeviceCommand, the device goes to the store, not to the
                        // Candidates list.
                        _store.AddNewDevice(candidateViewModel4,_model);
                    }
                    else
                    {
                        Console.WriteLine("Failed to connect");
                    }
                    break;
                case AddDevicesViewModel.ControllerType.SMD3:
                    var ctl3 = new SMD3();
                    if (ctl3.Connect(connectionstring))
                    {
                        var candidateViewModel3 = new SMD3ViewModel(new SMD3Model(ctl3)
                        {
                            Connection = _viewmodel.ComPort.ToString(),ConnectionString = connectionstring,Name = _viewmodel.Name
                        }, _viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore,_viewmodel._projectViewModel.WorkspacesViewModel,CandidatesViewModel.ControllerType.SMD3);
                        _store.AddNewDevice(candidateViewModel3,_model);

                    }
                    break;
                case AddDevicesViewModel.ControllerType.NGC3:
                    var ctl5 = new NGC3();
                    // NGC3's Connect result is not used; whether the port ended up open decides if
                    // the device is added.
                    ctl5.Connect(connectionstring);
                    if (ctl5.PortIsOpen)
                    {
                        var candidateViewModel5 = new NGC3ViewModel(new NGC3Model(ctl5)
                        {
                            Connection = _viewmodel.ComPort.ToString(),ConnectionString = connectionstring, Name = _viewmodel.Name
                        }, _viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore,CandidatesViewModel.ControllerType.NGC3);
                        _store.AddNewDevice(candidateViewModel5,_model);
                    }
                    break;
                case AddDevicesViewModel.ControllerType.SMD210:
                    var ctl2 = new SMD210();
                    // The port name is set on the controller's own serial port, which is then
                    // closed and disposed before Connect receives the connection string. Connect's
                    // return value alone decides whether the device is added.
                    ctl2._serialPort.PortName = _viewmodel.ComPort.ToString();
                    ctl2._serialPort.Close();
                    ctl2._serialPort.Dispose();
                    if (ctl2.Connect(connectionstring))
                    {
                        var candidateViewModel2 = new SMD210ViewModel(new SMD210Model(ctl2)
                        {
                            Connection = _viewmodel.ComPort.ToString(),ConnectionString = connectionstring,Name = _viewmodel.Name
                        }, _viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore,CandidatesViewModel.ControllerType.SMD210);
                        _store.AddNewDevice(candidateViewModel2,_model);
                    }
                    break;
            }
        }


    }
}
