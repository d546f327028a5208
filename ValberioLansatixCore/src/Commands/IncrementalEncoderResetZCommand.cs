using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Reset the incremental encoder position at its Z (index) signal on the selected SMD4s, through each
    /// device's queue. SMD4 only.
    /// </summary>
    public class IncrementalEncoderResetZCommand : Smd4SelectionCommand
    {
        public IncrementalEncoderResetZCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel) : base(devices, viewModel) { }

        protected override void Apply(DeviceBaseClassViewModel d)
        {
            d.smdService.Enqueue(() => d.Device.smd4Controller.EncoderIncrementalResetZ());
        }
    }
}
