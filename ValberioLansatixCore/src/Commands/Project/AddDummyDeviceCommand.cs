/*
 * Builds a placeholder device without touching hardware. Execute reads the selected controller
 * type, COM port and name from the add-devices view model. It wraps a new model, carrying the
 * fixed serial "test" and connection string "Test", in the matching device view model. It then
 * appends that view model to the add-devices view model's Candidates list, not to the
 * owned-devices store. The project view model, reached through the add-devices view model,
 * supplies the shared collaborators each device view model needs. A type outside the four handled
 * cases adds nothing.
 */
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using Valberio.Equipment.SMD4Api;
using SMD3API;
using SMD210API;

namespace Valberio.Lansatix.Core.Commands.Project
{
    /// <summary>
    /// Command that adds one unconnected candidate per execution for the currently selected
    /// controller type.
    /// </summary>
    public class AddDummyDeviceCommand : BaseCommand
    {
        private readonly AddDevicesViewModel _viewmodel;

       

        public AddDummyDeviceCommand(AddDevicesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }


        /// <summary>
        /// Every device view model gets a Dummy controller-type tag so later code can tell it apart
        /// from a connected device. Each call appends a new candidate, and nothing here checks the
        /// list, so repeated executions with the same name add duplicates.
        /// </summary>
        public override void Execute(object parameter)
        {
            var connectionstring = "Test";
            switch (_viewmodel.DeviceType)
            {
                case AddDevicesViewModel.ControllerType.SMD4:
                    var ctl4 = new SMD4();
                    // Metadata = { Serial = "test" } is a nested initializer. It sets Serial on
                    // the Metadata object the model already holds instead of assigning a new one,
                    // so the model must create Metadata itself or this line throws.
                    var candidateViewModel4 = new SMD4ViewModel(new SMD4Model()
                    {
                        Metadata = { Serial = "test" },
                        Connection = _viewmodel.ComPort, ConnectionString = connectionstring,Name = _viewmodel.Name
                        
                    }, _viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore,_viewmodel._projectViewModel.WorkspacesViewModel, CandidatesViewModel.ControllerType.DummySMD4);
                    _viewmodel.Candidates.Add(candidateViewModel4);
                    break;
                case AddDevicesViewModel.ControllerType.SMD3:
                    var ctl3 = new SMD3();
                    var candidateViewModel3 = new SMD3ViewModel(new SMD3Model()
                    {
                        Metadata = { Serial = "test" },
                        Connection = _viewmodel.ComPort, ConnectionString = connectionstring,Name = _viewmodel.Name

                    }, _viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore,_viewmodel._projectViewModel.WorkspacesViewModel, CandidatesViewModel.ControllerType.DummySMD3);
                    _viewmodel.Candidates.Add(candidateViewModel3);
                    break;
                // Unlike the SMD4 and SMD3 cases, the NGC3 and SMD210 view models are built
                // without the workspaces view model.
                case AddDevicesViewModel.ControllerType.NGC3:
                    var ctl5 = new NGC3();
                    var candidateViewModel5 = new NGC3ViewModel(new NGC3Model()
                    {
                        Metadata = { Serial = "test" },
                        Connection = _viewmodel.ComPort,ConnectionString = connectionstring,Name = _viewmodel.Name

                    }, _viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore, CandidatesViewModel.ControllerType.DummyNGC3);
                    _viewmodel.Candidates.Add(candidateViewModel5);
                    break;
                    
                case AddDevicesViewModel.ControllerType.SMD210:
                    var ctl2 = new SMD210();
                    var candidateViewModel2 = new SMD210ViewModel(new SMD210Model()
                    {

                        Metadata = { Serial = "test" },
                        Connection = _viewmodel.ComPort,ConnectionString = connectionstring,Name = _viewmodel.Name

                    }, _viewmodel._projectViewModel.Dvm, _viewmodel._projectViewModel.ownedDevicesStore, CandidatesViewModel.ControllerType.DummySMD210);
                    _viewmodel.Candidates.Add(candidateViewModel2);
                    break;
            }
        }

    }
}
