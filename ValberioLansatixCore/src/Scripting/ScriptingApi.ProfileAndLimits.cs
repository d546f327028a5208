/*
 * Gives scripts read and write access to limit-switch enable, polarity and stop mode, to
 * acceleration and deceleration, and to start, stop and step frequency on each selected SMD3 or
 * SMD4 controller. Each method walks selectedDevice in order and, for each device, sets
 * scriptCommandInQueue, enqueues a lambda on that device's smdService that applies or reads the
 * property and clears the flag, then calls WaitExecuteInstruction before the next device. Setters
 * skip devices of other types, while getters send every non-SMD4 device down the SMD3 branch.
 * Setters map bools onto polarity and stop-mode enums, and getters turn them back with
 * Convert.ToBoolean. The three frequency setters check each other's current values before queueing
 * anything.
 */
using Valberio.Equipment.SMD4Api;
using Valberio.Lansatix.Core.DataAccess;
using Valberio.Lansatix.Core.ViewModels;
using Jint.Native.Function;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;

namespace Valberio.Lansatix.Core.Scripting
{
    public partial class ScriptingApi
    {
        /// <summary>
        /// Enable or disable the positive limits switch
        /// </summary>
        public void LimitPositiveEnable(bool value)
        {
            // An empty selection throws instead of silently doing nothing, and all other methods
            // here follow the same rule.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            // Devices are updated one at a time, and each must finish its round trip before the
            // next starts.
            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    // The flag is set before enqueueing and cleared only inside the lambda, so it
                    // marks this device's command as pending until the service runs it.
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue( (Action)(() =>
                    {
                        // Both branches assign the same view-model property, so the type test only
                        // decides which devices are touched.
                        device.LimitPositiveEnable = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.LimitPositiveEnable = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Get the positive limits switch state
        /// </summary>
        public bool[] LimitPositiveEnable()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            // Result slots follow selection order, so element k describes selectedDevice[k].
            bool[] res = new bool[selectedDevice.Count()];

            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        // The setter assigns a bool to this property, and Convert.ToBoolean turns
                        // the stored value back into the bool the script sees.
                        res[i] = Convert.ToBoolean(selectedDevice[i].LimitPositiveEnable);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any device that is not SMD4 takes this branch, including types the setter
                    // would skip.
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].LimitPositiveEnable);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Enable or disable the negative limits switch
        /// </summary>
        public void LimitNegativeEnable(bool value)
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            // Same per-device sequence as LimitPositiveEnable(bool), applied to the negative
            // switch.
            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.LimitNegativeEnable = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.LimitNegativeEnable = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Get the negative limits switch state
        /// </summary>
        public bool[] LimitNegativeEnable()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            bool[] res = new bool[selectedDevice.Count()];

            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        // The lambda writes res[i] with the current i, so it depends on
                        // WaitExecuteInstruction returning before the loop moves on.
                        res[i] = Convert.ToBoolean(selectedDevice[i].LimitNegativeEnable);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].LimitNegativeEnable);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Change the polarity of the positive limits switch
        /// </summary>
        public void LimitPositivePolarity(bool value)
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            // Both branches turn the script bool into a polarity enum, and the second branch uses
            // the SMD3API enum instead of SignalPolarity.
            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        // true selects SignalPolarity.SignalLow and false selects SignalHigh.
                        device.LimitPositivePolaritySMD4 = value ? SignalPolarity.SignalLow : SignalPolarity.SignalHigh;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        // SMD3 uses the same convention: true selects Active_Low and false selects
                        // Active_High.
                        device.LimitPositivePolarity = value ? SMD3API.Polarity.Active_Low : SMD3API.Polarity.Active_High;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Get the polarity of the positive limits switch
        /// </summary>
        public bool[] LimitPositivePolarity()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            bool[] res = new bool[selectedDevice.Count()];

            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        // Convert.ToBoolean on the enum is true for any nonzero underlying value,
                        // so a read returns true for the setter's true only if SignalLow's
                        // underlying value is nonzero.
                        res[i] = Convert.ToBoolean(selectedDevice[i].LimitPositivePolaritySMD4);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        // The SMD3 read depends the same way on the underlying value of
                        // Polarity.Active_Low.
                        res[i] = Convert.ToBoolean(selectedDevice[i].LimitPositivePolarity);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Change the polarity of the negative limits switch
        /// </summary>
        public void LimitNegativePolarity(bool value)
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        // Same mapping as the positive switch: true gives SignalLow and false
                        // gives SignalHigh.
                        device.LimitNegativePolaritySMD4 = value ? SignalPolarity.SignalLow : SignalPolarity.SignalHigh;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.LimitNegativePolarity = value ? SMD3API.Polarity.Active_Low : SMD3API.Polarity.Active_High;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Get the polarity of the negative limits switch
        /// </summary>
        public bool[] LimitNegativePolarity()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            bool[] res = new bool[selectedDevice.Count()];

            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        // Uses the same nonzero-means-true conversion as LimitPositivePolarity().
                        res[i] = Convert.ToBoolean(selectedDevice[i].LimitNegativePolaritySMD4);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].LimitNegativePolarity);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Change the polarity of the positive and negative limits switch
        /// </summary>
        public void LimitsPolarity(bool value)
        {
            // Sets both switches to the same polarity in one call, using the same true-means-low
            // mapping as the single-switch setters.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    // Two actions are queued back to back for one device and only the second
                    // clears the flag, so the single wait covers both writes, with positive set
                    // before negative.
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.LimitPositivePolaritySMD4 = value ? SignalPolarity.SignalLow : SignalPolarity.SignalHigh;
                    }));
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.LimitNegativePolaritySMD4 = value ? SignalPolarity.SignalLow : SignalPolarity.SignalHigh;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // The SMD3 path uses the same two-action pattern with SMD3API.Polarity values.
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.LimitPositivePolarity = value ? SMD3API.Polarity.Active_Low : SMD3API.Polarity.Active_High;
                    }));
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.LimitNegativePolarity = value ? SMD3API.Polarity.Active_Low : SMD3API.Polarity.Active_High;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Change the stop mode of the positive and negative limits switch. Activate to stop the motor when the limits are activated.
        /// </summary>
        public void LimitsStopMode(bool value)
        {
            // The bool chooses the stop mode for both limit switches at once, through one property
            // per device type.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        // false casts to LimitStopMode 0 and true to 1, whichever members those
                        // underlying values name.
                        device.LimitStopModeSMD4 = (LimitStopMode)Convert.ToInt32(value);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        // SMD3 uses SMD3API.StopMode with the same 0/1 cast.
                        device.LimitStopMode = (SMD3API.StopMode)Convert.ToInt32(value);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Get the stop mode state of the positive and negative limits switch
        /// </summary>
        public bool[] LimitsStopMode()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            bool[] res = new bool[selectedDevice.Count()];

            // Reads back the stop mode, turning the enum into true when its underlying value is
            // nonzero, the reverse of the setter's cast.
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].LimitStopModeSMD4);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].LimitStopMode);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Acceleration frequency in Hz
        /// </summary>
        public void Acceleration(double value)
        {
            // The acceleration is passed on as given, with no check against the frequencies or
            // against zero or negative values.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.Acceleration = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.Acceleration = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Get the acceleration frequency
        /// </summary>
        public double[] Acceleration()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            double[] res = new double[selectedDevice.Count()];

            // Both branches read the same Acceleration property, and non-SMD4 devices of any type
            // land in the else branch.
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = selectedDevice[i].Acceleration;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = selectedDevice[i].Acceleration;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Deceleration frequency in Hz
        /// </summary>
        public void Deceleration(double value)
        {
            // Like Acceleration(double), the value is written unchecked to every SMD3 or SMD4
            // device in the selection.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.Deceleration = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.Deceleration = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Get the deceleration frequency
        /// </summary>
        public double[] Deceleration()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            double[] res = new double[selectedDevice.Count()];

            // Returns Deceleration per device in selection order, read inside each device's queued
            // action.
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = selectedDevice[i].Deceleration;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = selectedDevice[i].Deceleration;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Start frequency in Hz, must not exceed the Step frequency value
        /// </summary>
        public void StartFrequency(double value)
        {
            // The start frequency may not exceed each device's current step frequency. To raise
            // start above the current step, call StepFrequency(double) first, or this check
            // rejects it.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    // StepFrequency is read on the calling thread, outside the queue, and the test
                    // is strict, so equality passes: with a step of 1000 Hz, 1000 is accepted and
                    // 1000.5 throws.
                    if (value > device.StepFrequency)
                    {
                        // Throwing here leaves earlier devices in the selection already updated,
                        // and this device and later ones untouched.
                        throw new ArgumentException(device.DisplayName + " value not valid, must be equal to or lower than Step frequency");
                    }

                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.StartFrequency = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // The SMD3 branch applies the identical rule before queueing its write.
                    if (value > device.StepFrequency)
                    {
                        throw new ArgumentException(device.DisplayName + " value not valid, must be equal to or lower than Step frequency");
                    }

                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.StartFrequency = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Get the start frequency
        /// </summary>
        public double[] StartFrequency()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            double[] res = new double[selectedDevice.Count()];

            // Reads StartFrequency per device, with every non-SMD4 device routed through the else
            // branch.
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = selectedDevice[i].StartFrequency;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = selectedDevice[i].StartFrequency;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Stop frequency in Hz, must not exceed the Step frequency value
        /// </summary>
        public void StopFrequency(double value)
        {
            // The stop frequency obeys the same upper bound as the start frequency, which is the
            // device's current step frequency.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    // The comparison is strict: with a step of 500 Hz, a stop of 500 or 400 is
                    // accepted and 600 throws for that device.
                    if (value > device.StepFrequency)
                    {
                        throw new ArgumentException(device.DisplayName + " value not valid, must be equal to or lower than Step frequency");
                    }

                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.StopFrequency = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // The SMD3 bound check is the same, so a mixed selection applies one rule
                    // throughout.
                    if (value > device.StepFrequency)
                    {
                        throw new ArgumentException(device.DisplayName + " value not valid, must be equal to or lower than Step frequency");
                    }

                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.StopFrequency = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Get the stop frequency
        /// </summary>
        public double[] StopFrequency()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            double[] res = new double[selectedDevice.Count()];

            // Returns StopFrequency per device, and every element is filled before the array is
            // returned.
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = selectedDevice[i].StopFrequency;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue((Action)(() =>
                    {
                        res[i] = selectedDevice[i].StopFrequency;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Step frequency in Hz, must be equal to or greater than the Stop frequency and Start frequency values.
        /// </summary>
        public void StepFrequency(double value)
        {
            // Step frequency must stay at or above both start and stop. To lower it below either
            // of them, lower start and stop first.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    // Both current values are read outside the queue: with start 200 and stop 300,
                    // a step of 250 throws and 300 is accepted.
                    if (value < device.StartFrequency || value < device.StopFrequency)
                    {
                        throw new ArgumentException(device.DisplayName + " value not valid, must be equal to or greater than Stop frequency and Start frequency");
                    }

                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.StepFrequency = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // The same dual check guards SMD3 devices before the write is queued.
                    if (value < device.StartFrequency || value < device.StopFrequency)
                    {
                        throw new ArgumentException(device.DisplayName + " value not valid, must be equal to or greater than Stop frequency and Start frequency");
                    }

                    scriptCommandInQueue = true;
                    device.smdService.Enqueue((Action)(() =>
                    {
                        device.StepFrequency = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }
    }
}
