/*
 * Starts or resumes the script selected in the scripting view model. On first run it logs a start
 * line, calls BgwStart, sets the view model's isRunning flag and passes ModifiedCode, the view
 * model and its command line to the engine. While the flag is set, later calls go to Continue
 * instead. Any view model property change raises the can-execute notification.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Scripting;
using Valberio.Lansatix.Core.ViewModels;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace Valberio.Lansatix.Core.Commands.Scripts
{
    public class ExecuteCommand : BaseCommand
    {
        private readonly ScriptingEngineService _scriptingEngineService;
        private readonly ScriptingViewModel _viewModel;

        public ExecuteCommand(ScriptingViewModel viewModel, ScriptingEngineService scriptingEngineService)
        {
            _scriptingEngineService = scriptingEngineService;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            if (_viewModel.Selected.Count > 0)
            {
                if (!_viewModel.isRunning)
                {
                    // Only the first selected script's name is logged, while the code actually run
                    // is the view model's ModifiedCode.
                    _viewModel.commandLine.WriteOutput($"\"{_viewModel.Selected.First().Name}\" started running.");
                    _scriptingEngineService.BgwStart();
                    // Set before the engine's Execute call, so any later invocation while the flag
                    // stays true resumes instead of starting again.
                    _viewModel.isRunning = true;
                    _scriptingEngineService.Execute(_viewModel.ModifiedCode, _viewModel, _viewModel.commandLine);
                }
                else
                {
                    _scriptingEngineService.Continue();
                }
            }
            else
            {
                // With nothing selected, only this message box is shown and the engine is not
                // touched.
                Mk_MessageBox.Show("VALBERIO Device Control", "No scripts selected", Mk_MessageBox.MessageBoxIcons.help, true);
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }
    }
}
