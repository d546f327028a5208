/*
 * Calls ScriptingEngineService.StepInto when invoked, and reports itself enabled only while the
 * service's State is Paused or BreakpointHit.
 */
using Valberio.Lansatix.Core.Scripting;
using Valberio.Lansatix.Core.ViewModels;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands.Scripts
{
    public class StepIntoCommand : BaseCommand
    {
        private readonly ScriptingEngineService _scriptingEngineService;
        private readonly ScriptingViewModel _viewModel;

        public StepIntoCommand(ScriptingViewModel viewModel, ScriptingEngineService scriptingEngineService)
        {
            _scriptingEngineService = scriptingEngineService;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        public override void Execute(object parameter)
        {
            _scriptingEngineService.StepInto();
        }

        public override bool CanExecute(object parameter)
        {
            // The check reads State from the service, not the view model. This class requests
            // re-evaluation only from the view model's PropertyChanged handler, so the enabled
            // state refreshes when the view model raises a change.
            switch (_scriptingEngineService.State)
            {
                case ScriptingEngineService.EngineState.Paused:
                case ScriptingEngineService.EngineState.BreakpointHit:
                    {
                        return true;
                    }
            }
            return false;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }
    }
}
