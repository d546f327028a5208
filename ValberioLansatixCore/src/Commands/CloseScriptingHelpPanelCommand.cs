/*
 * Hides the scripting help panel by setting the scripting view model's ScriptingHelpVisible to
 * false; it ignores its parameter and can always run.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands
{
    public class CloseScriptingHelpPanelCommand : BaseCommand
    {
        private readonly ScriptingViewModel _viewmodel;

        public CloseScriptingHelpPanelCommand(ScriptingViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.ScriptingHelpVisible = false;
        }
    }
}
