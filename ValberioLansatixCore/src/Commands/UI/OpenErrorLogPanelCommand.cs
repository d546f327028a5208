/*
 * Shows the error log panel by setting ErrorLogPanelVisible to true on the
 * DevicePropertiesViewModel given at construction; the command parameter is not used.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.UI
{
    public class OpenErrorLogPanelCommand : BaseCommand
    {
        private readonly DevicePropertiesViewModel _viewmodel;

        public OpenErrorLogPanelCommand(DevicePropertiesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.ErrorLogPanelVisible = true;
        }
    }
}
