/*
 * Adds a USB-connected controller. Execute connects through the controller API for the selected
 * type. On success it fills a model with the controller's port name, the connection details and
 * the user-entered name, wraps it in a device view model and hands it to the owned-devices store
 * with the project model. Only SMD4 and SMD3 are handled; other types and failed connections add
 * nothing and report nothing.
 */
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using Valberio.Equipment.SMD4Api;
using SMD3API;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class AddUSBDeviceCommand : BaseCommand
    {
        //Add device using real controller
        private readonly ProjectModel _model;
        private readonly OwnedDevicesStore _store;
        private readonly AddDevicesViewModel _viewmodel;



        public AddUSBDeviceCommand(OwnedDevicesStore ownedDevicesStore, ProjectModel projectModel, AddDevicesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
            _store = ownedDevicesStore;
            _model = projectModel;

        }


        public override void Execute(object parameter)
        {
            switch (_viewmodel.DeviceType)
            {
                case AddDevicesViewModel.ControllerType.SMD4:
                    var ctrl = new SMD4();
                    // SMD4 is reached through a descriptor naming the USB interface and text
                    // protocol with no slave address. No port is given, so the controller's
                    // PortName after connecting is what becomes the model's Connection.
                    var Connectiondestcriptor = new ConnectionDescriptor()
                    {
                        Interface = ComsInterface.USB,
                        SlaveAddress = null,
                        Protocol = ComsProtocol.Text
                    };
                    if (ctrl.Connect(Connectiondestcriptor))
                    {
                        var model = new SMD4Model(ctrl);
                        // Connection is read from the controller after Connect succeeds, so it
                        // reflects the port the connection actually used.
                        model.Connection = model.smd4Controller.PortName;
                        model.connectDes = ctrl.ConDescriptor;
                        model.Name = _viewmodel.Name;
                    var candidateViewModel = new SMD4ViewModel(model, _viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore,_viewmodel._projectViewModel.WorkspacesViewModel, CandidatesViewModel.ControllerType.SMD4);
                    _store.AddNewDevice(candidateViewModel,_model);
                    }
                    break;
                case AddDevicesViewModel.ControllerType.SMD3:
                    var smd3 = new SMD3();
                    // SMD3 instead takes a fixed connection string, which is also stored on the
                    // model as ConnectionString.
                    var connectionstring = "USB 335D 6749 Text";
                    if (smd3.Connect(connectionstring))
                    {
                        var model = new SMD3Model(smd3);
                        model.Connection = model.smdController.PortName;
                        model.ConnectionString = connectionstring;
                        model.Name = _viewmodel.Name;
                        var candidateViewModel = new SMD3ViewModel(model, _viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore,_viewmodel._projectViewModel.WorkspacesViewModel, CandidatesViewModel.ControllerType.SMD3);

                        _store.AddNewDevice(candidateViewModel,_model);
                    }
                    break;
            }
        }


    }
}
