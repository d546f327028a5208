/*
 * Forwards to the workspace view model to clear the SMD210 output pane; enabling is left to
 * BaseCommand.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class ClearOutputCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public ClearOutputCommand(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.ClearOutput();
        }
    }
}
