/*
 * Sends text typed into the SMD210 command window to the first selected SMD210 and writes the
 * replies to the output pane. The first character is the command letter, and the rest, stripped of
 * carriage returns and line feeds, is its one argument. A command starting with Q lists the stored
 * program instead. The connection timer is stopped before the work is queued and restarted inside
 * it, so it stays paused for the whole exchange. The serial input buffer is discarded first.
 */
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class CommandWindowSendCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public CommandWindowSendCommand(SMD210WorkspaceViewModel sMD210WorkspaceViewModel)
        {
            _viewmodel = sMD210WorkspaceViewModel;
        }

        public override void Execute(object parameter)
        {
            // A blank line is written before every send, whichever branch follows.
            _viewmodel.WriteOutput("");
            // The parameter must not be null; an empty string matches neither branch, so nothing
            // is sent.
            var command = parameter.ToString();
            if (command.Length > 1 || command == "Q")//Q lists the program, alone as in QQ
            {
                // Every branch works on SelectedSMD210.First(), so at least one SMD210 must be
                // selected.
                _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Stop();
                _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().smdService.Enqueue(() =>
                {
                    // Bytes already waiting on the port are dropped, so they are not read as this
                    // command's reply.
                    _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller._serialPort.DiscardInBuffer();

                    var value = command.Replace("\r", "");

                    value = value.Replace("\n", "");

                    // This length check runs before the letter is removed, so "Q" alone passes it
                    // with value "Q".
                    if (value.Length > 0)
                    {
                        // Removing the first character leaves only the argument; for example,
                        // "A12\r\n" becomes the letter 'A' and the argument "12".
                        value = value.Substring(1);

                        // The letter comes from the raw command, and for a Q the rest of the text
                        // is ignored and never sent.
                        if (command[0] == 'Q')
                        {
                            // A null list writes nothing to the output.
                            List<string> returnedValues = _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.List();

                            if (returnedValues != null)
                            {
                                foreach (var returnedValue in returnedValues)
                                {
                                    _viewmodel.WriteOutput(returnedValue.ToString());
                                }
                            }
                        }
                        else
                        {
                            // The argument goes out as a single-element array, even when it is
                            // empty, as for a two-character input such as "A\n".
                            var returnedValue = _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.sendReceiveWait(command[0].ToString(), new[] { value });

                            if (returnedValue != null)
                            {
                                _viewmodel.WriteOutput(returnedValue.ToString());
                            }
                        }
                        // In this branch the timer is restarted only after a reply has been
                        // handled, inside the length check.
                        _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Start();
                    }
                });
            }
            else if (command.Length == 1)
            {
                // This branch covers a single character other than Q, because "Q" alone is caught
                // by the branch above.
                _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Stop();
                _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().smdService.Enqueue(() =>
                {
                    _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller._serialPort.DiscardInBuffer();

                    // A bare letter goes out with an empty argument array, which differs from the
                    // one-element array used above.
                    var returnedValue = _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.sendReceiveWait(command, new string[0]);

                    // A second blank line comes before the reply in this branch only.
                    _viewmodel.WriteOutput("");

                    if (returnedValue != null)
                    {
                        _viewmodel.WriteOutput(returnedValue.ToString());
                    }

                    // The timer is restarted whether or not a reply came back.
                    _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Start();
                });
            }
        }
    }
}
