/*
 * Loads the program stored on a selected SMD210 into the workspace editor as a list of code lines.
 * Execute pauses the first selected device's connection timer and asks before replacing any lines
 * already shown. RetrieveProgram then queues the device work on that device's smdService and shows
 * a wait box with a fixed title. The queued work lists the device program, splits each entry into
 * a one-character code and its arguments, maps the code to an instruction, and posts each new
 * SMD210CodeLine to the workspace's synchronization context so the collection is only changed
 * there. When the listing is done, it restarts the timer, marks the workspace as having lines and
 * closes the wait box by its window title.
 */
using Valberio.Lansatix.Core.Services;
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Data;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    /// <summary>
    /// Command bound to the SMD210 workspace; its availability follows the device view model, and
    /// its work always targets the first entry of SelectedSMD210.
    /// </summary>
    public class RetrieveProgramCommand : BaseCommand
    {
        /// <summary>
        /// Workspace that owns the displayed code lines, the killed flag, the synchronization
        /// context and the link to the device view model.
        /// </summary>
        private readonly SMD210WorkspaceViewModel _viewmodel;

        /// <summary>
        /// Subscribes to property changes on the device view model so that any change there
        /// re-queries CanExecute.
        /// </summary>
        public RetrieveProgramCommand(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;

            _viewmodel.ProjectViewModel.Dvm.PropertyChanged += _viewmodel_PropertyChanged;
        }

        /// <summary>
        /// Ignores which property changed; every notification raises CanExecuteChanged.
        /// </summary>
        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        /// <summary>
        /// True only when an SMD210 is selected, the workspace's killed flag is set and
        /// DevicesNeedDisconnecting is true, all at the same time.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return _viewmodel.ProjectViewModel.Dvm.SMD210Selected && _viewmodel.killed && _viewmodel.ProjectViewModel.Dvm.DevicesNeedDisconnecting;
        }

        public override void Execute(object parameter)
        {
            // The timer is stopped before anything else; each branch below either restarts it
            // directly or reaches the restart at the end of the queued retrieval.
            _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Stop();

            // With no lines shown there is nothing to lose, so retrieval starts without asking.
            if (_viewmodel.SMD210Code.Count > 0)
            {
                // Only an OK answer continues; any other result leaves the current lines
                // untouched.
                if (Mk_MessageBox.Show("The program that was retrieved will replace the one currently shown. Are you sure you wish to proceed?", Mk_MessageBox.MessageBoxIcons.Warning).GetValueOrDefault() == Controls.MessageboxNew.ButtonResults.OK)
                {
                    // Clearing first matters because each new line takes its index from
                    // SMD210Code.Count, so the retrieved lines are numbered from 0.
                    _viewmodel.SMD210Code.Clear();
                    RetrieveProgram();
                }
                else
                {
                    // Declining means no retrieval will run to restart the timer, so it is
                    // restarted here.
                    _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Start();
                }
            }
            else
            {
                RetrieveProgram();
            }
        }

        /// <summary>
        /// Queues the whole read as one delegate on the first selected device's service and then
        /// shows the wait box; the delegate does the device read and posts every collection change
        /// back through the workspace's synchronization context.
        /// </summary>
        private void RetrieveProgram()
        {
            // Captured by the queued delegate so that its body runs at most once, even if the
            // service invokes the same delegate again.
            bool once = false;

            // The device work happens when the service runs this delegate, not during Execute;
            // RetrieveProgram itself only queues it and shows the wait box.
            _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().smdService.Enqueue(delegate
            {
                if (!once)
                {
                    once = true;

                    // Each entry is a string whose first character is the instruction code and
                    // whose remainder holds the arguments.
                    var codes = _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.List();

                    for (int i = 0; i < codes.Count; i++)
                    {
                        // The code is always the first character; for "D 500" it is "D".
                        var code = codes[i].Substring(0, 1);
                        // A "Y" entry ends the listing; neither it nor any entry after it is
                        // added.
                        if (code == "Y")
                        {
                            break;
                        }

                        // Declared inside the loop, so each posted delegate captures this
                        // iteration's own code and arguments.
                        var arguments = "";

                        // A space after the code is treated as a separator and dropped, so "D 500"
                        // gives arguments "500", while "+100" gives "100" through the else branch.
                        // A one-character entry such as "I" gives empty arguments, since
                        // Substring(1, 0) returns "".
                        if (codes[i].Length > 1 && codes[i][1] == ' ')
                        {
                             arguments = codes[i].Substring(2, codes[i].Length - 2);
                        }
                        else
                        {
                             arguments = codes[i].Substring(1, codes[i].Length - 1);
                        }

                        // A digit code such as "5" parses as an int and becomes a Comment line;
                        // "+" and "-" on their own do not parse, so they reach the switch.
                        if (!int.TryParse(code, out _))
                        {
                            // Matching is case-sensitive, so "f", "g", "h" and "j" map to
                            // different instructions than "G", "H" and "J". A non-digit code with
                            // no case here adds no line.
                            switch (code)
                            {
                                case "+":
                                    // The collection and LineNumber are only changed through the
                                    // synchronization context; Post queues the delegate and
                                    // returns without waiting for it.
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        // The index is read when the posted delegate runs, so
                                        // lines are numbered in the order the posts are processed:
                                        // the first gets 0, the second 1.
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.MoveCW, code, arguments));

                                        // Keeps the editor's current line on the line just added.
                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "-":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.MoveCCW, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "A":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Activate, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "B":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Motor, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "C":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Clear, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "D":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Delay, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "f":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Force, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "G":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Goto, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "g":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Gountil, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "h":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Holdtime, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "H":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Home, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "I":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Initialise, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "j":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Jump, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "J":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Jumpif, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "K":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Kill, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "L":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Loop, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "M":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Ministep, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "T":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Slew, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "U":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Until, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "V":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Verify, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "W":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Wait, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "X":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.AccProfile, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                                case "Z":
                                    _viewmodel.synchronizationContext.Post(delegate
                                    {
                                        _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.SmoothStop, code, arguments));

                                        _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    }, _viewmodel);

                                    break;
                            }
                        }
                        else
                        {
                            // Digit codes keep their text and arguments but are stored as Comment,
                            // which the send commands skip.
                            _viewmodel.synchronizationContext.Post(delegate
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Comment, code, arguments));

                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                            }, _viewmodel);
                        }
                    }

                    // Restarts the timer stopped in Execute once the device listing has been read.
                    _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().ConnectionTimer.Start();

                    // Posted after every line-add delegate, so it is queued behind them; it is set
                    // even when no line was added.
                    _viewmodel.synchronizationContext.Post(delegate
                    {
                        _viewmodel.HasLines = true;
                    }, _viewmodel);

                    // Looks up the wait box by its exact title, which must match the title passed
                    // to Mk_MessageBox.Show below; FindWindow returns 0 when no window with that
                    // title exists.
                    int hWnd = FindWindow(null, "VALBERIO - Retrieving");
                    if (hWnd != 0)
                    {
                        // WM_SYSCOMMAND with SC_CLOSE asks the window to close as if Close had
                        // been chosen from its system menu.
                        SendMessage(hWnd, WM_SYSCOMMAND, SC_CLOSE, 0);
                    }
                }
            });
            
            // Shown after the work is queued; the queued delegate closes it through the title
            // given here.
            Mk_MessageBox.Show("Retrieving program, please wait...",Mk_MessageBox.MessageBoxIcons.Info, "VALBERIO - Retrieving");
        }

        /// <summary>
        /// Win32 message number for system-menu commands, paired with the command value that
        /// requests a close in the SendMessage call above.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_CLOSE = 0xF060;

        /// <summary>
        /// Win32 lookup of a top-level window by class and title; a null class matches any class.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Win32 call that delivers a message to a window and waits until it has been handled.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);
    }
}
