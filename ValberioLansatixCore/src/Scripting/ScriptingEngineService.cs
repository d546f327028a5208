/*
 * Runs user scripts in a Jint engine on one background worker and lets the UI pause, stop, step
 * and continue them. Execute copies the editor's breakpoints into the engine and queues the run on
 * a BlockingCollection that Worker consumes one action at a time. While a script runs, Jint calls
 * Engine_Step before each statement and Engine_Break at breakpoints. These callbacks, and Delay,
 * poll the shared State and DebuggingActionState fields, which StopEngine, Continue and the Step
 * methods write from the caller's thread. Results and errors go out through NewLogEntry, and the
 * paused line is highlighted in the editor taken at Execute.
 */
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Valberio.Lansatix.Core.ViewModels;
using Valberio.Lansatix.Core.Logging;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Parser;
using Jint.Parser.Ast;
using Jint.Runtime;
using Jint.Runtime.Debugger;
using Valberio.Lansatix.Core.Controls;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Xml.XPath;
using System.Diagnostics.Eventing.Reader;
using System.Net.WebSockets;
using System.Diagnostics.Contracts;
using System.Windows;
using EventLogEntry = Valberio.Lansatix.Core.Logging.EventLogEntry;

namespace Valberio.Lansatix.Core.Scripting
{
    /// <summary>
    /// Holds one Jint engine for its whole life, so globals a script defines stay visible to later
    /// runs. The worker thread and the UI side meet only through State, DebuggingActionState and
    /// the action queue.
    /// </summary>
    public class ScriptingEngineService : IDisposable
    {
        /// <summary>
        /// A command left by the debugger buttons. ResolveStepmode consumes it and resets it to
        /// Wait, so each press is acted on once.
        /// </summary>
        public enum DebuggingAction
        {
            Wait,         //don't do anything, processor busy
            Step_Into,    //stepinto button pressed
            Step_Over,    //stepover button pressed
            Step_Out,     //stepout button pressed
            Continue      //continue button pressed
        }

        /// <summary>
        /// Shared with ScriptingApi. StopEngine also walks this list to quick-stop every SMD3 and
        /// SMD4 device.
        /// </summary>
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        /// <summary>
        /// Built in debug mode, so Jint raises Step before each statement and Break at registered
        /// breakpoints.
        /// </summary>
        private readonly Engine engine;
        /// <summary>
        /// Created by SetUpEngine. Execute registers it again as the global "smd" before each run.
        /// </summary>
        public ScriptingApi smd;
        /// <summary>
        /// The line at which a pending step pauses, or -1 when none. Engine_Step sets it to the
        /// current line whenever RequestCurrentLineBreakPoint is true.
        /// </summary>
        private int Temporarybreakpoint = -1;

        /// <summary>
        /// The line of the statement Jint last reported. It is 0 before a run's first statement and
        /// -1 after a successful run, and error messages quote it.
        /// </summary>
        private int scriptLine;
        /// <summary>
        /// Taken from the view model on each Execute. It is null before the first run, which is why
        /// every highlight call checks it.
        /// </summary>
        private CodeTextboxHost codeeditor;
        public CommandLine commandLine;

        private readonly ScriptingViewModel scriptingViewModel;

        /// <summary>
        /// Shared by Delay and DelayLoop. Each Delay call replaces it, and DelayLoop stops and
        /// restarts it around pauses.
        /// </summary>
        private Stopwatch stopwatch;
        /// <summary>
        /// When true, the next statement Jint reports pauses as if it held a breakpoint. Step
        /// actions set it. A pause at that line, a real breakpoint, or the start of Execute clears
        /// it.
        /// </summary>
        private bool RequestCurrentLineBreakPoint = false;


        /// <summary>
        /// PausePending and StopPending are requests. The worker turns them into Paused, or into a
        /// ScriptStoppedException, at its next statement, delay tick or breakpoint wait.
        /// </summary>
        public enum EngineState
        {
            Idle = 0,
            PausePending = 1,
            Paused = 2,
            StopPending = 3,
            Running = 4,
            BreakpointHit = 5,
            HaltedOnError = 6
        }

        /// <summary>
        /// Written by StepInto, StepOver, StepOut and Continue on the caller's thread.
        /// ResolveStepmode reads it every 10 ms on the worker.
        /// </summary>
        public DebuggingAction DebuggingActionState = DebuggingAction.Wait;

        /// <summary>
        /// Raised from worker-side code (run results, errors, pause and resume). Handlers run
        /// synchronously on that thread.
        /// </summary>
        public event EventHandler<EventLogEntryEventArgs> NewLogEntry;

        /// <summary>
        /// Raised only when State actually changes, on whichever thread assigned it.
        /// </summary>
        public event EventHandler<EventArgs> StateChanged;

