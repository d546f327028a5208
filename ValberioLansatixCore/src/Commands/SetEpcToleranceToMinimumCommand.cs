using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Set the endpoint correction tolerance to its minimum, half a step. SMD4 only.
    /// </summary>
    public class SetEpcToleranceToMinimumCommand : Smd4SelectionCommand
    {
        public SetEpcToleranceToMinimumCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel) : base(devices, viewModel) { }

        protected override void Apply(DeviceBaseClassViewModel d)
        {
            d.Smd4MotionControlSubfunctionEndpointCorrectionTolerance = d.Smd4MotionControlDisplacementPerStep * 0.5;
        }
    }
}
