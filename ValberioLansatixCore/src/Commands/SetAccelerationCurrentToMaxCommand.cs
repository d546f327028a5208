/*
 * Writes the fixed value 1.044 as the acceleration current of each device view model that the base
 * command passes to Apply.
 */
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Set acceleration current to the maximum. SMD4 only.
    /// </summary>
    public class SetAccelerationCurrentToMaxCommand : Smd4SelectionCommand
    {
        public SetAccelerationCurrentToMaxCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel) : base(devices, viewModel) { }

        protected override void Apply(DeviceBaseClassViewModel d)
        {
            // No smdService call here; the write goes through the AccelerationCurrent setter.
            d.AccelerationCurrent = 1.044;
        }
    }
}
