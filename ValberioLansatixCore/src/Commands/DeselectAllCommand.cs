/*
 * Clears the current selection by passing straight through to the project view model's
 * DeselectAll; it ignores its parameter and can always run.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands
{
    public class DeselectAllCommand : BaseCommand
    {
        private readonly ProjectViewModel _viewmodel;

        public DeselectAllCommand(ProjectViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.DeselectAll();
        }
    }
}
