using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Copy the current position into motion guard value one, as SetGuardValueTwoCommand does for value two. SMD4 only.
    /// </summary>
    public class SetGuardValueOneCommand : Smd4SelectionCommand
    {
        public SetGuardValueOneCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel) : base(devices, viewModel) { }

        protected override void Apply(DeviceBaseClassViewModel d)
        {
            // the encoder position when an encoder is selected, else the position from the device
            if (d.Smd4EncoderSelection.ToString() != "None")
            {
                d.Smd4MotionControlSubfunctionGuardValueOne = Convert.ToDouble(
                    d.Smd4EncoderReading.Displacements.Absolute.Position);
            }
            else
            {
                d.Smd4MotionControlSubfunctionGuardValueOne = Convert.ToDouble(
                    d.AbsolutePosition);
            }
        }
    }
}
