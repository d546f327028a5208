/*
 * Hides the scripting output log by setting the scripting view model's OutputLogVisible to false;
 * it ignores its parameter and can always run.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands
{
    public class CloseOutputlogPanelCommand : BaseCommand
    {
        private readonly ScriptingViewModel _viewmodel;

        public CloseOutputlogPanelCommand(ScriptingViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.OutputLogVisible = false;
        }
    }
}
