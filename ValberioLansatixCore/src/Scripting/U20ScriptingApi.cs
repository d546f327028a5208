/*
 * Gives scripts a blocking API over a shared collection of Upsilon20ViewModel devices. A script
 * first picks devices with one of the Select overloads, and most other members then act on each
 * device in selectedDevice in turn. Each device operation is wrapped in a job passed to that
 * device's smdService.Enqueue. The shared scriptCommandInQueue flag is set to true before queuing,
 * and the job sets it back to false as its last step. WaitExecuteInstruction spins on that flag,
 * so the script thread goes on only after the job has run, and only one job is awaited at a time.
 * Setters stop at the first device that fails a check, leaving earlier devices already changed;
 * getters return one array element per selected device, in selection order.
 */
using Valberio.Lansatix.Core.ViewModels;
using Valberio.Lansatix.Core.Models;
using SMD3API;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Upsilon20API;
using Valberio.Lansatix.Core.Scripting;

namespace Valberio.Lansatix.Core.Scripting
{
    /// <summary>
    /// Holds no device state of its own beyond the current selection and the completion flag. The
    /// device collection is the caller's own instance, stored by reference, so devices added to it
    /// or removed from it elsewhere are seen here at once.
    /// </summary>
    public class U20ScriptingApi
    {
        /// <summary>
        /// Supplies the command line used by Log and ClearLog, the Delay used by the delay methods,
        /// and the State that WaitExecuteInstruction and WaitMotorMovingInstruction poll for a stop
        /// request.
        /// </summary>
        private readonly ScriptingEngineService _scriptingEngineService;

        /// <summary>
        /// The int Select overloads treat their arguments as zero-based positions in this
        /// collection, so an index names a different device after devices are added or removed.
        /// </summary>
        private readonly ObservableCollection<Upsilon20ViewModel> _devices;

        /// <summary>
        /// Re-read from the engine service on every Log and ClearLog call instead of being cached
        /// in the constructor, so it follows whichever command line the service holds at that
        /// moment.
        /// </summary>
        private CommandLine _commandLine;

        /// <summary>
        /// Current selection. Every Select overload clears it first, so a failed selection leaves
        /// it empty or holding only the devices added before the failure. It is typed as
        /// DeviceBaseClassViewModel, but only items from _devices are ever added here.
        /// </summary>
        private readonly ObservableCollection<DeviceBaseClassViewModel> selectedDevice = new ObservableCollection<DeviceBaseClassViewModel>();

        /// <summary>
        /// Completion handshake between the script thread and the device services. It is set true
        /// just before a job is queued, cleared by that job as its last step, and polled by
        /// WaitExecuteInstruction. Because it is a single flag, it tracks one job at a time, so
        /// each method waits before it queues the next tracked job.
        /// </summary>
        public bool scriptCommandInQueue = false;

        /// <summary>
        /// Both references are stored as given. The selection starts empty, so every
        /// selection-based method throws "No devices selected" until a Select call adds a device.
        /// </summary>
        public U20ScriptingApi(ScriptingEngineService scriptingEngineService, ObservableCollection<Upsilon20ViewModel> devices)
        {

            _devices = devices;
            _scriptingEngineService = scriptingEngineService;
        }

        // A job that fails twice is dropped by the device's service and never clears the flag: a stop request ends the wait.
        public void WaitExecuteInstruction()
        {
            // The loop polls every millisecond and has no timeout. Only the queued job clearing
            // the flag, or the engine reaching StopPending, ends it.
            while (scriptCommandInQueue == true)
            {
                // When a stop request ends the wait this way, the flag is left set to true. Every
                // tracked call sets it to true again before queuing, so the next call's handshake
                // is not affected.
                if (_scriptingEngineService.State == ScriptingEngineService.EngineState.StopPending)
                    throw new ScriptStoppedException();
                Thread.Sleep(1);
            }
        }

        // Reads the flags again until the motor is in standby (the move has ended), or the script is stopped.
        public void WaitMotorMovingInstruction(DeviceBaseClassViewModel device)
        {
            // The body runs at least once, so the flags are refreshed even when the motor is
            // already in standby. If the engine reaches StopPending during the inner wait,
            // WaitExecuteInstruction throws before the loop condition is tested again.
            do
            {
                Thread.Sleep(1);
                // QueueFlags is called here directly on the script thread, whereas most other
                // methods call it inside a queued job. The job queued next does nothing but clear
                // the flag, so the wait ends when the device service runs that job.
                device.QueueFlags();
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() => scriptCommandInQueue = false);
                WaitExecuteInstruction();
            }
            while (device.StandbyStatusFlag == false && _scriptingEngineService.State != ScriptingEngineService.EngineState.StopPending);
        }

