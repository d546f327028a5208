using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Valberio.Lansatix.Core.Commands;
using Valberio.Lansatix.Core.Commands.Project;
using Valberio.Lansatix.Core.Models;

namespace Valberio.Lansatix.Core.ViewModels
{
    /// <summary>
    /// The add-device dialogs: the connection details a person enters, and the candidate devices
    /// found or made for the project, of which the selected ones (or else all) are added.
    /// </summary>
    public class AddDevicesViewModel : CandidatesViewModel
    {
        public readonly ProjectViewModel _projectViewModel;

        public AddDevicesViewModel(ProjectViewModel projectViewModel)
        {
            _projectViewModel = projectViewModel;
            AddSerialDeviceCommand = new AddSerialDeviceCommand(projectViewModel.ownedDevicesStore, projectViewModel.projectModel, this);
            AddUSBDeviceCommand = new AddUSBDeviceCommand(projectViewModel.ownedDevicesStore, projectViewModel.projectModel, this);
            AddNewTCPIPDeviceCommand = new AddNewTCPIPDeviceCommand(projectViewModel.ownedDevicesStore, projectViewModel.projectModel, this);
            AddDummyDeviceCommand = new AddDummyDeviceCommand(this);
            AddNewDeviceCommand = new AddNewDeviceCommand(projectViewModel.ownedDevicesStore, projectViewModel.projectModel, this);
        }

        public ICommand AddSerialDeviceCommand { get; }
        public ICommand AddUSBDeviceCommand { get; }
        public ICommand AddNewTCPIPDeviceCommand { get; }
        public ICommand AddDummyDeviceCommand { get; }
        public ICommand AddNewDeviceCommand { get; }

        public override DeviceModel Device { get; set; }

        public ObservableCollection<CandidatesViewModel> Candidates { get; } = new ObservableCollection<CandidatesViewModel>();

        public ObservableCollection<CandidatesViewModel> Selected { get; } = new ObservableCollection<CandidatesViewModel>();

        public string Name { get; set; }

        public string ComPort { get; set; }

        public string EthernetDevice { get; set; }

        public string IpAddress { get; set; }

        public int? Port { get; set; }

        /// <summary>
        /// Ends the dialog's work: candidates that were not taken into the project stop polling
        /// their device, and the lists are emptied.
        /// </summary>
        public void StopThreads()
        {
            foreach (var candidate in Candidates.OfType<DeviceBaseClassViewModel>())
            {
                if (!_projectViewModel.Dvm.StepMotors.Contains(candidate))
                {
                    candidate.ConnectionTimer.Stop();
                    candidate.StepsButtonTimer.Stop();
                    candidate.WidgetTimer.Stop();
                }
            }
            Selected.Clear();
            Candidates.Clear();
        }
    }
}
