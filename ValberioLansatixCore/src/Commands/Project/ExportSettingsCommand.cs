/*
 * Exports device settings to JSON files. For each device selected in the properties view model,
 * Execute asks for a target file with a save dialog and writes the text produced by SerializeData.
 * SerializeData picks a settings shape based on which controller the device model holds, copies
 * the view model's configuration values into one settings or settingsSMD4 object, and serializes a
 * one-element list with Newtonsoft.Json. The command listens to the view model's PropertyChanged
 * so that CanExecute, which requires at least one selected device, is re-queried after any
 * property change. settings and settingsSMD4 are plain field bags whose nullable members let
 * absent values drop out of the JSON.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Valberio.Lansatix.Core.ViewModels;

using Newtonsoft.Json;
using System.Windows.Forms;
using Valberio.Equipment.SMD4Api;
using SMD3API;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class ExportSettingsCommand : BaseCommand
    {
        private readonly DevicePropertiesViewModel _viewmodel;

        public ExportSettingsCommand(DevicePropertiesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
            // The handler ignores which property changed and raises CanExecuteChanged on every
            // change, so a bound control re-evaluates the selection count.
            _viewmodel.PropertyChanged += _viewmodel_PropertyChanged;
            }

            private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnCanExecuteChanged();
            }

            

            public override bool CanExecute(object parameter)
            {
                // Zero selected devices disables export; this check requires SelectedDevices to be
                // non-null.
                return (_viewmodel.SelectedDevices.Count > 0);

            }


            public override void Execute(object parameter)
        {

            // One dialog opens per selected device, in collection order, and cancelling one skips
            // only that device. Example: with three devices selected, three dialogs appear, and
            // cancelling the second writes files for the first and third.
            foreach (DeviceBaseClassViewModel device in _viewmodel.SelectedDevices)
            {
            SaveFileDialog sfd1 = new SaveFileDialog
            {
                Filter = " Json (*.Json) | *.Json| All files (*.*) | *.*",
                ShowHelp = false
            };
            // On Cancel, the device is neither serialized nor written.
            if (sfd1.ShowDialog() == DialogResult.OK)
            {
                var data = SerializeData(device);

                    // SerializeData returns null when the device holds neither controller. In that
                    // case no file is written, even though a path was chosen.
                    if (data != null)
                    {
                        // Path.GetFullPath turns the chosen name into an absolute path, and
                        // WriteAllText creates the file or overwrites an existing one.
                        File.WriteAllText(Path.GetFullPath(sfd1.FileName), data);
                    }
            }
            }

        }

        /// <summary>
        /// Returns JSON text for one device, or null. smdController is checked first, so a model
        /// holding both controllers is exported in the settings shape.
        /// </summary>
        public string SerializeData(DeviceBaseClassViewModel device)
        {
            if (device.Device.smdController != null)
            {
                // Because the object is wrapped in a list, the output is a JSON array with one
                // element rather than a bare object.
                List<settings> saveSettings = new List<settings>();


                // Each field is copied directly from the device view model. Values the view model
                // reports as null are left out of the output because of NullValueHandling.Ignore.
                saveSettings.Add(new settings()
                {
                    DeviceName = device.DisplayName,
                    DeviceJoystickMode = device.DeviceJoyStickMode,
                    Smd3Mode = device.Smd3Mode,

                    JoystickAutoSelect = device.JoystickEnable,
                    UseExternal = device.UseExternal,
                    RunCurrent = device.RunCurrent,
                    HoldCurrent = device.HoldCurrent,
                    AccelerationCurrent = device.AccelerationCurrent,
                    CurrentReductionDelay = device.CurrentReductionDelay,

                    PowerDownDelay = device.PowerDownDelay,
                    Freewheel = device.Freewheel,
                    TemperatureSensor = device.TemperatureSensor,
                    AccelerationTime = device.AccelerationTime,
                    DecelerationTime = device.DecelerationTime,
                    StartFrequency = device.StartFrequency,
                    Acceleration = device.Acceleration,
                    StepFrequency = device.StepFrequency,
                    Deceleration = device.Deceleration,
                    StopFrequency = device.StopFrequency,
                    WaitTime = device.WaitTime,
                    FullStepTransition = device.FullStepTransition,
                    FullToMicroTransition = device.FullToMicroTransition,
                    MicroStepResolution = device.MicroStepResolution,
                    GlobalLimits = device.GlobalLimits,
                    LimitPositive = device.LimitPositive,
                    LimitPositiveEnable = device.LimitPositiveEnable,
                    LimitPositivePolarity = device.LimitPositivePolarity,
                    PositiveTag = device.PositiveTag,
                    LimitNegative = device.LimitNegative,
                    LimitnegativeEnable = device.LimitNegativeEnable,
                    LimitNegativePolarity = device.LimitNegativePolarity,
                    NegativeTag = device.NegativeTag,
                    Baketemp = device.BakeTemp,
                    StepEdge = device.StepEdge,
                    StepInterpolation = device.StepInterpolation,
                    LimitStopMode = device.LimitStopMode
                });
                JsonSerializer serializer = new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.All,
                    Formatting = Formatting.None,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };
                // TypeNameHandling.All adds a "$type" entry naming the .NET type to the list and
                // to each object, so anything reading the file must accept those entries.
                // Formatting.None writes the whole array on one line, and the explicit Formatting
                // argument agrees with the one in the settings.
                var json = JsonConvert.SerializeObject(saveSettings, Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.All,
                    Formatting = Formatting.None,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                });
                return json;
            }

            // Reached only when smdController is null. SMD4 exports use the settingsSMD4 shape,
            // whose keys differ, so the two kinds of file are not interchangeable.
            if (device.Device.smd4Controller != null)
            {
                List<settingsSMD4> saveSettings = new List<settingsSMD4>();


                // The SMD4 shape uses SMD4-specific types for mode, joystick mode, freewheel,
                // temperature sensor, polarities, step edge, interpolation, limit stop mode and
                // resolution. It also adds boost and communication values: serial mode, a protocol
                // for each interface, slave address and baud rate.
                saveSettings.Add(new settingsSMD4()
                {
                    DeviceName = device.DisplayName,
                    DeviceModeSMD4 = device.Smd4Mode,
                    SMD4DeviceJoyStickMode = device.SMD4DeviceJoyStickMode,
                    JoystickAutoSelect = device.JoystickEnable,
                    UseExternal = device.UseExternal,
                    RunCurrent = device.RunCurrent,
                    HoldCurrent = device.HoldCurrent,
                    AccelerationCurrent = device.AccelerationCurrent,
                    CurrentReductionDelay = device.CurrentReductionDelay,

                    PowerDownDelay = device.PowerDownDelay,
                    FreewheelSMD4 = device.FreewheelSMD4,
                    TemperatureSensorSMD4 = device.TemperatureSensorSMD4,
                    AccelerationTime = device.AccelerationTime,
                    DecelerationTime = device.DecelerationTime,
                    StartFrequency = device.StartFrequency,
                    Acceleration = device.Acceleration,
                    StepFrequency = device.StepFrequency,
                    Deceleration = device.Deceleration,
                    StopFrequency = device.StopFrequency,
                    WaitTime = device.WaitTime,
                    FullStepTransition = device.FullStepTransition,
                    FullToMicroTransition = device.FullToMicroTransition,
                    MicroStepResolutionSMD4 = device.MicroStepResolutionSMD4,
                    GlobalLimits = device.GlobalLimits,
                    LimitPositive = device.LimitPositive,
                    LimitPositiveEnable = device.LimitPositiveEnable,
                    LimitPositivePolaritySMD4 = device.LimitPositivePolaritySMD4,
                    PositiveTag = device.PositiveTag,
                    LimitNegative = device.LimitNegative,
                    LimitnegativeEnable = device.LimitNegativeEnable,
                    LimitNegativePolaritySMD4 = device.LimitNegativePolaritySMD4,
                    NegativeTag = device.NegativeTag,
                    Baketemp = device.BakeTemp,
                    StepEdgeSMD4 = device.StepEdgeSMD4,
                    StepInterpolationSMD4 = device.StepInterpolationSMD4,
                    LimitStopModeSMD4 = device.LimitStopModeSMD4,
                    BoostEnableSMD4 = device.BoostEnableSMD4,
                    RSModeSMD4 = device.Smd4ComsSerialRsMode,
                    USBModeSMD4 = device.Smd4ComsUsbProtocol,
                    SERModeSMD4 = device.Smd4ComsSerialProtocol,
                    ETHModeSMD4 = device.Smd4ComsNetProtocol,
                    SlaveAddressSMD4 = device.Smd4ComsSerialSlaveAddress,
                    BaudRateSMD4 = device.Smd4ComsSerialBaud
                });
                JsonSerializer serializer = new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.All,
                    Formatting = Formatting.None,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };
                // Uses the same settings as the other branch, so both outputs carry type names and
                // skip nulls.
                var json = JsonConvert.SerializeObject(saveSettings, Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.All,
                    Formatting = Formatting.None,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                });
                return json;
            }
            // Reached when the device model has neither an smdController nor an smd4Controller.
            return null;
        }
    }

    /// <summary>
    /// Settings shape for devices exported through the smdController branch. Every member is a
    /// public field, which Json.NET writes under its own name, and value types are nullable so that
    /// missing values are omitted.
    /// </summary>
    public class settings
    {
        public double? Acceleration;
        public double? AccelerationCurrent;

        public double? AccelerationTime;
        /// <summary>
        /// Baketemp is an int, unlike the double timing and current values, so only whole numbers
        /// are exported.
        /// </summary>
        public int? Baketemp;
        public double? CurrentReductionDelay;
        public double? Deceleration;
        public double? DecelerationTime;

        public Jsmode? DeviceJoystickMode;
        public SMD3API.Mode? Smd3Mode;
        public Equipment.SMD4Api.Mode? Smd4Mode;
        public string DeviceName;
        public SMD3API.Freewheel? Freewheel;
        public double? FullStepTransition;
        public double? FullToMicroTransition;
        public bool? GlobalLimits;
        public double? HoldCurrent;
        public bool? JoystickAutoSelect;
        public string LimitNegative;
        /// <summary>
        /// LimitnegativeEnable keeps its lowercase n. The field name is the JSON key, so renaming
        /// it changes the exported file.
        /// </summary>
        public bool? LimitnegativeEnable;
        public Polarity? LimitNegativePolarity;
        public string LimitPositive;
        public bool? LimitPositiveEnable;
        public Polarity? LimitPositivePolarity;
        public StopMode? LimitStopMode;

        public Res? MicroStepResolution;
        public string NegativeTag;
        public string PositiveTag;
        public double? PowerDownDelay;
        public double? RunCurrent;

        public double? StartFrequency;
        public Edge? StepEdge;

        public double? StepFrequency;
        public Interp? StepInterpolation;
        public double? StopFrequency;
        public Tsel? TemperatureSensor;
        public bool? UseExternal;

        public double? WaitTime;
    }

    /// <summary>
    /// SMD4 settings shape. Its field names, including the SMD4 suffixes, become the JSON keys, so
    /// renaming a field changes the key written to exported files.
    /// </summary>
    public class settingsSMD4
    {
        public double? Acceleration;
        public double? AccelerationCurrent;

        public double? AccelerationTime;
        public int? Baketemp;
        public double? CurrentReductionDelay;
        public double? Deceleration;
        public double? DecelerationTime;

        public JoystickMode? SMD4DeviceJoyStickMode;
        public Valberio.Equipment.SMD4Api.Mode? DeviceModeSMD4;
        public string DeviceName;
        public Valberio.Equipment.SMD4Api.Freewheel? FreewheelSMD4;
        public double? FullStepTransition;
        public double? FullToMicroTransition;
        public bool? GlobalLimits;
        public double? HoldCurrent;
        public bool? JoystickAutoSelect;
        public string LimitNegative;
        public bool? LimitnegativeEnable;
        public SignalPolarity? LimitNegativePolaritySMD4;
        public string LimitPositive;
        public bool? LimitPositiveEnable;
        public SignalPolarity? LimitPositivePolaritySMD4;
        public LimitStopMode? LimitStopModeSMD4;

        public MicrostepResolution? MicroStepResolutionSMD4;
        public string NegativeTag;
        public string PositiveTag;
        public double? PowerDownDelay;
        public double? RunCurrent;

        public double? StartFrequency;
        public StepDirectionEdge? StepEdgeSMD4;

        public double? StepFrequency;
        public bool? StepInterpolationSMD4;
        public double? StopFrequency;
        public TemperatureSensorType? TemperatureSensorSMD4;
        public bool? UseExternal;

        public double? WaitTime;
        public bool? BoostEnableSMD4;
        public SerialMode? RSModeSMD4;
        public ComsProtocol? USBModeSMD4;
        public ComsProtocol? SERModeSMD4;
        public ComsProtocol? ETHModeSMD4;
        /// <summary>
        /// A byte limits the exported slave address to 0–255.
        /// </summary>
        public byte? SlaveAddressSMD4;
        public BaudRateSMD4? BaudRateSMD4;
    }
}
