/*
 * Casts the given object to MainWindowViewModel, throwing InvalidCastException for anything else.
 * It builds a rename-script command from that window's project model, its script store and its
 * live script selection, plus this view model.
 */
using Valberio.Lansatix.Core.Commands;
using System.Windows.Input;

namespace Valberio.Lansatix.Core.ViewModels
{
    public class RenameViewModel : ViewModelBase
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        public RenameViewModel(object mainWindow)
        {
            _mainWindowViewModel = (MainWindowViewModel)mainWindow;

            RenameScript = new RenameScriptCommand(_mainWindowViewModel.ProjectViewModel.projectModel, _mainWindowViewModel.ProjectViewModel.ownedScriptStore, this, _mainWindowViewModel.ProjectViewModel.Svm.Selected);
        }

        public ICommand RenameScript { get; }

        public string Name { get; set; }
    }
}
