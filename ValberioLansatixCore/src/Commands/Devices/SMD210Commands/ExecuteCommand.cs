/*
 * Runs the SMD210 code list line by line on the first selected SMD210 device, as work queued on
 * that device's service rather than on the caller's thread. CanExecute allows a run only when an
 * SMD210 is selected, no run is in progress (killed is true) and Dvm reports
 * DevicesNeedDisconnecting. Any property change on Dvm re-raises CanExecuteChanged. Execute clears
 * killed and stops the connection timer before queueing. The queued work then sets killed back and
 * restarts the timer in a finally block, so both happen even if the loop throws.
 */
using Valberio.Lansatix.Core.Data;
using Valberio.Lansatix.Core.ViewModels;
using System.Linq;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class ExecuteCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public ExecuteCommand(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
            // Listening to Dvm rather than the workspace keeps the button state in step with
            // device selection and connection changes.
            _viewmodel.ProjectViewModel.Dvm.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewmodel.ProjectViewModel.Dvm.SMD210Selected &&
                _viewmodel.killed &&
                _viewmodel.ProjectViewModel.Dvm.DevicesNeedDisconnecting;
        }

        public override void Execute(object parameter)
        {
            // Clearing killed first makes CanExecute false at once, so a second click cannot queue
            // another run while this one is pending.
            _viewmodel.killed = false;
            _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Stop();

            _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().smdService.Enqueue(() =>
            {
                try
                {

                foreach (SMD210CodeLine line in _viewmodel.SMD210Code)
                {
                    // Checked once per code line, so setting killed to true stops the run only
                    // between lines, never while waiting for a reply.
                    if (!_viewmodel.killed)
                    {
                        //We need to exhaust all other responses before sending a new message
                        string exhaust = _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.Feedback();
                        System.Threading.Thread.Sleep(700);

                        // Drops "B" replies, and replies starting with 'V' unless this line is
                        // itself a V command, so leftover output is not read as the reply to the
                        // message about to be sent.
                        while (exhaust == "B" || (exhaust[0] == 'V' && line.Code != "V"))
                        {
                            exhaust = _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.Feedback();
                        }

                        // Lines with an empty code, such as comment lines, send nothing to the
                        // device.
                        if (line.Code != "")
                        {
                            object feedback = _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.sendReceiveWait(line.Code, new string[] { line.Arguments });

                            //Waiting to reach the feedback message
                            while (feedback == null || feedback.ToString() != "Y")
                            {
                                // Reads lines until "Y" arrives. Any other reply is written to
                                // output, except "B" and, for lines other than "V", text starting
                                // with 'V'. For example, a reply "V12" is shown for a "V" line but
                                // dropped for a "+" line.
                                if (feedback != null)
                                {
                                    if (feedback.ToString() != "Y" && feedback.ToString() != "B")
                                    {
                                        if (feedback.ToString()[0] != 'V' || line.Code == "V")
                                        {
                                            _viewmodel.WriteOutput(feedback.ToString());
                                        }
                                    }
                            }
                                feedback = _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller._serialPort.ReadLine();
                            }
                        }
                    }
                }
                }
                finally
                {
                // killed is set through the captured synchronization context so the value
                // CanExecute reads changes on that context. The timer restart runs directly on the
                // queue thread.
                _viewmodel.synchronizationContext.Post(o =>
                {
                    _viewmodel.killed = true;
                }, _viewmodel);

                _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Start();
                }

            });
        }
    }
}
