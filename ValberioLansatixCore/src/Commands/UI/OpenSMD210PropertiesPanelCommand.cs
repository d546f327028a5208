/*
 * Makes the SMD210 workspace properties panel visible; it is the counterpart of the close command,
 * which sets the same PropertiesPanelVisible flag to false.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.UI
{
    public class OpenSMD210PropertiesPanelCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public OpenSMD210PropertiesPanelCommand(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.PropertiesPanelVisible = true;
        }
    }
}
