/*
 * Closes the innermost loop in the script with a brace and lowers InLoop, so the next "ForLoop - "
 * added by AddToScriptTextCommand reuses this depth's loop variable.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Scripts.BuildAScript
{
	internal class EndLoopCommand : BaseCommand
	{
		private readonly BuildaScriptViewModel _viewmodel;

		//METHODS
		public EndLoopCommand(BuildaScriptViewModel viewmodel)
		{
			_viewmodel = viewmodel;
		}

		public override void Execute(object parameter)
		{
			_viewmodel.InLoop--;
			_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"}}");
		}
	}
}
