/*
 * Loads a program file chosen in a file dialog and appends one SMD210CodeLine per recognised line
 * to SMD210Code, keeping any lines already there. Two formats are read. In .smp files the first
 * character is the code and the rest is its argument, and a signed number is a move. In other
 * files each line is "code|argument". The code picks the Instructions value through the switch,
 * and blank lines and unknown codes are skipped. Each added line gets the next free position as
 * its Id, and LineNumber ends on the last line added.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Valberio.Lansatix.Core.Data;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class OpenSMD210Command : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public OpenSMD210Command(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            // Lets the user pick .txt or .smp files, or any file, which is then read in the pipe
            // format unless its extension is .smp.
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "Text files (*.txt;*.smp)|*.txt;*.smp|All files (*.*)|*.*"
            };
            // Cancelling the dialog leaves the list unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The reader is disposed when loading ends, including when a parse error stops it
                // midway.
                using (StreamReader reader = new StreamReader(Path.GetFullPath(dialog.FileName)))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        // Skipping empty lines here keeps the line[0] reads below from running on
                        // an empty string.
                        if (line.Length == 0)
                        {
                            continue;
                        }
                        // ins[0] holds the code and ins[1] its argument.
                        string[] ins = { "", "" };
                        // The extension check is case-sensitive, so a file ending in ".SMP" is
                        // read in the pipe format.
                        if (Path.GetExtension(dialog.FileName) == ".smp")
                        {
                            // "-250" becomes {"-", "250"}, with the sign moved into the code.
                            // Non-numeric text such as "-x" makes int.Parse throw, ending the load
                            // with earlier lines already added. "-2147483648" throws an
                            // OverflowException in Math.Abs.
                            if (line[0].ToString().Contains("-"))
                            {
                                ins = new string[] { "-", Math.Abs( int.Parse(line) ).ToString() };
                            }
                            else if (line[0].ToString().Contains("+"))
                            {
                                // "+250" parses to 250 and prints without the plus, giving {"+",
                                // "250"}.
                                ins = new string[] { "+", int.Parse(line).ToString() };
                            }
                            else
                            {
                                // "D100" becomes {"D", "100"}, and a lone "K" becomes {"K", ""}.
                                // This branch cannot produce an empty code.
                                ins = new string[] { line[0].ToString(), line.Substring(1) };
                            }
                        }
                        else
                        {
                            // "G|12" becomes {"G", "12"}. Text after a second pipe ends up in
                            // later elements that are never read.
                            ins = line.Split('|');
                            if (ins.Length < 2)
                            {
                                // A line with no pipe, such as "K", becomes {"K", ""}, so ins[1]
                                // always exists below.
                                ins = new string[] { ins[0], "" };
                            }
                        }

                        // Matching is case-sensitive: "G" is Goto but "g" is Gountil, "H" is Home
                        // but "h" is Holdtime, and "J" is Jumpif but "j" is Jump. Only lowercase
                        // "f" maps to Force.
                        switch (ins[0])
                        {
                            // Only the pipe format can reach this case, from a line such as
                            // "|note". That line becomes a Comment line with the text as its
                            // argument.
                            case "":
                            {
                                // The Id is the count before Add, so the first line loaded into an
                                // empty list gets Id 0 and every later one the next index.
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Comment, ins[0], ins[1]));
                                // LineNumber is moved after every accepted line, so after the loop
                                // it points at the last line added.
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    break;
                            }
                            case "+":
                            {
                                    // A "+" line from a .smp file lands here with the step count
                                    // as its argument.
                                    _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.MoveCW, ins[0], ins[1]));
                                    _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    break;
                            }
                            case "-":
                            {
                                    // The magnitude was already made positive for .smp files. In
                                    // the pipe format the argument is kept exactly as written.
                                    _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.MoveCCW, ins[0], ins[1]));
                                    _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    break;
                            }
                            case "A":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Activate, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "B":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Motor, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "C":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Clear, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "D":
                            {
                                // Delay keeps its argument as text, so "D" with no number is
                                // stored with an empty argument.
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Delay, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "f":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Force, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                    break;
                            }
                            case "G":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Goto, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "g":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Gountil, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "h":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Holdtime, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "H":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Home, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "I":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Initialise, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "j":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Jump, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "J":
                            {
                                // Uppercase "J" maps to Jumpif, while lowercase "j" above maps to
                                // Jump.
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Jumpif, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "K":
                            {
                                // Kill stores an empty argument whatever followed the code in the
                                // file.
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Kill, ins[0], ""));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "L":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Loop, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "M":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Ministep, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "T":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Slew, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "U":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Until, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "V":
                            {
                                // ExecuteCommand treats "V" replies differently from all other
                                // codes, showing 'V'-prefixed replies only for this instruction.
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Verify, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "W":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.Wait, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "X":
                            {
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.AccProfile, ins[0], ins[1]));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            case "Z":
                            {
                                // Like Kill, SmoothStop ignores any argument given in the file.
                                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count(), SMD210CodeLine.Instructions.SmoothStop, ins[0], ""));
                                _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
                                break;
                            }
                            default:
                            {
                                    // continue skips both the Add and the LineNumber update, so an
                                    // unknown code such as "Q" leaves no trace in the list.
                                    continue;
                            }
                        }
                    }
                }
            }
        }
    }
}
