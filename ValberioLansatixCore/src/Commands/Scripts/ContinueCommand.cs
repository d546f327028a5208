/*
 * Resumes a paused script through ScriptingEngineService.Continue. It reports itself enabled only
 * while the view model's State is Paused or BreakpointHit. It re-raises CanExecuteChanged on every
 * property change of the view model, so the enabled state follows State without checking which
 * property changed.
 */
using Valberio.Lansatix.Core.Scripting;
using Valberio.Lansatix.Core.ViewModels;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands.Scripts
{
    public class ContinueCommand : BaseCommand
    {
        private readonly ScriptingEngineService _scriptingEngineService;
        private readonly ScriptingViewModel _viewModel;

        public ContinueCommand(ScriptingViewModel viewModel, ScriptingEngineService scriptingEngineService)
        {
            _scriptingEngineService = scriptingEngineService;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Execute does not repeat the state check; it relies on CanExecute having disabled the
        /// command outside those two states.
        /// </summary>
        public override void Execute(object parameter)
        {
            _scriptingEngineService.Continue();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewModel.State == ScriptingEngineService.EngineState.Paused || _viewModel.State == ScriptingEngineService.EngineState.BreakpointHit;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }
    }
}
