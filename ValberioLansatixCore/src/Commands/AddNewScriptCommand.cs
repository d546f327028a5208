/*
 * Adds a new script to the current project through the script store, passing empty strings for all
 * three text arguments so the script starts blank; the command can always run.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands
{
    public class AddNewScriptCommand : BaseCommand
    {
        private readonly IOwnedScriptStore _ownedScriptStore;
        private readonly ProjectViewModel _viewmodel;

        public AddNewScriptCommand(IOwnedScriptStore ownedScriptsStore, ProjectViewModel viewmodel)
        {
            _ownedScriptStore = ownedScriptsStore;
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _ownedScriptStore.AddNewScript(_viewmodel.projectModel, "", "", "");
        }
    }
}
