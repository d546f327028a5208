/*
 * Holds the catalogue of script commands that a script-building screen offers, and the state that
 * screen needs while a script is being built. The constructor creates an observable list of
 * SMD3Code entries and wraps it in a collection view that filters by title and groups by each
 * entry's Group. It then creates the command objects, each handed this view model, and finally
 * fills the list. Setting Filter title-cases the text and refreshes the view, which re-runs
 * CommandFilter on every entry. InIF and InLoop count open if and loop blocks and report
 * InIfStatement and InLoopStatement, which are derived from them.
 */
using Valberio.Lansatix.Core.Data;
using Valberio.Lansatix.Core.Commands.Scripts.BuildAScript;
using CommunityToolkit.Mvvm.Input;
using Valberio.Equipment.SMD4Api;
using SMD3API;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Valberio.Lansatix.Core.ViewModels
{
    /// <summary>
    /// View model behind the script builder; the command objects created in the constructor receive
    /// this instance, and it keeps a reference to the owning ScriptingViewModel.
    /// </summary>
    public class BuildaScriptViewModel : ViewModelBase
    {
        /// <summary>
        /// Public WPF control reference; nothing in this class assigns it, so it stays null until
        /// it is set from outside.
        /// </summary>
        public ComboBox combobox;
        /// <summary>
        /// Backing field for InIF; written only through the property so that change notifications
        /// fire.
        /// </summary>
        private int inIf;
        /// <summary>
        /// Backing field for InLoop; written only through the property so that change notifications
        /// fire.
        /// </summary>
        private int inLoop;
        public ScriptingViewModel scriptingViewModel;
        /// <summary>
        /// Default collection view over smd3Commands, configured in the constructor with the title
        /// filter, grouping and the current-item handler.
        /// </summary>
        public ICollectionView smd3ViewCommands;
        private string filter = "";
        /// <summary>
        /// Public WPF control reference; nothing in this class assigns it, so it stays null until
        /// it is set from outside.
        /// </summary>
        public TextBox textbox;

        /// <summary>
        /// Order matters here: the list must exist before GetDefaultView wraps it, and the view
        /// must have its filter and grouping before SetUp adds entries. The command objects are
        /// built before scriptingViewModel is assigned, so that field is still null while their
        /// constructors run.
        /// </summary>
        public BuildaScriptViewModel(ScriptingViewModel scriptingViewModel)
        {
            smd3Commands = new ObservableCollection<SMD3Code>();
            // GetDefaultView returns the shared default view for this collection, so any control
            // bound directly to smd3Commands sees the same filter, grouping and current item.
            smd3ViewCommands = CollectionViewSource.GetDefaultView(smd3Commands);
            smd3ViewCommands.Filter = CommandFilter;
            // Entries are grouped by their Group property value. With no sort description, groups
            // appear in order of first occurrence and entries keep list order within a group.
            PropertyGroupDescription groupDescription = new PropertyGroupDescription("Group");
            smd3ViewCommands.GroupDescriptions.Add(groupDescription);
            // Each change of the current item is redirected to the first entry in the view, so
            // selection or a refresh leaves the first visible entry as current.
            smd3ViewCommands.CurrentChanged += Smd3ViewCommands_CurrentChanged;

            AddToScriptIfCommand = new AddToScriptIfCommand(this);
            UndoCommand = new UndoCommand(this);
            AddToScriptCommand = new AddToScriptCommand(this);
            AddToScriptTextCommand = new AddToScriptTextCommand(this);
            AddToScriptComboCommand = new AddToScriptComboCommand(this);
            EndIfCommand = new EndIfCommand(this);
            EndLoopCommand = new EndLoopCommand(this);

            this.scriptingViewModel = scriptingViewModel;

            // Runs last so every entry added passes through the filter and grouping already set on
            // the view.
            SetUp();
        }


        /// <summary>
        /// smd3ViewCommands was built over the instance created in the constructor, so assigning a
        /// new collection here leaves the view showing the old one.
        /// </summary>
        public ObservableCollection<SMD3Code> smd3Commands { get; set; }

        /// <summary>
        /// The command properties are get-only and are each assigned once in the constructor with
        /// this view model as their argument.
        /// </summary>
        public ICommand AddToScriptCommand { get; }
        public ICommand AddToScriptTextCommand { get; }
        public ICommand AddToScriptComboCommand { get; }
        public ICommand AddToScriptIfCommand { get; }
        public ICommand UndoCommand { get; }
        public ICommand EndIfCommand { get; }
        public ICommand EndLoopCommand { get; }

        /// <summary>
        /// Raises change notification for InIfStatement as well, because that value is derived from
        /// this count. For example, going from 1 to 0 flips InIfStatement to false. Values are not
        /// checked, and any value of 0 or below reads as not inside an if.
        /// </summary>
        public int InIF
        {
            get { return inIf; }
            set
            {
                inIf = value;
                OnPropertyChanged("InIF");
                OnPropertyChanged("InIfStatement");
            }
        }//Count of unfinished if statements 

        /// <summary>
        /// Raises change notification for InLoopStatement as well, because that value is derived
        /// from this count. For example, going from 1 to 0 flips InLoopStatement to false. Values
        /// are not checked, and any value of 0 or below reads as not inside a loop.
        /// </summary>
        public int InLoop
        {
            get { return inLoop; }
            set
            {
                inLoop = value;
                OnPropertyChanged("InLoop");
                OnPropertyChanged("InLoopStatement");
            }
        }//Count of unfinished loop statements 

        public bool InIfStatement => InIF > 0;
        public bool InLoopStatement => InLoop > 0;

        /// <summary>
        /// The stored value is title-cased with the current culture, so setting "stop motor" stores
        /// "Stop Motor". Matching in CommandFilter ignores case anyway, so title-casing changes
        /// what Filter reports, not which entries match. ToTitleCase throws ArgumentNullException
        /// on a null value.
        /// </summary>
        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                var cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
                var textInfo = cultureInfo.TextInfo;

                filter = textInfo.ToTitleCase(value);
                OnPropertyChanged(nameof(Filter));
                // The view does not re-evaluate its Filter predicate by itself when this property
                // changes, so it is refreshed here to re-run CommandFilter over every entry.
                smd3ViewCommands.Refresh();
            }
        }


        /// <summary>
        /// Calling MoveCurrentToFirst from inside CurrentChanged pins the current item to the top.
        /// After a refresh, the current item is the first matching entry in group order.
        /// </summary>
        private void Smd3ViewCommands_CurrentChanged(object sender, EventArgs e)
        {
            smd3ViewCommands.MoveCurrentToFirst();
        }

        /// <summary>
        /// Substring match at any position, ignoring case. For example, the filter "Stop" keeps
        /// every entry whose Title contains "stop" anywhere, such as "Quick Stop - " and "Stop
        /// Frequency - ". Each item must be an SMD3Code with a non-null Title; otherwise the cast
        /// yields null and the call throws.
        /// </summary>
        private bool CommandFilter(object item)
        {
            return (item as SMD3Code).Title.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Fills the catalogue in a fixed order, and that order is the order entries show within
        /// each group of the view. Each entry's type argument selects the value type offered for
        /// it. Entries with the same title but different types, such as the two Operation Mode
        /// entries, are separate items.
        /// </summary>
        private void SetUp()
        {
            //Select Motor
            smd3Commands.Add(new SMD3CodeLine<SMD3API.Mode>("Select Motor - ", 2, "Select device to be used", "General")
            { TextBoxText = "Motor Name" });

            //Operation Mode
            smd3Commands.Add(new SMD3CodeLine<SMD3API.Mode>("Operation Mode - ", 1, "Change mode of the selected SMD3 motor", "General")
            { TextBoxText = "Mode SMD3", Key = 0 });
            // Both imported namespaces define a type named Mode, so each one is fully qualified.
            // This SMD4 entry shares its title with the SMD3 entry above it, so the filter
            // "Operation" shows both.
            smd3Commands.Add(new SMD3CodeLine<Valberio.Equipment.SMD4Api.Mode>("Operation Mode - ", 1, "Change mode of the selected SMD4 motor", "General")
            { TextBoxText = "Mode SMD4", Key = 0 });

            //Joystick Mode
            smd3Commands.Add(new SMD3CodeLine<Jsmode>("Joystick Mode - ", 1, "Change joystick operation mode", "General")
            { TextBoxText = "Joy Mode", Key = 1 });

            //MakeJoystickAuto
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Auto Joystick - ", 1, "Automatic switch to joystick mode", "General")
            { TextBoxText = "Auto", Key = 2 });

            //SetExternalMode
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("External Mode - ", 1, "Require external signal to enable driver", "General")
            { TextBoxText = "External", Key = 2 });

            //RunCurrent
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Run Current - ", 2, "Change run current of selected motor", "Motor")
            { TextBoxText = "Current", Unit = "A" });

            //HoldCurrent
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Hold Current - ", 2, "Change hold current of selected motor", "Motor")
            { TextBoxText = "Current", Unit = "A" });

            //AccelerationCurrent
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Acceleration Current - ", 2, "Change acceleration current of selected motor", "Motor")
            { TextBoxText = "Current", Unit = "A" });

            //CurrentReductionDelay
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Current Reduction Delay - ", 2, "Change current reduction delay of selected motor", "Motor")
            { TextBoxText = "Delay", Unit = "ms" });

            //PowerDownDelay
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Power Down Delay - ", 2, "Change power down delay of selected motor", "Motor")
            { TextBoxText = "Delay", Unit = "ms" });

            //Freewheel
            smd3Commands.Add(new SMD3CodeLine<SMD3API.Freewheel>("Freewheel - ", 1, "Change freewheel mode of selected motor", "Motor")
            { TextBoxText = "Freewheel Mode", Key = 3 });

            //Tsel
            smd3Commands.Add(new SMD3CodeLine<Tsel>("Temperature Sensor - ", 1, "Change temperature sensor of selected motor", "Motor")
            { TextBoxText = "Temperature Sensor", Key = 4 });

            //StartFrq
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Start Frequency - ", 2, "Change start frequency of selected motor", "Profile")
            { TextBoxText = "Start Frequency", Unit = "Hz" });

            //Acceleration
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Acceleration - ", 2, "Change acceleration speed of selected motor", "Profile")
            { TextBoxText = "Acceleration", Unit = "Hz/s" });

            //OperationFrq
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Step Frequency - ", 2, "Change step frequency of selected motor", "Profile")
            { TextBoxText = "Step Frequency", Unit = "Hz" });

            //Deceleration
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Deceleration - ", 2, "Change deceleration speed of selected motor", "Profile")
            { TextBoxText = "Acceleration", Unit = "Hz/s" });

            //EndFrq
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Stop Frequency - ", 2, "Change stop frequency of selected motor", "Profile")
            { TextBoxText = "Stop Frequency", Unit = "Hz" });

            //WaitTime
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Wait Time - ", 2, "Change wait time of selected motor", "Profile")
            { TextBoxText = "Wait time", Unit = "ms" });

            //TSStep
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Full Step Transition - ", 2, "Change acceleration frequency of selected motor", "Profile")
            { TextBoxText = "Full Step Transition", Unit = "Hz" });

            //Resolution
            smd3Commands.Add(new SMD3CodeLine<Res>("Micro-step Resolution - ", 1, "Change acceleration frequency of selected motor", "Profile")
            { TextBoxText = "Micro-step Resolution", Key = 5 });

            //GlobalLimits
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Global Limits - ", 1, "Set global limits of selected motor", "Limits")
            { TextBoxText = "Limits Enabled" });

            //LimitNegPolarity
            smd3Commands.Add(new SMD3CodeLine<Polarity>("Limit Negative Polarity - ", 1, "Set negative polarity of selected motor", "Limits")
            { TextBoxText = "Polarity", Key = 6 });

            //LimitPosPolarity
            smd3Commands.Add(new SMD3CodeLine<Polarity>("Limit Positive Polarity - ", 1, "Set positive polarity of selected motor", "Limits")
            { TextBoxText = "Polarity", Key = 6 });

            //LimitNegEnabled
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Limit Negative Enabled - ", 1, "Enable negative limit of selected motor", "Limits")
            { TextBoxText = "Enabled", Key = 2 });

            //LimitPosEnabled
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Limit Positive Enabled - ", 1, "Enable positive limit of selected motor", "Limits")
            { TextBoxText = "Enabled", Key = 2 });

            //LimitsStopMode
            smd3Commands.Add(new SMD3CodeLine<StopMode>("Limits Stop Mode - ", 1, "Change stop mode of selected motor", "Limits")
            { TextBoxText = "Mode", Key = 7 });

            //Temperature
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Temperature - ", 2, "Set baking temperature of selected motor", "Bake")
            { TextBoxText = "Temperature" });

            //StepEdge
            smd3Commands.Add(new SMD3CodeLine<Edge>("Step Edge - ", 1, "Set edges that cause a step of selected motor", "Step Edge")
            { TextBoxText = "Edge", Key = 8 });

            //Interpolation
            smd3Commands.Add(new SMD3CodeLine<Interp>("Interpolation - ", 1, "Set interpolation of selected motor", "Step Edge")
            { TextBoxText = "Interpolation", Key = 9 });

            //Boost
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Boost Enable - ", 1, "Enable boosting from 48V to 67V", "Boost")
            { TextBoxText = "Enabled", Key = 10 });

            //RsMode
            smd3Commands.Add(new SMD3CodeLine<SerialMode>("RS Mode - ", 1, "Set the serial protocol mode", "Communication")
            { TextBoxText = "Mode", Key = 11 });

            //Com1Mode
            smd3Commands.Add(new SMD3CodeLine<ComsProtocol>("USB Mode - ", 1, "Set the USB protocol mode", "Communication")
            { TextBoxText = "Mode", Key = 11 });

            //Com2Mode
            smd3Commands.Add(new SMD3CodeLine<ComsProtocol>("Serial Mode - ", 1, "Set the Sserial protocol mode", "Communication")
            { TextBoxText = "Mode", Key = 11 });

            //Com3Mode
            smd3Commands.Add(new SMD3CodeLine<ComsProtocol>("Ethernet Mode - ", 1, "Set the ethernet protocol mode", "Communication")
            { TextBoxText = "Mode", Key = 11 });

            //RsSlaveMode
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Slave Address - ", 2, "Set the serial slave address", "Communication")
            { TextBoxText = "Address" });

            //RsBaudRate
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Baud Rate - ", 2, "Set the serial baud rate", "Communication")
            { TextBoxText = "Baud Rate" });

            //DHCPEnable
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("DHCP Enable - ", 1, "Enable DHCP", "Communication")
            { TextBoxText = "Enabled", Key = 10 });

            //IPAddress
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("IP Address - ", 2, "Set the IP Address", "Communication")
            { TextBoxText = "IP" });

            //NetMask
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Subnet Mask - ", 2, "Set the Subnet Mask", "Communication")
            { TextBoxText = "Netmask" });

            //Gateway
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Gateway - ", 2, "Set the Gateway", "Communication")
            { TextBoxText = "Gateway" });

            //0 - Stop motor
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Stop Motor - ", 0, "Decelerates to a stop the selected motor", "Commands"));

            //sleep
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Delay - ", 2, "Delays next instruction by X amount of seconds", "Commands")
            { TextBoxText = "Seconds", Unit = "s" });

            //0
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Quick Stop - ", 0, "Stops selected motor in 1 second", "Commands"));

            //0
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Move Clockwise - ", 0, "Moves selected motor clockwise", "Commands"));

            //0
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Move Counter Clockwise - ", 0, "Moves selected motor counter clockwise", "Commands"));

            //2
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Move Absolute - ", 2, "Moves selected motor to x position", "Commands")
            { TextBoxText = "Move", Unit = "Steps" });

            //2
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Move Relative - ", 2, "Decelerates to a stop the selected motor", "Commands")
            { TextBoxText = "Move", Unit = "Steps" });

            //2
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Start Home - ", 2, "Start the home procedure", "Commands")
            { TextBoxText = "Direction", Unit = "" });

            //0
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Start Bake - ", 0, "Start the bake mode", "Commands"));

            //0
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Clear - ", 0, "Clear error flags", "Commands"));

            //0
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Emergency Stop - ", 0, "Stop and disable the motor immediately", "Commands"));

            //2
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Comment - ", 2, "Write comments in script", "Printing")
            { TextBoxText = "Comment" });

            //1
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.Instructions>("Log - ", 1, "Get values from smd device", "Printing")
            { TextBoxText = "Info" });

            //2
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("Log Custom Message - ", 2, "Log custom message", "Printing")
            { TextBoxText = "Info" });

            //3
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.Instructions>("If - ", 3, "Conditional Statment", "Logic")
            { TextBoxText = "Condition" });

            //ForLoop
            smd3Commands.Add(new SMD3CodeLine<SMD3Code.BoolValue>("ForLoop - ", 2, "Loop over a block of code", "Logic")
            { TextBoxText = "Times" });
        }
    }
}
