/*
 * Imports a script into the current project through the script store, passing the project model;
 * the command ignores its parameter and can always run.
 */
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands
{
    public class ImportScriptCommand : BaseCommand
    {
        private readonly IOwnedScriptStore _ownedScriptStore;
        private readonly ProjectViewModel _viewmodel;

        public ImportScriptCommand(IOwnedScriptStore ownedScriptStore, ProjectViewModel viewmodel)
        {
            _ownedScriptStore = ownedScriptStore;
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            _ownedScriptStore.ImportScript(_viewmodel.projectModel);
        }
    }
}
