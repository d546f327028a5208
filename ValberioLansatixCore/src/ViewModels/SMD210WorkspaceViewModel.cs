/*
 * Backs an editor for the program of the selected SMD210 device: a list of code lines, an index to
 * the line being edited, and typed fields that mirror that line's argument text. Selecting a line
 * sets LineNumber, which rewrites the help pane and re-raises the per-line properties. Reading
 * Arguments parses the stored text into the typed backing fields, and setting any typed field
 * rebuilds the whole text through the Arguments setter. Changing the instruction nulls every typed
 * field first, so values from the old instruction never feed the new string. Console text reaches
 * the view's text box through the synchronization context captured at construction. Each command
 * object receives this instance and acts on it.
 */
using Valberio.Lansatix.Core.Commands.Devices.SMD210Commands;
using Valberio.Lansatix.Core.Commands.UI;
using Valberio.Lansatix.Core.Data;
using Valberio.Lansatix.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Valberio.Lansatix.Core.ViewModels
{
    /// <summary>
    /// Every per-line property indexes SMD210Code with lineNumber, so that index must stay below
    /// the list's count whenever a getter, setter or WriteHelp runs.
    /// </summary>
    public class SMD210WorkspaceViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Captured once in the constructor. WriteOutput and ClearOutput post their work to it, so
        /// the text box is touched only on the capturing thread, even when output is produced on
        /// another thread.
        /// </summary>
        public readonly SynchronizationContext synchronizationContext;

        /// <summary>
        /// Must run on the UI thread, because SynchronizationContext.Current is read here and later
        /// used to marshal console updates. The handler attached to SelectedSMD210 keeps the device
        /// name, the resolved code list and the line flag in step with the selection.
        /// </summary>
        public SMD210WorkspaceViewModel(ProjectViewModel projectViewModel)
            : base()
        {
            // Assigned before the handler is attached, because both the handler and every property
            // reach the selection through ProjectViewModel.Dvm.
            this.ProjectViewModel = projectViewModel;
            // Fallback list that SMD210Code returns whenever the selection does not hold exactly
            // one device.
            codelines = new ObservableCollection<SMD210CodeLine>();
            synchronizationContext = SynchronizationContext.Current;
            AddNewInstructionCommand = new AddNewInstructionCommand(this);
            InsertInstructionHereCommand = new InsertInstructionHereCommand(this);
            RemoveInstructionCommand = new RemoveInstructionCommand(this);
            NextInstructionCommand = new NextInstructionCommand(this);
            PreviousInstructionCommand = new PreviousInstructionCommand(this);
            OpenPropertiesPanelCommand = new OpenSMD210PropertiesPanelCommand(this);
            ClosePropertiesPanelCommand = new CloseSMD210PropertiesPanelCommand(this);
            SendExecuteCommand = new SendExecuteCommand(this);
            SendProgramCommand = new SendProgramCommand(this);
            ExecuteCommand = new ExecuteCommand(this);
            ExecuteMemoryCommand = new ExecuteMemoryCommand(this);
            StopProgramCommand = new StopProgramCommand(this);
            ClearSMD210Command = new ClearSMD210Command(this);
            SaveSMD210Command = new SaveSMD210Command(this);
            OpenSMD210Command = new OpenSMD210Command(this);
            ClearOutputCommand = new ClearOutputCommand(this);
            RetrieveProgramCommand = new RetrieveProgramCommand(this);
            CommandWindowSendCommand = new CommandWindowSendCommand(this);
            projectViewModel.Dvm.SelectedSMD210.CollectionChanged += Selected_CollectionChanged;
        }

        /// <summary>
        /// The route to the device view model. Its SelectedSMD210 collection decides which program
        /// is edited and which name is shown.
        /// </summary>
        public ProjectViewModel ProjectViewModel { get; set; }

        #region MainProps
        /// <summary>
        /// Zero-based index of the line being edited. The per-line getters and WriteHelp read this
        /// field directly, not the property.
        /// </summary>
        private int lineNumber;
        public int LineNumber
        {
            get { return lineNumber; }
            // Accepts only values below the current line count. On success it rewrites the help
            // pane and re-raises the per-line properties so their getters read the new line. With
            // three lines, 2 is accepted and 3 is refused.
            set
            {
                if (value >= 0 && value < SMD210Code.Count && int.TryParse(value.ToString(), out int test))
                {
                    lineNumber = value;
                    WriteHelp();
                    OnPropertyChanged(nameof(Instructions));
                    OnPropertyChanged(nameof(Code));
                    OnPropertyChanged(nameof(Arguments));
                    OnPropertyChanged(nameof(HasLines));
                }
                // Raised even when the value was refused, so a bound control reads back the
                // unchanged index instead of keeping the rejected one.
                OnPropertyChanged(nameof(LineNumber));
            }
        }

        /// <summary>
        /// Instruction of the current line, or Comment when nothing is selected, so a bound
        /// selector always has a value to show.
        /// </summary>
        public SMD210CodeLine.Instructions Instructions
        {
            get
            {
                // Checks for any selection, while SMD210Code resolves to the device's list only
                // when exactly one device is selected. With several selected, the index applies to
                // the fallback list.
                if (ProjectViewModel.Dvm.SelectedSMD210.Count > 0)
                {
                    return SMD210Code[lineNumber].Instruction;
                }
                else
                {
                    return SMD210CodeLine.Instructions.Comment;
                }
            }
            // Needs a selection and a valid lineNumber, since it indexes the list directly.
            // ClearData runs before WriteHelp so the typed editors are emptied before the help for
            // the new instruction appears.
            set
            {
                SMD210Code[lineNumber].Instruction = value;
                ClearData();
                WriteHelp();
                OnPropertyChanged(nameof(Instructions));
                OnPropertyChanged(nameof(Code));
                OnPropertyChanged(nameof(SMD210Code));
            }
        }

        /// <summary>
        /// Code text of the current line as the line model reports it, or empty when nothing is
        /// selected.
        /// </summary>
        public string Code
        {
            get
            {
                if (ProjectViewModel.Dvm.SelectedSMD210.Count > 0)
                {
                    return SMD210Code[lineNumber].Code;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Besides returning the raw text, the getter parses it into the typed backing fields for
        /// the current instruction and raises their notifications. Any read of Arguments therefore
        /// brings the typed editors in line with the stored text. The text must match its
        /// instruction's layout: int.Parse throws FormatException on non-numeric text, and
        /// character indexing throws on strings that are too short.
        /// </summary>
        public string Arguments
        {
            get
            {
                if (ProjectViewModel.Dvm.SelectedSMD210.Count > 0)
                {
                    switch (SMD210Code[lineNumber].Instruction)
                    {
                        // Move, delay, force and go-to instructions store one integer, and the
                        // whole text is parsed. int.Parse accepts a leading sign, so both "2400"
                        // and "+2400" give 2400.
                        case SMD210CodeLine.Instructions.MoveCW:
                            {
                                moveCW = int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(MoveCW));
                                break;
                            }
                        case SMD210CodeLine.Instructions.MoveCCW:
                            {
                                moveCCW = int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(MoveCCW));
                                break;
                            }
                        // Selector instructions store the enum's number as text. The cast turns
                        // "3" into UserInput value 3 whether or not that enum declares a member
                        // with that value.
                        case SMD210CodeLine.Instructions.Activate:
                            {
                                activateInput = (SMD210CodeLine.UserInput)int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(ActivateInput));
                                break;
                            }
                        case SMD210CodeLine.Instructions.Motor:
                            {
                                motor = (SMD210CodeLine.Motor)int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(Motor));
                                break;
                            }
                        case SMD210CodeLine.Instructions.Clear:
                            {
                                clearInput = (SMD210CodeLine.UserInput)int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(ClearInput));
                                break;
                            }
                        case SMD210CodeLine.Instructions.Delay:
                            {
                                delay = int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(Delay));
                                break;
                            }
                        case SMD210CodeLine.Instructions.Force:
                            {
                                force = int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(Force));
                                break;
                            }
                        case SMD210CodeLine.Instructions.Goto:
                            {
                                goTo = int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(GoTo));
                                break;
                            }
                        // Three characters: sign, input digit, state letter. For "-3H" the first
                        // character is not '+', so the move is Counteclockwise; the input is 3;
                        // and 'H' is not 'L', so the state is High. Any sign other than '+' and
                        // any letter other than 'L' fall into the second branch.
                        case SMD210CodeLine.Instructions.Gountil:
                            {
                                if (SMD210Code[lineNumber].Arguments[0] == '+')
                                {
                                    goMove = SMD210CodeLine.Move.Clockwise;
                                }
                                else
                                {
                                    goMove = SMD210CodeLine.Move.Counteclockwise;
                                }
                                // Only the single character at index 1 is parsed, so the input
                                // number is limited to one digit.
                                goInput = (SMD210CodeLine.UserInput)int.Parse(SMD210Code[lineNumber].Arguments[1].ToString());
                                if (SMD210Code[lineNumber].Arguments[2] == 'L')
                                {
                                    goState = SMD210CodeLine.State.Low;
                                }
                                else
                                {
                                    goState = SMD210CodeLine.State.High;
                                }
                                OnPropertyChanged(nameof(GoMove));
                                OnPropertyChanged(nameof(GoInput));
                                OnPropertyChanged(nameof(GoState));
                                break;
                            }
                        // Two comma-separated numbers. "10,2" gives hold time 10 and Multiplier
                        // cast from 2. Text without a comma throws IndexOutOfRangeException at
                        // index 1.
                        case SMD210CodeLine.Instructions.Holdtime:
                            {
                                holdTime = int.Parse(SMD210Code[lineNumber].Arguments.Split(',')[0]);
                                multiplier = (SMD210CodeLine.Multiplier)int.Parse(SMD210Code[lineNumber].Arguments.Split(',')[1]);
                                OnPropertyChanged(nameof(HoldTime));
                                OnPropertyChanged(nameof(Multiplier));
                                break;
                            }
                        // Only the exact text "+" selects EOT_Positive. Every other string,
                        // including "-" and empty, maps to EOT_Negative.
                        case SMD210CodeLine.Instructions.Home:
                            {
                                if (SMD210Code[lineNumber].Arguments == "+")
                                {
                                    home = SMD210CodeLine.Home.EOT_Positive;
                                }
                                else
                                {
                                    home = SMD210CodeLine.Home.EOT_Negative;
                                }
                                OnPropertyChanged(nameof(Home));
                                break;
                            }
                        case SMD210CodeLine.Instructions.Initialise:
                            {
                                initOption = (SMD210CodeLine.InitOptions)int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(InitOption));
                                break;
                            }
                        // The whole text is the target line number, e.g. "102" gives 102.
                        case SMD210CodeLine.Instructions.Jump:
                            {
                                jumpLine = int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(JumpLine));
                                break;
                            }
                        case SMD210CodeLine.Instructions.Jumpif:
                            {
                                string jumpArgs = SMD210Code[lineNumber].Arguments;
                                int comma = jumpArgs.IndexOf(',');
                                jumpInput = (SMD210CodeLine.UserInput)int.Parse(jumpArgs.Substring(comma + 1));
                                if (jumpArgs[comma - 1] == 'L')
                                {
                                    jumpState = SMD210CodeLine.State.Low;
                                }
                                else
                                {
                                    jumpState = SMD210CodeLine.State.High;
                                }
                                jumpIfLine = comma > 1 ? int.Parse(jumpArgs.Substring(0, comma - 1)) : (int?)null;
                                OnPropertyChanged(nameof(JumpIfLine));
                                OnPropertyChanged(nameof(JumpInput));
                                OnPropertyChanged(nameof(JumpState));
                                break;
                            }
                        // Zero marks a loop start with a count of 0. Any other number marks a loop
                        // end with that repeat count, so "0" gives Start and "5" gives End with 5.
                        case SMD210CodeLine.Instructions.Loop:
                            {
                                if (int.Parse(SMD210Code[lineNumber].Arguments) == 0)
                                {
                                    loopTimes = 0;
                                    loopType = SMD210CodeLine.Type.Start;
                                }
                                else
                                {
                                    loopTimes = int.Parse(SMD210Code[lineNumber].Arguments);
                                    loopType = SMD210CodeLine.Type.End;
                                }
                                OnPropertyChanged(nameof(LoopTimes));
                                OnPropertyChanged(nameof(LoopType));
                                break;
                            }
                        // Three comma-separated rates in eighth, quarter, half order. "50,100,200"
                        // gives 50, 100 and 200. The text is split once per field, and fewer than
                        // three parts throws.
                        case SMD210CodeLine.Instructions.Ministep:
                            {
                                eighthStep = int.Parse(SMD210Code[lineNumber].Arguments.Split(',')[0]);
                                quarterStep = int.Parse(SMD210Code[lineNumber].Arguments.Split(',')[1]);
                                halfStep = int.Parse(SMD210Code[lineNumber].Arguments.Split(',')[2]);
                                OnPropertyChanged(nameof(EighthStep));
                                OnPropertyChanged(nameof(QuarterStep));
                                OnPropertyChanged(nameof(HalfStep));
                                break;
                            }
                        case SMD210CodeLine.Instructions.Slew:
                            {
                                slew = int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(Slew));
                                break;
                            }
                        // Two characters, input digit then state letter. "2L" gives input 2 and
                        // Low; any other second character gives High.
                        case SMD210CodeLine.Instructions.Until:
                            {
                                untilInput = (SMD210CodeLine.UserInput)int.Parse(SMD210Code[lineNumber].Arguments[0].ToString());
                                if (SMD210Code[lineNumber].Arguments[1] == 'L')
                                {
                                    untilState = SMD210CodeLine.State.Low;
                                }
                                else
                                {
                                    untilState = SMD210CodeLine.State.High;
                                }
                                OnPropertyChanged(nameof(UntilInput));
                                OnPropertyChanged(nameof(UntilState));
                                break;
                            }
                        case SMD210CodeLine.Instructions.Verify:
                            {
                                verify = (SMD210CodeLine.VerifyOptions)int.Parse(SMD210Code[lineNumber].Arguments);
                                OnPropertyChanged(nameof(Verify));
                                break;
                            }
                        // Same two-character layout as Until. "3H" gives input 3 and High.
                        case SMD210CodeLine.Instructions.Wait:
                            {
                                waitInput = (SMD210CodeLine.UserInput)int.Parse(SMD210Code[lineNumber].Arguments[0].ToString());
                                if (SMD210Code[lineNumber].Arguments[1] == 'L')
                                {
                                    waitState = SMD210CodeLine.State.Low;
                                }
                                else
                                {
                                    waitState = SMD210CodeLine.State.High;
                                }
                                OnPropertyChanged(nameof(WaitState));
                                OnPropertyChanged(nameof(WaitInput));
                                break;
                            }
                        // Start rate, slew rate and ramp steps separated by commas. "100,1000,20"
                        // gives 100, 1000 and 20.
                        case SMD210CodeLine.Instructions.AccProfile:
                            {
                                startRate = int.Parse(SMD210Code[lineNumber].Arguments.Split(',')[0]);
                                slewRate = int.Parse(SMD210Code[lineNumber].Arguments.Split(',')[1]);
                                ramp = int.Parse(SMD210Code[lineNumber].Arguments.Split(',')[2]);
                                OnPropertyChanged(nameof(StartRate));
                                OnPropertyChanged(nameof(SlewRate));
                                OnPropertyChanged(nameof(Ramp));
                                break;
                            }
                        // SmoothStop and Comment have no typed fields. Instructions without a
                        // case, such as Kill, skip the switch as well and only return their text.
                        case SMD210CodeLine.Instructions.SmoothStop:
                            {
                                break;
                            }
                        case SMD210CodeLine.Instructions.Comment:
                            {
                                break;
                            }
                    }
                    return SMD210Code[lineNumber].Arguments;
                }
                else
                {
                    return "";
                }
            }
            // Writes the text straight into the current line. Every typed field setter ends here.
            // Raising Arguments lets a bound reader run the getter again, which reparses the text
            // just written and re-raises the typed fields.
            set
            {
                SMD210Code[lineNumber].Arguments = value;
                OnPropertyChanged(nameof(Arguments));
                OnPropertyChanged(nameof(SMD210Code));
            }
        }

        /// <summary>
        /// Row last passed to Line. It is kept only so the getter can return it.
        /// </summary>
        private SMD210CodeLine line;

        public SMD210CodeLine Line
        {
            get => line;
            // A null value is ignored, leaving the current line in place. The line's Id becomes
            // the index, so Ids must match positions in SMD210Code for the editors to show the
            // chosen row. A too-large Id is refused by LineNumber.
            set
            {
                if (value != null)
                {
                    line = value;
                    LineNumber = line.Id;
                }
            }
        }

        /// <summary>
        /// Command objects are created once in the constructor, each holding this instance, and are
        /// exposed for binding.
        /// </summary>
        public ICommand AddNewInstructionCommand { get; }
        public ICommand InsertInstructionHereCommand { get; }
        public ICommand RemoveInstructionCommand { get; }
        public ICommand NextInstructionCommand { get; }
        public ICommand PreviousInstructionCommand { get; }
        public ICommand OpenPropertiesPanelCommand { get; }
        public ICommand ClosePropertiesPanelCommand { get; }
        public ICommand SendExecuteCommand { get; }
        public ICommand SendProgramCommand { get; }
        public ICommand StopProgramCommand { get; }
        public ICommand ExecuteCommand { get; }
        public ICommand ExecuteMemoryCommand { get; }
        public ICommand ClearSMD210Command { get; }
        public ICommand SaveSMD210Command { get; }
        public ICommand OpenSMD210Command { get; }
        public ICommand ClearOutputCommand { get; }
        public ICommand RetrieveProgramCommand { get; }
        public ICommand CommandWindowSendCommand { get; }
        #endregion
        #region ExtraProps
        /// <summary>
        /// True only when something is selected and the list it resolves to has lines. The setter
        /// ignores its value and only raises the notification, so any assignment makes bound
        /// controls read the getter again.
        /// </summary>
        public bool HasLines
        {
            get
            {
                return SMD210Code.Count > 0 && ProjectViewModel.Dvm.SelectedSMD210.Count > 0;
            }
            set
            {
                OnPropertyChanged("HasLines");
            }
        }
        private ObservableCollection<SMD210CodeLine> codelines;
        /// <summary>
        /// Resolves to the selected device's own CodeLines when exactly one device is selected, so
        /// edits go straight into that model. With none or several selected, it returns the local
        /// fallback list. Each read also caches the device model in selectedModel.
        /// </summary>
        public ObservableCollection<SMD210CodeLine> SMD210Code
        {
            get
            {
                if (ProjectViewModel.Dvm.SelectedSMD210.Count == 1)
                {
                    selectedModel = (SMD210Model)ProjectViewModel.Dvm.SelectedSMD210.First().Device;
                    return selectedModel.CodeLines;
                }
                else
                {
                    return codelines;
                }
            }
            // Stores the list locally and hands the same instance to the first selected device, so
            // the fallback and that device share one list afterwards. First throws
            // InvalidOperationException when nothing is selected, so a selection must exist before
            // assigning.
            set
            {
                codelines = value;
                selectedModel = (SMD210Model)ProjectViewModel.Dvm.SelectedSMD210.First().Device;
                selectedModel.CodeLines = codelines;
                OnPropertyChanged(nameof(SMD210Code));
            }
        }
        /// <summary>
        /// Console pane and help pane supplied from outside. WriteOutput, ClearOutput and WriteHelp
        /// dereference them without checks, so they must be assigned before any of those methods or
        /// a line change runs.
        /// </summary>
        public RichTextBox commandline;
        public RichTextBox helplog;
        public DataGrid DataGrid;
        /// <summary>
        /// Device model last resolved by SMD210Code or its setter. It is refreshed on every read
        /// while exactly one device is selected.
        /// </summary>
        private SMD210Model selectedModel;

        /// <summary>
        /// Display name of the first selected device, or empty when nothing is selected. Re-raised
        /// whenever the selection changes.
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (ProjectViewModel.Dvm.SelectedSMD210.Count > 0)
                {
                    return ProjectViewModel.Dvm.SelectedSMD210.First().DisplayName;
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Starts true, so the properties panel shows until something sets it false.
        /// </summary>
        private bool propertiesPanelVisible = true;
        public bool PropertiesPanelVisible
        {
            get { return propertiesPanelVisible; }
            set
            {
                propertiesPanelVisible = value;
                OnPropertyChanged(nameof(PropertiesPanelVisible));
            }
        }

        /// <summary>
        /// All SMD210 device view models of the project, or null while the project has no model
        /// loaded.
        /// </summary>
        public ObservableCollection<SMD210ViewModel> SMD210
        {
            get
            {
                if (ProjectViewModel.projectModel != null)
                {
                    return ProjectViewModel.Dvm.SMD210s;
                }
                else
                {
                    return null;
                }
            }
        }
        private string title;

        /// <summary>
        /// Heading that WriteHelp sets for the current instruction. It ends in a carriage return,
        /// and the Comment instruction leaves it unchanged.
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private string description;

        /// <summary>
        /// Body text that WriteHelp sets together with Title, ending with an example line.
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// Fixed workspace name, the same whichever device is selected.
        /// </summary>
        public override string Name
        {
            get
            {
                return "SMD210";
            }
        }

        /// <summary>
        /// Starts true until a caller sets it otherwise. The setter always raises the notification.
        /// </summary>
        private bool _killed = true;

        public bool killed
        {
            get
            {
                return _killed;
            }
            set
            {
                _killed = value;
                OnPropertyChanged(nameof(killed));
            }
        }
        #endregion

        /// <summary>
        /// Raises SMD210Code without changing it, so binding targets re-read the list the getter
        /// currently resolves to.
        /// </summary>
        public void UpdateCodeList()
        {
            OnPropertyChanged(nameof(SMD210Code));
        }

        /// <summary>
        /// Runs on any change to the selected device collection. All three properties depend on the
        /// selection, so they are re-raised together.
        /// </summary>
        private void Selected_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(DeviceName));
            OnPropertyChanged(nameof(SMD210Code));
            OnPropertyChanged(nameof(HasLines));
        }

        /// <summary>
        /// Clears the help pane, then sets Title and Description for the current line's instruction
        /// and appends both as one block. Because the titles end in a carriage return, the
        /// description starts on a new line. Comment clears the pane, appends nothing and keeps the
        /// previous Title and Description. It needs helplog assigned and lineNumber valid.
        /// </summary>
        public void WriteHelp()
        {
            helplog.Document.Blocks.Clear();
            switch (SMD210Code[lineNumber].Instruction)
            {
                case SMD210CodeLine.Instructions.MoveCW:
                    {
                        Title = "Move CW\r";
                        Description = "Move in specified direction x steps (1 - 999999)\r" +
                            "e.g. +2400";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.MoveCCW:
                    {
                        Title = "Move CCW\r";
                        Description = "Move in specified direction x steps (1 - 999999)\r" +
                            "e.g. -2400";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Activate:
                    {
                        Title = "Activate\r";
                        Description = "Set user output (1, 2 or 3)\r" +
                            "e.g.A3";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Motor:
                    {
                        Title = "Motor\r";
                        Description = "Select motor (1 or 2)\r" +
                            "e.g.B1";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Clear:
                    {
                        Title = "Clear\r";
                        Description = "Clear user output (1, 2 or 3) \r" +
                            "e.g. C1";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Delay:
                    {
                        Title = "Delay\r";
                        Description = "Delay xxxxx milliseconds (1 - 65535)\r" +
                            "e.g. D100";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Force:
                    {
                        Title = "Force\r";
                        Description = "Preset position counter\r" +
                            "e.g. f2000828";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Goto:
                    {
                        Title = "Go to\r";
                        Description = "Go to specified position\r" +
                            "e.g. G-9600";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Gountil:
                    {
                        Title = "Go until\r";
                        Description = "Move in specified direction until user input (x = 1, 2 or 3) is low (L) or high (H).\r" +
                            "e.g. g-3H";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Holdtime:
                    {
                        Title = "Hold Time\r";
                        Description = "Set hold time and torque parameters. The phase current is reduced xx milliseconds(0 to 99) after the final step of any movement has been completed." +
                            "The hold torque parameter, y (0 to 7) specifies the reduction of the phase current after that period. The reduced phase current is sin(y / 7 x 90)\uF0B0 x  the current set by the links, approximately." +
                            "The default parameters are 50,0. The default values are restored only when the instrument is switched off. The current settings of all dynamic parameters may be interrogated by the V5 command. \r" +
                            "e.g. h10,2";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Home:
                    {
                        Title = "Home\r";
                        Description = "Find Home. The motor is moved until the EOT input goes low. The motor is retarded to a stop and the direction of travel is reversed." +
                            "When a position close to the location where the EOT transition occurred is reached the motor isstepped at < 30 steps per second until EOT goes high and then for a further eight steps." +
                            "The position counter would normally be set to zero after executing this command\r" +
                            "e.g. H-";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Initialise:
                    {
                        Title = "Initialise\r";
                        Description = "Initialise both position counters to zero (x = 1), clear all user outputs (x = 2) or both(x = 3).\r" +
                            "e.g.  I3";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Jump:
                    {
                        Title = "Jump\r";
                        Description = "Jump to instruction number xxx (1 to N) if user input y (1, 2 or 3) is high (H) or low(L). \r" +
                            "e.g. J1,24H";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Jumpif:
                    {
                        Title = "Jump if\r";
                        Description = "Jump to instruction number xxx (1 to N).\r" +
                            "e.g. j102";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Kill:
                    {
                        Title = "Kill\r";
                        Description = "Move in specified direction x steps (1 - 999999)\r" +
                            "e.g. +2400";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Loop:
                    {
                        Title = "Loop\r";
                        Description = "Loop Start. This command must be followed by a Lxxx command defining the number of times the commands between them are to be executed. \r" +
                            "e.g. L0\r" +
                            "+100\r" +
                            "L5";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Ministep:
                    {
                        Title = "Ministep\r";
                        Description = "Set the minimum step rate for the specified step divisions. Min 30. Max 600.\r" +
                            "e.g. M50,100,200";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Slew:
                    {
                        Title = "Slew\r";
                        Description = "Set the current slew speed in steps per second (10 - 6000). \r" +
                            "e.g. T3000";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Until:
                    {
                        Title = "Until\r";
                        Description = "Repeat program from start until user input x (1 to 3) is high (H) or low (L).\r" +
                            "e.g. U2L";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Verify:
                    {
                        Title = "Verify\r";
                        Description = "Reports SMD210 information\r" +
                            "e.g. V1";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Wait:
                    {
                        Title = "Wait\r";
                        Description = "Wait until user input x (1, 2 or 3) is low (L) or high (H)\r" +
                            "e.g. W3";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.AccProfile:
                    {
                        Title = "Acceleration Profile\r";
                        Description = "Acceleration / retardation parameters command. Sets the start / stop speed s ( 10 to 6000 ) the slew speed t( 10 to 6000 ) and the number of steps in the ramp r( 1 - 1599).t must be greater than s. \r" +
                            "e.g. X100,1000,20";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.SmoothStop:
                    {
                        Title = "Smooth Stop\r";
                        Description = "Smooth stop through retardation ramp\r" +
                            "e.g. Z";
                        helplog.AppendText(Title + Description + "\n");
                        break;
                    }
                case SMD210CodeLine.Instructions.Comment:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Posts rather than sends, so the caller returns at once and lines appear in posting order
        /// on the captured thread. Scrolling before and after the append, then moving the caret to
        /// the document end, keeps the newest line in view. Each line ends with a carriage return.
        /// </summary>
        public void WriteOutput(string s)
        {
            synchronizationContext.Post(o =>
            {
                commandline.ScrollToEnd();
                commandline.AppendText(s + "\r");
                commandline.ScrollToEnd();
                commandline.CaretPosition = commandline.CaretPosition.DocumentEnd;
            }, commandline);
        }

        /// <summary>
        /// Also posted, so a clear queued after earlier WriteOutput calls runs after them and
        /// removes what they wrote.
        /// </summary>
        internal void ClearOutput()
        {
            synchronizationContext.Post(o =>
            {
                commandline.Document.Blocks.Clear();
                commandline.ScrollToEnd();
            }, commandline);
        }

        /// <summary>
        /// Writes the private fields, not the properties, so no argument text is rebuilt while the
        /// instruction changes. Each notification lets the typed editors show empty values.
        /// </summary>
        private void ClearData()
        {
            moveCW = null;
            OnPropertyChanged(nameof(MoveCW));
            moveCCW = null;
            OnPropertyChanged(nameof(MoveCCW));
            activateInput = null;
            OnPropertyChanged(nameof(ActivateInput));
            motor = null;
            OnPropertyChanged(nameof(Motor));
            clearInput = null;
            OnPropertyChanged(nameof(ClearInput));
            delay = null;
            OnPropertyChanged(nameof(Delay));
            force = null;
            OnPropertyChanged(nameof(Force));
            goTo = null;
            OnPropertyChanged(nameof(GoTo));
            goMove = null;
            OnPropertyChanged(nameof(GoMove));
            goInput = null;
            OnPropertyChanged(nameof(GoInput));
            goState = null;
            OnPropertyChanged(nameof(GoState));
            holdTime = null;
            OnPropertyChanged(nameof(HoldTime));
            multiplier = null;
            OnPropertyChanged(nameof(Multiplier));
            home = null;
            OnPropertyChanged(nameof(Home));
            initOption = null;
            OnPropertyChanged(nameof(InitOption));
            jumpLine = null;
            OnPropertyChanged(nameof(JumpLine));
            jumpIfLine = null;
            OnPropertyChanged(nameof(JumpIfLine));
            jumpInput = null;
            OnPropertyChanged(nameof(JumpInput));
            jumpState = null;
            OnPropertyChanged(nameof(JumpState));
            loopType = null;
            OnPropertyChanged(nameof(LoopType));
            eighthStep = null;
            OnPropertyChanged(nameof(EighthStep));
            quarterStep = null;
            OnPropertyChanged(nameof(QuarterStep));
            halfStep = null;
            OnPropertyChanged(nameof(HalfStep));
            slew = null;
            OnPropertyChanged(nameof(Slew));
            untilInput = null;
            OnPropertyChanged(nameof(UntilInput));
            untilState = null;
            OnPropertyChanged(nameof(UntilState));
            verify = null;
            OnPropertyChanged(nameof(Verify));
            waitInput = null;
            OnPropertyChanged(nameof(WaitInput));
            waitState = null;
            OnPropertyChanged(nameof(WaitState));
            startRate = null;
            OnPropertyChanged(nameof(StartRate));
            slewRate = null;
            OnPropertyChanged(nameof(SlewRate));
            ramp = null;
            OnPropertyChanged(nameof(Ramp));
        }
        #region CodeProps
        /// <summary>
        /// Each typed field setter stores its value and rebuilds the current line's whole argument
        /// text through Arguments. A null int? converts to an empty string, so MoveCW = null writes
        /// "".
        /// </summary>
        private int? moveCW;
        public int? MoveCW
        {
            get => moveCW;
            set
            {
                moveCW = value;
                Arguments = moveCW.ToString();
                OnPropertyChanged(nameof(MoveCW));
            }
        }
        private int? moveCCW;
        public int? MoveCCW
        {
            get => moveCCW;
            set
            {
                moveCCW = value;
                Arguments = moveCCW.ToString();
                OnPropertyChanged(nameof(MoveCCW));
            }
        }
        /// <summary>
        /// Activate, Motor, Clear, Initialise and Verify write the enum's number, e.g. UserInput
        /// value 3 writes "3". Casting the nullable to int throws InvalidOperationException when it
        /// is null, so these setters expect a value.
        /// </summary>
        private SMD210CodeLine.UserInput? activateInput;
        public SMD210CodeLine.UserInput? ActivateInput
        {
            get => activateInput;
            set
            {
                activateInput = value;
                Arguments = ((int)activateInput).ToString();
                OnPropertyChanged(nameof(ActivateInput));
            }
        }
        private SMD210CodeLine.Motor? motor;
        public SMD210CodeLine.Motor? Motor
        {
            get => motor;
            set
            {
                motor = value;
                Arguments = ((int)motor).ToString();
                OnPropertyChanged(nameof(Motor));
            }
        }
        private SMD210CodeLine.UserInput? clearInput;
        public SMD210CodeLine.UserInput? ClearInput
        {
            get => clearInput;
            set
            {
                clearInput = value;
                Arguments = ((int)clearInput).ToString();
                OnPropertyChanged(nameof(ClearInput));
            }
        }
        /// <summary>
        /// Delay, Force, GoTo, JumpLine and Slew follow the same pattern: the number becomes the
        /// whole text, e.g. 100 writes "100".
        /// </summary>
        private int? delay;
        public int? Delay
        {
            get => delay;
            set
            {
                delay = value;
                Arguments = delay.ToString();
                OnPropertyChanged(nameof(Delay));
            }
        }
        private int? force;
        public int? Force
        {
            get => force;
            set
            {
                force = value;
                Arguments = force.ToString();
                OnPropertyChanged(nameof(Force));
            }
        }
        private int? goTo;
        public int? GoTo
        {
            get => goTo;
            set
            {
                goTo = value;
                Arguments = goTo.ToString();
                OnPropertyChanged(nameof(GoTo));
            }
        }
        /// <summary>
        /// Rebuilds all three characters from the current fields. With Clockwise, goInput 2 and
        /// goState High, the text becomes "+2H". Any direction other than Counteclockwise gives
        /// '+', and any state other than High gives 'L'. goInput must hold a value before any of
        /// the three setters runs, because it is cast to int.
        /// </summary>
        private SMD210CodeLine.Move? goMove;
        public SMD210CodeLine.Move? GoMove
        {
            get => goMove;
            set
            {
                goMove = value;
                char sign = '+';
                if (goMove == SMD210CodeLine.Move.Counteclockwise) { sign = '-'; }
                char state = 'L';
                if (goState == SMD210CodeLine.State.High) { state = 'H'; }
                Arguments = sign.ToString() + ((int)goInput).ToString() + state.ToString();
                OnPropertyChanged(nameof(GoMove));
            }
        }
        private SMD210CodeLine.UserInput? goInput;
        public SMD210CodeLine.UserInput? GoInput
        {
            get => goInput;
            // Works out the sign and the letter from the other two fields before storing the new
            // input. Those two don't depend on the input, so the order gives the same text.
            set
            {
                char sign = '+';
                if (goMove == SMD210CodeLine.Move.Counteclockwise) { sign = '-'; }
                char state = 'L';
                if (goState == SMD210CodeLine.State.High) { state = 'H'; }
                goInput = value;
                Arguments = sign.ToString() + ((int)goInput).ToString() + state.ToString();
                OnPropertyChanged(nameof(GoInput));
            }
        }
        /// <summary>
        /// Starts Low, so a Go until line has a state letter before one is chosen. After ClearData
        /// it is null, which also writes 'L'.
        /// </summary>
        private SMD210CodeLine.State? goState = SMD210CodeLine.State.Low;
        public SMD210CodeLine.State? GoState
        {
            get => goState;
            set
            {
                goState = value;
                char sign = '+';
                if (goMove == SMD210CodeLine.Move.Counteclockwise) { sign = '-'; }
                char state = 'L';
                if (goState == SMD210CodeLine.State.High) { state = 'H'; }
                Arguments = sign.ToString() + ((int)goInput).ToString() + state.ToString();
                OnPropertyChanged(nameof(GoState));
            }
        }
        /// <summary>
        /// Writes the hold time and the multiplier number joined by a comma: 10 with multiplier
        /// value 2 gives "10,2". A null hold time leaves the part before the comma empty, and
        /// multiplier must be set for the cast.
        /// </summary>
        private int? holdTime;
        public int? HoldTime
        {
            get => holdTime;
            set
            {
                holdTime = value;
                Arguments = holdTime + "," + ((int)multiplier).ToString();
                OnPropertyChanged(nameof(HoldTime));
            }
        }
        private SMD210CodeLine.Multiplier? multiplier;
        public SMD210CodeLine.Multiplier? Multiplier
        {
            get => multiplier;
            set
            {
                multiplier = value;
                Arguments = holdTime + "," + ((int)multiplier).ToString();
                OnPropertyChanged(nameof(Multiplier));
            }
        }
        /// <summary>
        /// EOT_Positive writes "+"; any other value, including null, writes "-". The getter reads
        /// these back the same way.
        /// </summary>
        private SMD210CodeLine.Home? home;
        public SMD210CodeLine.Home? Home
        {
            get => home;
            set
            {
                home = value;
                if (home == SMD210CodeLine.Home.EOT_Positive) { Arguments = "+"; }
                else { Arguments = "-"; }
                OnPropertyChanged(nameof(Home));
            }
        }
        private SMD210CodeLine.InitOptions? initOption;
        public SMD210CodeLine.InitOptions? InitOption
        {
            get => initOption;
            set
            {
                initOption = value;
                Arguments = ((int)initOption).ToString();
                OnPropertyChanged(nameof(InitOption));
            }
        }
        private int? jumpLine;
        public int? JumpLine
        {
            get => jumpLine;
            set
            {
                jumpLine = value;
                Arguments = jumpLine.ToString();
                OnPropertyChanged(nameof(JumpLine));
            }
        }
        private int? jumpIfLine;
        public int? JumpIfLine
        {
            get => jumpIfLine;
            set
            {
                jumpIfLine = value;
                char state = 'L';
                if (jumpState == SMD210CodeLine.State.High) { state = 'H'; }
                Arguments = jumpIfLine.ToString() + state + "," + ((int)jumpInput).ToString();
                OnPropertyChanged(nameof(JumpIfLine));
            }
        }
        /// <summary>
        /// Builds the same text as JumpIfLine. The three jump setters differ only in which field
        /// they store first.
        /// </summary>
        private SMD210CodeLine.UserInput? jumpInput;
        public SMD210CodeLine.UserInput? JumpInput
        {
            get => jumpInput;
            set
            {
                jumpInput = value;
                char state = 'L';
                if (jumpState == SMD210CodeLine.State.High) { state = 'H'; }
                Arguments = jumpIfLine.ToString() + state + "," + ((int)jumpInput).ToString();
                OnPropertyChanged(nameof(JumpInput));
            }
        }
        /// <summary>
        /// Any state other than High, including null, writes 'L'.
        /// </summary>
        private SMD210CodeLine.State? jumpState;
        public SMD210CodeLine.State? JumpState
        {
            get => jumpState;
            set
            {
                jumpState = value;
                char state = 'L';
                if (jumpState == SMD210CodeLine.State.High) { state = 'H'; }
                Arguments = jumpIfLine.ToString() + state + "," + ((int)jumpInput).ToString();
                OnPropertyChanged(nameof(JumpState));
            }
        }
        /// <summary>
        /// Start writes "0" at once. The LoopTimes = 0 call stores nothing, because LoopTimes only
        /// stores while the type is End, but it still raises its notification. Choosing End writes
        /// nothing until a count is entered.
        /// </summary>
        private SMD210CodeLine.Type? loopType;
        public SMD210CodeLine.Type? LoopType
        {
            get => loopType;
            set
            {
                loopType = value;
                if (loopType == SMD210CodeLine.Type.Start)
                {
                    LoopTimes = 0;
                    Arguments = "0";
                }
                OnPropertyChanged(nameof(LoopType));
            }
        }
        /// <summary>
        /// Stores and writes the count only for a loop end. While the type is Start or unset, the
        /// value is dropped, but the notification still fires so the editor shows the kept count.
        /// With LoopType End, setting 5 writes "5".
        /// </summary>
        private int? loopTimes;
        public int? LoopTimes
        {
            get => loopTimes;
            set
            {
                if (loopType == SMD210CodeLine.Type.End)
                {
                    loopTimes = value;
                    Arguments = loopTimes.ToString();
                }
                OnPropertyChanged(nameof(LoopTimes));
            }
        }
        /// <summary>
        /// All three rates are joined again on each change, and unset ones become empty. Setting
        /// only EighthStep to 50 after a clear writes "50,,".
        /// </summary>
        private int? eighthStep;
        public int? EighthStep
        {
            get => eighthStep;
            set
            {
                eighthStep = value;
                Arguments = eighthStep + "," + quarterStep + "," + halfStep;
                OnPropertyChanged(nameof(EighthStep));
            }
        }
        private int? quarterStep;
        public int? QuarterStep
        {
            get => quarterStep;
            set
            {
                quarterStep = value;
                Arguments = eighthStep + "," + quarterStep + "," + halfStep;
                OnPropertyChanged(nameof(QuarterStep));
            }
        }
        private int? halfStep;
        public int? HalfStep
        {
            get => halfStep;
            set
            {
                halfStep = value;
                Arguments = eighthStep + "," + quarterStep + "," + halfStep;
                OnPropertyChanged(nameof(HalfStep));
            }
        }
        private int? slew;
        public int? Slew
        {
            get => slew;
            set
            {
                slew = value;
                Arguments = slew.ToString();
                OnPropertyChanged(nameof(Slew));
            }
        }
        /// <summary>
        /// Input number followed by the state letter: input 2 with Low gives "2L". untilInput must
        /// be set because it is cast to int.
        /// </summary>
        private SMD210CodeLine.UserInput? untilInput;
        public SMD210CodeLine.UserInput? UntilInput
        {
            get => untilInput;
            set
            {
                untilInput = value;
                char state = 'L';
                if (untilState == SMD210CodeLine.State.High) { state = 'H'; }
                Arguments = ((int)untilInput).ToString() + state;
                OnPropertyChanged(nameof(UntilInput));
            }
        }
        /// <summary>
        /// Any state other than High, including null, gives 'L', so an unset state still yields a
        /// two-character text.
        /// </summary>
        private SMD210CodeLine.State? untilState;
        public SMD210CodeLine.State? UntilState
        {
            get => untilState;
            set
            {
                untilState = value;
                char state = 'L';
                if (untilState == SMD210CodeLine.State.High) { state = 'H'; }
                Arguments = ((int)untilInput).ToString() + state;
                OnPropertyChanged(nameof(UntilState));
            }
        }
        private SMD210CodeLine.VerifyOptions? verify;
        public SMD210CodeLine.VerifyOptions? Verify
        {
            get => verify;
            set
            {
                verify = value;
                Arguments = ((int)verify).ToString();
                OnPropertyChanged(nameof(Verify));
            }
        }
        /// <summary>
        /// Same layout as Until: input 3 with High gives "3H", and waitInput must hold a value for
        /// the cast.
        /// </summary>
        private SMD210CodeLine.UserInput? waitInput;
        public SMD210CodeLine.UserInput? WaitInput
        {
            get => waitInput;
            set
            {
                waitInput = value;
                char state = 'L';
                if (waitState == SMD210CodeLine.State.High) { state = 'H'; }
                Arguments = ((int)waitInput).ToString() + state;
                OnPropertyChanged(nameof(WaitInput));
            }
        }
        private SMD210CodeLine.State? waitState;
        public SMD210CodeLine.State? WaitState
        {
            get => waitState;
            set
            {
                waitState = value;
                char state = 'L';
                if (waitState == SMD210CodeLine.State.High) { state = 'H'; }
                Arguments = ((int)waitInput).ToString() + state;
                OnPropertyChanged(nameof(WaitState));
            }
        }
        /// <summary>
        /// Start rate, slew rate and ramp joined by commas. 100, 1000 and 20 give "100,1000,20",
        /// and unset parts are left empty between the commas.
        /// </summary>
        private int? startRate;
        public int? StartRate
        {
            get => startRate;
            set
            {
                startRate = value;
                Arguments = startRate + "," + slewRate + "," + ramp;
                OnPropertyChanged(nameof(StartRate));
            }
        }
        private int? slewRate;
        public int? SlewRate
        {
            get => slewRate;
            set
            {
                slewRate = value;
                Arguments = startRate + "," + slewRate + "," + ramp;
                OnPropertyChanged(nameof(SlewRate));
            }
        }
        private int? ramp;
        public int? Ramp
        {
            get => ramp;
            set
            {
                ramp = value;
                Arguments = startRate + "," + slewRate + "," + ramp;
                OnPropertyChanged(nameof(Ramp));
            }
        }
        /// <summary>
        /// Lists every member of the enum in ascending numeric order as a new sequence on each
        /// read. The sibling properties below do the same for the other option enums offered by the
        /// typed editors.
        /// </summary>
        public IEnumerable<SMD210CodeLine.Instructions> InstructionValues
        {
            get
            {
                return Enum.GetValues(typeof(SMD210CodeLine.Instructions)).Cast<SMD210CodeLine.Instructions>();
            }
        }
        public IEnumerable<SMD210CodeLine.Type> TypeValues
        {
            get
            {
                return Enum.GetValues(typeof(SMD210CodeLine.Type)).Cast<SMD210CodeLine.Type>();
            }
        }
        public IEnumerable<SMD210CodeLine.State> StateValues
        {
            get
            {
                return Enum.GetValues(typeof(SMD210CodeLine.State)).Cast<SMD210CodeLine.State>();
            }
        }
        public IEnumerable<SMD210CodeLine.UserInput> UserInputValues
        {
            get
            {
                return Enum.GetValues(typeof(SMD210CodeLine.UserInput)).Cast<SMD210CodeLine.UserInput>();
            }
        }
        public IEnumerable<SMD210CodeLine.Motor> MotorValues
        {
            get
            {
                return Enum.GetValues(typeof(SMD210CodeLine.Motor)).Cast<SMD210CodeLine.Motor>();
            }
        }
        public IEnumerable<SMD210CodeLine.Move> MoveValues
        {
            get
            {
                return Enum.GetValues(typeof(SMD210CodeLine.Move)).Cast<SMD210CodeLine.Move>();
            }
        }
        public IEnumerable<SMD210CodeLine.Multiplier> MultiplierValues
        {
            get
            {
                return Enum.GetValues(typeof(SMD210CodeLine.Multiplier)).Cast<SMD210CodeLine.Multiplier>();
            }
        }
        public IEnumerable<SMD210CodeLine.Home> HomeValues
        {
            get
            {
                return Enum.GetValues(typeof(SMD210CodeLine.Home)).Cast<SMD210CodeLine.Home>();
            }
        }
        public IEnumerable<SMD210CodeLine.InitOptions> InitValues
        {
            get
            {
                return Enum.GetValues(typeof(SMD210CodeLine.InitOptions)).Cast<SMD210CodeLine.InitOptions>();
            }
        }
        public IEnumerable<SMD210CodeLine.VerifyOptions> VerifyValues
        {
            get
            {
                return Enum.GetValues(typeof(SMD210CodeLine.VerifyOptions)).Cast<SMD210CodeLine.VerifyOptions>();
            }
        }
        #endregion
    }
}
