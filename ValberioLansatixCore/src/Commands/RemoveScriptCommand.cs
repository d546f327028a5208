/*
 * Removes scripts from the project through the script store's RemoveDevice method and is enabled
 * only while the scripts view model's isSelected is true. The constructor subscribes to
 * PropertyChanged so that every view model property change raises CanExecuteChanged.
 */
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Valberio.Lansatix.Core.Commands
{
    public class RemoveScriptCommand : BaseCommand
    {
        private readonly ProjectModel _model;
        private readonly IOwnedScriptStore _ownedScriptsStore;
        private readonly ObservableCollection<ScriptViewModel> _scripts;
        private readonly ScriptsViewModel _viewmodel;

        public RemoveScriptCommand(IOwnedScriptStore ownedScriptsStore, ObservableCollection<ScriptViewModel> scriptsToRemove, ProjectModel model, ScriptsViewModel viewModel)
        {
            _ownedScriptsStore = ownedScriptsStore;
            _model = model;
            _scripts = scriptsToRemove;
            _viewmodel = viewModel;
            _viewmodel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewmodel.isSelected;
        }

        public override void Execute(object parameter)
        {
            // ToList passes a snapshot of the scripts, so the store's list stays fixed even if the
            // observable collection changes while it removes them.
            _ownedScriptsStore.RemoveDevice(_model, _scripts.ToList());
        }
    }
}
