using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Set the delay per current reduction step to the maximum (0.327 s). SMD4 only.
    /// </summary>
    public class SetCurrentReductionDelayToMaxCommand : Smd4SelectionCommand
    {
        public SetCurrentReductionDelayToMaxCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel) : base(devices, viewModel) { }

        protected override void Apply(DeviceBaseClassViewModel d)
        {
            d.CurrentReductionDelay = 0.327;
        }
    }
}
