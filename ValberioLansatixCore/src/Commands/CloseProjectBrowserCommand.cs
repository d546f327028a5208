/*
 * Hides the project browser by setting ProjectBrowserVisible on the project view model to false;
 * it ignores its parameter, and CanExecute is the inherited one, which always returns true.
 */
using Valberio.Lansatix.Core.ViewModels;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands
{
    public class CloseProjectBrowserCommand : BaseCommand
    {
        private readonly ProjectViewModel _viewModel;

        public CloseProjectBrowserCommand(ProjectViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            _viewModel.ProjectBrowserVisible = false;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }
    }
}
