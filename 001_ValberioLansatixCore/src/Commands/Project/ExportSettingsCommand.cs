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
            _viewmodel.PropertyChanged += _viewmodel_PropertyChanged;
            }

            private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnCanExecuteChanged();
            }

            

            public override bool CanExecute(object parameter)
            {
                return (_viewmodel.SelectedDevices.Count > 0);

            }


            public override void Execute(object parameter)
        {

            foreach (DeviceBaseClassViewModel device in _viewmodel.SelectedDevices)
            {
            SaveFileDialog sfd1 = new SaveFileDialog
            {
                Filter = " Json (*.Json) | *.Json| All files (*.*) | *.*",
                ShowHelp = false
            };
            if (sfd1.ShowDialog() == DialogResult.OK)
            {
                var data = SerializeData();

                    if (data != null)
                    {
                        File.WriteAllText(Path.GetFullPath(sfd1.FileName), data);
                    }
            }
            }

        }

        public string SerializeData()
        {
            if (_viewmodel.DeviceMode.HasValue)
            {
                List<settings> saveSettings = new List<settings>();


                saveSettings.Add(new settings()
                {
                    DeviceName = _viewmodel.DeviceName,
                    DeviceJoystickMode = _viewmodel.DeviceJoyStickMode,

                    JoystickAutoSelect = _viewmodel.JoystickEnable,
                    UseExternal = _viewmodel.UseExternal,
                    RunCurrent = _viewmodel.RunCurrent,
                    HoldCurrent = _viewmodel.HoldCurrent,
                    AccelerationCurrent = _viewmodel.AccelerationCurrent,
                    CurrentReductionDelay = _viewmodel.CurrentReductionDelay,

                    PowerDownDelay = _viewmodel.PowerDownDelay,
                    Freewheel = _viewmodel.Freewheel,
                    TemperatureSensor = _viewmodel.TemperatureSensor,
                    AccelerationTime = _viewmodel.AccelerationTime,
                    DecelerationTime = _viewmodel.DecelerationTime,
                    StartFrequency = _viewmodel.StartFrequency,
                    Acceleration = _viewmodel.Acceleration,
                    StepFrequency = _viewmodel.StepFrequency,
                    Deceleration = _viewmodel.Deceleration,
                    StopFrequency = _viewmodel.StopFrequency,
                    WaitTime = _viewmodel.WaitTime,
                    FullStepTransition = _viewmodel.FullStepTransition,
                    FullToMicroTransition = _viewmodel.FullToMicroTransition,
                    MicroStepResolution = _viewmodel.MicroStepResolution,
                    GlobalLimits = _viewmodel.GlobalLimits,
                    LimitPositive = _viewmodel.LimitPositive,
                    LimitPositiveEnable = _viewmodel.LimitPositiveEnable,
                    LimitPositivePolarity = _viewmodel.LimitPositivePolarity,
                    PositiveTag = _viewmodel.PositiveTag,
                    LimitNegative = _viewmodel.LimitNegative,
                    LimitnegativeEnable = _viewmodel.LimitNegativeEnable,
                    LimitNegativePolarity = _viewmodel.LimitNegativePolarity,
                    NegativeTag = _viewmodel.NegativeTag,
                    Baketemp = _viewmodel.BakeTemp,
                    StepEdge = _viewmodel.StepEdge,
                    StepInterpolation = _viewmodel.StepInterpolation,
                    LimitStopMode = _viewmodel.LimitStopMode
                });
                JsonSerializer serializer = new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.All,
                    Formatting = Formatting.None,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };
                var json = JsonConvert.SerializeObject(saveSettings, Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.All,
                    Formatting = Formatting.None,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                });
                return json;
            }

            if (_viewmodel.DeviceModeSMD4.HasValue)
            {
                List<settingsSMD4> saveSettings = new List<settingsSMD4>();


                saveSettings.Add(new settingsSMD4()
                {
                    DeviceName = _viewmodel.DeviceName,
                    DeviceModeSMD4 = _viewmodel.DeviceModeSMD4.Value,
                    SMD4DeviceJoyStickMode = _viewmodel.SMD4DeviceJoyStickMode,
                    JoystickAutoSelect = _viewmodel.JoystickEnable,
                    UseExternal = _viewmodel.UseExternal,
                    RunCurrent = _viewmodel.RunCurrent,
                    HoldCurrent = _viewmodel.HoldCurrent,
                    AccelerationCurrent = _viewmodel.AccelerationCurrent,
                    CurrentReductionDelay = _viewmodel.CurrentReductionDelay,

                    PowerDownDelay = _viewmodel.PowerDownDelay,
                    FreewheelSMD4 = _viewmodel.FreewheelSMD4,
                    TemperatureSensorSMD4 = _viewmodel.TemperatureSensorSMD4,
                    AccelerationTime = _viewmodel.AccelerationTime,
                    DecelerationTime = _viewmodel.DecelerationTime,
                    StartFrequency = _viewmodel.StartFrequency,
                    Acceleration = _viewmodel.Acceleration,
                    StepFrequency = _viewmodel.StepFrequency,
                    Deceleration = _viewmodel.Deceleration,
                    StopFrequency = _viewmodel.StopFrequency,
                    WaitTime = _viewmodel.WaitTime,
                    FullStepTransition = _viewmodel.FullStepTransition,
                    FullToMicroTransition = _viewmodel.FullToMicroTransition,
                    MicroStepResolutionSMD4 = _viewmodel.MicroStepResolutionSMD4,
                    GlobalLimits = _viewmodel.GlobalLimits,
                    LimitPositive = _viewmodel.LimitPositive,
                    LimitPositiveEnable = _viewmodel.LimitPositiveEnable,
                    LimitPositivePolaritySMD4 = _viewmodel.LimitPositivePolaritySMD4,
                    PositiveTag = _viewmodel.PositiveTag,
                    LimitNegative = _viewmodel.LimitNegative,
                    LimitnegativeEnable = _viewmodel.LimitNegativeEnable,
                    LimitNegativePolaritySMD4 = _viewmodel.LimitNegativePolaritySMD4,
                    NegativeTag = _viewmodel.NegativeTag,
                    Baketemp = _viewmodel.BakeTemp,
                    StepEdgeSMD4 = _viewmodel.StepEdgeSMD4,
                    StepInterpolationSMD4 = _viewmodel.StepInterpolationSMD4,
                    LimitStopModeSMD4 = _viewmodel.LimitStopModeSMD4,
                    BoostEnableSMD4 = _viewmodel.BoostEnableSMD4,
                    RSModeSMD4 = _viewmodel.RSModeSMD4,
                    USBModeSMD4 = _viewmodel.USBModeSMD4,
                    SERModeSMD4 = _viewmodel.SERModeSMD4,
                    ETHModeSMD4 = _viewmodel.ETHModeSMD4,
                    SlaveAddressSMD4 = _viewmodel.SlaveAddressSMD4,
                    BaudRateSMD4 = _viewmodel.BaudRateSMD4
                });
                JsonSerializer serializer = new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.All,
                    Formatting = Formatting.None,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };
                var json = JsonConvert.SerializeObject(saveSettings, Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.All,
                    Formatting = Formatting.None,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                });
                return json;
            }
            return null;
        }
    }

    public class settings
    {
        public double? Acceleration;
        public double? AccelerationCurrent;

        public double? AccelerationTime;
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
        public byte? SlaveAddressSMD4;
        public BaudRateSMD4? BaudRateSMD4;
    }
}
