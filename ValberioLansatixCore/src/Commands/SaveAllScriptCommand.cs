/*
 * Saves every script in the collection through the script store and is enabled only while the
 * collection holds at least one script.
 */
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands
{
    public class SaveAllScriptCommand : BaseCommand
    {
        private readonly IOwnedScriptStore _ownedScriptStore;
        private readonly ObservableCollection<ScriptViewModel> _scripts;
        private readonly ScriptsViewModel _viewmodel;

        public SaveAllScriptCommand(IOwnedScriptStore ownedScriptStore, ObservableCollection<ScriptViewModel> scripts, ScriptsViewModel viewmodel)
        {
            _ownedScriptStore = ownedScriptStore;
            _scripts = scripts;
            _viewmodel = viewmodel;
            // CanExecuteChanged is raised on scripts view model property changes, not on
            // collection changes, so the enabled state is only re-queried when a view model
            // property changes.
            _viewmodel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            // An empty collection disables the command; one or more scripts enables it.
            return _scripts.Count > 0;
        }

        public override void Execute(object parameter)
        {
            _ownedScriptStore.SaveScript(_scripts);
        }
    }
}
