/*
 * Copies the first entry of a chosen JSON settings file onto the device properties view model and
 * onto each selected device. The command is enabled only while at least one device is selected,
 * and it re-checks that whenever the view model raises PropertyChanged. The first selected device
 * decides how the file is read. When it has an smd4Controller, the file is read as a list of
 * settingsSMD4, and each value goes to both the view model and the device. When it has an
 * smdController, the file is read as a list of settings, and most values reach only the view
 * model. The view model's importing flag is true while one device's values are copied, and any
 * exception ends the import with a single error box.
 */
using Valberio.Lansatix.Core.ViewModels;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class ImportSettingsCommand : BaseCommand
    {
        /// <summary>
        /// The view model whose SelectedDevices decides CanExecute and which receives every
        /// imported value, once for each selected device.
        /// </summary>
        private readonly DevicePropertiesViewModel _viewmodel;

        public ImportSettingsCommand(DevicePropertiesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
            // Subscribing here means any property change on the view model, selection changes
            // included, makes bound controls ask CanExecute again.
            _viewmodel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised for every property name, not only SelectedDevices, so CanExecute is
            // re-evaluated after each imported value is set as well.
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            // With an empty selection Execute would fail at SelectedDevices[0], so the command
            // stays disabled until something is selected.
            return _viewmodel.SelectedDevices.Count > 0;
        }

        public override void Execute(object parameter)
        {
            // Picking "All files" in this filter still lets only names ending in .Json past the
            // check below.
            OpenFileDialog saveFile = new OpenFileDialog() { Filter = " Json (*.Json) | *.Json| All files (*.*) | *.*", ShowHelp = false};

            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                // The comparison ignores case, so "a.json" and "B.JSON" both pass; any other
                // extension gets only the info message and nothing is read.
                if (saveFile.FileName.EndsWith(".Json", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // The whole file is read once, before the device kind is known; the same
                        // text is then parsed by whichever branch matches.
                        string Data = System.IO.File.ReadAllText(saveFile.FileName);

                        // Only the first selected device is checked, so every selected device gets
                        // values read in that device's format. If the first device has neither
                        // controller, neither branch runs and no message is shown.
                        if (_viewmodel.SelectedDevices[0].Device.smd4Controller != null)
                        {
                            // TypeNameHandling.None keeps any "$type" in the file from choosing
                            // classes, and NullValueHandling.Ignore leaves a property at its
                            // default when the file holds null. Only set[0] is used; an empty list
                            // or a file holding just null makes set[0] throw, and the catch
                            // reports it.
                            var set = JsonConvert.DeserializeObject<System.Collections.Generic.List<settingsSMD4>>(Data, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None, NullValueHandling = NullValueHandling.Ignore });

                            // Each pass writes the same set[0] values, so the view model setters
                            // run once per selected device, and each device gets its own copy
                            // through the device setters.
                            foreach (var device in _viewmodel.SelectedDevices)
                            {
                                // The flag is true only for one device's assignments. The catch
                                // clears it as well, so an exception in mid-pass does not leave it
                                // set.
                                _viewmodel.importing = true;
                                _viewmodel.DeviceName = set[0].DeviceName;
                                // .Value here and the casts below throw when the file lacks the
                                // value. That ends the import for all remaining devices, and the
                                // values already copied stay in place.
                                _viewmodel.DeviceModeSMD4 = set[0].DeviceModeSMD4.Value;
                                _viewmodel.GlobalLimits = set[0].GlobalLimits;
                                // The pairs follow one pattern: the view model gets the value as
                                // read, and the device gets it cast to its own type (bool, double,
                                // int or an SMD4Api enum).
                                device.GlobalLimits = (bool)set[0].GlobalLimits;
                                _viewmodel.LimitPositive = set[0].LimitPositive;
                                device.LimitPositive = set[0].LimitPositive;
                                _viewmodel.LimitPositiveEnable = set[0].LimitPositiveEnable;
                                device.LimitPositiveEnable = (bool)set[0].LimitPositiveEnable;
                                _viewmodel.LimitPositivePolaritySMD4 = set[0].LimitPositivePolaritySMD4;
                                // The enum cast carries the stored value across by its underlying
                                // number, so a number with no named member still converts without
                                // error.
                                device.LimitPositivePolaritySMD4 = (Equipment.SMD4Api.SignalPolarity)set[0].LimitPositivePolaritySMD4;
                                _viewmodel.PositiveTag = set[0].PositiveTag;
                                device.PositiveTag = set[0].PositiveTag;

                                _viewmodel.LimitNegative = set[0].LimitNegative;
                                device.LimitNegative = set[0].LimitNegative;
                                _viewmodel.LimitNegativeEnable = set[0].LimitnegativeEnable;
                                device.LimitNegativeEnable = (bool)set[0].LimitnegativeEnable;
                                _viewmodel.LimitNegativePolaritySMD4 = set[0].LimitNegativePolaritySMD4;
                                device.LimitNegativePolaritySMD4 = (Equipment.SMD4Api.SignalPolarity)set[0].LimitNegativePolaritySMD4;
                                _viewmodel.NegativeTag = set[0].NegativeTag;
                                device.NegativeTag = set[0].NegativeTag;
                                _viewmodel.BakeTemp = set[0].Baketemp;
                                device.BakeTemp = (int)set[0].Baketemp;

                                _viewmodel.StepInterpolationSMD4 = set[0].StepInterpolationSMD4;
                                device.StepInterpolationSMD4 = (bool)set[0].StepInterpolationSMD4;

                                _viewmodel.StepEdgeSMD4 = set[0].StepEdgeSMD4;
                                device.StepEdgeSMD4 = (Equipment.SMD4Api.StepDirectionEdge)set[0].StepEdgeSMD4;

                                _viewmodel.BoostEnableSMD4 = set[0].BoostEnableSMD4;
                                device.BoostEnableSMD4 = (bool)set[0].BoostEnableSMD4;

                                _viewmodel.RSModeSMD4 = set[0].RSModeSMD4;
                                // The file's RSModeSMD4 goes to the device's Smd4ComsSerialRsMode,
                                // so the names differ between the file and the device.
                                device.Smd4ComsSerialRsMode = (Equipment.SMD4Api.SerialMode)set[0].RSModeSMD4;

                                _viewmodel.LimitStopModeSMD4 = set[0].LimitStopModeSMD4;
                                device.LimitStopModeSMD4 = (Equipment.SMD4Api.LimitStopMode)set[0].LimitStopModeSMD4;

                                _viewmodel.SMD4DeviceJoyStickMode = set[0].SMD4DeviceJoyStickMode;
                                device.SMD4DeviceJoyStickMode = set[0].SMD4DeviceJoyStickMode.Value;

                                // The file's JoystickAutoSelect lands in JoystickEnable on both
                                // the view model and the device.
                                _viewmodel.JoystickEnable = set[0].JoystickAutoSelect;
                                device.JoystickEnable = (bool)set[0].JoystickAutoSelect;

                                _viewmodel.UseExternal = set[0].UseExternal;
                                device.UseExternal = (bool)set[0].UseExternal;

                                _viewmodel.RunCurrent = set[0].RunCurrent;
                                device.RunCurrent = (double)set[0].RunCurrent;

                                _viewmodel.HoldCurrent = set[0].HoldCurrent;
                                device.HoldCurrent = (double)set[0].HoldCurrent;

                                _viewmodel.AccelerationCurrent = set[0].AccelerationCurrent;
                                device.AccelerationCurrent = (double)set[0].AccelerationCurrent;

                                _viewmodel.CurrentReductionDelay = set[0].CurrentReductionDelay;
                                device.CurrentReductionDelay = (double)set[0].CurrentReductionDelay;

                                _viewmodel.PowerDownDelay = set[0].PowerDownDelay;
                                device.PowerDownDelay = (double)set[0].PowerDownDelay;

                                _viewmodel.FreewheelSMD4 = set[0].FreewheelSMD4;
                                device.FreewheelSMD4 = (Equipment.SMD4Api.Freewheel)set[0].FreewheelSMD4;

                                _viewmodel.TemperatureSensorSMD4 = set[0].TemperatureSensorSMD4;
                                device.TemperatureSensorSMD4 = (Equipment.SMD4Api.TemperatureSensorType)set[0].TemperatureSensorSMD4;

                                // start and stop speeds before the target speed, which every selected drive then shares,
                                // and the target before the ramps, which divide by it
                                _viewmodel.StartFrequency = set[0].StartFrequency;
                                device.StartFrequency = (double)set[0].StartFrequency;

                                _viewmodel.StopFrequency = set[0].StopFrequency;
                                device.StopFrequency = (double)set[0].StopFrequency;

                                _viewmodel.StepFrequency = set[0].StepFrequency;
                                device.StepFrequency = (double)set[0].StepFrequency;

                                _viewmodel.AccelerationTime = set[0].AccelerationTime;
                                device.AccelerationTime = (double)set[0].AccelerationTime;

                                _viewmodel.DecelerationTime = set[0].DecelerationTime;
                                device.DecelerationTime = (double)set[0].DecelerationTime;

                                _viewmodel.Acceleration = set[0].Acceleration;
                                device.Acceleration = (double)set[0].Acceleration;

                                _viewmodel.Deceleration = set[0].Deceleration;
                                device.Deceleration = (double)set[0].Deceleration;

                                _viewmodel.WaitTime = set[0].WaitTime;
                                device.WaitTime = (double)set[0].WaitTime;

                                _viewmodel.FullStepTransition = set[0].FullStepTransition;
                                device.FullStepTransition = (double)set[0].FullStepTransition;

                                _viewmodel.FullToMicroTransition = set[0].FullToMicroTransition;
                                device.FullToMicroTransition = (double)set[0].FullToMicroTransition;

                                _viewmodel.MicroStepResolutionSMD4 = set[0].MicroStepResolutionSMD4;
                                device.MicroStepResolutionSMD4 = (Equipment.SMD4Api.MicrostepResolution)set[0].MicroStepResolutionSMD4;

                                _viewmodel.USBModeSMD4 = set[0].USBModeSMD4;
                                // USBModeSMD4, SERModeSMD4 and ETHModeSMD4 each map to a
                                // ComsProtocol setting on the device: Smd4ComsUsbProtocol,
                                // Smd4ComsSerialProtocol and Smd4ComsNetProtocol.
                                device.Smd4ComsUsbProtocol = (Equipment.SMD4Api.ComsProtocol)set[0].USBModeSMD4;
                                _viewmodel.SERModeSMD4 = set[0].SERModeSMD4;

                                device.Smd4ComsSerialProtocol = (Equipment.SMD4Api.ComsProtocol)set[0].SERModeSMD4;

                                _viewmodel.ETHModeSMD4 = set[0].ETHModeSMD4;
                                device.Smd4ComsNetProtocol =(Equipment.SMD4Api.ComsProtocol)set[0].ETHModeSMD4;

                                // Unlike most view model lines, the slave address is unwrapped
                                // with .Value, so a missing address throws before either side is
                                // set.
                                _viewmodel.SlaveAddressSMD4 = set[0].SlaveAddressSMD4.Value;
                                device.Smd4ComsSerialSlaveAddress = set[0].SlaveAddressSMD4.Value;

                                _viewmodel.BaudRateSMD4 = set[0].BaudRateSMD4;
                                // The baud rate goes to the view model as read but to the device
                                // unwrapped, so a missing rate fails after the view model has
                                // already been updated.
                                device.Smd4ComsSerialBaud = set[0].BaudRateSMD4.Value;

                                // Cleared at the end of every device's pass, so the flag is
                                // briefly false between two selected devices.
                                _viewmodel.importing = false;
                            }
                        }
                        else if (_viewmodel.SelectedDevices[0].Device.smdController != null)
                        {
                            // Uses the same serializer settings as the other branch, but reads the
                            // list as settings instead of settingsSMD4.
                            var set = JsonConvert.DeserializeObject<System.Collections.Generic.List<settings>>(Data, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None, NullValueHandling = NullValueHandling.Ignore });

                            foreach (var device in _viewmodel.SelectedDevices)
                            {
                                // In this branch only RunCurrent, AccelerationCurrent,
                                // StartFrequency, StopFrequency, StepFrequency, Acceleration and
                                // Deceleration are written to the device directly. Everything else
                                // reaches only the view model, which is set again for each
                                // selected device.
                                _viewmodel.importing = true;
                                _viewmodel.DeviceName = set[0].DeviceName;
                                // The file's DeviceJoystickMode feeds the view model's
                                // DeviceJoyStickMode.
                                _viewmodel.DeviceJoyStickMode = set[0].DeviceJoystickMode;
                                // files exported before the mode was written have none
                                if (set[0].Smd3Mode != null) _viewmodel.DeviceMode = set[0].Smd3Mode;

                                _viewmodel.JoystickEnable = set[0].JoystickAutoSelect;
                                _viewmodel.UseExternal = set[0].UseExternal;
                                _viewmodel.RunCurrent = set[0].RunCurrent;
                                // A null RunCurrent in the file makes this cast throw after the
                                // view model has already taken the value.
                                device.RunCurrent = (double)set[0].RunCurrent;
                                _viewmodel.HoldCurrent = set[0].HoldCurrent;

                                _viewmodel.AccelerationCurrent = set[0].AccelerationCurrent;
                                device.AccelerationCurrent = (double)set[0].AccelerationCurrent;
                                _viewmodel.CurrentReductionDelay = set[0].CurrentReductionDelay;
                                _viewmodel.PowerDownDelay = set[0].PowerDownDelay;
                                _viewmodel.Freewheel = set[0].Freewheel;
                                _viewmodel.TemperatureSensor = set[0].TemperatureSensor;
                                _viewmodel.MicroStepResolution = set[0].MicroStepResolution;
                                // start and stop speeds before the target speed, which every selected drive then shares,
                                // and the target before the ramps, which divide by it
                                _viewmodel.StartFrequency = set[0].StartFrequency;
                                device.StartFrequency = (double)set[0].StartFrequency;
                                _viewmodel.StopFrequency = set[0].StopFrequency;
                                device.StopFrequency = (double)set[0].StopFrequency;
                                _viewmodel.StepFrequency = set[0].StepFrequency;
                                device.StepFrequency = (double)set[0].StepFrequency;
                                _viewmodel.AccelerationTime = set[0].AccelerationTime;
                                _viewmodel.DecelerationTime = set[0].DecelerationTime;
                                _viewmodel.Acceleration = set[0].Acceleration;
                                device.Acceleration = (double)set[0].Acceleration;
                                _viewmodel.Deceleration = set[0].Deceleration;
                                device.Deceleration = (double)set[0].Deceleration;
                                _viewmodel.WaitTime = set[0].WaitTime;
                                _viewmodel.FullStepTransition = set[0].FullStepTransition;
                                _viewmodel.FullToMicroTransition = set[0].FullToMicroTransition;

                                // The limit, tag, bake temperature, step and stop-mode values in
                                // this branch go only to the view model, never to device.
                                _viewmodel.GlobalLimits = set[0].GlobalLimits;

                                _viewmodel.LimitPositive = set[0].LimitPositive;
                                _viewmodel.LimitPositiveEnable = set[0].LimitPositiveEnable;
                                _viewmodel.LimitPositivePolarity = set[0].LimitPositivePolarity;
                                _viewmodel.PositiveTag = set[0].PositiveTag;

                                _viewmodel.LimitNegative = set[0].LimitNegative;
                                _viewmodel.LimitNegativeEnable = set[0].LimitnegativeEnable;
                                _viewmodel.LimitNegativePolarity = set[0].LimitNegativePolarity;
                                _viewmodel.NegativeTag = set[0].NegativeTag;
                                _viewmodel.BakeTemp = set[0].Baketemp;

                                _viewmodel.StepEdge = set[0].StepEdge;

                                _viewmodel.StepInterpolation = set[0].StepInterpolation;

                                _viewmodel.LimitStopMode = set[0].LimitStopMode;
                                _viewmodel.importing = false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Cleared here because an exception inside the loop leaves importing true.
                        _viewmodel.importing = false;
                        // Every failure ends here with one message: an unreadable file, JSON that
                        // doesn't match the list type, an empty list, or a missing value. Values
                        // assigned before the failure are kept.
                        Controls.Mk_MessageBox.Show("Can't load this configuration file. It may be corrupted or of the wrong type.", Controls.Mk_MessageBox.MessageBoxIcons.Error, "");
                    }
                }
                else
                {
                    // Reached for any chosen name that does not end in .Json.
                    Controls.Mk_MessageBox.Show("Please select a valid Json file.", Controls.Mk_MessageBox.MessageBoxIcons.Info, "");
                }
            }
        }
    }
}