        /// <summary>
        /// With a selection, the write runs inside a job on the first selected device's service,
        /// after any jobs already queued there, and the script waits for it. With no selection, the
        /// write happens at once on the calling thread. Only the first selected device is used,
        /// even when several are selected.
        /// </summary>
        public void Log(string text)
        {           
            if (selectedDevice.Count > 0)
            {
                scriptCommandInQueue = true;
                selectedDevice.First().smdService.Enqueue(() =>
                {
                    // The command line is fetched inside the job, so the job uses whatever the
                    // engine service holds when it actually runs.
                    _commandLine = _scriptingEngineService.commandLine;
                    _commandLine.WriteLine(text);
                    scriptCommandInQueue=false;
                });             
                WaitExecuteInstruction();
            }
            else
            {
                _commandLine=_scriptingEngineService.commandLine;
                _commandLine.WriteLine(text);                
            }
        }

        /// <summary>
        /// Always runs directly on the calling thread with no device job, whether or not devices
        /// are selected, so it is not ordered with jobs still waiting in any device queue.
        /// </summary>
        public void ClearLog()
        {
           _commandLine = _scriptingEngineService.commandLine;
            _commandLine.ClearOutput();
        }

        /// <summary>
        /// Zero is accepted and negative values are rejected. The wait itself, including how it
        /// reacts to a stop request, is handled by the engine service's Delay.
        /// </summary>
        public void Delayms(int ms)
        {
            if (ms < 0) throw new ArgumentException("Value out of range");
            _scriptingEngineService.Delay(ms);
        }

        /// <summary>
        /// The parameter holds seconds despite its name. The upper bound keeps ms * 1000 inside
        /// int: 2147483 * 1000 = 2147483000, which is below int.MaxValue 2147483647, while 2147484
        /// * 1000 would overflow. Zero is allowed.
        /// </summary>
        public void DelaySeconds(int ms)
        {
            if (ms < 0 || ms > 2147483)
                throw new ArgumentException("Value out of range");
            _scriptingEngineService.Delay(ms * 1000);
        }

