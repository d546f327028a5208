/*
 * Renames scripts in the project through the script store, using the Name held by the rename view
 * model. The command has no CanExecute override, so it is always enabled.
 */
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using Valberio.Lansatix.Core.Models;
using System.Runtime.CompilerServices;

namespace Valberio.Lansatix.Core.Commands
{
    public class RenameScriptCommand : BaseCommand
    {
        private readonly IOwnedScriptStore _ownedScriptStore;
        private readonly RenameViewModel _renameViewModel;
        private readonly ObservableCollection<ScriptViewModel> _scripts;
        private readonly ProjectModel _project;

        public RenameScriptCommand(ProjectModel project, IOwnedScriptStore ownedScriptStore, RenameViewModel renameViewModel, ObservableCollection<ScriptViewModel> scripts)
        {
            _ownedScriptStore = ownedScriptStore;
            _renameViewModel = renameViewModel;
            _scripts = scripts;
            _project = project;
        }

        public override void Execute(object parameter)
        {
            // Name is read when Execute runs, so whatever text the rename view model holds at that
            // moment is applied to the scripts in the collection.
            _ownedScriptStore.RenameScript(_project, _renameViewModel.Name, _scripts);
        }
    }
}
