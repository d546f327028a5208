/*
 * Zeroes a device's relative position counter. The displayed value is set at once, and the device
 * is updated later through its queue. The command is always enabled.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class ResetRelativeCounterCommand : BaseCommand
    {
        private readonly DeviceBaseClassViewModel _viewmodel;

        public ResetRelativeCounterCommand(DeviceBaseClassViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // The shown position reads "0" right away, before the queued controller work has run.
            _viewmodel.RelativePosition = "0";
            _viewmodel.smdService.Enqueue(() =>
            {
                if (_viewmodel.Device.smd4Controller != null)
                {
                    // For SMD4 the device zeroes its own counter, and the unit-dependent
                    // properties are refreshed afterwards; for SMD3, RelativePosition is written
                    // directly.
                    _viewmodel.Device.smd4Controller.MotionControl.ZeroRelative();
                    (_viewmodel as SMD4ViewModel).RefreshPropertiesWithValueDependsOnSmd4UnitAttribute();
                }
                else if(_viewmodel.Device.smdController != null)
                {
                    // If neither controller is present, only the displayed value changes.
                    _viewmodel.Device.smdController.RelativePosition = 0;
                }

            });
        }
    }
}
