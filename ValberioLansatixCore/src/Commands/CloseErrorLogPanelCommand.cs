/*
 * Hides the error log panel by setting the device properties view model's ErrorLogPanelVisible to
 * false; it ignores its parameter and can always run.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands
{
    public class CloseErrorLogPanelCommand : BaseCommand
    {
        private readonly DevicePropertiesViewModel _viewmodel;

        public CloseErrorLogPanelCommand(DevicePropertiesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.ErrorLogPanelVisible = false;
        }
    }
}
