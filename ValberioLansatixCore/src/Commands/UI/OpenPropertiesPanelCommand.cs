/*
 * Shows the device properties panel by setting PropertiesPanelVisible to true on its
 * DevicePropertiesViewModel; repeated calls leave the panel visible, and the parameter is ignored.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.UI
{
    public class OpenPropertiesPanelCommand : BaseCommand
    {
        private readonly DevicePropertiesViewModel _viewmodel;

        public OpenPropertiesPanelCommand(DevicePropertiesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.PropertiesPanelVisible = true;
        }
    }
}
