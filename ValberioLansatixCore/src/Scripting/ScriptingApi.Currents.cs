/*
 * Runs script commands that set or read stop, current, sensor, freewheel, resolution and limit
 * settings on every selected device, sending SMD4 and SMD3 controllers to their own properties or
 * controller calls. Every device operation uses the same handshake: scriptCommandInQueue is set
 * true, one or more lambdas are enqueued on that device's smdService, the last of which sets the
 * flag false, and WaitExecuteInstruction is called before the next device is touched. Setters loop
 * over selectedDevice and skip devices of any other type. Getters allocate one result slot per
 * selected device, let the queued action fill it, and return the array in selection order. Every
 * method except EmergencyStop rejects an empty selection with ArgumentException before queuing
 * anything.
 */
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Linq;

namespace Valberio.Lansatix.Core.Scripting
{
    public partial class ScriptingApi
    {
        /// <summary>
        /// Both branches set StartEnabled true and StopEnabled false on the calling thread before
        /// queuing. Those flags therefore change as soon as the command is issued, not when the
        /// controller call runs. The SMD4 branch calls smd4Controller.QuickStop and the SMD3 branch
        /// calls smdController.QuickStop.
        /// </summary>
        public void QuickStop()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                // A device whose type is neither SMD4 nor SMD3 matches neither branch, so it gets
                // no stop call and its Start/Stop flags stay as they were.
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    // The flag is raised before Enqueue so that it is already true when the action
                    // could first run. The action lowers it only as its last step.
                    scriptCommandInQueue = true;
                    device.StartEnabled = true;
                    device.StopEnabled = false;
                    device.smdService.Enqueue(() =>
                    {
                        device.Device.smd4Controller.QuickStop();
                        // The flag is cleared inside the action, after the controller call
                        // returns, so it stays true for the whole time the stop is pending or
                        // running.
                        scriptCommandInQueue = false;
                    });
                    // WaitExecuteInstruction is called once per device, so the devices are handled
                    // one after another in selection order.
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.StartEnabled = true;
                    device.StopEnabled = false;
                    device.smdService.Enqueue(() =>
                    {
                        device.Device.smdController.QuickStop();
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// This method has no empty-selection check, unlike every other command here. An empty
        /// selectedDevice makes the loop run zero times, and the method returns without an
        /// exception.
        /// </summary>
        public void EmergencyStop()
        {
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.StartEnabled = true;
                    device.StopEnabled = false;
                    // Two separate actions are queued. The first holds only the emergency stop.
                    // The second calls QueueFlags and clears scriptCommandInQueue, so the flag is
                    // cleared by the second action and not by the stop itself.
                    device.smdService.Enqueue(() =>
                    {
                        device.Device.smd4Controller.EmergencyStop();
                    });

                    // QueueFlags runs inside a queued action here, whereas Resolution calls it
                    // directly on the calling thread.
                    device.smdService.Enqueue(() =>
                    {
                        device.QueueFlags();
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.StartEnabled = true;
                    device.StopEnabled = false;
                    device.smdService.Enqueue(() =>
                    {
                        device.Device.smdController.EmergencyStop();
                    });

                    device.smdService.Enqueue(() =>
                    {
                        device.QueueFlags();
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// The same integer is checked against the SMD3 Tsel enum and the SMD4
        /// TemperatureSensorType enum before any device is touched. A value defined in only one of
        /// the two enums is rejected even when only that controller type is selected, and a
        /// rejected value leaves every device unchanged.
        /// </summary>
        public void SensorSelect(int value)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            if (!Enum.IsDefined(typeof(SMD3API.Tsel), value))
                throw new ArgumentException("Value out of range");

            if (!Enum.IsDefined(typeof(Equipment.SMD4Api.TemperatureSensorType), value))
                throw new ArgumentException("Value out of range");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        // The int is cast directly to the enum; the two IsDefined checks above
                        // guarantee it names a member of both enums.
                        device.TemperatureSensorSMD4 = (Equipment.SMD4Api.TemperatureSensorType)value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.TemperatureSensor = (SMD3API.Tsel)value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Returns one entry per selected device, in the order of selectedDevice, holding the
        /// integer value of that device's sensor enum. Each entry is written by the queued action
        /// rather than on the calling thread. With two devices, res has length 2, and res[0] and
        /// res[1] are filled by their own actions.
        /// </summary>
        public int[] SensorSelect()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            // res is sized from selectedDevice, so res.Count() in the loop bound equals the
            // selection size and i indexes both in step.
            int[] res = new int[selectedDevice.Count()];
            for (var i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = (int)selectedDevice[i].TemperatureSensorSMD4;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any type other than SMD4 takes this branch and is read through the SMD3
                    // TemperatureSensor property. The setter, by contrast, skips types that are
                    // neither SMD4 nor SMD3.
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = (int)selectedDevice[i].TemperatureSensor;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Both branches read the same MotorTemperature property and return it as a string per
        /// device. The type test only decides which branch queues the identical read.
        /// </summary>
        public string[] MotorTemperature()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            string[] res = new string[selectedDevice.Count()];
            for (var i=0;i<res.Count();i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].MotorTemperature;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any non-SMD4 device lands here, and the read is the same as in the SMD4
                    // branch.
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].MotorTemperature;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Writes the double unchanged to the RunCurrent property of every SMD4 or SMD3 device. No
        /// range check is made in this method.
        /// </summary>
        public void RunCurrent(double value)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        // The property is assigned inside the queued action, so the write happens
                        // on whatever runs smdService, not on the script's calling thread.
                        device.RunCurrent = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.RunCurrent = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Reads RunCurrent from each selected device into res[i]. A non-SMD4 device uses the else
        /// branch, which performs the same read.
        /// </summary>
        public double[] RunCurrent()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            double[] res = new double[selectedDevice.Count()];
            for (var i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].RunCurrent;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].RunCurrent;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Writes AccelerationCurrent on each SMD4 or SMD3 device through the same queue-and-wait
        /// handshake. Other device types are skipped and no range check is made here.
        /// </summary>
        public void AccelerationCurrent(double value)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.AccelerationCurrent = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.AccelerationCurrent = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Returns AccelerationCurrent for every selected device, in selection order. Both branches
        /// read the same property.
        /// </summary>
        public double[] AccelerationCurrent()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            double[] res = new double[selectedDevice.Count()];
            for (var i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].AccelerationCurrent;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].AccelerationCurrent;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Writes HoldCurrent on each SMD4 or SMD3 device, one device at a time, with no range
        /// check in this method.
        /// </summary>
        public void HoldCurrent(double value)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.HoldCurrent = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.HoldCurrent = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Returns HoldCurrent per selected device. A non-SMD4 device is read through the else
        /// branch, which reads the same property.
        /// </summary>
        public double[] HoldCurrent()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            double[] res = new double[selectedDevice.Count()];
            for (var i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].HoldCurrent;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].HoldCurrent;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Although the script command is named PowerdownDelay, the value goes to the device's
        /// PowerDownDelay property, unchanged for both controller types.
        /// </summary>
        public void PowerdownDelay(double value)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.PowerDownDelay = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.PowerDownDelay = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Returns PowerDownDelay per selected device, in the order of selectedDevice.
        /// </summary>
        public double[] PowerdownDelay()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            double[] res = new double[selectedDevice.Count()];
            for (var i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].PowerDownDelay;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].PowerDownDelay;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Writes CurrentReductionDelay on every SMD4 or SMD3 device. Devices of other types are
        /// skipped without an error.
        /// </summary>
        public void CurrentReductionDelay(double value)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.CurrentReductionDelay = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.CurrentReductionDelay = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Returns CurrentReductionDelay per selected device, filling res[i] from the queued action
        /// for device i.
        /// </summary>
        public double[] CurrentReductionDelay()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            double[] res = new double[selectedDevice.Count()];
            for (var i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].CurrentReductionDelay;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].CurrentReductionDelay;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Like SensorSelect, the integer must be a defined member of both the SMD3 and the SMD4
        /// Freewheel enums. A value outside either enum throws before any device is changed.
        /// </summary>
        public void Freewheel(int value)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            if (!Enum.IsDefined(typeof(SMD3API.Freewheel), value))
                throw new ArgumentException("Value out of range");

            if (!Enum.IsDefined(typeof(Equipment.SMD4Api.Freewheel), value))
                throw new ArgumentException("Value out of range");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        // SMD4 devices receive the value through FreewheelSMD4, while SMD3 devices
                        // use the Freewheel property below.
                        device.FreewheelSMD4 = (Equipment.SMD4Api.Freewheel)value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.Freewheel = (SMD3API.Freewheel)value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Returns each device's freewheel setting as an integer, read from FreewheelSMD4 on SMD4
        /// devices and from Freewheel on every other type.
        /// </summary>
        public int[] Freewheel()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            int[] res = new int[selectedDevice.Count()];
            for (var i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = (int)selectedDevice[i].FreewheelSMD4;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = (int)selectedDevice[i].Freewheel;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// The value must be defined in both SMD3API.Res and SMD4Api.MicrostepResolution, otherwise
        /// the method throws "Value not valid". Each device must also report standby before its
        /// resolution is written.
        /// </summary>
        public void Resolution(int value)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            if (!Enum.IsDefined(typeof(SMD3API.Res), value))
                throw new ArgumentException("Value not valid");

            if (!Enum.IsDefined(typeof(Equipment.SMD4Api.MicrostepResolution), value))
                throw new ArgumentException("Value not valid");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    // QueueFlags is called on the calling thread, and after it an action that only
                    // clears scriptCommandInQueue is enqueued. Waiting for that action marks the
                    // point after which StandbyStatusFlag is read.
                    device.QueueFlags();
                    device.smdService.Enqueue(() =>
                    {
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();

                    // If a device is not in standby, an ArgumentException carrying its DisplayName
                    // is thrown. Devices earlier in selectedDevice already hold the new
                    // resolution, and the remaining devices are not touched.
                    if (!device.StandbyStatusFlag)
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");

                    // The flag is raised again for a second round trip, which performs the actual
                    // write once standby has been confirmed.
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.MicroStepResolutionSMD4 = (Equipment.SMD4Api.MicrostepResolution)value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    // The SMD3 path repeats the SMD4 sequence: refresh flags, wait, check standby,
                    // then write MicroStepResolution.
                    device.QueueFlags();
                    device.smdService.Enqueue(() =>
                    {
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();

                    if (!device.StandbyStatusFlag)
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");

                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.MicroStepResolution = (SMD3API.Res)value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Returns each device's microstep resolution as an integer, read from
        /// MicroStepResolutionSMD4 on SMD4 devices and from MicroStepResolution on all other types.
        /// </summary>
        public int[] Resolution()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            int[] res = new int[selectedDevice.Count()];
            for (var i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = (int)selectedDevice[i].MicroStepResolutionSMD4;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = (int)selectedDevice[i].MicroStepResolution;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }

            return res;
        }

        /// <summary>
        /// Assigns the bool to GlobalLimits on every SMD4 or SMD3 device through the usual
        /// queue-and-wait handshake.
        /// </summary>
        public void LimitsEnable(bool value)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.GlobalLimits = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.GlobalLimits = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Returns one bool per selected device, in selection order.
        /// </summary>
        public bool[] LimitsEnable()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (var i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // GlobalLimits passes through Convert.ToBoolean, so whatever type the
                        // property has is reduced to a bool in the result.
                        res[i] = Convert.ToBoolean(selectedDevice[i].GlobalLimits);
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].GlobalLimits);
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }

            return res;
        }
    }
}
