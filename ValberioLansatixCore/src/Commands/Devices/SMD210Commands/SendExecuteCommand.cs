/*
 * Sends the workspace program to the one selected SMD210 and runs it. Execute clears the
 * workspace's killed flag and stops the device's connection timer. It then queues on the device's
 * smdService, in order: Programming, one Send per non-comment line, Programming again, and finally
 * Execute. The last queued delegate posts killed back to true on the workspace's synchronization
 * context and restarts the timer. Because everything goes through the same queue, the sends run
 * between the two Programming calls in the order of the lines.
 */
using Valberio.Lansatix.Core.Data;
using Valberio.Lansatix.Core.ViewModels;
using System.ComponentModel;
using System.Linq;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class SendExecuteCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public SendExecuteCommand(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;

            _viewmodel.ProjectViewModel.Dvm.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            // Same three conditions as the other program commands; clearing killed in Execute
            // makes this false until the final queued step sets it again.
            return _viewmodel.ProjectViewModel.Dvm.SMD210Selected && _viewmodel.killed && _viewmodel.ProjectViewModel.Dvm.DevicesNeedDisconnecting;
        }

        public override void Execute(object parameter)
        {
            _viewmodel.killed = false;

            // The program is only sent when exactly one SMD210 is selected.
            if (_viewmodel.ProjectViewModel.Dvm.SelectedSMD210.Count == 1)
            {
                _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Stop();

                _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().smdService.Enqueue(delegate
                {
                    _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.Programming();
                });

                // Each iteration gets its own line variable, so every queued delegate sends its
                // own line's Code and Arguments when the service runs it.
                foreach (var line in _viewmodel.SMD210Code)
                {
                    if (line.Instruction != SMD210CodeLine.Instructions.Comment)
                    {
                        _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().smdService.Enqueue(delegate
                        {
                            _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.Send(line.Code, line.Arguments);
                        });
                    }
                }

                _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().smdService.Enqueue(delegate { _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.Programming(); });
                _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().smdService.Enqueue(delegate
                {
                    _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.Execute();
                    // killed is set through the synchronization context rather than directly from
                    // the service's delegate.
                    _viewmodel.synchronizationContext.Post(o => _viewmodel.killed = true, _viewmodel);
                    _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Start();
                });
            }
        }
    }
}
