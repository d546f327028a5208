using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Restart the hardware of the selected SMD4s, through each device's queue. SMD4 only.
    /// </summary>
    public class ResetHardwareCommand : Smd4SelectionCommand
    {
        public ResetHardwareCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel) : base(devices, viewModel) { }

        protected override void Apply(DeviceBaseClassViewModel d)
        {
            d.smdService.Enqueue(() => d.Device.smd4Controller.ResetHardware());
        }
    }
}
