/*
 * Saves the scripts in the collection through the script store's SaveScript. With no CanExecute
 * override, the command stays enabled even when the collection is empty.
 */
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    public class SaveScriptCommand : BaseCommand
    {
        private readonly IOwnedScriptStore _ownedScriptStore;
        private readonly ObservableCollection<ScriptViewModel> _scripts;

        public SaveScriptCommand(IOwnedScriptStore ownedScriptStore, ObservableCollection<ScriptViewModel> scripts)
        {
            _ownedScriptStore = ownedScriptStore;
            _scripts = scripts;
        }

        public override void Execute(object parameter)
        {
            _ownedScriptStore.SaveScript(_scripts);
        }
    }
}
