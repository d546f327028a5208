using System.Windows;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Scripts.BuildAScript
{
	public class UndoCommand : BaseCommand
	{
		//This is used to get the viewmodel of the workspace this command was called from.
		private readonly BuildaScriptViewModel _viewmodel;

		//METHODS
		public UndoCommand(BuildaScriptViewModel viewmodel)
		{
			_viewmodel = viewmodel;
		}

		//Every time this command is called it undo the last amount of code that was placed by the BuildaScript class.
		public override void Execute(object parameter)
		{
			_viewmodel.scriptingViewModel.codeEditor.Undo();
		}
	}
}
