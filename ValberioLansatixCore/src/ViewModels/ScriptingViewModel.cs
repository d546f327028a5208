/*
 * Backs the scripting workspace: it shows and edits the text of the script selected in the project
 * and drives a ScriptingEngineService through start, stop and step commands. Selected is the
 * project's own script-selection collection, so a selection change made anywhere raises this
 * class's ModifiedCode and LinePos notifications. Button-text updates and engine state
 * notifications are posted to the synchronization context captured at construction. The view must
 * assign codeEditor and richTextBox and call WireUp before the engine logs anything, because log
 * entries are written through commandLine.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Valberio.Lansatix.Core.Commands;
using Valberio.Lansatix.Core.Commands.Scripts;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Logging;
using Valberio.Lansatix.Core.Scripting;
using Valberio.Lansatix.Core.Library;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Valberio.Lansatix.Core.ViewModels
{
    public class ScriptingViewModel : WorkspaceViewModel
    {
        private bool _outputLogVisible;
        private bool _scriptingHelpVisible;
        private string _code;
        private string modifiedCode;
        private string _helpText;
        private readonly SnippetLibrary snippets = new SnippetLibrary();
        public readonly ScriptingEngineService scriptEngine;
        public ProjectViewModel ProjectViewModel;
        public CodeTextboxHost codeEditor;
        public RichTextBox richTextBox;
        public CommandLine commandLine;
        public SynchronizationContext SynchronizationContext { get; private set; }
        public BuildaScriptViewModel buildAScript;
        /// <summary>
        /// Backs TimeSig and starts at 1. TimeExample stays null until TimeSig is assigned through
        /// its setter.
        /// </summary>
        int time = 1;
        private string timeEx;
        public bool LinePrefix { get; set; } = true;
        private string _StartOrContinueButtonText = "Start";
        private ScriptingEngineService.EngineState _State;
        private bool isrunning;

        /// <summary>
        /// ProjectViewModel is stored first because Selected and the engine both reach through it
        /// to Svm and Dvm, which must already exist on the project passed in.
        /// </summary>
        public ScriptingViewModel(ProjectViewModel projectViewModel)
        {
            ProjectViewModel = projectViewModel;

            _outputLogVisible = true;
            _scriptingHelpVisible = true;

            CloseOutputLogCommand = new CloseOutputlogPanelCommand(this);
            CloseScriptingHelpCommand = new CloseScriptingHelpPanelCommand(this);

            scriptEngine = new ScriptingEngineService(ProjectViewModel.Dvm.StepMotors, this);
            buildAScript = new BuildaScriptViewModel(this);

            StartOrContinueCommand = new StartOrContinueCommand(this, scriptEngine);
            StopCommand = new StopCommand(this, scriptEngine);
            StepIntoCommand = new StepIntoCommand(this, scriptEngine);
            StepOutCommand = new StepOutCommand(this, scriptEngine);
            StepOverCommand = new StepOverCommand(this, scriptEngine);
            ContinueCommand = new ContinueCommand(this, scriptEngine);
            ClearOutputCommand = new ClearOutputCommand(this);
            SaveScript = projectViewModel.Svm.SaveScript;

            scriptEngine.NewLogEntry += Sc_NewLogEntry;
            Selected.CollectionChanged += SelectionChanged_OnSelectionChanged;
            scriptEngine.StateChanged += ScriptEngine_StateChanged;


            // Captures the constructing thread's context; SynchronizationContext.Current is null
            // on a thread that has none.
            this.SynchronizationContext = SynchronizationContext.Current;
        }
        /// <summary>
        /// Selects a timestamp format from 0 to 4 and updates the matching example text. Any other
        /// value is stored but leaves TimeExample unchanged.
        /// </summary>
        public int TimeSig
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
                switch (time)
                {
                    case 0:
                        TimeExample = "(e.g. 19/11/2021 14:11:24)";
                        break;
                    case 1:
                        TimeExample = "(e.g. 14:11:24)";
                        break;
                    case 2:
                        TimeExample = "(e.g. 02.11.24.611026)";
                        break;
                    case 3:
                        TimeExample = "(e.g. 1637573104)";
                        break;
                    case 4:
                        TimeExample = "(e.g. 1)";
                        break;
                }
                OnPropertyChanged(nameof(TimeSig));
            }
        }
        public string LinePos
        {
            get
            {
                if (codeEditor != null)
                    return "Ch: " + codeEditor.GetCharPosition().ToString() + "\tLn: " + codeEditor.GetLinePosition().ToString() + "\t\t";
                else
                    return "Script not selected";
            }
        }
        public string TimeExample
        {
            get
            {
                return timeEx;
            }
            set
            {
                timeEx = value;
                OnPropertyChanged(nameof(TimeExample));
            }

        }
        public ObservableCollection<ScriptViewModel> Selected => ProjectViewModel.Svm.Selected;
        public string HelpTextDescription
        {
            get { return _helpText; }
            // The assigned value is ignored: the setter copies the editor's HelpText, so
            // codeEditor must be set. The setter raises no notification itself; the
            // HelpTextChanged handler below does.
            set
            {
                _helpText = codeEditor.HelpText;
            }
        }
        /// <summary>
        /// With exactly one script selected, the getter reads that script's Content; with none or
        /// several, it returns the local copy. The setter always writes to the first selected
        /// script, so it throws InvalidOperationException when nothing is selected. It also marks
        /// the project as unsaved.
        /// </summary>
        public string Code
        {
            get
            {
                if (Selected.Count == 1)
                    return Selected.First().script.Content;

                return _code;
            }
            set
            {
                ProjectViewModel.Modified = true;
                _code = value;
                Selected.First().script.Content = _code;
                OnPropertyChanged(nameof(Code));
            }
        }
        /// <summary>
        /// Same pattern as Code, applied to the edited text. The setter also flags the script
        /// itself as modified, refreshes the save buttons and re-raises LinePos, because typing
        /// moves the caret.
        /// </summary>
        public string ModifiedCode
        {
            get
            {
                if (Selected.Count == 1)
                    return Selected.First().script.ModifiedContent;
                return modifiedCode;
            }
            set
            {
                ProjectViewModel.Modified = true;
                modifiedCode = value;
                Selected.First().Modified = true;
                Selected.First().script.ModifiedContent = modifiedCode;
                ProjectViewModel.Svm.UpdateSaveButtons();
                OnPropertyChanged(nameof(ModifiedCode));
                OnPropertyChanged(nameof(this.LinePos));

            }
        }
        public string StartOrContinueButtonText
        {
            get { return _StartOrContinueButtonText; }

            // Both the assignment and the notification are posted, so reading the property right
            // after setting it returns the old text until the posted callback runs.
            set { SynchronizationContext.Post(o => { _StartOrContinueButtonText = value; OnPropertyChanged(nameof(StartOrContinueButtonText)); }, this); }
        }
        /// <summary>
        /// Idle shows "Start", and every other engine state shows "Continue".
        /// </summary>
        void ScriptEngine_StateChanged(object sender, System.EventArgs e)
        {
            if (scriptEngine.State == ScriptingEngineService.EngineState.Idle)
            {
                StartOrContinueButtonText = "Start";
            }
            else
            {
                StartOrContinueButtonText = "Continue";
            }

            SynchronizationContext.Post(o => { OnPropertyChanged("State"); }, this);
        }
        /// <summary>
        /// Read straight from the engine; its change notification comes only from the callback
        /// posted in ScriptEngine_StateChanged.
        /// </summary>
        public ScriptingEngineService.EngineState State
        {
            get { return scriptEngine.State; }
        }
        public ICommand CloseScriptingHelpCommand { get; }
        public ICommand CloseOutputLogCommand { get; }
        public ICommand StartOrContinueCommand { get; }
        public ICommand StopCommand { get; }
        public ICommand StepIntoCommand { get; }
        public ICommand StepOutCommand { get; }
        public ICommand StepOverCommand { get; }
        public ICommand ContinueCommand { get; }
        public ICommand SaveScript { get; }
        public ICommand ClearOutputCommand { get; }
        public bool OutputLogVisible
        {
            get
            {
                return _outputLogVisible;
            }
            set
            {
                _outputLogVisible = value;
                OnPropertyChanged(nameof(OutputLogVisible));
            }
        }
        public bool ScriptingHelpVisible
        {
            get
            {
                return _scriptingHelpVisible;
            }
            set
            {
                _scriptingHelpVisible = value;
                OnPropertyChanged(nameof(ScriptingHelpVisible));
            }
        }
        public override string Name => "Scripting";
        public void CodeEditor_SelectionCaretChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(LinePos));

        }
        /// <summary>
        /// Returns the first selected script's own list and throws if no script is selected.
        /// </summary>
        public List<CodeTextboxHost.BreakPoint> GetBreakpoints()
        {
            return Selected.First().breakPoints;
        }
        /// <summary>
        /// Maps a menu name to a snippet and inserts it through the editor. An unrecognised name
        /// does nothing, and codeEditor must be set.
        /// </summary>
        public void SnippetPlacer(string name)
        {
            switch (name)
            {
                case "ForLoop":
                    codeEditor.PlaceSnippet(snippets.ForLoop);
                    break;
                case "WhileLoop":
                    codeEditor.PlaceSnippet(snippets.WhileLoop);
                    break;
                case "ForeachLoop":
                    codeEditor.PlaceSnippet(snippets.Foreach);
                    break;
                case "If":
                    codeEditor.PlaceSnippet(snippets.If);
                    break;
                case "IfElse":
                    codeEditor.PlaceSnippet(snippets.Ifelse);
                    break;
                case "Switch":
                    codeEditor.PlaceSnippet(snippets.Switch);
                    break;
                case "MoveExample":
                    codeEditor.PlaceSnippet(snippets.MoveExample);
                    break;
                case "MoveExampleSMD4":
                    codeEditor.PlaceSnippet(snippets.MoveExampleSMD4);
                    break;
                case "Move10Seconds":
                    codeEditor.PlaceSnippet(snippets.Move10Seconds);
                    break;
                case "smd4tutorial":
                    codeEditor.PlaceSnippet(snippets.SMD4Tutorial);
                    break;
                case "smd3tutorial":
                    codeEditor.PlaceSnippet(snippets.SMD3Tutorial);
                    break;
                case "tcsmd4":
                    codeEditor.PlaceSnippet(snippets.TCSMD4);
                    break;
                case "tcsmd3":
                    codeEditor.PlaceSnippet(snippets.TCSMD3);
                    break;
            }
        }
        /// <summary>
        /// Must run after richTextBox is assigned, because CommandLine is built around it. It must
        /// also run before the engine raises NewLogEntry, whose handler writes through commandLine.
        /// </summary>
        public void WireUp()
        {
            commandLine = new CommandLine(richTextBox, this);
            scriptEngine.commandLine = commandLine;
        }
        /// <summary>
        /// A null argument clears the output; any other entry is appended as one line.
        /// </summary>
        void Sc_NewLogEntry(object sender, EventLogEntryEventArgs e)
        {
            if (e != null)
            {
                commandLine.WriteLine(e.Entry);
            }
            else
            {
                commandLine.ClearOutput();
            }
        }
        /// <summary>
        /// Records the first selected script as Svm.LastSelected and re-raises ModifiedCode and
        /// LinePos so the editor shows the newly selected script. A selection that becomes empty
        /// still raises both notifications but leaves LastSelected unchanged.
        /// </summary>
        void SelectionChanged_OnSelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Selected.Count > 0)
            {

                ProjectViewModel.Svm.LastSelected = Selected.First();
            }
            OnPropertyChanged(nameof(ModifiedCode));
            OnPropertyChanged(nameof(this.LinePos));

        }
        /// <summary>
        /// Passes the sender's text into the setter, which discards it and reads
        /// codeEditor.HelpText instead. The notification is raised here.
        /// </summary>
        public void ScriptEditorViewModel_HelpTextChanged(object sender, EventArgs e)
        {
            HelpTextDescription = sender.ToString();
            OnPropertyChanged(nameof(HelpTextDescription));
        }
    }
}
