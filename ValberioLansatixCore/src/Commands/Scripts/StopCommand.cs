/*
 * Stops a running or paused script by calling ScriptingEngineService.StopEngine with the scripting
 * view model, then clears the service's smd.scriptCommandInQueue flag. It is enabled whenever the
 * view model's State is anything other than Idle, and it re-raises CanExecuteChanged on every view
 * model property change.
 */
using Valberio.Lansatix.Core.Scripting;
using Valberio.Lansatix.Core.ViewModels;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands.Scripts
{
    public class StopCommand : BaseCommand
    {
        private readonly ScriptingEngineService _scriptingEngineService;
        private readonly ScriptingViewModel _viewModel;

        public StopCommand(ScriptingViewModel viewModel, ScriptingEngineService scriptingEngineService)
        {
            _scriptingEngineService = scriptingEngineService;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewModel.State != ScriptingEngineService.EngineState.Idle;
        }

        public override void Execute(object parameter)
        {
            _scriptingEngineService.StopEngine(_viewModel);
            // The flag is cleared only after StopEngine has returned, and it is cleared even if
            // the engine was already stopping.
            _scriptingEngineService.smd.scriptCommandInQueue = false;
        }
    }
}
