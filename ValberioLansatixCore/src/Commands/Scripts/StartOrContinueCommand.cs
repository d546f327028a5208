/*
 * Starts or resumes a script, depending on the engine state held by the scripting view model. When
 * State is Idle it passes the view model's ModifiedCode, the view model itself and its command
 * line to ScriptingEngineService.Execute. When State is Paused or BreakpointHit it calls Continue
 * instead. Any property change on the view model re-raises CanExecuteChanged.
 */
using Valberio.Lansatix.Core.Scripting;
using Valberio.Lansatix.Core.ViewModels;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands.Scripts
{
    public class StartOrContinueCommand : BaseCommand
    {
        private readonly ScriptingEngineService _scriptingEngineService;
        private readonly ScriptingViewModel _viewModel;

        public StartOrContinueCommand(ScriptingViewModel viewModel, ScriptingEngineService scriptingEngineService)
        {
            _scriptingEngineService = scriptingEngineService;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Enabled only with at least one item in Selected and State in Idle, Paused or
        /// BreakpointHit; an empty selection disables it whatever the state.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (_viewModel.Selected.Count > 0)
            {
                switch (_viewModel.State)
                {
                    case ScriptingEngineService.EngineState.Idle:
                    case ScriptingEngineService.EngineState.Paused:
                    case ScriptingEngineService.EngineState.BreakpointHit:
                        {
                            return true;
                        }
                }
                return false;
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            // Execute does not repeat the CanExecute checks, and for any other state it does
            // nothing.
            switch (_viewModel.State)
            {
                case ScriptingEngineService.EngineState.Idle:
                    {
                        _scriptingEngineService.Execute(_viewModel.ModifiedCode, _viewModel, _viewModel.commandLine);
                        break;
                    }
                case ScriptingEngineService.EngineState.Paused:
                case ScriptingEngineService.EngineState.BreakpointHit:
                    {
                        _scriptingEngineService.Continue();
                        break;
                    }
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }
    }
}
