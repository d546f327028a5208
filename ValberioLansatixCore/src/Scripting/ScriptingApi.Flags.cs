/*
 * Script calls that report one flag or flag word for every selected device, in selection order,
 * and that set or read UseExternal. Each getter throws on an empty selection, sizes its result to
 * the selection, then handles one device at a time. For that device it raises scriptCommandInQueue
 * and, for the flag reads, calls QueueFlags. It then enqueues a small action on the device's
 * smdService that copies a view-model property into the result and clears the mark, and calls
 * WaitExecuteInstruction before moving on. Among the getters, the two device-type branches differ
 * only in ErrorFlags and StatusFlags, which read separate SMD4 properties.
 */
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Windows.Controls;
using System.Linq;
using System.Windows;
using Jint.Runtime.Interop;

namespace Valberio.Lansatix.Core.Scripting
{
    public partial class ScriptingApi
    {
        /// <summary>
        /// Returns JoystickEnable for each selected device. Unlike the flag getters further down,
        /// it makes no QueueFlags call first, so it copies whatever the view model holds when the
        /// queued action runs.
        /// </summary>
        public bool[] JoystickAutoSelect()
        {
            // An empty selection is rejected before anything is queued, so the script gets an
            // error rather than an empty array.
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            // Slot i belongs to selectedDevice[i]; with two devices selected, the script receives
            // a two-element array.
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    // Raised before enqueuing and lowered by the queued action itself, so it stays
                    // true until this device's action has run.
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // If JoystickEnable is numeric, Convert.ToBoolean maps 0 to false and any
                        // other value to true.
                        res[i] = Convert.ToBoolean(selectedDevice[i].JoystickEnable);
                        scriptCommandInQueue = false;
                    });
                    // The lambda reads the loop variable i when it runs, not when it is queued, so
                    // the loop must not advance until the action has finished; this call holds it
                    // there.
                    WaitExecuteInstruction();
                }
                else
                {
                    // Every type other than SMD4 lands here and runs the same steps as the branch
                    // above.
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].JoystickEnable);
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Writes value to UseExternal on each selected device, one queued assignment at a time;
        /// devices that are neither SMD4 nor SMD3 are skipped without error.
        /// </summary>
        public void UseExternalEnable(bool value)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            // Shares the empty-selection check of the getters, but loops with foreach because it
            // fills no result.
            foreach (var device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        // The assignment runs inside the device's queue rather than on the
                        // script's thread. The foreach variable is captured afresh per iteration,
                        // so each action sets its own device.
                        device.UseExternal = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.UseExternal = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }


        /// <summary>
        /// This overload takes no argument and reads UseExternal back. Unlike the setter, it does
        /// not skip other device types, since every non-SMD4 device goes through the else branch.
        /// </summary>
        public bool[] UseExternalEnable()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            // One slot per selected device; an SMD3 or any other non-SMD4 device is read through
            // the else branch.
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Convert.ToBoolean returns a bool argument unchanged, and turns a numeric
                        // one into false only for 0.
                        res[i] = Convert.ToBoolean(selectedDevice[i].UseExternal);
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = Convert.ToBoolean(selectedDevice[i].UseExternal);
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns each device's error flags as an integer word, refreshed first. SMD4 and other
        /// devices keep them in different properties, so this is one of the two getters whose
        /// branches actually differ.
        /// </summary>
        public int[] ErrorFlags()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            // int[] because the SMD4 and non-SMD4 flag words are both cast to int below.
            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    // QueueFlags is called before the copy is enqueued, so the copy sits behind
                    // whatever flag read it queues and picks up the refreshed values.
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // The cast hands the script the raw numeric value of the flag word; the
                        // script must test individual bits itself.
                        res[i] = (int)selectedDevice[i].Smd4ErrorFlags;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    // The refresh is requested for non-SMD4 devices too, before errorFlags is
                    // copied.
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Non-SMD4 devices report through errorFlags instead of Smd4ErrorFlags.
                        res[i] = (int)selectedDevice[i].errorFlags;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Reports TshortErrorFlag for each device after a flag refresh; both branches are the
        /// same.
        /// </summary>
        public bool[] TemperatureSensorShortedFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    // Refresh before copy; with the two swapped, the copy would be queued ahead of
                    // whatever QueueFlags adds.
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // The property is already a bool, so it is copied without the
                        // Convert.ToBoolean used in the getters above.
                        res[i] = selectedDevice[i].TshortErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].TshortErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Same pattern as the shorted-sensor getter, but reading TopenErrorFlag.
        /// </summary>
        public bool[] TemperatureSensorOpenFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Read inside the queued action rather than on the script thread, so the
                        // read happens in queue order, after what QueueFlags put there.
                        res[i] = selectedDevice[i].TopenErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].TopenErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns TovrErrorFlag for each selected device, refreshing the flags first.
        /// </summary>
        public bool[] MotorOverTemperatureFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    // Every boolean flag getter from here on repeats this refresh, copy and wait
                    // sequence with a different property.
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].TovrErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    // Each device is fully read before the next one is touched, so reading N
                    // devices means N waits in sequence.
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].TovrErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }


        /// <summary>
        /// Returns MotorShortErrorFlag for each device; the else branch, taken by every non-SMD4
        /// type, performs identical steps.
        /// </summary>
        public bool[] MotorShortFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // res.Count() is fixed at the selection size taken above, so i stays
                        // within both res and selectedDevice while the selection is unchanged.
                        res[i] = selectedDevice[i].MotorShortErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].MotorShortErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns ExternalDisableErrorFlag for each device; the script-facing name and the
        /// property name differ.
        /// </summary>
        public bool[] ExternalInhibitFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // The copy and the clearing of scriptCommandInQueue happen in that order
                        // inside one action, so once the mark is clear, res[i] is already written.
                        res[i] = selectedDevice[i].ExternalDisableErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].ExternalDisableErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns EmergencyStopErrorFlag for each selected device after refreshing its flags.
        /// </summary>
        public bool[] EmergencyStopFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    // The mark is raised before any work for this device enters its queue,
                    // including what QueueFlags adds.
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].EmergencyStopErrorFlag;
                        scriptCommandInQueue = false;
                    });        
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].EmergencyStopErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns ConfigErrorFlag for each selected device, refreshed through QueueFlags before
        /// each copy.
        /// </summary>
        public bool[] ConfigurationErrorFlag()
        {

            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Slots of a new bool[] start false; a slot turns true only when this copy
                        // stores true.
                        res[i] = selectedDevice[i].ConfigErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].ConfigErrorFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }


        /// <summary>
        /// Returns each device's status flags as an integer word. This is the second getter whose
        /// branches read different properties: Smd4StatusFlags for SMD4 and statusFlag for every
        /// other type.
        /// </summary>
        public int[] StatusFlags()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                // Both branches refresh the flags the same way; only the property read afterwards
                // differs.
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // As in ErrorFlags, the script gets the raw numeric word and must mask
                        // bits itself.
                        res[i] = (int)selectedDevice[i].Smd4StatusFlags;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Other device types keep their status word in statusFlag.
                        res[i] = (int)selectedDevice[i].statusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns JsconStatusFlag for each device after a flag refresh.
        /// </summary>
        public bool[] JoystickConnectedFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Copied as the queued action runs, so it reflects the view model at that
                        // moment rather than at the time of the call.
                        res[i] = selectedDevice[i].JsconStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].JsconStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns LimitNegativeStatusFlag for each device; LimitPositiveFlag below has the same
        /// shape.
        /// </summary>
        public bool[] LimitNegativeFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // A later change to the property does not affect the returned array; each
                        // slot is a snapshot taken here.
                        res[i] = selectedDevice[i].LimitNegativeStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].LimitNegativeStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }


        /// <summary>
        /// Returns LimitPositiveStatusFlag for each selected device, refreshing the flags first.
        /// </summary>
        public bool[] LimitPositiveFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].LimitPositiveStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].LimitPositiveStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns ExtenStatusFlag for each device. It reports the status flag, unlike the
        /// UseExternalEnable() overload above, which reads the UseExternal setting and queues no
        /// flag refresh.
        /// </summary>
        public bool[] ExternalEnableFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    // Refresh first so the copy reflects the device's current state rather than a
                    // value from an earlier read.
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].ExtenStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].ExtenStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns IdentStatusFlag for each device after a flag refresh.
        /// </summary>
        public bool[] IdentModeActiveFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].IdentStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].IdentStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns StandbyStatusFlag for each device; the last of the flag getters, it follows the
        /// same refresh, copy and wait steps.
        /// </summary>
        public bool[] MotorStandbyFlag()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // StandbyStatusFlag is also what the motion calls poll while waiting for a
                        // move to finish.
                        res[i] = selectedDevice[i].StandbyStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].QueueFlags();
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        res[i] = selectedDevice[i].StandbyStatusFlag;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
            // Results come back in the same order as selectedDevice, one per device.
            return res;
        }
    }
}
