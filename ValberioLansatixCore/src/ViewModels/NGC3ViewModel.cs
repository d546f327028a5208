/*
 * Keeps an on-screen model of one NGC3 gauge controller current and sends remote-mode changes to
 * it. The constructor names the device and wires a one-second ConnectionTimer, and StartValues
 * registers the model with the parent DevicesViewModel and starts that timer. On each tick,
 * GetDeviceProperties fetches a status report from Device.ngc3controller and assigns it to
 * StatusReport, whose setter runs HandleStatusReport. HandleStatusReport turns the report's flags
 * and pressures into many bindable properties, and the tick then marks the device Ready or
 * Disconnected depending on whether that whole chain threw.
 */
using Valberio.Lansatix.Core.Commands;
using Valberio.Lansatix.Core.Commands.Devices.NGC3Commands;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using SMD3API;
using static SMD3API.NGC3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Valberio.Lansatix.Core.ViewModels
{
    /// <summary>
    /// ViewModel for an NGC3 gauge controller
    /// </summary>
    public class NGC3ViewModel : DeviceBaseClassViewModel
    {
        /// <summary>
        /// Holds the store passed to the constructor; it is a public field, so it raises no change
        /// notification.
        /// </summary>
        public IOwnedDevicesStore _ownedDevicesStore;

        /// <summary>
        /// Backing value for SelectedOption, which is stored and announced as is.
        /// </summary>
        private int _selectedOption;

        /// <summary>
        /// Both sizes come from the readonly fields below, so this model always reports 675 by 500.
        /// </summary>
        public override int ActualHeight => actualHeight;
        public override int ActualWidth => actualWidth;
        public override int SelectedOption
        {
            get => _selectedOption;
            set
            {
                _selectedOption = value;
                OnPropertyChanged(nameof(SelectedOption));
            }
        }
        readonly int actualHeight = 675;

        readonly int actualWidth = 500;
        /// <summary>
        /// The setter replaces the whole DeviceModel reference; DisplayName and Resource read
        /// through it, so they follow the new device but are not announced again.
        /// </summary>
        public override DeviceModel Device
        {
            get => gauge;
            set
            {
                gauge = value;
                OnPropertyChanged(nameof(Device));
            }
        }

        /// <summary>
        /// Has no field of its own: reads and writes go straight to Device.Name, so the name
        /// assigned here is the one the other NGC3 models compare against when naming.
        /// </summary>
        public override string DisplayName
        {
            get => Device.Name;
            set
            {
                Device.Name = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// Backing reference for Device; it is null until the constructor assigns the model.
        /// </summary>
        private DeviceModel gauge;

        private bool selected;
        private string tooltip;
        public override bool Selected
        {
            get => selected;
            set
            {
                selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        /// <summary>
        /// Passes straight through to Device.Resource, so the constructor's placeholder is written
        /// into the model itself.
        /// </summary>
        public override string Resource
        {
            get => Device.Resource;
            set
            {
                Device.Resource = value;
                OnPropertyChanged(nameof(Resource));
            }
        }
        /// <summary>
        /// Built as resource, serial and status joined by single spaces; it is rebuilt in the
        /// constructor and on every timer tick.
        /// </summary>
        public override string Tooltip
        {
            get => tooltip;
            set
            {
                tooltip = value;
                OnPropertyChanged(nameof(Tooltip));
            }
        }
        /// <summary>
        /// Starts grey; the timer tick writes this field directly and switches it to the green
        /// "#5cb85c" when a status report succeeds.
        /// </summary>
        private string deviceStateColor = "Gray";

        public override string DeviceStateColor
        {
            get => deviceStateColor;
            set
            {
                deviceStateColor = value;
                OnPropertyChanged(nameof(DeviceStateColor));
            }
        }

        /// <summary>
        /// Computed from Device.Status on every read and never stored, so a change to Device.Status
        /// shows only when someone raises PropertyChanged for it, as the timer tick does.
        /// </summary>
        public override string DeviceState
        {
            get
            {
                switch (Device.Status)
                {
                    case DeviceModel.State.Disconnected:
                        return "Disconnected";
                    case DeviceModel.State.Ready:
                        return "Ready";
                    case DeviceModel.State.Fault:
                        return "Fault";
                    // Any status not listed, including ones added to the enum later, is shown as
                    // "Ready".
                    default:
                        return "Ready";
                }
            }
        }

        /// <summary>
        /// Device is assigned first because the controller check, the naming loop and the tooltip
        /// below all read it.
        /// </summary>
        public NGC3ViewModel(DeviceModel model, DevicesViewModel devicesViewModel, IOwnedDevicesStore ownedDevicesStore, CandidatesViewModel.ControllerType controllerType)
        {
            DeviceType = controllerType;
            Device = model;

            System.IO.Path.GetRandomFileName();

            // Creates a controller only when the model has none, so a model that already has a
            // controller keeps it.
            if (Device.ngc3controller == null)
            {
                Device.ngc3controller = new NGC3();
            }

            smdService = new Services.SmdService();

            _ownedDevicesStore = ownedDevicesStore;

            this.devicesViewModel = devicesViewModel;

            // Each command gets this view model so it can reach the device and its state.
            OffCommand = new OffCommand(this);
            OnPointFiveCommand = new OnPointFiveCommand(this);
            BakeCommand = new BakeCommand(this);
            OnFiveCommand = new OnFiveCommand(this);

            //Name
            devicesViewModel.NameIndex = 0;
            // Picks the lowest free "NGC3_n" name among the NGC3s already registered. This model
            // is not in that list yet because StartValues adds it later.
            bool named = false;
            if (devicesViewModel.NGC3s.Count > 0)
            {
                // Runs at most once per existing NGC3 and stops early once a name is given. For
                // example, with NGC3_0 and NGC3_1 present, NameIndex rises to 2 and the loop ends
                // without naming, so the fallback below assigns NGC3_2. With only NGC3_1 present,
                // the first pass finds NGC3_0 free and uses it.
                for (int f = 0; f < devicesViewModel.NGC3s.Count && !named; f++)
                {
                    if (devicesViewModel.NGC3s.Any(d => d.Device.Name == "NGC3_" + devicesViewModel.NameIndex.ToString()))
                    {
                        devicesViewModel.NameIndex++;
                    }
                    else
                    {
                        // A device that already has a name keeps it; the loop then runs on without
                        // setting named.
                        if (Device.Name == null)
                        {
                            DisplayName = "NGC3_" + devicesViewModel.NameIndex.ToString();
                            named = true;
                        }
                    }
                }
                // Covers the case where every index checked in the loop was taken, so the name is
                // the next index after the last one found.
                if (Device.Name == null)
                {
                    DisplayName = "NGC3_" + devicesViewModel.NameIndex.ToString();
                }
            }
            else
            {
                // With no NGC3s registered, NameIndex is still 0, so an unnamed device becomes
                // NGC3_0.
                if (Device.Name == null)
                {
                    DisplayName = "NGC3_" + devicesViewModel.NameIndex.ToString();
                }
            }


            // A placeholder resource is written when the model has none.
            if (Resource == null) Resource = "ResourceName";

            // Uses Device.Metadata.Serial directly, so Metadata must be non-null here or the
            // constructor throws.
            Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status.ToString();


            // Only wires the handler and sets a one-second interval; polling starts when
            // StartValues calls ConnectionTimer.Start.
            ConnectionTimer.Tick += ConnectionTimerTick;

            ConnectionTimer.Interval = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Registers this model in both parent lists. This must follow construction, since the
        /// naming loop reads NGC3s without this entry.
        /// </summary>
        public override void StartValues()
        {
            devicesViewModel.StepMotors.Add(this);
            devicesViewModel.NGC3s.Add(this);
            // A connection string of "Test" skips the first hardware query and leaves isDummy
            // true, so the Remote setter keeps ignoring writes for this model.
            if (Device.ConnectionString != "Test")
            {
                GetDeviceProperties();
                // isDummy must be cleared before Remote is set, because the Remote setter does
                // nothing while isDummy is true.
                isDummy = false;
                Remote = true;
            }
            // The timer starts in both cases, so even a "Test" device is polled every second from
            // here on.
            ConnectionTimer.Start();
        }

        /// <summary>
        /// Returns true only if the report is fetched and HandleStatusReport runs to the end.
        /// Because the StatusReport setter runs HandleStatusReport inside this try, an exception
        /// there (such as First finding no ion gauge) also returns false.
        /// </summary>
        public override bool GetDeviceProperties()
        {
            // Re-announces the current name on every poll.
            DisplayName = Device.Name;

            try
            {
                // Assigning the property, not the field, is what runs HandleStatusReport before
                // the return.
                StatusReport = Device.ngc3controller.GetStatusReport(false);
                return true;
            }
            catch (Exception)
            {
                // Any exception type is absorbed here; the caller sees only false and treats the
                // device as disconnected.
                return false;
            }
            
        }

        /// <summary>
        /// Body of the ConnectionTimer function (for ease of editing while looking at code)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectionTimerTick(object sender, EventArgs e)
        {
            //Check if the device is connected
            if (GetDeviceProperties())
            {
                //Device is connected
                Device.Status = DeviceModel.State.Ready;
                // Writes the field directly, so no notification is sent here; the change is
                // announced once at the end of the tick along with the state text.
                deviceStateColor = "#5cb85c";
                Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status.ToString();

            }
            else
            {
                //Device is not connected
                Device.Status = DeviceModel.State.Disconnected;
                // Reverts to the same grey the field starts with.
                deviceStateColor = "Gray";

                Tooltip = Device.Resource + " " + Device.Metadata.Serial + " " + Device.Status.ToString();
            }

            // Both flags on the parent are raised on every tick, whatever the result of the query.
            devicesViewModel.DevicesNeedConnecting = true;
            devicesViewModel.DevicesNeedDisconnecting = true;
            // DeviceState has no setter and the colour was written to its field, so these three
            // raises are what refresh the view each second.
            OnPropertyChanged(nameof(Tooltip));
            OnPropertyChanged(nameof(DeviceState));
            OnPropertyChanged(nameof(DeviceStateColor));
        }

        /// <summary>
        /// Names the two ion gauge positions for IGSet.
        /// </summary>
        public enum IG
        {
            Gauge1,
            Gauge2
        }

        /// <summary>
        /// State of each ion gauge as worked out at the end of HandleStatusReport: the gauge not
        /// selected is Deselected, and the selected one is Error, InEmission or Off, checked in
        /// that order.
        /// </summary>
        public enum IgState
        {
            Deselected,
            SelectedAndInEmission,
            SelectedAndError,
            SelectedAndOff
        }

        /// <summary>
        /// Walks every gauge in the report and copies its pressure, errors and status flags into
        /// the bindable properties, then derives the per-gauge IgState values. It is reached only
        /// through the StatusReport setter, and an exception here goes back through that setter to
        /// the caller.
        /// </summary>
        private void HandleStatusReport()
        {

            // Local copy of the current report; the loop variable named gauge shadows the gauge
            // field for the rest of the loop.
            StatusReport statusReport = StatusReport;
            
            // Gauge statuses
            foreach (var gauge in statusReport.Gauges)
            {
                // Chooses which pressure property this gauge feeds. IonGauge2 feeds
                // IonGaugePressure only while the report selects ion gauge two; otherwise, and for
                // any other gauge, the setter is null and nothing is written. When gauge two is
                // selected both ion gauges write IonGaugePressure, so the value kept is from
                // whichever comes later in Gauges.
                Action<string> setPressure = gauge.Gauge switch
                {
                    Gauge.IonGauge =>
                        (string s) => IonGaugePressure = s,
                    Gauge.IonGauge2 when statusReport.Status.HasFlag(NGC3.States.IonGaugeTwoSelect) =>
                        (string s) => IonGaugePressure = s, 
                    Gauge.PiraniOne =>
                        (string s) => PiraniOnePressure = s,
                    Gauge.PiraniTwo =>
                        (string s) => PiraniTwoPressure = s, 
                    Gauge.WideRangeGauge =>
                        (string s) => ActiveGaugePressure = s,
                    _ => null
                };

                // An operating gauge is shown in scientific notation with two decimals, for
                // example 1.234e-7 becomes "1.23E-007"; a gauge not operating shows "Not
                // operating".
                setPressure?.Invoke(
                    gauge.Status.HasFlag(GaugeStatus.Operating)
                    ? gauge.Pressure.ToString("E2") : "Not operating"
                );

                // Temperature and bake values read only the report, not the gauge, so every pass
                // of the loop writes the same result.
                TemperatureError = statusReport.Error.HasFlag(Errors.OverTemperature);
                TemperatureErrorMessage = TemperatureError ? "Over temperature" : "Ok";

                // The bake temperature is shown with " °C" after the number, in the default
                // ToString format.
                BakeTemperature = statusReport.BakeTemperature.ToString()+" °C";

                // Only ion and Pirani gauges change state here; a combined gauge, and any other
                // type, leaves the error properties as they were.
                switch (gauge.Type)
                {
                    // Ion gauge
                    case GaugeType.IonGauge:

                        // The emission and interlock details below come only from the ion gauge
                        // the report marks as selected, so the gauge that is not selected never
                        // overwrites them.
                        if ((
                            statusReport.Status.HasFlag(NGC3.States.IonGaugeOneSelect) &&
                            gauge.Gauge == NGC3.Gauge.IonGauge
                            ) || (
                            statusReport.Status.HasFlag(NGC3.States.IonGaugeTwoSelect) &&
                            gauge.Gauge == NGC3.Gauge.IonGauge2
                            ))
                        {
                            IonGaugeInEmission = gauge.Status.HasFlag(GaugeStatus.Operating);
                            IonGaugeInEmissionMessage = IonGaugeInEmission ? "Running" : "Not running";

                            IonGaugeControllingBakeout = gauge.Status.HasFlag(GaugeStatus.ControllingBakeout);
                            IonGaugeControllingBakeoutMessage = IonGaugeControllingBakeout ? "Running" : "Not running";

                            IonGaugeInDegas = gauge.Status.HasFlag(GaugeStatus.Degassing);
                            IonGaugeInDegasMessage = IonGaugeInDegas ? "Running" : "Not running";

                            // True for any error bit, including the interlock and leads bits
                            // below, while EmissionError counts only the four emission-related
                            // bits.
                            IonGaugeError = (uint)gauge.Error != 0;
                            IonGaugeErrorMessage = IonGaugeError ? "See below" : "None";

                            // Collects the emission faults found in this gauge's error flags.
                            List<String> errorString = new();
                            if (gauge.Error.HasFlag(GaugeError.OpenCircuit)) errorString.Add("Filament open circuit");
                            if (gauge.Error.HasFlag(GaugeError.OverEmission)) errorString.Add("Over emission");
                            if (gauge.Error.HasFlag(GaugeError.OverPressure)) errorString.Add("Over pressure");
                            if (gauge.Error.HasFlag(GaugeError.UnderEmission)) errorString.Add("Under emission");

                            // The faults are joined by a comma with no space, for example
                            // OpenCircuit and OverPressure give "Filament open circuit,Over
                            // pressure". An empty list gives "", which clears EmissionError and
                            // shows "Ok".
                            EmissionErrorMessage = String.Join(",", errorString);
                            EmissionError = EmissionErrorMessage.Length > 0;
                            EmissionErrorMessage = EmissionErrorMessage.Length > 0 ? EmissionErrorMessage : "Ok";

                            FilamentLeadsError = gauge.Error.HasFlag(GaugeError.EmissionLeadsError);
                            FilamentLeadsErrorMessage = FilamentLeadsError ? "Error" : "Ok";

                            PiraniInterlock = gauge.Error.HasFlag(GaugeError.PiraniInterlock);
                            PiraniInterlockMessage = PiraniInterlock ? "Interlocked or awaiting autostart" : "Inactive";

                            ExternalInterlock = gauge.Error.HasFlag(GaugeError.ExternalInterlock);
                            ExternalInterlockMessage = ExternalInterlock ? "Activated" : "Inactive";

                        }

                        // Filament numbers are tracked for both ion gauges whether selected or
                        // not; any ion-type gauge other than IonGauge updates the second one.
                        if (gauge.Gauge == NGC3.Gauge.IonGauge)
                        {
                            Ig1FilamentNumber =
                                gauge.Status.HasFlag(GaugeStatus.SecondaryFilamentInUse)
                                ? "2" : "1";
                        }
                        else
                        {
                            Ig2FilamentNumber =
                                gauge.Status.HasFlag(GaugeStatus.SecondaryFilamentInUse)
                                ? "2" : "1";
                        }

                        break;
                    // Pirani
                    case GaugeType.PiraniGauge:

                        // Pirani gauges report only the open-circuit bit; each writes its own pair
                        // of properties.
                        if (gauge.Gauge == NGC3.Gauge.PiraniOne)
                        {
                            PiraniOneError = gauge.Error.HasFlag(GaugeError.OpenCircuit);
                            PiraniOneErrorMessage = PiraniOneError ? "Open circuit": "Ok";

                        }
                        if (gauge.Gauge == NGC3.Gauge.PiraniTwo)
                        {
                            PiraniTwoError = gauge.Error.HasFlag(GaugeError.OpenCircuit);
                            PiraniTwoErrorMessage = PiraniTwoError ? "Open circuit" : "Ok";
                        }
                        break;

                    // Combination gauge
                    case GaugeType.CombinedGauge:
                        // Combined gauges contribute only their pressure, through the mapping
                        // above.
                        break;

                }

                // While a selected ion gauge is operating, only that gauge stays controllable;
                // when it is idle, both are.
                if (statusReport.Status.HasFlag(NGC3.States.IonGaugeTwoSelect))
                {
                    // Looks at the whole report rather than the current gauge, so this gives the
                    // same answer on every pass of the loop.
                    if (statusReport.Gauges.Any(x => x.Gauge == Gauge.IonGauge2 && x.Status.HasFlag(GaugeStatus.Operating)))
                    {
                        Ig1CanControl = false;
                        Ig2CanControl = true;
                    }
                    else
                    {
                        Ig1CanControl = true;
                        Ig2CanControl = true;
                    }
                }
                else
                {
                    if (statusReport.Gauges.Any(x => x.Gauge == Gauge.IonGauge && x.Status.HasFlag(GaugeStatus.Operating)))
                    {
                        Ig1CanControl = true;
                        Ig2CanControl = false;
                    }
                    else
                    {
                        Ig1CanControl = true;
                        Ig2CanControl = true;
                    }

                }

                // True if any gauge, of any type, reports that it is controlling bakeout.
                BakeRunning = statusReport.Gauges.Any(x => x.Status.HasFlag(GaugeStatus.ControllingBakeout));
                // Maps the selection flag to 1 for ion gauge two and 0 for ion gauge one.
                SelectedIg = statusReport.Status.HasFlag(NGC3.States.IonGaugeTwoSelect) ? 1 : 0;

                // Each relay property mirrors its bit in the report's relay flags.
                RelayA = statusReport.Relays.HasFlag(Relays.A);
                RelayB = statusReport.Relays.HasFlag(Relays.B);
                RelayC = statusReport.Relays.HasFlag(Relays.C);
                RelayD = statusReport.Relays.HasFlag(Relays.D);

                if (SelectedIg == 0)
                {
                    // First throws if the report has no entry for the selected ion gauge; that
                    // exception ends the handler and makes GetDeviceProperties return false.
                    IonGaugeConnected = !statusReport.Gauges.First(x => x.Gauge == NGC3.Gauge.IonGauge).Status.HasFlag(GaugeStatus.NotConnected);
                }
                else
                {
                    IonGaugeConnected = !statusReport.Gauges.First(x => x.Gauge == NGC3.Gauge.IonGauge2).Status.HasFlag(GaugeStatus.NotConnected);
                }
            }
            // End of status report

            IonGaugeConnectedMessage = IonGaugeConnected ? "Ok" : "No";

            // Uses the values left by the last loop pass, or by an earlier report if Gauges was
            // empty. The error check comes before the emission check, so an ion gauge that is
            // emitting but has an emission fault shows SelectedAndError.
            if (SelectedIg == 0)
            {
                Ig2State = IgState.Deselected;

                if (EmissionError) Ig1State = IgState.SelectedAndError;
                else
                {
                    if (IonGaugeInEmission) Ig1State = IgState.SelectedAndInEmission;
                    else Ig1State = IgState.SelectedAndOff;
                }
            }
            else
            {
                // Mirror of the branch above with the roles of the two gauges swapped.
                Ig1State = IgState.Deselected;

                if (EmissionError) Ig2State = IgState.SelectedAndError;
                else
                {
                    if (IonGaugeInEmission) Ig2State = IgState.SelectedAndInEmission;
                    else Ig2State = IgState.SelectedAndOff;
                }
            }

        }

        /// <summary>
        /// Backing fields for the notifying properties below; each is written only through its
        /// property so that bindings are told of the change.
        /// </summary>
        private int _PreSelectedIg;
        private bool _Ig1CanControl;
        private bool _Ig2CanControl;
        private int _SelectedIg;
        private string _Ig1FilamentNumber;
        private string _Ig2FilamentNumber;
        private bool _IsConnected;
        private string _ConnectionStatus;
        private bool _RelayAOverride;
        private bool _RelayBOverride;
        private bool _RelayCOverride;
        private bool _RelayDOverride;
        private bool _RelayA;
        private bool _RelayB;
        private bool _RelayC;
        private bool _RelayD;
        private bool _BakeRunning;
        private string _BakeTemperature;
        private bool _EmissionError;
        private IgState _Ig1State;
        private IgState _Ig2State;
        private string _EmissionErrorMessage;
        private bool _FilamentLeadsError;
        private string _FilamentLeadsErrorMessage;
        private bool _PiraniInterlock;
        private string _PiraniInterlockMessage;
        private bool _ExternalInterlock;
        private string _ExternalInterlockMessage;
        private bool _TemperatureError;
        private string _TemperatureErrorMessage;
        private bool _PiraniOneError;
        private string _PiraniOneErrorMessage;
        private bool _PiraniTwoError;
        private string _PiraniTwoErrorMessage;
        private bool _IonGaugeInDegas;
        private string _IonGaugeInDegasMessage;
        private bool _IonGaugeControllingBakeout;
        private string _IonGaugeControllingBakeoutMessage;
        private bool _IonGaugeInEmission;
        private string _IonGaugeInEmissionMessage;
        private bool _IonGaugeConnected;
        private string _IonGaugeConnectedMessage;
        private bool _IonGaugeError;
        private string _IonGaugeErrorMessage;
        private string _IonGaugePressure;
        private string _PiraniOnePressure;
        private string _PiraniTwoPressure;
        private string _ActiveGaugePressure;

        /// <summary>
        /// Stores which ion gauge position is chosen and raises a change; HandleStatusReport does
        /// not set it.
        /// </summary>
        public IG IGSet
        {
            get => iGSet;
            set
            {
                iGSet = value;
                OnPropertyChanged(nameof(IGSet));
            }
        }
        private IG iGSet;

        /// <summary>
        /// Last report received, kept before HandleStatusReport runs so the handler and bindings
        /// read the same object.
        /// </summary>
        private SMD3API.NGC3.StatusReport statusReport;

        /// <summary>
        /// Setting this is the single entry point for a new report: the handler refreshes every
        /// derived property first, then StatusReport itself is announced.
        /// </summary>
        public SMD3API.NGC3.StatusReport StatusReport
        {
            get => statusReport;
            set
            {
                statusReport = value;
                HandleStatusReport();
                OnPropertyChanged(nameof(StatusReport));
            }
        }

        /// <summary>
        /// Stored and announced only; HandleStatusReport does not set it.
        /// </summary>
        public int PreSelectedIg
        {
            get => _PreSelectedIg;
            set
            {
                _PreSelectedIg = value;
                OnPropertyChanged(nameof(PreSelectedIg));

            }
        }
        public bool Ig1CanControl
        {
            get => _Ig1CanControl;
            set
            {
                _Ig1CanControl = value;
                OnPropertyChanged(nameof(Ig1CanControl));
            }
        }
        /// <summary>
        /// Plain auto-property: unlike the properties around it, changes raise no PropertyChanged.
        /// </summary>
        public bool CanControl { get; set; }
        public bool Ig2CanControl
        {
            get => _Ig2CanControl;
            set
            {
                _Ig2CanControl = value;
                OnPropertyChanged(nameof(Ig2CanControl));
            }
        }

        /// <summary>
        /// Written from the report's IonGaugeTwoSelect flag on each status report, so a value set
        /// from outside lasts only until the next poll.
        /// </summary>
        public int SelectedIg
        {
            get => _SelectedIg;
            set
            {
                _SelectedIg = value;
                OnPropertyChanged(nameof(SelectedIg));
            }
        }

        public string Ig1FilamentNumber
        {
            get => _Ig1FilamentNumber;
            set
            {
                _Ig1FilamentNumber = value;
                OnPropertyChanged(nameof(Ig1FilamentNumber));
            }
        }

        public string Ig2FilamentNumber
        {
            get => _Ig2FilamentNumber;
            set
            {
                _Ig2FilamentNumber = value;
                OnPropertyChanged(nameof(Ig2FilamentNumber));
            }
        }

        public bool IsConnected
        {
            get => _IsConnected;
            set
            {
                _IsConnected = value;
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        public string ConnectionStatus
        {
            get => _ConnectionStatus;
            set
            {
                _ConnectionStatus = value;
                OnPropertyChanged(nameof(ConnectionStatus));
            }
        }

        /// <summary>
        /// The four override flags are stored and announced only; HandleStatusReport does not set
        /// them.
        /// </summary>
        public bool RelayAOverride
        {
            get => _RelayAOverride;
            set
            {
                _RelayAOverride = value;
                OnPropertyChanged(nameof(RelayAOverride));
            }
        }

        public bool RelayBOverride
        {
            get => _RelayBOverride;
            set
            {
                _RelayBOverride = value;
                OnPropertyChanged(nameof(RelayBOverride));
            }
        }

        public bool RelayCOverride
        {
            get => _RelayCOverride;
            set
            {
                _RelayCOverride = value;
                OnPropertyChanged(nameof(RelayCOverride));
            }
        }

        public bool RelayDOverride
        {
            get => _RelayDOverride;
            set
            {
                _RelayDOverride = value;
                OnPropertyChanged(nameof(RelayDOverride));
            }
        }


        // Relays
        public bool RelayA
        {
            get => _RelayA;
            set
            {
                _RelayA = value;
                OnPropertyChanged(nameof(RelayA));
            }
        }

        public bool RelayB
        {
            get => _RelayB;
            set
            {
                _RelayB = value;
                OnPropertyChanged(nameof(RelayB));
            }
        }

        public bool RelayC
        {
            get => _RelayC;
            set
            {
                _RelayC = value;
                OnPropertyChanged(nameof(RelayC));
            }
        }

        public bool RelayD
        {
            get => _RelayD;
            set
            {
                _RelayD = value;
                OnPropertyChanged(nameof(RelayD));
            }
        }

        /// <summary>
        /// Both the stored value and the command sent to the controller depend on isDummy; a dummy
        /// model ignores the assignment completely, so the getter keeps its old value.
        /// </summary>
        public bool Remote
        {
            get => _Remote;
            set
            {
                if (!isDummy)
                {
                    _Remote = value;
                    // The SetRemote call is handed to smdService as a queued action, and _Remote
                    // is updated and announced right away, before the controller acts on it.
                    smdService.Enqueue(() => Device.ngc3controller.SetRemote(value));
                    OnPropertyChanged(nameof(Remote));
                }
            }
        }
        /// <summary>
        /// Starts true so that Remote writes are ignored until StartValues clears it for a
        /// non-"Test" connection.
        /// </summary>
        public bool isDummy = true;
        /// <summary>
        /// Starts true, matching the first value StartValues sends for real devices.
        /// </summary>
        private bool _Remote = true;
        /// <summary>
        /// Command objects are created once in the constructor and never replaced.
        /// </summary>
        public ICommand OffCommand { get; }
        public ICommand BakeCommand { get; }
        //On 0.5A
        public ICommand OnPointFiveCommand { get; }

        //On 5A
        public ICommand OnFiveCommand { get; }

        // Bake statuses
        public bool BakeRunning
        {
            get => _BakeRunning;
            set
            {
                _BakeRunning = value;
                OnPropertyChanged(nameof(BakeRunning));
            }
        }
        /// <summary>
        /// Holds text with the unit already added, not a number.
        /// </summary>
        public string BakeTemperature
        {
            get => _BakeTemperature;
            set
            {
                _BakeTemperature = value;
                OnPropertyChanged(nameof(BakeTemperature));
            }
        }

        // Ion gauge status
        public bool EmissionError
        {
            get => _EmissionError;
            set
            {
                _EmissionError = value;
                OnPropertyChanged(nameof(EmissionError));
            }
        }
        /// <summary>
        /// Set only at the end of HandleStatusReport, together with Ig2State, so at most one of the
        /// two is ever outside Deselected.
        /// </summary>
        public IgState Ig1State
        {
            get => _Ig1State;
            set
            {
                _Ig1State = value;
                OnPropertyChanged(nameof(Ig1State));
            }
        }
        public IgState Ig2State
        {
            get => _Ig2State;
            set
            {
                _Ig2State = value;
                OnPropertyChanged(nameof(Ig2State));
            }
        }
        /// <summary>
        /// Holds either the comma-joined fault list or "Ok", never an empty string once a selected
        /// ion gauge has been handled.
        /// </summary>
        public string EmissionErrorMessage
        {
            get => _EmissionErrorMessage;
            set
            {
                _EmissionErrorMessage = value;
                OnPropertyChanged(nameof(EmissionErrorMessage));
            }
        }

        public bool FilamentLeadsError
        {
            get => _FilamentLeadsError;
            set
            {
                _FilamentLeadsError = value;
                OnPropertyChanged(nameof(FilamentLeadsError));
            }
        }

        public string FilamentLeadsErrorMessage
        {
            get => _FilamentLeadsErrorMessage;
            set
            {
                _FilamentLeadsErrorMessage = value;
                OnPropertyChanged(nameof(FilamentLeadsErrorMessage));
            }
        }
        public bool PiraniInterlock
        {
            get => _PiraniInterlock;
            set
            {
                _PiraniInterlock = value;
                OnPropertyChanged(nameof(PiraniInterlock));
            }
        }

        public string PiraniInterlockMessage
        {
            get => _PiraniInterlockMessage;
            set
            {
                _PiraniInterlockMessage = value;
                OnPropertyChanged(nameof(PiraniInterlockMessage));
            }
        }
        public bool ExternalInterlock
        {
            get => _ExternalInterlock;
            set
            {
                _ExternalInterlock = value;
                OnPropertyChanged(nameof(ExternalInterlock));
            }
        }

        public string ExternalInterlockMessage
        {
            get => _ExternalInterlockMessage;
            set
            {
                _ExternalInterlockMessage = value;
                OnPropertyChanged(nameof(ExternalInterlockMessage));
            }
        }

        public bool TemperatureError
        {
            get => _TemperatureError;
            set
            {
                _TemperatureError = value;
                OnPropertyChanged(nameof(TemperatureError));
            }
        }

        public string TemperatureErrorMessage
        {
            get => _TemperatureErrorMessage;
            set
            {
                _TemperatureErrorMessage = value;
                OnPropertyChanged(nameof(TemperatureErrorMessage));
            }
        }

        public bool PiraniOneError
        {
            get => _PiraniOneError;
            set
            {
                _PiraniOneError = value;
                OnPropertyChanged(nameof(PiraniOneError));
            }
        }

        public string PiraniOneErrorMessage
        {
            get => _PiraniOneErrorMessage;
            set
            {
                _PiraniOneErrorMessage = value;
                OnPropertyChanged(nameof(PiraniOneErrorMessage));
            }
        }

        public bool PiraniTwoError
        {
            get => _PiraniTwoError;
            set
            {
                _PiraniTwoError = value;
                OnPropertyChanged(nameof(PiraniTwoError));
            }
        }

        public string PiraniTwoErrorMessage
        {
            get => _PiraniTwoErrorMessage;
            set
            {
                _PiraniTwoErrorMessage = value;
                OnPropertyChanged(nameof(PiraniTwoErrorMessage));
            }
        }

        public bool IonGaugeInDegas
        {
            get => _IonGaugeInDegas;
            set
            {
                _IonGaugeInDegas = value;
                OnPropertyChanged(nameof(IonGaugeInDegas));
            }
        }
        public string IonGaugeInDegasMessage
        {
            get => _IonGaugeInDegasMessage;
            set
            {
                _IonGaugeInDegasMessage = value;
                OnPropertyChanged(nameof(IonGaugeInDegasMessage));
            }
        }
        public bool IonGaugeControllingBakeout
        {
            get => _IonGaugeControllingBakeout;
            set
            {
                _IonGaugeControllingBakeout = value;
                OnPropertyChanged(nameof(IonGaugeControllingBakeout));
            }
        }
        public string IonGaugeControllingBakeoutMessage
        {
            get => _IonGaugeControllingBakeoutMessage;
            set
            {
                _IonGaugeControllingBakeoutMessage = value;
                OnPropertyChanged(nameof(IonGaugeControllingBakeoutMessage));
            }
        }

        public bool IonGaugeInEmission
        {
            get => _IonGaugeInEmission;
            set
            {
                _IonGaugeInEmission = value;
                OnPropertyChanged(nameof(IonGaugeInEmission));
            }
        }

        public string IonGaugeInEmissionMessage
        {
            get => _IonGaugeInEmissionMessage;
            set
            {
                _IonGaugeInEmissionMessage = value;
                OnPropertyChanged(nameof(IonGaugeInEmissionMessage));
            }
        }
        /// <summary>
        /// Reflects the NotConnected bit of whichever ion gauge SelectedIg points to.
        /// </summary>
        public bool IonGaugeConnected
        {
            get => _IonGaugeConnected;
            set
            {
                _IonGaugeConnected = value;
                OnPropertyChanged(nameof(IonGaugeConnected));
            }
        }

        public string IonGaugeConnectedMessage
        {
            get => _IonGaugeConnectedMessage;
            set
            {
                _IonGaugeConnectedMessage = value;
                OnPropertyChanged(nameof(IonGaugeConnectedMessage));
            }
        }

        /// <summary>
        /// Set only from the selected ion gauge and kept from an earlier report when that gauge is
        /// not in the list.
        /// </summary>
        public bool IonGaugeError
        {
            get => _IonGaugeError;
            set
            {
                _IonGaugeError = value;
                OnPropertyChanged(nameof(IonGaugeError));
            }
        }

        public string IonGaugeErrorMessage
        {
            get => _IonGaugeErrorMessage;
            set
            {
                _IonGaugeErrorMessage = value;
                OnPropertyChanged(nameof(IonGaugeErrorMessage));
            }
        }

        // Pressure Data
        public string IonGaugePressure
        {
            // Fed by IonGauge, and by IonGauge2 while it is selected, as a formatted string or
            // "Not operating".
            get => _IonGaugePressure;
            set
            {
                _IonGaugePressure = value;
                OnPropertyChanged(nameof(IonGaugePressure));
            }
        }
        public string PiraniOnePressure
        {
            get => _PiraniOnePressure;
            set
            {
                _PiraniOnePressure = value;
                OnPropertyChanged(nameof(PiraniOnePressure));
            }
        }
        public string PiraniTwoPressure
        {
            get => _PiraniTwoPressure;
            set
            {
                _PiraniTwoPressure = value;
                OnPropertyChanged(nameof(PiraniTwoPressure));
            }
        }
        /// <summary>
        /// Fed only by the WideRangeGauge entry; it keeps its last value when the report has no
        /// such gauge.
        /// </summary>
        public string ActiveGaugePressure
        {
            get => _ActiveGaugePressure;
            set
            {
                _ActiveGaugePressure = value;
                OnPropertyChanged(nameof(ActiveGaugePressure));
            }
        }

    }
}