        /// <summary>
        /// Matches on Device.Name and takes only the first device with that name. It returns false
        /// when no name matches, or when the matching device's Status is not Ready; in both cases
        /// the selection stays empty.
        /// </summary>
        public bool Select(string name)
        {
            selectedDevice.Clear();
            if (_devices.Any(x => x.Device.Name == name))
            {
                foreach (var device in _devices)
                {
                    if (device.Device.Name == name)
                    {
                        if (device.Device.Status == DeviceModel.State.Ready)
                        {
                            selectedDevice.Add(device);
                            return true;      
                        }
                        return false;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The index is zero-based into _devices. An out-of-range index throws instead of returning
        /// false, unlike the string overload; an in-range device that is not Ready returns false
        /// with an empty selection. For example, with 3 devices, 2 is valid and both 3 and -1
        /// throw.
        /// </summary>
        public bool Select(int device)
        {
            selectedDevice.Clear();
            
            if (device < _devices.Count() && device >= 0)
            {
                if (_devices[device].Device.Status == DeviceModel.State.Ready)
                {
                    selectedDevice.Add(_devices[device]);
                    return true;
                }
                return false;
            }
            throw new ArgumentException("Value " + device + " out of range");
        }

        /// <summary>
        /// Devices are added in array order as each passes its checks, and processing stops at the
        /// first failure. With 3 devices and input {0, 1, 5}, devices 0 and 1 stay selected and
        /// then 5 throws. A device that is not Ready returns false, with earlier devices still
        /// selected. A repeated index adds the same device twice. An empty array selects nothing
        /// and still returns true.
        /// </summary>
        public bool Select(int[] devices)
        {
            selectedDevice.Clear();
          
            for (int i = 0; i < devices.Count(); i++)
            {
              
                if (devices[i] < _devices.Count() && devices[i] >= 0)
                {
                    if (_devices[devices[i]].Device.Status == DeviceModel.State.Ready)
                    {
                        selectedDevice.Add(_devices[devices[i]]);
                    }
                    else return false;
                }
                else throw new ArgumentException("Value " + devices[i] + " out of range");
            }
            return true;
        }

        /// <summary>
        /// For each name, existence is tested against Device.Name, but devices are added when their
        /// DisplayName equals the name. Every device with that DisplayName is added, not only the
        /// first. A name with no Device.Name match returns false; devices already added for earlier
        /// names stay selected. An empty array returns true with nothing selected.
        /// </summary>
        public bool Select(string[] names)
        {
            selectedDevice.Clear();
            for (var i = 0; i < names.Count(); i++)
            {
                if (_devices.Any(x => x.Device.Name == names[i]))
                {
                    for (var j = 0; j < _devices.Count(); j++)
                    {
                        if (_devices[j].DisplayName == names[i])
                        {
                            // A not-Ready device ends the whole call with false at once, even when
                            // other devices with the same DisplayName have already been added.
                            if (_devices[j].Device.Status == DeviceModel.State.Ready)
                            {
                                selectedDevice.Add(_devices[j]);
                            }
                            else return false;
                        }
                    }
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Adds every device in _devices with no Ready check, unlike the Select overloads, and
        /// reports nothing back.
        /// </summary>
        public void SelectAll()
        {
            selectedDevice.Clear();
            foreach (var device in _devices)
            {
                selectedDevice.Add(device);
            }
        }

        /// <summary>
        /// After this call, every selection-based method throws "No devices selected", except
        /// EmergencyStop, which returns without doing anything.
        /// </summary>
        public void SelectNone()
        {
            selectedDevice.Clear();
        }

        /// <summary>
        /// Finds the device by Device.Metadata.Serial and assigns only its DisplayName. That is the
        /// property Select(string[]) compares against; Select(string) compares Device.Name, which
        /// this method does not assign. Only the first matching serial is renamed, and the result
        /// is false when no serial matches.
        /// </summary>
        public bool Name(string serial, string name)
        {
            foreach (var device in _devices)
            {
                if (device.Device.Metadata.Serial == serial)
                {
                    device.DisplayName = name;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Acts on the first device whose serial matches and returns straight after
        /// RemoveDeviceThroughScript, so the foreach over _devices does not continue past that
        /// call. The result is false when no serial matches. The current selection is not changed
        /// here.
        /// </summary>
        public bool Remove(string serialNumber)
        {
            foreach (var device in _devices)
                if (device.Device.Metadata.Serial == serialNumber)
                {
                    device.RemoveDeviceThroughScript();
                    return true;
                }

                
            return false;
        }

        /// <summary>
        /// Delegates to RemoveAll on the first view model in _devices. Enumerable.First throws
        /// InvalidOperationException when the collection is empty.
        /// </summary>
        public void RemoveAll()
        {
            _devices.First().RemoveAll();
        }

        /// <summary>
        /// Connects every device in _devices, not just the selection, one device at a time, and
        /// waits for each connect job before queuing the next.
        /// </summary>
        public void ConnectAll()
        {
            foreach (var device in _devices)
            {
                // The port name is taken apart on the script thread before queuing. Its first
                // three characters are dropped, and the rest is rebuilt as "COM <rest> TEXT"; for
                // example, a PortName of COM7 gives the argument "COM 7 TEXT".
                char[] args = device.Device.upsilonController.PortName.ToCharArray();
                
                    scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.Connect("COM " + new string(args.Skip(3).ToArray()) + " TEXT");
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }               
        }

        /// <summary>
        /// Like ConnectAll, this walks all of _devices whatever the selection is, and waits for
        /// each disconnect job in turn.
        /// </summary>
        public void DisconnectAll()
        {
            foreach (var device in _devices)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.Disconnect();
                    scriptCommandInQueue = false;
                });                
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Reads the serial that upsilonController reports, which is a different source from the
        /// Device.Metadata.Serial that Name and Remove match on.
        /// </summary>
        public string[] Serial()
        {
            // Selection-based methods in this class throw this same ArgumentException on an empty
            // selection; EmergencyStop is the one that does not.
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            string[] res = new string[selectedDevice.Count()];
            // The jobs below capture the loop variable i, and a C# for loop shares one i across
            // all iterations. Each job therefore reads the right index only because
            // WaitExecuteInstruction blocks until the job has run, before i is incremented. Every
            // array getter in this class depends on that wait in the same way.
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    // Runs on the device service and writes into res, which the script thread
                    // returns once every device's job has run.
                    res[i] = selectedDevice[i].Device.upsilonController.Serial;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Reads FirmwareVersion from the view model rather than from upsilonController, and
        /// returns one double per selected device.
        /// </summary>
        public double[] FirmwareVersion()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].FirmwareVersion;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }

            return res;
        }

        /// <summary>
        /// Calls upsilonController.Clear on each selected device in turn, with no standby, fault or
        /// mode check first.
        /// </summary>
        public void Clear()
        {
           if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.Clear();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Calls upsilonController.Load on each selected device in turn, waiting for one device's
        /// job before queuing the next.
        /// </summary>
        public void Load()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.Load();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Calls upsilonController.Store on each selected device in turn, with no state check
        /// first.
        /// </summary>
        public void Store()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.Store();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Calls upsilonController.FactoryReset on each selected device in turn. The view-model
        /// properties that the getters read are not refreshed here.
        /// </summary>
        public void FactoryReset()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.FactoryReset();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Sets the view-model Identifying property and the controller's Identify inside the same
        /// job, so both change together for each device.
        /// </summary>
        public void Identify(bool value)
        {
            {
                if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
                foreach (var device in selectedDevice)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        device.Identifying = value;
                        device.Device.upsilonController.Identify = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Reads back the controller's Identify, not the view-model Identifying property that the
        /// setter also writes.
        /// </summary>
        public bool[] Identify()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].Device.upsilonController.Identify;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// The value is checked against Upsilon20API.Mode before any device is touched, so an
        /// undefined value changes nothing. For each device, the flags are refreshed and the mode
        /// is changed only while StandbyStatusFlag is true. A device that is not in standby throws
        /// ERR -1, and earlier devices stay switched.
        /// </summary>
        public void Mode(int value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            if (!Enum.IsDefined(typeof(Upsilon20API.Mode), value)) throw new ArgumentException("Value out of range");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();

                // The flag is read on the script thread after the refresh job has run.
                if (!device.StandbyStatusFlag)
                {
                    scriptCommandInQueue = false;
                    throw new ArgumentException(device.DisplayName + " ERR -1 Stop Motor First");
                }
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    // The cast uses a value that Enum.IsDefined accepted above.
                    device.DeviceMode = (Upsilon20API.Mode)value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }

        }

        /// <summary>
        /// Returns each DeviceMode as its integer enum value, the same form that Mode(int) accepts.
        /// </summary>
        public int[] Mode()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = (int)selectedDevice[i].DeviceMode;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Checked against Jsmode before the loop. Unlike Mode, no flag refresh or standby check is
        /// made before switching.
        /// </summary>
        public void JoystickMode(int value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            if (!Enum.IsDefined(typeof(Jsmode), value)) throw new ArgumentException("Value out of range");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.DeviceJoyStickMode = (Jsmode)value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Integer values of Jsmode, in selection order.
        /// </summary>
        public int[] JoystickMode()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = (int)selectedDevice[i].DeviceJoyStickMode;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Stored as an int: Convert.ToInt32 turns true into 1 and false into 0.
        /// </summary>
        public void JoystickAutoSelect(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.JoystickAutoSelect = Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Convert.ToBoolean maps any nonzero stored value to true, so a stored 2 would also read
        /// as true.
        /// </summary>
        public bool[] JoystickAutoSelect()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = Convert.ToBoolean(selectedDevice[i].JoystickAutoSelect);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Uses the same 1/0 encoding as JoystickAutoSelect, written to UseExternal.
        /// </summary>
        public void UseExternalEnable(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.UseExternal = Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Nonzero UseExternal values read back as true.
        /// </summary>
        public bool[] UseExternalEnable()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = Convert.ToBoolean(selectedDevice[i].UseExternal);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Queues two jobs per device: the first calls QueueFlags, and the second copies
        /// errorsFlags. Only the second clears scriptCommandInQueue, so the wait ends only once the
        /// copying job has run, and the first job never touches the flag.
        /// </summary>
        public int[] ErrorFlags()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    // The whole error flag word is returned as an int. The single-flag getters
                    // that follow read separate view-model properties after the same kind of
                    // refresh.
                    res[i] = (int)selectedDevice[i].errorsFlags;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Uses the same refresh-then-read pair of jobs as ErrorFlags and returns TshortErrorFlag
        /// for each selected device.
        /// </summary>
        public bool[] TemperatureSensorShortedFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].TshortErrorFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning TopenErrorFlag.
        /// </summary>
        public bool[] TemperatureSensorOpenFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].TopenErrorFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning TovrErrorFlag.
        /// </summary>
        public bool[] MotorOverTemperatureFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].TovrErrorFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning MotorShortErrorFlag.
        /// </summary>
        public bool[] MotorShortFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].MotorShortErrorFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning ExternalDisableErrorFlag.
        /// </summary>
        public bool[] ExternalInhibitFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].ExternalDisableErrorFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning EmergencyStopErrorFlag. EmergencyStop also refreshes the
        /// flags after it stops, so this can be called right after it.
        /// </summary>
        public bool[] EmergencyStopFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].EmergencyStopErrorFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning ConfigErrorFlag.
        /// </summary>
        public bool[] ConfigurationErrorFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].ConfigErrorFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Returns the whole statusFlags word as an int, in the same way ErrorFlags returns
        /// errorsFlags.
        /// </summary>
        public int[] StatusFlags()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = (int)selectedDevice[i].statusFlags;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning JsconStatusFlag.
        /// </summary>
        public bool[] JoystickConnectedFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].JsconStatusFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning LimitNegativeStatusFlag.
        /// </summary>
        public bool[] LimitNegativeFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].LimitNegativeStatusFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning LimitPositiveStatusFlag.
        /// </summary>
        public bool[] LimitPositiveFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].LimitPositiveStatusFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning ExtenStatusFlag.
        /// </summary>
        public bool[] ExternalEnableFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].ExtenStatusFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning IdentStatusFlag.
        /// </summary>
        public bool[] IdentModeActiveFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].IdentStatusFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// StandbyStatusFlag is the property that Mode, Resolution, ActualPosition,
        /// RelativePosition and the move methods test before acting, so a script can poll this
        /// first to avoid their ERR -1.
        /// </summary>
        public bool[] MotorStandbyFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].StandbyStatusFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning BakeStatusFlag.
        /// </summary>
        public bool[] BakeActiveFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].BakeStatusFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Same two-job pattern, returning AtSpeedStatusFlag.
        /// </summary>
        public bool[] TargetVelocityReachedFlag()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    selectedDevice[i].QueueFlags();
                });
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].AtSpeedStatusFlag;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Only "+" and "-" are accepted, and this is checked before the selection. For each
        /// device, the steps are: flip StartEnabled and StopEnabled, refresh the flags, reject on
        /// GetFault (ERR -7), on any mode other than Velocity (ERR -6) or when not in standby (ERR
        /// -1), then queue the move. A rejection leaves earlier devices already moving.
        /// </summary>
        public void MoveVelocity(string value)
        {
            if (value != "+" && value != "-") throw new ArgumentException("Value not valid, set '+' for positive direction or '-' for negative direction");
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                // These two properties are set on the script thread before any check, so they stay
                // changed even if this device is rejected below.
                device.StartEnabled = false;
                device.StopEnabled = true;
                device.smdService.Enqueue(() => {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                
                if (device.GetFault())
                {
                    throw new ArgumentException(device.DisplayName + " ERR -7 Not possibile when motor disabled");
                }

                if ((Upsilon20API.Mode)device.DeviceMode != Upsilon20API.Mode.Velocity)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -6 Not possibile in mode");
                }
                if (!device.StandbyStatusFlag)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                }
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    // WidgetTimer is started inside the job before the standby recheck, so it
                    // starts even when the recheck rejects the move.
                    device.WidgetTimer.Start();
                    // Standby is tested again when the job runs. This throw happens inside the
                    // queued job, not on the script thread, so the flag is cleared first;
                    // otherwise WaitExecuteInstruction would keep spinning until a stop request.
                    if (!device.StandbyStatusFlag)
                    {
                        scriptCommandInQueue = false;
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                    }
                    device.Device.upsilonController.MoveVelocity(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Behaves like MoveVelocity("+"), except that there is no standby check on the script
        /// thread; standby is tested only inside the queued job.
        /// </summary>
        public void MoveVelocityCW()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.StartEnabled = false;
                device.StopEnabled = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();

                if (device.GetFault())
                {
                    throw new ArgumentException(device.DisplayName + " ERR -7 Not possibile when motor disabled");
                }

                if ((Upsilon20API.Mode)device.DeviceMode != Upsilon20API.Mode.Velocity)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -6 Not possibile in mode");
                }

                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.WidgetTimer.Start();
                    if (!device.StandbyStatusFlag)
                    {
                        scriptCommandInQueue = false;
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                    }

                    device.Device.upsilonController.MoveVelocity("+");
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Mirror of MoveVelocityCW using "-": fault and Velocity-mode checks on the script thread,
        /// and standby tested only inside the job.
        /// </summary>
        public void MoveVelocityCounterCW()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.StartEnabled = false;
                device.StopEnabled = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                
                if (device.GetFault())
                {
                    throw new ArgumentException(device.DisplayName + " ERR -7 Not possibile when motor disabled");
                }

                if ((Upsilon20API.Mode)device.DeviceMode != Upsilon20API.Mode.Velocity)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -6 Not possibile in mode");
                }

                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.WidgetTimer.Start();
                    if (!device.StandbyStatusFlag)
                    {
                        scriptCommandInQueue = false;
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                    }
                    device.Device.upsilonController.MoveVelocity("-");
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Follows the MoveVelocityCW sequence: the mode check requires Velocity, and the target
        /// goes to upsilonController.MoveAbsolute. The method returns once the command job has run,
        /// without waiting for the move to end.
        /// </summary>
        public void MoveAbsolute(int value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.StartEnabled = false;
                device.StopEnabled = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                
                if (device.GetFault())
                {
                    throw new ArgumentException(device.DisplayName + " ERR -7 Not possibile when motor disabled");
                }

                if ((Upsilon20API.Mode)device.DeviceMode != Upsilon20API.Mode.Velocity)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -6 Not possibile in mode");
                }

                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.WidgetTimer.Start();
                    if (!device.StandbyStatusFlag)
                    {
                        scriptCommandInQueue = false;
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                    }
                    device.Device.upsilonController.MoveAbsolute(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Unlike the other move methods, standby is checked on the script thread and not inside
        /// the job. After queuing the move, the method blocks in WaitMotorMovingInstruction until
        /// StandbyStatusFlag is true again.
        /// </summary>
        public void MoveRelative(int value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.StartEnabled = false;
                device.StopEnabled = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                
                if (device.GetFault())
                {
                    // The refresh job has already cleared the flag; it is set false again before
                    // each throw here, so it stays false for the next call.
                    scriptCommandInQueue = false;
                    throw new ArgumentException(device.DisplayName + " ERR -7 Not possibile when motor disabled");
                }

                if ((Upsilon20API.Mode)device.DeviceMode != Upsilon20API.Mode.Velocity)
                {
                    scriptCommandInQueue = false;
                    throw new ArgumentException(device.DisplayName + " ERR -6 Not possibile in mode");
                }

                if (!device.StandbyStatusFlag)
                {
                    scriptCommandInQueue = false;
                    throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                }

                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.WidgetTimer.Start();
                    device.Device.upsilonController.MoveRelative(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();

                // This blocks per device, so with two devices selected, the second starts only
                // after the first one's move ends or the script is stopped.
                WaitMotorMovingInstruction(device);
                
            }
        }

        /// <summary>
        /// Requires Mode.Bake instead of Velocity, and makes no standby check before calling
        /// StartBake.
        /// </summary>
        public void StartBake()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.StartEnabled = false;
                device.StopEnabled = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                
                if (device.GetFault())
                {
                    throw new ArgumentException(device.DisplayName + " ERR -7 Not possibile when motor disabled");
                }

                if ((Upsilon20API.Mode)device.DeviceMode != Upsilon20API.Mode.Bake)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -6 Not possibile in mode");
                }
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.StartBake();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// The direction string is checked as in MoveVelocity. The device needs Velocity mode and
        /// no fault, but StartHome is queued with no standby check, and the method does not wait
        /// for homing to finish.
        /// </summary>
        public void StartHome(string value)
        {
            if (value != "+" && value != "-") throw new ArgumentException("Value not valid, set '+' for positive direction or '-' for negative direction");
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.StartEnabled = false;
                device.StopEnabled = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                
                if (device.GetFault())
                {
                    throw new ArgumentException(device.DisplayName + " ERR -7 Not possibile when motor disabled");
                }

                if ((Upsilon20API.Mode)device.DeviceMode != Upsilon20API.Mode.Velocity)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -6 Not possibile in mode");
                }
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.StartHome(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Makes no fault, mode or standby checks. StartEnabled and StopEnabled are set the
        /// opposite way from the move methods before Stop is queued.
        /// </summary>
        public void Stop()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.StartEnabled = true;
                device.StopEnabled = false;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.Stop();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                
            }
        }

        /// <summary>
        /// Same as Stop, but calls the controller's QuickStop.
        /// </summary>
        public void QuickStop()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.StartEnabled = true;
                device.StopEnabled = false;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.QuickStop();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                
            }
        }

        /// <summary>
        /// Has no empty-selection check, so with nothing selected it returns at once. For each
        /// device it queues the emergency stop and a QueueFlags call as two jobs; only the second
        /// clears scriptCommandInQueue, so the wait covers both.
        /// </summary>
        public void EmergencyStop()
        {
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.StartEnabled = true;
                device.StopEnabled = false;
                device.smdService.Enqueue(() =>
                {
                    device.Device.upsilonController.EmergencyStop();
                });
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                
            }
        }

        /// <summary>
        /// Checked against Tsel before any device is touched, then written to TemperatureSensor
        /// with no standby check.
        /// </summary>
        public void SensorSelect(int value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            if (!Enum.IsDefined(typeof(Tsel), value)) throw new ArgumentException("Value out of range");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.TemperatureSensor = (Tsel)value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Integer values of Tsel, in selection order.
        /// </summary>
        public int[] SensorSelect()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = (int)selectedDevice[i].TemperatureSensor;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Temperature is returned as the view model's string, not parsed into a number, unlike
        /// ActualStepFrequency and the position getters.
        /// </summary>
        public string[] MotorTemperature()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            string[] res = new string[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].Temperature;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// No range check is made here; the double goes to the RunCurrent property unchanged for
        /// each selected device.
        /// </summary>
        public void RunCurrent(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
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

        /// <summary>
        /// One RunCurrent value per selected device.
        /// </summary>
        public double[] RunCurrent()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].RunCurrent;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Passed unchanged to AccelerationCurrent, with no range or state check.
        /// </summary>
        public void AccelerationCurrent(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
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

        /// <summary>
        /// One AccelerationCurrent value per selected device.
        /// </summary>
        public double[] AccelerationCurrent()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].AccelerationCurrent;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Passed unchanged to HoldCurrent, with no range or state check.
        /// </summary>
        public void HoldCurrent(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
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

        /// <summary>
        /// One HoldCurrent value per selected device.
        /// </summary>
        public double[] HoldCurrent()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].HoldCurrent;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Passed unchanged to PowerDownDelay; the script-facing name differs only in casing.
        /// </summary>
        public void PowerdownDelay(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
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

        /// <summary>
        /// One PowerDownDelay value per selected device.
        /// </summary>
        public double[] PowerdownDelay()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].PowerDownDelay;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Passed unchanged to CurrentReductionDelay, with no range check.
        /// </summary>
        public void CurrentReductionDelay(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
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

        /// <summary>
        /// One CurrentReductionDelay value per selected device.
        /// </summary>
        public double[] CurrentReductionDelay()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].CurrentReductionDelay;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Checked against the Freewheel enum before the loop, so an undefined value changes no
        /// device.
        /// </summary>
        public void Freewheel(int value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            if (!Enum.IsDefined(typeof(Freewheel), value)) throw new ArgumentException("Value out of range");
            
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Freewheel = (Freewheel)value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Integer values of Freewheel, in selection order.
        /// </summary>
        public int[] Freewheel()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = (int)selectedDevice[i].Freewheel;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Checked against Res first. As with Mode, each device must be in standby after a flag
        /// refresh, or ERR -1 is thrown with earlier devices already changed.
        /// </summary>
        public void Resolution(int value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            if (!Enum.IsDefined(typeof(Res), value)) throw new ArgumentException("Value not valid");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                if (!device.StandbyStatusFlag)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                }
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    // Cast to SMD3API.Res from a value that Enum.IsDefined accepted above.
                    device.MicroStepResolution = (SMD3API.Res)value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Integer values of MicroStepResolution, in the form Resolution(int) accepts.
        /// </summary>
        public int[] Resolution()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = (int)selectedDevice[i].MicroStepResolution;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Written to GlobalLimits as 1 for true and 0 for false.
        /// </summary>
        public void LimitsEnable(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.GlobalLimits = Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// A nonzero GlobalLimits reads back as true.
        /// </summary>
        public bool[] LimitsEnable()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue=true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = Convert.ToBoolean(selectedDevice[i].GlobalLimits);
                    scriptCommandInQueue=false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Written to LimitPositiveEnable as 1 or 0.
        /// </summary>
        public void LimitPositiveEnable(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.LimitPositiveEnable = Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// A nonzero LimitPositiveEnable reads back as true.
        /// </summary>
        public bool[] LimitPositiveEnable()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = Convert.ToBoolean(selectedDevice[i].LimitPositiveEnable);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Written to LimitNegativeEnable as 1 or 0.
        /// </summary>
        public void LimitNegativeEnable(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.LimitNegativeEnable = Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// A nonzero LimitNegativeEnable reads back as true.
        /// </summary>
        public bool[] LimitNegativeEnable()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = Convert.ToBoolean(selectedDevice[i].LimitNegativeEnable);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// false becomes (Polarity)0 and true becomes (Polarity)1.
        /// </summary>
        public void LimitPositivePolarity(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.LimitPositivePolarity = (Polarity)Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Reads back as true when the Polarity's integer value is nonzero.
        /// </summary>
        public bool[] LimitPositivePolarity()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = Convert.ToBoolean((int)selectedDevice[i].LimitPositivePolarity);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// false becomes (Polarity)0 and true becomes (Polarity)1, for the negative limit.
        /// </summary>
        public void LimitNegativePolarity(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.LimitNegativePolarity = (Polarity)Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Reads back as true when the negative Polarity's integer value is nonzero.
        /// </summary>
        public bool[] LimitNegativePolarity()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = Convert.ToBoolean((int)selectedDevice[i].LimitNegativePolarity);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Sets both limit polarities to the same value in two jobs; only the second clears the
        /// flag, so the wait covers both. There is no matching getter, so each side is read with
        /// LimitPositivePolarity() or LimitNegativePolarity().
        /// </summary>
        public void LimitsPolarity(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.LimitPositivePolarity = (Polarity)Convert.ToInt32(value);
                });
                device.smdService.Enqueue(() =>
                {
                    device.LimitNegativePolarity = (Polarity)Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// false becomes (StopMode)0 and true becomes (StopMode)1.
        /// </summary>
        public void LimitsStopMode(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.LimitStopMode = (StopMode)Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Reads back as true when the StopMode's integer value is nonzero.
        /// </summary>
        public bool[] LimitsStopMode()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = Convert.ToBoolean((int)selectedDevice[i].LimitStopMode);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Passed unchanged to Acceleration, with no range or state check.
        /// </summary>
        public void Acceleration(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Acceleration = value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// One Acceleration value per selected device.
        /// </summary>
        public double[] Acceleration()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].Acceleration;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Passed unchanged to Deceleration, with no range or state check.
        /// </summary>
        public void Deceleration(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.Deceleration = value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// One Deceleration value per selected device.
        /// </summary>
        public double[] Deceleration()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].Deceleration;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Each device's current StepFrequency is read on the script thread, outside any job, and
        /// the value must not exceed it. A device that fails this throws, with earlier devices
        /// already updated. For example, with StepFrequency 1000, 1000 is accepted and 1000.5 is
        /// rejected.
        /// </summary>
        public void StartFrequency(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                if (value > device.StepFrequency)
                    throw new ArgumentException(device.DisplayName + " value not valid, must be equal to or lower than Step frequency");
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.StartFrequency = value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// One StartFrequency value per selected device.
        /// </summary>
        public double[] StartFrequency()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].StartFrequency;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Uses the same bound as StartFrequency: the value may not exceed the device's current
        /// StepFrequency, which is read on the script thread.
        /// </summary>
        public void StopFrequency(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                if (value > device.StepFrequency)
                    throw new ArgumentException(device.DisplayName + " value not valid, must be equal to or lower than Step frequency");
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.StopFrequency = value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// One StopFrequency value per selected device.
        /// </summary>
        public double[] StopFrequency()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].StopFrequency;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// The new step frequency must be at least both the current StartFrequency and
        /// StopFrequency, read on the script thread. With start 100 and stop 200, 150 is rejected
        /// and 200 is accepted. When raising all three, StepFrequency must therefore be raised
        /// before the other two.
        /// </summary>
        public void StepFrequency(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                if (value < device.StartFrequency || value < device.StopFrequency)
                    throw new ArgumentException(device.DisplayName + " value not valid, must be equal to or greater than Stop frequency and Start frequency");
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.StepFrequency = value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// One StepFrequency value per selected device.
        /// </summary>
        public double[] StepFrequency()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].StepFrequency;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// The view model holds this value as text; double.Parse converts it using the current
        /// culture's number format.
        /// </summary>
        public double[] ActualStepFrequency()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = double.Parse(selectedDevice[i].ActualStepFrequency);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Needs standby after a flag refresh. The position is then written as its decimal string
        /// to AbsolutePosition.
        /// </summary>
        public void ActualPosition(int value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                if (!device.StandbyStatusFlag)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                }
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.AbsolutePosition = value.ToString();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Parses AbsolutePosition back with double.Parse, so positions come back as doubles even
        /// though they are set as ints.
        /// </summary>
        public double[] ActualPosition()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = double.Parse(selectedDevice[i].AbsolutePosition);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }


        /// <summary>
        /// Same standby rule as ActualPosition; the value is written as a string to
        /// RelativePosition.
        /// </summary>
        public void RelativePosition(int value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                if (!device.StandbyStatusFlag)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                }
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.RelativePosition = value.ToString();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Parses RelativePosition text into a double for each selected device.
        /// </summary>
        public double[] RelativePosition()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = double.Parse(selectedDevice[i].RelativePosition);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Written to WaitTime unchanged, with no range or state check.
        /// </summary>
        public void ZerowaitTime(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.WaitTime = value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// One WaitTime value per selected device.
        /// </summary>
        public double[] ZerowaitTime()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].WaitTime;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Written to FullStepTransition unchanged.
        /// </summary>
        public void MicrostepTransition(double value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.FullStepTransition = value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// One FullStepTransition value per selected device.
        /// </summary>
        public double[] MicrostepTransition()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].FullStepTransition;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Requires Mode.Step after a flag refresh, with no fault or standby check. The bool
        /// becomes (SMD3API.Edge)0 or (SMD3API.Edge)1.
        /// </summary>
        public void StepEdge(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.QueueFlags();
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
                
                if ((Upsilon20API.Mode)device.DeviceMode != Upsilon20API.Mode.Step)
                {
                    throw new ArgumentException(device.DisplayName + " ERR -6 Not possibile in mode");
                }

                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.StepEdge = (SMD3API.Edge)Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Reads back as true when the Edge's integer value is nonzero.
        /// </summary>
        public bool[] StepEdge()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = Convert.ToBoolean((int)selectedDevice[i].StepEdge);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Unlike StepEdge, there is no mode check. The bool becomes (SMD3API.Interp)0 or
        /// (SMD3API.Interp)1.
        /// </summary>
        public void StepInterpolation(bool value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.StepInterpolation = (SMD3API.Interp)Convert.ToInt32(value);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// Reads back as true when the Interp's integer value is nonzero.
        /// </summary>
        public bool[] StepInterpolation()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = Convert.ToBoolean((int)selectedDevice[i].StepInterpolation);
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// The integer is written to BakeTemp with no mode or range check, so it can be set outside
        /// Bake mode.
        /// </summary>
        public void BakeTemperature(int value)
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            foreach (var device in selectedDevice)
            {
                scriptCommandInQueue = true;
                device.smdService.Enqueue(() =>
                {
                    device.BakeTemp = value;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
        }

        /// <summary>
        /// One BakeTemp value per selected device.
        /// </summary>
        public int[] BakeTemperature()
        {
            if(selectedDevice.Count()==0) throw new ArgumentException("No devices selected");
            int[] res = new int[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                scriptCommandInQueue = true;
                selectedDevice[i].smdService.Enqueue(() =>
                {
                    res[i] = selectedDevice[i].BakeTemp;
                    scriptCommandInQueue = false;
                });
                WaitExecuteInstruction();
            }
            return res;
        }

        /// <summary>
        /// Has no range check, unlike DelaySeconds(int). The multiplication is done in long, so
        /// 3000000 seconds gives 3000000000 without int overflow; negative values are not rejected
        /// here.
        /// </summary>
        public void DelaySeconds(long ms)
        {
            _scriptingEngineService.Delay(ms * 1000);
        }

    }
}
