using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Set acceleration to the minimum (1 step/s², in the device's units). SMD4 only.
    /// </summary>
    public class SetAccelerationToMinCommand : Smd4SelectionCommand
    {
        public SetAccelerationToMinCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel) : base(devices, viewModel) { }

        protected override void Apply(DeviceBaseClassViewModel d)
        {
            d.Acceleration = d.Smd4MotionControlDisplacementPerStep;
        }
    }
}
