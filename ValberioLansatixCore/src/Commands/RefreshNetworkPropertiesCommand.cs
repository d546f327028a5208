using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Read the network properties of the selected SMD4s again from the devices.
    /// </summary>
    public class RefreshNetworkPropertiesCommand : Smd4SelectionCommand
    {
        public RefreshNetworkPropertiesCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel) : base(devices, viewModel) { }

        protected override void Apply(DeviceBaseClassViewModel d)
        {
            ((SMD4ViewModel)d).RefreshNetworkProperties();
        }
    }
}
