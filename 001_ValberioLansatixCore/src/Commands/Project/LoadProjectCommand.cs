using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class LoadProjectCommand : BaseCommand
    {
        private readonly IOwnedDevicesStore _deviceStore;
        private readonly IOwnedScriptStore _scriptStore;
        private readonly ProjectViewModel _viewmodel;

        public LoadProjectCommand(ProjectViewModel viewmodel, IOwnedScriptStore scriptStore, IOwnedDevicesStore deviceStore)
        {
            _viewmodel = viewmodel;
            _scriptStore = scriptStore;
            _deviceStore = deviceStore;
        }

        public override void Execute(object parameter)
        {
        }

        private void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs e)
        {
            e.ErrorContext.Handled = true;
        }
    }
}
