/*
 * Clears the scripting output by calling ClearOutput on the view model's commandLine; the command
 * parameter is ignored and nothing is checked before the call.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Scripts
{
    public class ClearOutputCommand : BaseCommand
    {
        private readonly ScriptingViewModel _viewmodel;

        public ClearOutputCommand(ScriptingViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.commandLine.ClearOutput();
        }
    }
}