        /// <summary>
        /// The public counterpart of scriptLine. Both names write the same field.
        /// </summary>
        public int ScriptLine { get => scriptLine; set => scriptLine = value; }
        private EngineState _State;
        /// <summary>
        /// Assigned both from the worker (Running, BreakpointHit, Paused, Idle, HaltedOnError) and
        /// from callers (StopPending, Idle).
        /// </summary>
        public EngineState State
        {
            get
            {
                return _State;
            }
            set
            {
                //trigger event
                if (value != _State)
                {
                    _State = value;
                    // The new value is stored before handlers are invoked, so a handler reading
                    // State sees it.
                    StateChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Order matters. _devices must be set before SetUpEngine builds ScriptingApi from it, and
        /// the Step and Break handlers are attached before any script can run.
        /// </summary>
        public ScriptingEngineService(ObservableCollection<DeviceBaseClassViewModel> devices,
            ScriptingViewModel scriptingViewModel)
        {
            this.scriptingViewModel = scriptingViewModel;
            _devices = devices;
            // DebugMode is what makes Jint call Engine_Step and Engine_Break; without it, pause,
            // stop and breakpoints would have no effect.
            engine = new Engine(cfg => cfg.DebugMode());
            engine.Break += Engine_Break;
            engine.Step  += Engine_Step;
            SetUpEngine();
            // The worker loops over the action queue until Dispose completes it. The queue already
            // exists because field initializers run before this constructor body.
            Task.Factory.StartNew(Worker);
        }

        /// <summary>
        /// Lets Worker's consuming loop end once queued actions are done. A script already running
        /// is not interrupted, and a later Execute's Add throws InvalidOperationException.
        /// </summary>
        public void Dispose()
        {
            _actionQueue.CompleteAdding();
        }

        /// <summary>
        /// Turns a pending stop into an exception that unwinds through Jint to the
        /// ScriptStoppedException catch in Execute.
        /// </summary>
        private void HandleStop()
        {
            if (State == EngineState.StopPending)
                throw new ScriptStoppedException();
        }

        /// <summary>
        /// Blocks the worker while a pause is in force. It only acts when State is PausePending,
        /// and otherwise returns at once.
        /// </summary>
        private void HandlePause()
        {
            if (State == EngineState.PausePending)
            {
                Log(new EventLogEntry(Level.Debug_Pause, "Paused execution at line " + scriptLine));

                // Passes -1 instead of the current line, the same value used after a successful
                // run.
                Sc_BreakpointLine(-1, null);

                // Setting Paused raises StateChanged, so the UI learns the request has taken
                // effect.
                State = EngineState.Paused;

                //busy loop
                while(State == EngineState.Paused)
                {

                    if (State == EngineState.StopPending)
                        throw new ScriptStoppedException();
                    // Polls every 10 ms rather than waiting on a signal, since State is a plain
                    // field.
                    System.Threading.Thread.Sleep(10);

                }

                // Logged on every exit from the pause, including one caused by a stop request.
                Log(new EventLogEntry(Level.Output, "Resumed execution"));

            }
        }

        /// <summary>
        /// Parks the worker at a breakpoint until a button action arrives, then returns the
        /// StepMode Jint uses for the following statements. Continue returns Into without setting
        /// RequestCurrentLineBreakPoint, so the script runs on until a real breakpoint or a pause.
        /// Each step action sets the flag so the next reported statement pauses.
        /// </summary>
        private StepMode ResolveStepmode()
        {
            while (true)
            {
                switch (DebuggingActionState)
                {
                    // Checks for a stop on every pass, so StopEngine can end a script parked at a
                    // breakpoint.
                    case DebuggingAction.Wait:
                        HandleStop();
                        //do busy wait
                        break;
                    // Into keeps Step callbacks coming, so pause and stop requests are still
                    // honoured per statement after continuing.
                    case DebuggingAction.Continue:
                        DebuggingActionState = DebuggingAction.Wait;
                        return StepMode.Into;

                    case DebuggingAction.Step_Into:
                        RequestCurrentLineBreakPoint = true;
                        DebuggingActionState = DebuggingAction.Wait;
                        return StepMode.Into;

                    // Out and Over differ from Into only in the mode returned to Jint. The pause
                    // itself comes from the flag at the next Step callback.
                    case DebuggingAction.Step_Out:
                        RequestCurrentLineBreakPoint = true;
                        DebuggingActionState = DebuggingAction.Wait;
                        return StepMode.Out;


                    case DebuggingAction.Step_Over:
                        RequestCurrentLineBreakPoint = true;
                        DebuggingActionState = DebuggingAction.Wait;
                        return StepMode.Over;


                }
                System.Threading.Thread.Sleep(10);

            }
        }

        private StepMode Engine_Step(object sender, DebugInformation e)
        {
            var info = e;
            var stm = info.CurrentStatement;

            // Recorded before anything else, so errors, pauses and breakpoints report this
            // statement's line.
            ScriptLine = stm.Location.Start.Line;
            if (RequestCurrentLineBreakPoint)
                Temporarybreakpoint = ScriptLine;
            // Temporarybreakpoint has just been set to ScriptLine whenever a request is pending,
            // so this test is true exactly when a step is pending.
            if (Temporarybreakpoint == ScriptLine && RequestCurrentLineBreakPoint)
            {
                // StepInto, StepOver and StepOut only take effect in this state.
                State = EngineState.BreakpointHit;
#pragma warning disable 1717
                RequestCurrentLineBreakPoint = false;
#pragma warning restore 1717
                Sc_BreakpointLine(ScriptLine, null);

                // Blocks here until a button action or a stop. A stop throws from inside
                // ResolveStepmode.
                return ResolveStepmode();
            }

            // The pause is handled before the stop, so a stop issued during a pause is thrown
            // right after the pause loop ends.
            HandlePause();
            HandleStop();
            // Restores Running on each ordinary statement. This is how BreakpointHit and Paused
            // give way to Running once execution moves on.
            State = EngineState.Running;
            // Yields the worker on every statement, so a script runs no faster than about one
            // statement per millisecond.
            System.Threading.Thread.Sleep(1);
            return StepMode.Into;
        }

        /// <summary>
        /// Called by Jint when a statement matches an entry in engine.BreakPoints. It parks the
        /// worker just as a step pause does.
        /// </summary>
        private StepMode Engine_Break(object sender, DebugInformation e)
        {
            var info = e;
            var stm = info.CurrentStatement;

            scriptLine = stm.Location.Start.Line;

            State = EngineState.BreakpointHit;
            // Without this, a step pending from earlier would make the next statement pause again
            // right after continuing from here.
            RequestCurrentLineBreakPoint = false; // a pending step ends at this pause

            Sc_BreakpointLine(scriptLine, null);

            return ResolveStepmode();
        }

        /// <summary>
        /// The line number arrives boxed in sender and is cast to int, so every caller passes an
        /// int. Nothing happens before the first Execute has set codeeditor.
        /// </summary>
        private void Sc_BreakpointLine(object sender, EventArgs e)
        {
            if (codeeditor != null)
            {
                codeeditor.LineHighlightExecutionPausedLine.Set((int)sender);
            }
        }


        /// <summary>
        /// Prepares the editor and breakpoints on the calling thread, then queues the run itself
        /// for the worker. It takes the name from the first selected script, so Selected must not
        /// be empty.
        /// </summary>
        public void Execute(string script, ScriptingViewModel _viewmodel, CommandLine commandLine)
        {

            _viewmodel.commandLine.WriteLine("\r\nStarted executing script '" + _viewmodel.Selected.First().Name + "'");

            codeeditor = _viewmodel.codeEditor;
            _viewmodel.codeEditor.LineHighlightExecutionPausedLine.Clear();

            // Replaced wholesale from the editor, so breakpoints removed since the last run do not
            // linger in the engine.
            ClearBreakpoints();
            AddBreakpoints(_viewmodel.GetBreakpoints());
            RequestCurrentLineBreakPoint = false; // a step left pending by an earlier run does not pause this one

            // Set before queueing so the UI sees Running at once, even if an earlier action still
            // occupies the worker.
            State = EngineState.Running;

            // Runs on the worker; scripts queued by several Execute calls run one after another in
            // order.
            _actionQueue.Add(() =>
            {

                try
                {
                    State = EngineState.Running;
                    ScriptLine = 0; // no line of an earlier run is blamed for an error found before the first statement (a syntax error)
                    // Registers these globals again because the engine is reused and a previous
                    // run may have assigned to them.
                    engine.SetValue("smd", smd);
                    engine.SetValue("Math", engine.Math);
                    engine.Execute(script);
                    Log(new EventLogEntry(Level.Success, "✔ Script has executed successfully"));
                    // -1 marks "no current line". Sc_BreakpointLine passes it on to the editor
                    // highlight.
                    ScriptLine = -1;
                    Sc_BreakpointLine(scriptLine, null);
                    State = EngineState.Idle;

                }
                catch (Exception ex) when (ex is ScriptStoppedException || ex.InnerException is ScriptStoppedException)
                {
                    // A stop seen inside an API call (e.g. a delay) reaches here wrapped by the reflection call
                    Log(new EventLogEntry(Level.Output, "❌ Script was stopped"));
                    State = EngineState.Idle;

                }
                catch (TargetInvocationException ex)
                {
                    // Reports the inner exception's message, which is the error the API method
                    // raised. scriptLine is the statement that made the call.
                    logExceptionOccuredDuringExecution(scriptLine, ex.InnerException.Message);
                    Sc_BreakpointLine(scriptLine, null);
                    State = EngineState.HaltedOnError;
                }
                catch (Exception ex) when (ex is JavaScriptException || ex is InvalidCastException || ex is ParserException ||
                ex is ArgumentException)
                {

                    // Script errors, parse errors and conversion failures are reported with the
                    // line and leave the highlight on that line.
                    logExceptionOccuredDuringExecution(scriptLine, ex.Message);
                    Sc_BreakpointLine(scriptLine, null);
                    State = EngineState.HaltedOnError;

                }

                catch (Exception ex)
                {
                    // An exception carrying the default message of a bare new Exception() is not
                    // logged. Only the highlight is cleared and the engine is left halted.
                    if (ex.Message != "Exception of type 'System.Exception' was thrown.")
                    {
                        Log(new EventLogEntry(Level.Debug_Error, "Line " + scriptLine + ": " + ex.Message));
                        Sc_BreakpointLine(scriptLine, null);
                    }
                    else
                    {
                        codeeditor.LineHighlightExecutionPausedLine.Clear();
                    }
                    State = EngineState.HaltedOnError;
                }
            });
        }


        private void logExceptionOccuredDuringExecution(int line, string explanation)
        {
            var sb = new StringBuilder();
            sb.Append("❌ Error");
            if (line > 0)
                sb.Append(" on line " + line);

            if (!string.IsNullOrEmpty(explanation))
                sb.Append(": " + explanation);

            Log(new EventLogEntry(Level.Debug_Error, sb.ToString()));
        }

        /// <summary>
        /// Runs once, from the constructor. Each SetValue exposes a ScriptingApi method as a script
        /// global, and a later SetValue under the same name replaces the earlier one.
        /// </summary>
        private void SetUpEngine()
        {

            // ScriptingApi receives this service and the shared device list.
            smd = new ScriptingApi(this, _devices);

            engine.SetValue("smd", smd);

            engine.SetValue("Log", new Action<string>(smd.Log));                                                           // Log(string message)
            engine.SetValue("ClearLog", new Action(smd.ClearLog));                                                            // ClearLog()
            engine.SetValue("Delayms", new Action<int>(smd.Delayms));                                                        // Delayms(int milliseconds)
            engine.SetValue("DelaySeconds", new Action<int>(smd.DelaySeconds));                                                  // DelaySeconds(int seconds)

            engine.SetValue("Select", new Func<string[], bool>(smd.Select));                                                    // Select([string device])
            engine.SetValue("SelectAll", new Action(smd.SelectAll));                                                          // SelectAll()
            engine.SetValue("SelectNone", new Action(smd.SelectNone));                                                         // SelectNone()

            engine.SetValue("Name", new Func<string, string, bool>(smd.Name));                                                    // Name([string device], string name)
            engine.SetValue("Remove", new Func<string, bool>(smd.Remove));                                                      // Remove(string device)
            engine.SetValue("RemoveAll", new Action(smd.RemoveAll));                                                          // RemoveAll()

            engine.SetValue("ConnectAll", new Action(smd.ConnectAll));                                                         // ConnectAll()
            engine.SetValue("DisconnectAll", new Action(smd.DisconnectAll));                                                      // DisconnectAll()
            engine.SetValue("Serial", new Func<string[]>(smd.Serial));                                                        // Serial()
            engine.SetValue("FirmwareVersion", new Func<double[]>(smd.FirmwareVersion));                                             // FirmwareVersion()

            engine.SetValue("Clear", new Action(smd.Clear));                                                              // Clear()
            engine.SetValue("Load", new Action(smd.Load));                                                               // Load()
            engine.SetValue("Store", new Action(smd.Store));                                                              // Store()
            engine.SetValue("FactoryReset", new Action(smd.FactoryReset));                                                      // FactoryReset()

            // From here on, most names are registered twice, setter then getter. Only the getter
            // survives until the loop at the end rebinds the name.
            engine.SetValue("Identify", new Action<bool>(smd.Identify));                                                      // Identify([bool onOff])
            engine.SetValue("Identify", new Func<bool[]>(smd.Identify));                                                     // Identify()
            engine.SetValue("Mode", new Action<int>(smd.Mode));                                                          	// Mode(int mode)
            engine.SetValue("Mode", new Func<int[]>(smd.Mode));                                                              // Mode()
            engine.SetValue("JoystickMode", new Action<int>(smd.JoystickMode));                                                  // JoystickMode(int mode)
            engine.SetValue("JoystickMode", new Func<int[]>(smd.JoystickMode));                                                   // JoystickMode()
            engine.SetValue("JoystickAutoSelect", new Action<bool>(smd.JoystickAutoSelect));                                              // JoystickAutoSelect([bool onOff])
            engine.SetValue("JoystickAutoSelect", new Func<bool[]>(smd.JoystickAutoSelect));                                              // JoystickAutoSelect()
            engine.SetValue("UseExternalEnable", new Action<bool>(smd.UseExternalEnable));                                              // UseExternalEnable([bool onOff])
            engine.SetValue("UseExternalEnable", new Func<bool[]>(smd.UseExternalEnable));                                              // UseExternalEnable()

            engine.SetValue("ErrorFlags", new Func<int[]>(smd.ErrorFlags));                                                       // ErrorFlags()
            engine.SetValue("ConfigurationErrorFlag", new Func<bool[]>(smd.ConfigurationErrorFlag));                                       // ConfigurationErrorFlag()
            engine.SetValue("EmergencyStopFlag", new Func<bool[]>(smd.EmergencyStopFlag));                                             // EmergencyStopFlag()
            engine.SetValue("ExternalInhibitFlag", new Func<bool[]>(smd.ExternalInhibitFlag));                                           // ExternalInhibitFlag()
            engine.SetValue("MotorOverTemperatureFlag", new Func<bool[]>(smd.MotorOverTemperatureFlag));                                      // MotorOverTemperatureFlag()
            engine.SetValue("MotorShortFlag", new Func<bool[]>(smd.MotorShortFlag));                                                   // MotorShortFlag()
            engine.SetValue("TemperatureSensorOpenFlag", new Func<bool[]>(smd.TemperatureSensorOpenFlag));                                     // TemperatureSensorOpenFlag()
            engine.SetValue("TemperatureSensorShortedFlag", new Func<bool[]>(smd.TemperatureSensorShortedFlag));                                // TemperatureSensorShortedFlag()
            engine.SetValue("BoostUVLOFlag", new Func<bool[]>(smd.BoostUVLOFlag));                                                    // BoostUVLOFlag()

            engine.SetValue("StatusFlags", new Func<int[]>(smd.StatusFlags));                                                      // StatusFlags()
            engine.SetValue("BakeActiveFlag", new Func<bool[]>(smd.BakeActiveFlag));                                                    // BakeActiveFlag()
            engine.SetValue("ExternalEnableFlag", new Func<bool[]>(smd.ExternalEnableFlag));                                                // ExternalEnableFlag()
            engine.SetValue("IdentModeActiveFlag", new Func<bool[]>(smd.IdentModeActiveFlag));                                             // IdentModeActiveFlag()
            engine.SetValue("JoystickConnectedFlag", new Func<bool[]>(smd.JoystickConnectedFlag));                                           // JoystickConnectedFlag()
            engine.SetValue("LimitNegativeFlag", new Func<bool[]>(smd.LimitNegativeFlag));                                               // LimitNegativeFlag()
            engine.SetValue("LimitPositiveFlag", new Func<bool[]>(smd.LimitPositiveFlag));                                               // LimitPositiveFlag()
            engine.SetValue("MotorStandbyFlag", new Func<bool[]>(smd.MotorStandbyFlag));                                                 // MotorStandbyFlag()
            engine.SetValue("TargetVelocityReachedFlag", new Func<bool[]>(smd.TargetVelocityReachedFlag));                                       // TargetVelocityReachedFlag()
            // The script name drops the "Flag" suffix the method has.
            engine.SetValue("BoostJumperDisabled", new Func<bool[]>(smd.BoostJumperDisabledFlag));												//Boost Jumper disabled flag
            engine.SetValue("BoostOperationalFlag", new Func<bool[]>(smd.BoostOperationalFlag));                                              // BoostOperationalFlag()

            engine.SetValue("MoveVelocity", new Action<string>(smd.MoveVelocity));                                                   // MoveVelocity(string velocity)
            engine.SetValue("MoveVelocityCW", new Action(smd.MoveVelocityCW));                                                      // MoveVelocityCW()
            engine.SetValue("MoveVelocityCounterCW", new Action(smd.MoveVelocityCounterCW));                                                   // MoveVelocityCounterCW()
            engine.SetValue("MoveAbsoluteAsync", new Action<int>(smd.MoveAbsoluteAsync));                                                 // MoveAbsoluteAsync(int microsteps)
            engine.SetValue("MoveRelativeAsync", new Action<int>(smd.MoveRelativeAsync));                                                 // MoveRelativeAsync(int microsteps)
            engine.SetValue("MoveAbsolute", new Action<int>(smd.MoveAbsolute));                                                 // MoveAbsolute(int microsteps)
            engine.SetValue("MoveRelative", new Action<int>(smd.MoveRelative));                                                 // MoveRelative(int microsteps)
            engine.SetValue("StartBake", new Action(smd.StartBake));                                                            // StartBake()
            engine.SetValue("StartHome", new Action<string>(smd.StartHome));                                                          // StartHome(string direction)
            engine.SetValue("Stop", new Action(smd.Stop));                                                                 // Stop()
            engine.SetValue("QuickStop", new Action(smd.QuickStop));                                                            // QuickStop()
            engine.SetValue("EmergencyStop", new Action(smd.EmergencyStop));                                                       // EmergencyStop()

            engine.SetValue("SensorSelect", new Action<int>(smd.SensorSelect));                                              // SensorSelect(int type)
            engine.SetValue("SensorSelect", new Func<int[]>(smd.SensorSelect));                                               // SensorSelect()
            engine.SetValue("MotorTemperature", new Func<string[]>(smd.MotorTemperature));                                            // MotorTemperature()

            engine.SetValue("RunCurrent", new Action<double>(smd.RunCurrent));                                                // RunCurrent(double percentage)
            engine.SetValue("RunCurrent", new Func<double[]>(smd.RunCurrent));                                                 // RunCurrent()
            engine.SetValue("AccelerationCurrent", new Action<double>(smd.AccelerationCurrent));                                         // AccelerationCurrent(double percentage)
            engine.SetValue("AccelerationCurrent", new Func<double[]>(smd.AccelerationCurrent));                                          // AccelerationCurrent()
            engine.SetValue("HoldCurrent", new Action<double>(smd.HoldCurrent));                                                 // HoldCurrent(double percentage)
            engine.SetValue("HoldCurrent", new Func<double[]>(smd.HoldCurrent));                                                  // HoldCurrent()
            engine.SetValue("PowerdownDelay", new Action<double>(smd.PowerdownDelay));                                             // PowerdownDelay(double seconds)
            engine.SetValue("PowerdownDelay", new Func<double[]>(smd.PowerdownDelay));                                              // PowerdownDelay()
            engine.SetValue("CurrentReductionDelay", new Action<double>(smd.CurrentReductionDelay));                                     // CurrentReductionDelay(double seconds)
            engine.SetValue("CurrentReductionDelay", new Func<double[]>(smd.CurrentReductionDelay));                                      // CurrentReductionDelay()

            engine.SetValue("Freewheel", new Action<int>(smd.Freewheel));                                                      // Freewheel(int mode)
            engine.SetValue("Freewheel", new Func<int[]>(smd.Freewheel));                                                       // Freewheel()

            engine.SetValue("Resolution", new Action<int>(smd.Resolution));                                                    // Resolution(int microsteps)
            engine.SetValue("Resolution", new Func<int[]>(smd.Resolution));                                                     // Resolution()

            engine.SetValue("LimitsEnable", new Action<bool>(smd.LimitsEnable));                                                 // LimitsEnable(bool enable)
            engine.SetValue("LimitsEnable", new Func<bool[]>(smd.LimitsEnable));                                                  // LimitsEnable()
            engine.SetValue("LimitPositiveEnable", new Action<bool>(smd.LimitPositiveEnable));                                             // LimitPositiveEnable(bool enable)
            engine.SetValue("LimitPositiveEnable", new Func<bool[]>(smd.LimitPositiveEnable));                                              // LimitPositiveEnable()
            engine.SetValue("LimitNegativeEnable", new Action<bool>(smd.LimitNegativeEnable));                                             // LimitNegativeEnable(bool enable)
            engine.SetValue("LimitNegativeEnable", new Func<bool[]>(smd.LimitNegativeEnable));                                              // LimitNegativeEnable()
            engine.SetValue("LimitPositivePolarity", new Action<bool>(smd.LimitPositivePolarity));                                            // LimitPositivePolarity(bool polarity)
            engine.SetValue("LimitPositivePolarity", new Func<bool[]>(smd.LimitPositivePolarity));                                             // LimitPositivePolarity()
            engine.SetValue("LimitNegativePolarity", new Action<bool>(smd.LimitNegativePolarity));                                            // LimitNegativePolarity(bool polarity)
            engine.SetValue("LimitNegativePolarity", new Func<bool[]>(smd.LimitNegativePolarity));                                             // LimitNegativePolarity()
            engine.SetValue("LimitsPolarity", new Action<bool>(smd.LimitsPolarity));                                                 // LimitsPolarity(bool polarity)
            engine.SetValue("LimitsStopMode", new Action<bool>(smd.LimitsStopMode));                                                 // LimitsStopMode(bool stopMode)
            engine.SetValue("LimitsStopMode", new Func<bool[]>(smd.LimitsStopMode));                                                  // LimitsStopMode()

            engine.SetValue("Acceleration", new Action<double>(smd.Acceleration));                                               // Acceleration(double acceleration)
            engine.SetValue("Acceleration", new Func<double[]>(smd.Acceleration));                                                // Acceleration()
            engine.SetValue("Deceleration", new Action<double>(smd.Deceleration));                                               // Deceleration(double deceleration)

            engine.SetValue("StartFrequency", new Action<double>(smd.StartFrequency));                                               // StartFrequency(double frequency)
            engine.SetValue("StartFrequency", new Func<double[]>(smd.StartFrequency));                                                // StartFrequency()
            engine.SetValue("StopFrequency", new Action<double>(smd.StopFrequency));                                                // StopFrequency(double frequency)
            engine.SetValue("StopFrequency", new Func<double[]>(smd.StopFrequency));                                                 // StopFrequency()
            engine.SetValue("StepFrequency", new Action<double>(smd.StepFrequency));                                                // StepFrequency(double frequency)
            engine.SetValue("StepFrequency", new Func<double[]>(smd.StepFrequency));                                                 // StepFrequency()
            engine.SetValue("ActualStepFrequency", new Func<double[]>(smd.ActualStepFrequency));                                                 // ActualStepFrequency()
            engine.SetValue("ActualPosition", new Action<int>(smd.ActualPosition));                                                // ActualPosition(int steps)
            engine.SetValue("ActualPosition", new Func<double[]>(smd.ActualPosition));                                                 // ActualPosition()
            engine.SetValue("RelativePosition", new Action<int>(smd.RelativePosition));                                              // RelativePosition(int steps)
            engine.SetValue("RelativePosition", new Func<double[]>(smd.RelativePosition));                                               // RelativePosition()
            engine.SetValue("ZerowaitTime", new Action<double>(smd.ZerowaitTime));                                                   // ZerowaitTime(double seconds)
            engine.SetValue("ZerowaitTime", new Func<double[]>(smd.ZerowaitTime));                                                    // ZerowaitTime()
            engine.SetValue("MicrostepTransition", new Action<double>(smd.MicrostepTransition));                                             // MicrostepTransition(double freqency)
            engine.SetValue("MicrostepTransition", new Func<double[]>(smd.MicrostepTransition));                                              // MicrostepTransition()
            engine.SetValue("StepEdge", new Action<bool>(smd.StepEdge));                                                         // StepEdge(bool edge)
            engine.SetValue("StepEdge", new Func<bool[]>(smd.StepEdge));                                                          // StepEdge()

            engine.SetValue("StepInterpolation", new Action<bool>(smd.StepInterpolation));                                               // StepInterpolation(bool enable)
            engine.SetValue("StepInterpolation", new Func<bool[]>(smd.StepInterpolation));                                                // StepInterpolation()

            engine.SetValue("BakeTemperature", new Action<int>(smd.BakeTemperature));                                               // BakeTemperature(int temperature)
            engine.SetValue("BakeTemperature", new Func<int[]>(smd.BakeTemperature));                                                // BakeTemperature()
            engine.SetValue("BoostEnable", new Action<bool>(smd.BoostEnable));                                                   // BoostEnable(bool enable)
            engine.SetValue("BoostEnable", new Func<bool[]>(smd.BoostEnable));                                                    // BoostEnable()

            engine.SetValue("RSMode", new Action<int>(smd.RSMode));                                                            // RSMode(int mode)
            engine.SetValue("RSMode", new Func<string[]>(smd.RSMode));                                                             // RSMode()
            engine.SetValue("USBCom", new Action<int>(smd.USBCom));                                                            // USBCom(int)
            engine.SetValue("USBCom", new Func<string[]>(smd.USBCom));                                                             // USBCom()
            engine.SetValue("SerCom", new Action<int>(smd.SerCom));                                                            // SerCom(int)
            engine.SetValue("SerCom", new Func<string[]>(smd.SerCom));                                                             // SerCom()
            engine.SetValue("EthCom", new Action<int>(smd.EthCom));                                                            // EthCom(int)
            engine.SetValue("EthCom", new Func<string[]>(smd.EthCom));                                                             // EthCom()

            engine.SetValue("SlaveAddress", new Action<byte>(smd.SlaveAddress));                                                    // SlaveAddress(byte address)
            engine.SetValue("SlaveAddress", new Func<byte[]>(smd.SlaveAddress));                                                     // SlaveAddress()
            engine.SetValue("BaudRate", new Action<int>(smd.BaudRate));                                                        // BaudRate(int baudrate)
            engine.SetValue("BaudRate", new Func<int[]>(smd.BaudRate));                                                         // BaudRate()

            engine.SetValue("Link", new Func<bool[]>(smd.Link));                                                              // Link()
            engine.SetValue("DHCP", new Action<bool>(smd.DHCP));                                                             // DHCP(bool onOff)
            engine.SetValue("DHCP", new Func<bool[]>(smd.DHCP));                                                              // DHCP()
            engine.SetValue("IP", new Action<string>(smd.IP));                                                                // IP(string ip)
            engine.SetValue("IP", new Func<string[]>(smd.IP));                                                                 // IP()
            engine.SetValue("Netmask", new Action<string>(smd.Netmask));                                                           // Netmask(string mask)
            engine.SetValue("Netmask", new Func<string[]>(smd.Netmask));                                                            // Netmask()
            engine.SetValue("Gateway", new Action<string>(smd.Gateway));                                                           // Gateway(string gateway)
            engine.SetValue("Gateway", new Func<string[]>(smd.Gateway));                                                            // Gateway()
            engine.SetValue("MAC", new Func<string[]>(smd.MAC));                                                              // MAC()

            // A setter and its getter above share one global name, so the later SetValue replaced the earlier one.
            // Such a global becomes smd's own method bound to smd: Jint picks the overload by the arguments, as for smd.X(…).
            var api = engine.GetValue("smd");
            // Picks ScriptingApi method names that have several public overloads, one of them with
            // no parameters. Mode(int) and Mode() are one such pair.
            foreach (var name in typeof(ScriptingApi).GetMethods().GroupBy(m => m.Name).Where(g => g.Count() > 1 && g.Any(m => m.GetParameters().Length == 0)).Select(g => g.Key))
            {
                // Names not registered as globals above are skipped, so the loop adds no new
                // globals.
                if (!engine.Global.HasProperty(name))
                    continue;
                var method = engine.GetValue(api, name);
                // Calls Function.prototype.bind with smd as this. For example, Mode(3) then
                // resolves to Mode(int) and Mode() to the getter, exactly as smd.Mode(3) and
                // smd.Mode() would.
                engine.SetValue(name, engine.GetValue(method, "bind").Invoke(method, new[] { api }));
            }
        }

        /// <summary>
        /// Ignored unless the worker is parked at a breakpoint. A Paused script cannot be stepped.
        /// </summary>
        public void StepInto()
        {
            if (State == EngineState.BreakpointHit)
                DebuggingActionState = DebuggingAction.Step_Into;
        }
        public void StepOver()
        {
            if (State == EngineState.BreakpointHit)
                DebuggingActionState = DebuggingAction.Step_Over;
        }
        public void StepOut()
        {
            if (State == EngineState.BreakpointHit)
                DebuggingActionState = DebuggingAction.Step_Out;
        }

        /// <summary>
        /// Accepted in the Paused and BreakpointHit states. The highlight is cleared at once on the
        /// calling thread, before the worker moves on.
        /// </summary>
        public void Continue()
        {
            //if execution is currently paused or stopped at a breakpoint this enables to resume execution
            var state = State;
            if (state == EngineState.Paused || state == EngineState.BreakpointHit)
            {
                DebuggingActionState = DebuggingAction.Continue;
                if (codeeditor != null)
                {
                    codeeditor.LineHighlightExecutionPausedLine.Clear();
                }
            }

        }

        /// <summary>
        /// Logs a new event. This event object is passed to the handlers of <see cref="NewLogEntry" />
        /// </summary>
        /// <param name="entry"></param>
        private void Log(EventLogEntry entry)
        {
            // Handlers run synchronously on the thread that logged.
            NewLogEntry?.Invoke(this, new EventLogEntryEventArgs(entry));
        }

        /// <summary>
        /// Converts the editor's breakpoint into Jint's line-and-column form and adds it only if
        /// the engine's list does not already contain it.
        /// </summary>
        public void AddBreakpoint(CodeTextboxHost.BreakPoint bp)
        {
            var bpobj = new BreakPoint(bp.outputLine, bp.columnStart);
            if (!engine.BreakPoints.Contains(bpobj))
            {
                engine.BreakPoints.Add(bpobj);
            }
        }

        /// <summary>
        /// Removes every engine breakpoint on that line, whatever its column.
        /// </summary>
        public void RemoveBreakpoint(CodeTextboxHost.BreakPoint bp)
        {
            engine.BreakPoints.RemoveAll(x => x.Line == bp.outputLine);
        }

        /// <summary>
        /// Duplicates are skipped through AddBreakpoint.
        /// </summary>
        public void AddBreakpoints(List<CodeTextboxHost.BreakPoint> breakpoints)
        {
            foreach (var bp in breakpoints)
            {
                AddBreakpoint(bp);
            }

        }

        /// <summary>
        /// Execute calls this before copying the editor's current breakpoints in.
        /// </summary>
        public void ClearBreakpoints()
        {
            engine.BreakPoints.Clear();
        }

        #region EngineFunctions        

       
        /// <summary>
        /// Delay execution a number of milliseconds,
        /// while monitoring for external calls to
        /// pause or stop execution
        /// </summary>
        /// <param name="ms"></param>
        /// <seealso cref="ScriptingApi.Delayms(int)"/>
        public void Delay(long ms)
        {
            // A fresh stopwatch each call. DelayLoop reads the field rather than taking it as a
            // parameter.
            stopwatch = new Stopwatch();
            stopwatch.Start();
            // Elapsed milliseconds so far. It starts at 0 and is carried through DelayLoop's
            // restarts.
            long msStart = 0;

            // If a stop is already pending, this returns at once without throwing. HandleStop at
            // the next statement then ends the script.
            if (State != EngineState.StopPending)
            {
                stopwatch.Restart();
                DelayLoop(msStart, ms);

            }
        }

        /// <summary>
        /// Example: with msTarget 100, the loop polls about every millisecond until more than 100
        /// ms have elapsed. If a pause arrives at 40 ms, the stopwatch stops and HandlePause
        /// blocks. On resume, the stopwatch restarts and the recursive call carries on from 40, so
        /// paused time is not counted. A stop throws from HandleStop instead. With msTarget 0, the
        /// loop runs once.
        /// </summary>
        private void DelayLoop(long msStart, long msTarget)
        {
            
                while ((msStart <= msTarget) && ((State != ScriptingEngineService.EngineState.PausePending)
                    && (State != ScriptingEngineService.EngineState.StopPending)))
                {
                    msStart = stopwatch.ElapsedMilliseconds;
                    System.Threading.Thread.Sleep(1);
                }
                // Stopped before the pause check, so time spent paused does not count toward the
                // delay.
                stopwatch.Stop();
                HandlePause();
                HandleStop();
                // True only when the loop ended early because of a pause request. A normal finish
                // leaves msStart above msTarget.
                if (msStart < msTarget)
                {
                    stopwatch.Start();
                    // Each pause during one delay adds one level of recursion.
                    DelayLoop(msStart, msTarget);
                }
            
        }

        /// <summary>
        /// Requests a pending stop of the script
        /// </summary>
        public void StopEngine(ScriptingViewModel _viewmodel)
		{
            //state can either be running,paused,waitingatbreakpoint or haltedonerror. In each case we want to be able to fully stop the execution
            if (State != EngineState.Idle)
			{
                // A halted run's action has already finished, so nothing would consume
                // StopPending. The state goes straight to Idle. From other states, the worker
                // throws at its next statement, delay tick or breakpoint wait.
                if (State == EngineState.HaltedOnError)
                    State = EngineState.Idle;
                else
                    State = EngineState.StopPending;
            }

            // Clear highlighted code
            if (_viewmodel.codeEditor.Text != null)
            {
                // Only Text is checked; codeEditor itself is assumed present on the view model.
                _viewmodel.codeEditor.LineHighlightExecutionPausedLine.Clear();
            }

            //executes when EmergencyStop is pressed
            foreach (var item in _devices)
            {
                // Runs even when no script is executing, so this also quick-stops every connected
                // SMD3 and SMD4.
                if (item.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    // Queued on each device's own service, so the QuickStop does not run on this
                    // thread.
                    item.smdService.Enqueue(() => item.Device.smd4Controller.QuickStop());
                    item.StepsButtonTimer.Start(); //this makes sure the steps flag is updated
                }
                else if(item.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    item.smdService.Enqueue(() => item.Device.smdController.QuickStop());
                    item.StepsButtonTimer.Start(); //this makes sure the steps flag is updated
                }

            }

        }
        #endregion

        /// <summary>
        /// Only Worker consumes this queue, so queued script runs never overlap.
        /// </summary>
        readonly BlockingCollection<Action> _actionQueue = new BlockingCollection<Action>();

        /// <summary>
        /// Runs each queued action in turn and ends when Dispose completes the queue.
        /// </summary>
        void Worker()
        {
            foreach (var item in _actionQueue.GetConsumingEnumerable())
            {
                try
                {
                    // Execute's action wraps its whole body in try with a final catch-all, so only
                    // an exception thrown from inside one of its catch blocks reaches the catch
                    // below.
                    item();
                }
                catch (Exception ex)
                {
                    // Debug.WriteLine is compiled only into DEBUG builds, so in other builds the
                    // failure leaves no trace.
                    System.Diagnostics.Debug.WriteLine("Scripting Worker thread crashed: " + ex);
                    Action dummy;
                    // Drops every action still queued, so scripts queued behind the failed one
                    // never run. State is not reset here.
                    while(_actionQueue.TryTake(out dummy))
                    {
                    }
                }


            }
        }
    }
}
