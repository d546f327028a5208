/*
 * Gives scripts read and write access to position, stepping, wait-time, bake and boost settings on
 * every selected SMD3 or SMD4 controller, one value per device. Every access uses the same
 * handshake: set scriptCommandInQueue, enqueue a lambda on that device's smdService that does the
 * work and clears the flag, then call WaitExecuteInstruction before touching the next device.
 * Getters fill an array in selectedDevice order, so element k of the result belongs to
 * selectedDevice[k]. Writers that depend on motor state or mode first call QueueFlags and wait,
 * then test the refreshed flag before queueing the change. Every method throws ArgumentException
 * when nothing is selected.
 */
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Linq;
using static Valberio.Lansatix.Core.ViewModels.CandidatesViewModel;
using Valberio.Equipment.SMD4Api;

namespace Valberio.Lansatix.Core.Scripting
{
    public partial class ScriptingApi
    {
        /// <summary>
        /// Reads StepFrequency from each selected device through that device's service queue. Any
        /// device whose type is not SMD4 takes the second branch, which here performs the same
        /// read, so the split changes nothing for this property.
        /// </summary>
        public double[] StepFrequency()
        {
            // An empty selection is reported as an error rather than as an empty array, so scripts
            // never receive a zero-length result.
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            // The array is sized once from the selection, and each slot is written by the queued
            // lambda for that index.
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    // The flag is raised before the enqueue and cleared only inside the queued
                    // action, so it stays set until the service has actually run this read.
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        // The lambda captures the loop variable i itself, not a copy, so it
                        // depends on the wait below finishing before the loop advances i.
                        res[i] = selectedDevice[i].StepFrequency;
                        scriptCommandInQueue = false;
                    }));
                    // This call blocks per device, so devices are read strictly one after another
                    // in selection order: three selected devices mean three separate round trips.
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].StepFrequency;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Same per-device handshake as StepFrequency(), but ActualStepFrequency is held as text,
        /// so it is converted to a double inside the queued action.
        /// </summary>
        public double[] ActualStepFrequency()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        // Double.Parse uses the current culture and throws FormatException when
                        // the text is empty or not numeric.
                        res[i] = Double.Parse(selectedDevice[i].ActualStepFrequency);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = Double.Parse(selectedDevice[i].ActualStepFrequency);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Overwrites the position counter of every selected device with value, and refuses any
        /// device not in standby. Each device costs two round trips, one to refresh flags and one
        /// to write. Because devices are handled in order, a refusal on a later device leaves
        /// earlier devices already rewritten.
        /// </summary>
        public void ActualPosition(int value)
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    // QueueFlags runs first; the action queued after it does nothing but clear the
                    // flag, so the wait below follows the QueueFlags call before StandbyStatusFlag
                    // is read.
                    device.QueueFlags();
                    device.smdService.Enqueue(new Action(() =>
                    {
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                    // StandbyStatusFlag is read on the calling thread after the wait, and false
                    // aborts the whole call with an ERR -1 message that names the device.
                    if (!device.StandbyStatusFlag)
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        // The controller value and the view model's AbsolutePosition text are set
                        // in one action, so ActualPosition() reads back the same number: 1500 is
                        // stored as "1500".
                        device.Device.smd4Controller.ActualPosition = value;
                        device.AbsolutePosition = value.ToString();
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == ControllerType.SMD3)
                {
                    // SMD3 follows the same two-step sequence through smdController. A device of
                    // any other type is skipped without error here, whereas the getters send every
                    // non-SMD4 device down their SMD3 branch.
                    scriptCommandInQueue = true;
                    device.QueueFlags();
                    device.smdService.Enqueue(new Action(() =>
                    {
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                    if (!device.StandbyStatusFlag)
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.Device.smdController.ActualPosition = value;
                        device.AbsolutePosition = value.ToString();
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Reports positions by parsing the AbsolutePosition text held in each view model inside
        /// the queued action. Right after ActualPosition(1500) on one device, with nothing else
        /// changing that text, it returns [1500.0].
        /// </summary>
        public double[] ActualPosition()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            // The result is double even though the setter takes an int, so whole numbers come back
            // as, for example, 1500.0.
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        // A non-numeric or empty AbsolutePosition string makes double.Parse throw
                        // FormatException inside the action.
                        res[i] = double.Parse(selectedDevice[i].AbsolutePosition);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = double.Parse(selectedDevice[i].AbsolutePosition);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Writes value as the relative position of every selected device and stores it as text in
        /// the view model's RelativePosition. The SMD3 branch checks StandbyStatusFlag before
        /// writing, but the SMD4 branch only refreshes flags and writes without that check.
        /// </summary>
        public void RelativePosition(int value)
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.QueueFlags();
                    device.smdService.Enqueue(new Action(() =>
                    {
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        // SMD4 goes through smd4Controller. The view-model text is set in the same
                        // action so that RelativePosition() reports the value just written.
                        device.Device.smd4Controller.RelativePosition = value;
                        device.RelativePosition = value.ToString();
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.QueueFlags();
                    device.smdService.Enqueue(new Action(() =>
                    {
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                    // An SMD3 device is refused unless its refreshed standby flag is set, and the
                    // message is the same ERR -1 text that ActualPosition(int) uses.
                    if (!device.StandbyStatusFlag)
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.Device.smdController.RelativePosition = value;
                        device.RelativePosition = value.ToString();
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Parses the RelativePosition text that RelativePosition(int) writes, so after
        /// RelativePosition(-200) on one device, with no other change to that text, it returns
        /// [-200.0].
        /// </summary>
        public double[] RelativePosition()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = double.Parse(selectedDevice[i].RelativePosition);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = double.Parse(selectedDevice[i].RelativePosition);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Sets WaitTime on each selected SMD3 or SMD4 device through its queue. The value is
        /// passed on unchecked, and devices of other types are skipped.
        /// </summary>
        public void ZerowaitTime(double value)
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.WaitTime = value;
                        scriptCommandInQueue = false;
                    }));
                    // The wait comes before the next device, so a later device never starts its
                    // write while an earlier one is still pending.
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.WaitTime = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Returns WaitTime per device in selection order. Non-SMD4 devices go through the second
        /// branch whatever their actual type.
        /// </summary>
        public double[] ZerowaitTime()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].WaitTime;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].WaitTime;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// The script's MicrostepTransition maps onto the view model's FullStepTransition property.
        /// Both device types use that same property, so the branches differ only in which types
        /// they let through.
        /// </summary>
        public void MicrostepTransition(double value)
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.FullStepTransition = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.FullStepTransition = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Reads FullStepTransition back per device, the same property that
        /// MicrostepTransition(double) writes.
        /// </summary>
        public double[] MicrostepTransition()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].FullStepTransition;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].FullStepTransition;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Sets the step edge only on devices in step/direction mode. Here QueueFlags runs inside
        /// the queued action rather than on the calling thread, and the mode is read after the
        /// wait.
        /// </summary>
        public void StepEdge(bool value)
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.QueueFlags();
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                    // Smd4Mode is read on the calling thread. Any mode other than StepDirection
                    // throws ERR -6, which leaves this device and later ones unchanged while
                    // earlier devices keep the new edge.
                    if (device.Smd4Mode != Equipment.SMD4Api.Mode.StepDirection)
                        throw new ArgumentException(device.DisplayName + " ERR -6 Not possibile in mode");
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        // Convert.ToInt32 maps false to 0 and true to 1, so the bool selects the
                        // StepDirectionEdge member whose underlying value is 0 or 1.
                        device.StepEdgeSMD4 = (StepDirectionEdge)Convert.ToInt32(value);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.QueueFlags();
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                    // The SMD3 gate compares against SMD3API.Mode.StepDir and uses the same ERR -6
                    // message, then writes an SMD3API.Edge with the same 0/1 mapping.
                    if (device.Smd3Mode != SMD3API.Mode.StepDir)
                        throw new ArgumentException(device.DisplayName + " ERR -6 Not possibile in mode");
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.StepEdge = (SMD3API.Edge)Convert.ToInt32(value);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Turns the stored edge enum back into a bool. Convert.ToBoolean on an enum is true when
        /// its underlying value is nonzero, so 1 reads as true and 0 as false, matching the setter.
        /// No mode check is made on reads.
        /// </summary>
        public bool[] StepEdge()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].StepEdgeSMD4);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].StepEdge);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// SMD4 stores the bool directly in StepInterpolationSMD4. SMD3 needs an SMD3API.Interp
        /// enum, built from 0 for false and 1 for true.
        /// </summary>
        public void StepInterpolation(bool value)
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.StepInterpolationSMD4 = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.StepInterpolation = (SMD3API.Interp)Convert.ToInt32(value);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Reverses the setter's mapping. The SMD4 bool is returned as is, and the SMD3 enum
        /// becomes true when its underlying value is nonzero.
        /// </summary>
        public bool[] StepInterpolation()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].StepInterpolationSMD4;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].StepInterpolation);
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Writes the same integer BakeTemp to every selected device. No range check is made here.
        /// </summary>
        public void BakeTemperature(int value)
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.BakeTemp = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.BakeTemp = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Returns ints rather than doubles, matching the int that BakeTemperature(int) accepts.
        /// </summary>
        public int[] BakeTemperature()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].BakeTemp;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].BakeTemp;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Applies to SMD4 only. An SMD3 in the selection throws when it is reached, after any SMD4
        /// devices ahead of it in the selection have already been switched.
        /// </summary>
        public void BoostEnable(bool value)
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(new Action(() =>
                    {
                        device.BoostEnableSMD4 = value;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == ControllerType.SMD3)
                {
                    throw new ArgumentException("The SMD3 does not have boost functionality");
                }
            }
        }

        /// <summary>
        /// Any non-SMD4 device aborts the read with an exception, so a mixed selection returns no
        /// array even though the SMD4 devices before it were already queried.
        /// </summary>
        public bool[] BoostEnable()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].BoostEnableSMD4;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    throw new ArgumentException("The SMD3 does not have boost functionality");
                }
            }

            return res;
        }

        /// <summary>
        /// Reads DisableBoostJumperFittedSMD4 per device and requires every selected device to be
        /// SMD4, as BoostEnable() does.
        /// </summary>
        public bool[] BoostJumperDisabledFlag()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].DisableBoostJumperFittedSMD4;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    throw new ArgumentException("The SMD3 does not have boost functionality");
                }
            }

            return res;
        }

        /// <summary>
        /// Reads BoostOperationalStatusFlag through the queue without calling QueueFlags first, so
        /// it returns whatever value the view model holds when the action runs.
        /// </summary>
        public bool[] BoostOperationalFlag()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].BoostOperationalStatusFlag;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    throw new ArgumentException("The SMD3 does not have boost functionality");
                }
            }

            return res;
        }

        /// <summary>
        /// Reports BoostUVLOFlag per SMD4 device. Every other device type reaches the throwing
        /// branch.
        /// </summary>
        public bool[] BoostUVLOFlag()
        {
            if (selectedDevice.Count() == 0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(new Action(() =>
                    {
                        res[i] = selectedDevice[i].BoostUVLOFlag;
                        scriptCommandInQueue = false;
                    }));
                    WaitExecuteInstruction();
                }
                else // SMD3
                {
                    throw new ArgumentException("The SMD3 does not have boost functionality");
                }
            }

            return res;
        }
    }
}
