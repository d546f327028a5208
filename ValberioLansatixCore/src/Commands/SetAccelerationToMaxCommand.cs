using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Set acceleration to the maximum (15000 steps/s², in the device's units). SMD4 only.
    /// </summary>
    public class SetAccelerationToMaxCommand : Smd4SelectionCommand
    {
        public SetAccelerationToMaxCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel) : base(devices, viewModel) { }

        protected override void Apply(DeviceBaseClassViewModel d)
        {
            d.Acceleration = d.Smd4MotionControlDisplacementPerStep * 15000;
        }
    }
}
