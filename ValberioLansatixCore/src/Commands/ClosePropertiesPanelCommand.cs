/*
 * Hides the properties panel by setting the device properties view model's PropertiesPanelVisible
 * to false; it ignores its parameter and can always run.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands
{
    public class ClosePropertiesPanelCommand : BaseCommand
    {
        private readonly DevicePropertiesViewModel _viewmodel;

        public ClosePropertiesPanelCommand(DevicePropertiesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.PropertiesPanelVisible = false;
        }
    }
}
