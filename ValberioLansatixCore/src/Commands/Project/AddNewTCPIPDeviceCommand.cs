/*
 * Adds a networked SMD4 motor controller to the open project from the values typed into the
 * add-devices view. The typed address is parsed, a TCP connection with the text protocol is tried,
 * and only a successful connection produces a new SMD4ViewModel. That view model is built around
 * an SMD4Model holding the live SMD4 object and is handed to the owned-devices store together with
 * the project model. A bad address or a failed connection shows an error box instead.
 */
using System.Net;
using Valberio.Equipment.SMD4Api;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class AddNewTCPIPDeviceCommand : BaseCommand
    {
        /// <summary>
        /// Project passed to the store with each new device so that the device is recorded against
        /// it.
        /// </summary>
        private readonly ProjectModel _model;

        /// <summary>
        /// Store that receives every device this command creates.
        /// </summary>
        private readonly OwnedDevicesStore _store;
        //This is used to get the viewmodel of the workspace this command was called from.
        private readonly AddDevicesViewModel _viewmodel;

        //METHODS
        public AddNewTCPIPDeviceCommand(OwnedDevicesStore ownedDevicesStore, ProjectModel projectModel, AddDevicesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
            _store = ownedDevicesStore;
            _model = projectModel;
        }

        //Every time this command is called it creates a new TCPIP device and adds it to the project.
        public override void Execute(object parameter)
        {
            // Only the "SMD4" ethernet device type is handled; any other value makes the command
            // do nothing.
            if (_viewmodel.EthernetDevice == "SMD4")
            {
                // The address must parse before any connection is tried; on failure the user is
                // told and nothing else runs.
                if (!IPAddress.TryParse(_viewmodel.IpAddress, out var ipAddress))
                {
                    Mk_MessageBox.Show("Invalid IP address.", Mk_MessageBox.MessageBoxIcons.Error);
                    return;
                }

                var smd4 = new SMD4();
                var connectionDescriptor = new ConnectionDescriptor
                {
                    Interface = ComsInterface.Tcp,
                    Protocol = ComsProtocol.Text,
                    IpAddress = ipAddress,
                    TcpPortNumber = (ushort?) _viewmodel.Port
                };

                // Connect reports success as a bool; a device object is only created for a
                // controller that answered.
                if (smd4.Connect(connectionDescriptor))
                {
                    // Connection keeps the address text as typed, while connectDes takes the
                    // descriptor the connected SMD4 reports.
                    var mode = new SMD4ViewModel(new SMD4Model(smd4)
                        {
                            Connection = _viewmodel.IpAddress,
                            connectDes = smd4.ConDescriptor,
                            Name = _viewmodel.Name
                        },_viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore,
                        _viewmodel._projectViewModel.WorkspacesViewModel, CandidatesViewModel.ControllerType.SMD4);


                    // The device is added only after it is fully built, so the store never holds
                    // an unconnected entry.
                    _store.AddNewDevice(mode,
                        _model);
                }
                else
                {
                    // Any failed connection is reported as the device not being found.
                    Mk_MessageBox.Show("Device not found.", Mk_MessageBox.MessageBoxIcons.Error);
                }
            }
        }
    }
}
