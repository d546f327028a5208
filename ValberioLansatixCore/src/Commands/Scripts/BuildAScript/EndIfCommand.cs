/*
 * Closes an open if block in the script editor with a brace and lowers the InIF nesting count by
 * one.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Scripts.BuildAScript
{
    public class EndIfCommand : BaseCommand
    {
        private readonly BuildaScriptViewModel _viewmodel;

        //METHODS
        public EndIfCommand(BuildaScriptViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            // The count is lowered before the brace is placed.
            _viewmodel.InIF--;
            _viewmodel.scriptingViewModel.codeEditor.PlaceCode($"}}");
        }
    }
}
