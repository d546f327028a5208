using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Set acceleration current to the minimum, which is the run current (run current may not exceed it). SMD4 only.
    /// </summary>
    public class SetAccelerationCurrentToMinCommand : Smd4SelectionCommand
    {
        public SetAccelerationCurrentToMinCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel) : base(devices, viewModel) { }

        protected override void Apply(DeviceBaseClassViewModel d)
        {
            d.AccelerationCurrent = d.RunCurrent;
        }
    }
}
