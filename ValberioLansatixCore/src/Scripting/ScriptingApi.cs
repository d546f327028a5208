/*
 * Lets scripts control SMD3 and SMD4 device view models held in a shared collection. A script
 * first builds a selection by name, index or all, and most operations then act on each selected
 * device in turn. Each device operation is wrapped in a job handed to that device's smdService.
 * The caller blocks in WaitExecuteInstruction until the job clears the shared scriptCommandInQueue
 * flag, so jobs run one at a time and a getter's result array is filled before it returns.
 * Per-device calls throw ArgumentException when nothing is selected, while ClearLog, the delays
 * and an unselected Log go straight to ScriptingEngineService.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Valberio.Lansatix.Core.ViewModels;
using Valberio.Lansatix.Core.Models;
using System.Threading;
namespace Valberio.Lansatix.Core.Scripting
{
    public partial class ScriptingApi
    {
        /// <summary>
        /// Supplies the command line, the delay and the State that the wait loop polls for stop
        /// requests.
        /// </summary>
        private readonly ScriptingEngineService _scriptingEngineService;
        /// <summary>
        /// Device registry passed in by the constructor; only the reference is stored, so additions
        /// and removals made elsewhere, including through Remove and RemoveAll, show up here.
        /// </summary>
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        /// <summary>
        /// Current selection used by the per-device methods; every Select overload, SelectAll and
        /// SelectNone clears it first, so a failed selection leaves it empty or partly filled,
        /// never holding the previous choice.
        /// </summary>
        private readonly ObservableCollection<DeviceBaseClassViewModel> selectedDevice = new ObservableCollection<DeviceBaseClassViewModel>();
        /// <summary>
        /// Re-read from the engine service on each use rather than fixed once, so the latest
        /// command line on the service is the one written to.
        /// </summary>
        private CommandLine _commandLine;

        /// <summary>
        /// Handshake flag shared by every device: set true before a job is enqueued and set false
        /// by the last statement of that job. One flag for all devices works only because each
        /// caller waits for its job before queueing the next.
        /// </summary>
        public bool scriptCommandInQueue = false;
        public ScriptingApi(ScriptingEngineService scriptingEngineService, ObservableCollection<DeviceBaseClassViewModel> devices)
        {
            _devices = devices;
            _scriptingEngineService = scriptingEngineService;
        }

        // A job that fails twice is dropped by the device's service and never clears the flag: a stop request ends the wait.
        public void WaitExecuteInstruction()
        {
            // Busy-waits on the calling script thread in 1 ms sleeps; the stop check runs on each
            // pass, so a pending stop aborts the wait even when the job never clears the flag.
            while(scriptCommandInQueue)
            {
                if (_scriptingEngineService.State == ScriptingEngineService.EngineState.StopPending)
                    throw new ScriptStoppedException();
                System.Threading.Thread.Sleep(1);
            }
        }
        /// <summary>
        /// Spins in 1 ms sleeps while StandbyStatusFlag is true and returns once it turns false; it
        /// does not poll the engine state, so only the device's flag ends the loop.
        /// </summary>
        public void WaitMotorMovingInstruction(SMD3ViewModel device)
        {
            while (device.StandbyStatusFlag)
            {
                System.Threading.Thread.Sleep(1);
            }
       
        }
        /// <summary>
        /// SMD4 overload with the same loop on the same flag name.
        /// </summary>
        public void WaitMotorMovingInstruction(SMD4ViewModel device)
        {
            while (device.StandbyStatusFlag)
            {
                System.Threading.Thread.Sleep(1);
            }
        }
        /// <summary>
        /// Log text out to commandline
        /// </summary>
        /// <param name="text"> Text to print</param>
        public void Log(string text)
        {
            // With a selection, the text goes out through the first selected device's queue, so it
            // appears after any work already queued on that device, and the call waits for it.
            if(selectedDevice.Count > 0)
            {
                scriptCommandInQueue = true;
                selectedDevice.First().smdService.Enqueue(
                    () =>
                    {
                        // Read inside the job, so the command line is taken on the service's
                        // thread at the moment the write happens.
                        _commandLine = _scriptingEngineService.commandLine;
                        _commandLine.WriteLine(text);
                        scriptCommandInQueue = false;
                    });
                WaitExecuteInstruction();
            } 
            else
            {
                // With nothing selected the text is written directly on the calling thread with no
                // queue and no wait.
                _commandLine = _scriptingEngineService.commandLine;
                _commandLine.WriteLine(text);
            }
        }
        /// <summary>
        /// Clear the log
        /// </summary>
        public void ClearLog()
        {
            // Runs directly whether or not devices are selected; it is never queued on a device
            // service.
            _commandLine = _scriptingEngineService.commandLine;
            _commandLine.ClearOutput();
        }
        /// <summary>
        /// Pause execution for X amount of milliseconds
        /// </summary>
        /// <param name="ms"> Number of milliseconds</param>
        public void Delayms(int ms)
        {
            // Zero is accepted; any non-negative int reaches Delay unchanged, so no upper bound is
            // needed here.
            if(ms < 0)
            {
                throw new ArgumentException("Value out of range");
            }
            _scriptingEngineService.Delay(ms);
        }
        /// <summary>
        /// Pause execution for X amount of seconds
        /// </summary>
        /// <param name="ms"> Number of seconds</param>
        public void DelaySeconds(int ms)
        {
            // The upper bound keeps the millisecond product inside int: 2147483 * 1000 =
            // 2,147,483,000, below int.MaxValue 2,147,483,647, while 2147484 * 1000 would
            // overflow.
            if(ms < 0 || ms > 2147483)
            {
                throw new ArgumentException("Value out of range");
            }
            _scriptingEngineService.Delay(ms*1000);
        }

        /// <summary>
        /// Selects device by name
        /// </summary>
        /// <param name="name"> String of ComX format e.g. "COM 1"</param>
        /// <returns></returns>
        public bool Select(string name)
        {
            // Cleared before the lookup, so an unknown or disconnected name leaves nothing
            // selected.
            selectedDevice.Clear();
            // Early false when no device of any type carries the name.
            if (!_devices.Any(x => x.Device.Name == name))
            {
                return false;
            }
            // Only SMD4 and SMD3 devices are considered, and the first of them whose name matches
            // decides the result: a disconnected match returns false at once, even if a later
            // device with the same name is connected.
            foreach(var device in _devices)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    if (device.Device.Name == name)
                    {
                        if (device.Device.Status != DeviceModel.State.Disconnected)
                        {
                            selectedDevice.Add(device);
                            return true;
                        }
                        return false;
                    }
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    if (device.Device.Name == name)
                    {
                        if (device.Device.Status != DeviceModel.State.Disconnected)
                        {
                            selectedDevice.Add(device);                           
                            return true;
                        }
                        return false;
                    }
                }
            }
            // Reached when the name matched only devices of other types.
            return false;
        }
/// <summary>
/// Selects Device by Index
/// </summary>
/// <param name="device"> Index of device e.g. Select(0) = first device in registry</param>
/// <returns></returns>
public bool Select(int device)
        {
            // Emptied before the bounds check, so even the out-of-range exception leaves nothing
            // selected.
            selectedDevice.Clear();
            // Valid indexes run from 0 to Count - 1; with three devices Select(2) is checked while
            // Select(3) throws.
            if (device < _devices.Count() && device >= 0)
            {
                // A connected SMD4 or SMD3 at the index is selected; a disconnected device or any
                // other type gives false.
                if (_devices[device].Device.Status != DeviceModel.State.Disconnected && _devices[device].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    selectedDevice.Add(_devices[device]);
                    return true;
                }
                if (_devices[device].Device.Status != DeviceModel.State.Disconnected && _devices[device].DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    selectedDevice.Add(_devices[device]);
                    return true;
                }
                return false;
            }
            throw new ArgumentException("Value " + device.ToString() + " out of range");
        }
        
        /// <summary>
        /// Selects Device by Index
        /// </summary>
        /// <param name="devices"> Collection e.g {0, 1} selects first device in registry and second</param>
        /// <returns></returns>
        public bool Select(int[] devices)
        {
            // Indexes are handled in array order and each passing device is added at once, so when
            // a later index returns false or throws, the earlier devices stay selected; an empty
            // array returns true with nothing selected.
            selectedDevice.Clear();
            for (int i = 0; i < devices.Count(); i++)
            {
                // Duplicate indexes are not filtered, so {0, 0} adds the same device twice and
                // later per-device calls act on it twice.
                if (devices[i] < _devices.Count() && devices[i] >= 0)
                {
                    if (_devices[devices[i]].Device.Status != DeviceModel.State.Disconnected && _devices[devices[i]].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                    {
                        selectedDevice.Add(_devices[devices[i]]);
                    }
                    else if (_devices[devices[i]].Device.Status != DeviceModel.State.Disconnected && _devices[devices[i]].DeviceType == CandidatesViewModel.ControllerType.SMD3)
                    {
                        selectedDevice.Add(_devices[devices[i]]);
                    }
                    else
                    {
                        // Stops at the first disconnected or other-type device without looking at
                        // the indexes after it.
                        return false;
                    }
                }
                else
                {
                    throw new ArgumentException("Value " + devices[i].ToString() + " out of range");
                }
            }
            return true;
        }
        /// <summary>
        /// Selects devices within registry
        /// </summary>
        /// <param name="names"> Array of names. e.g || new string["COM 1", "COM 2"] || selects all devices with this specific name</param>
        /// <returns></returns>
        public bool Select(string[] names)
        {
            // Each name adds every device whose DisplayName matches, not only the first, so
            // several devices sharing one display name are all selected.
            selectedDevice.Clear();
            for (int i = 0; i < names.Count(); i++)
            {
                // The whole call returns false at the first name that no device has as
                // Device.Name, keeping any devices added for earlier names.
                if (!_devices.Any(x => x.Device.Name == names[i]))
                {
                    return false;
                }
                for (int j = 0; j < _devices.Count(); j++)
                {
                    if (_devices[j].DisplayName == names[i])
                    {
                        if (_devices[j].Device.Status != DeviceModel.State.Disconnected && _devices[j].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                        {
                            selectedDevice.Add(_devices[j]);
                        } 
                        else if (_devices[j].Device.Status != DeviceModel.State.Disconnected && _devices[j].DeviceType == CandidatesViewModel.ControllerType.SMD3)
                        {
                            selectedDevice.Add(_devices[j]);
                        }
                        else
                        {
                            // A disconnected or other-type device with the name ends the call with
                            // false, again keeping what was added before.
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Selects all devices within registry
        /// </summary>
        public void SelectAll()
        {
            // Unlike the Select overloads, connection status is not checked here, so disconnected
            // SMD3 and SMD4 devices are selected too; devices of other types are left out.
            selectedDevice.Clear();
            foreach (DeviceBaseClassViewModel device in _devices)
            {
                if(device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    selectedDevice.Add(device);
                }
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    selectedDevice.Add(device);
                }
            }

        }
        /// <summary>
        /// Selects no device
        /// </summary>
        public void SelectNone()
        {
            selectedDevice.Clear();
        }
        /// <summary>
        /// Assigns a name to the connected device
        /// </summary>
        /// <param name="serial">Serial of the connected device</param>
        /// <param name="name"> String of new name e.g "My Device"</param>
        /// <returns>
        /// True if a device with the given serial was found and renamed
        /// </returns>
        public bool Name(string serial, string name)
        {
            // Renames only the first device whose Metadata.Serial equals the argument; just the
            // view model's DisplayName changes, which is the value Select(string[]) compares
            // against.
            foreach(DeviceBaseClassViewModel device in _devices)
            {
                if(device.Device.Metadata.Serial == serial)
                {
                    device.DisplayName = name;
                    return true;
                }
            }
            return false;
        }
        public bool Remove(string serialNumber)
        {
            // The result is whether the matched device is gone from the shared collection after
            // RemoveDeviceThroughScript, so false covers both no match and a match that stayed
            // registered.
            foreach(DeviceBaseClassViewModel device in _devices)
            {
                if(device.Device.Metadata.Serial == serialNumber)
                {
                    // Returning right after this call matters: if it changes _devices, moving the
                    // foreach on over the altered collection would throw
                    // InvalidOperationException.
                    device.RemoveDeviceThroughScript();
                    return !_devices.Contains(device);
                }
            }

            return false;
        }
        /// <summary>
        /// Removes all devices within the registry
        /// </summary>
        public void RemoveAll()
        {
            // Delegates the whole removal to the first device's RemoveAll; with an empty registry
            // First() throws InvalidOperationException.
            _devices.First().RemoveAll();
        }
        /// <summary>
        /// Connects all devices within the registry
        /// </summary>
        public void ConnectAll()
        {
            // Covers every registered device, not the selection, one at a time: each connect job
            // has to finish before the next device is queued.
            foreach (DeviceBaseClassViewModel device in _devices)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.Device.smd4Controller.Connect(device.Device.smd4Controller.ConDescriptor);
                            scriptCommandInQueue = false;
                        }); ;
                    WaitExecuteInstruction();
                }else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // The SMD3 connect string is built from the fourth character of the port name,
                    // e.g. PortName "COM5" gives array[3] = '5' and the job connects with "COM 5
                    // TEXT".
                    var array = device.Device.smdController.PortName.ToCharArray();
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                    () =>
                    {
                        device.Device.smdController.Connect("COM " + array[3].ToString() + " TEXT");
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }
        /// <summary>
        /// Disconnects all devices within the registry
        /// </summary>
        public void DisconnectAll()
        {
            // Also ignores the selection and disconnects in registry order, waiting for each job
            // before the next device.
            foreach (DeviceBaseClassViewModel device in _devices)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.Device.smd4Controller.Disconnect();
                            scriptCommandInQueue = false;
                        }) ; 
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                    () =>
                    {
                        device.Device.smdController.Disconnect();
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }
        /// <summary>
        /// Serial number of the selected device
        /// </summary>
        /// <returns>
        /// Serial number array of selected devices
        /// </returns>
        public string[] Serial()
        {
            // An empty selection throws rather than returning an empty array.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            // One slot per selected device, filled in selection order.
            string[] res = new string[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                // Any device that is not SMD4 is read through smdController.
                if(selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(
                        () =>
                        {
                            // The job captures the loop variable i, which is shared across
                            // iterations; it still hits the right slot because
                            // WaitExecuteInstruction blocks until the job has run, before i is
                            // incremented.
                            res[i] = selectedDevice[i].Device.smd4Controller.ProductSerialNumber.ToString();
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(
                        () =>
                        {
                            res[i] = selectedDevice[i].Device.smdController.Serial;
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }
        /// <summary>
        /// Firmware version from devices connected.
        /// </summary>
        /// <returns>
        /// Firmware version of selected devices
        /// </returns>
        public double[] FirmwareVersion()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            // Same per-device job and wait pattern as Serial, with one result per selected device
            // in selection order.
            double[] res = new double[selectedDevice.Count()];
            for (int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(
                        () =>
                        {
                            // The SMD4 version goes through its text form and double.Parse, which
                            // uses the current culture, so text such as "1.2" becomes 1.2 only
                            // where '.' is the decimal separator.
                            res[i] = double.Parse(selectedDevice[i].Device.smd4Controller.FirmwareVersion.ToString());
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(
                        () =>
                        {
                            res[i] = selectedDevice[i].Device.smdController.FirmwareVersion;
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }
        /// <summary>
        /// Clears the errors of the selected devices
        /// </summary>
        public void Clear()
        {
            // Clears device errors one device after another in selection order; a device that is
            // neither SMD4 nor SMD3 is skipped without error.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.Device.smd4Controller.Clear();
                            scriptCommandInQueue = false;
                        }) ; 
                    WaitExecuteInstruction();
                }
                else if(device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.Device.smdController.Clear();
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
            }
  
        }
        /// <summary>
        /// Loads saved settings to memory
        /// </summary>
        public void Load()
        {
            // If a wait throws ScriptStoppedException, devices later in the selection are not
            // loaded.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.Device.smd4Controller.Load();
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
                else if(device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                    () =>
                    {
                        device.Device.smdController.Load();
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
            }
        }
        /// <summary>
        /// Store device memory to flash.
        ///</summary>
        public void Store()
        {
            // Each selected device stores in turn, and its job completes before the next device is
            // queued.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.Device.smd4Controller.Store();
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
                else if(device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.Device.smdController.Store();
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Loads factory settings to memory store factory settings in flash
        /// </summary>
        public void FactoryReset()
        {
            // Same sequential pattern; devices already handled keep their reset if a later wait is
            // stopped.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.Device.smd4Controller.FactoryReset();
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
                else if(device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.Device.smdController.FactoryReset();
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
            }
        }

        /// <summary>
        /// Sets whether the LED shall be turned ON (TRUE) or OFF (FALSE)
        /// </summary>
        /// <param name="value">
        /// TRUE: Illuminate the LED 
        /// FALSE: Turn off the LED
        /// </param>
        public void Identify(bool value)
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            // Each device gets its own job and wait, so the LEDs change one after another in
            // selection order.
            foreach(DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            // Set inside the job, before the controller's Identify, so both
                            // changes happen on the service thread in that order.
                            device.IdentifyFunctionEnabled = true;
                            device.Device.smd4Controller.Identify = value;
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
                // A plain if rather than else if; the two types exclude each other, so at most one
                // branch runs per device.
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.IdentifyFunctionEnabled = true;
                            device.Device.smdController.Identify = value;
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
            }
        }
        /// <summary>
        /// Identify LED state of the selected devices
        /// </summary>
        /// <returns>
        /// Identify LED state
        /// </returns>
        public bool[] Identify()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            // Results follow selection order; non-SMD4 devices are read through smdController.
            bool[] res = new bool[selectedDevice.Count()];
            for(int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(
                        () =>
                        {                           
                            res[i] = selectedDevice[i].Device.smd4Controller.Identify;
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(
                        () =>
                        {
                            res[i] = selectedDevice[i].Device.smdController.Identify;
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                }


            }
            return res;
        }
        /// <summary>
        /// Sets the mode of the device
        /// </summary>
        /// <param name="value">0: Absolute mode
        /// 1: Relative Mode
        /// </param>
        public void Mode(int value)
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            // Every selected device is checked before any is queued, each against its own type's
            // Mode enum, so one out-of-range value changes no device at all.
            if (selectedDevice.Any(device => !Enum.IsDefined(device.DeviceType == CandidatesViewModel.ControllerType.SMD4 ? typeof(Valberio.Equipment.SMD4Api.Mode) : typeof(SMD3API.Mode), value)))
            {
                throw new ArgumentException("Value out of range");
            }
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    // QueueFlags is followed by a job whose only work is clearing the flag;
                    // waiting for that job puts the StandbyStatusFlag read below after it has run.
                    device.QueueFlags();
                    device.smdService.Enqueue(
                        () =>
                        {
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                    // A false StandbyStatusFlag aborts with an error naming the device; devices
                    // earlier in the selection keep the new mode, e.g. Mode(1) with the second of
                    // two devices not in standby changes only the first.
                    if (!device.StandbyStatusFlag)
                    {
                        // Keeps the shared flag clear before the exception leaves the method.
                        scriptCommandInQueue = false;
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop Motor First");
                    }
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            // The cast follows the check at the top, so value names a defined SMD4
                            // Mode member.
                            device.Smd4Mode = (Valberio.Equipment.SMD4Api.Mode)value;
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.QueueFlags();
                    device.smdService.Enqueue(
                        () =>
                        {
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                    // Same standby check and abort as the SMD4 branch, using the SMD3 view-model
                    // flag.
                    if (!device.StandbyStatusFlag)
                    {
                        scriptCommandInQueue = false;
                        throw new ArgumentException(device.DisplayName + " ERR -1 Stop Motor First");
                    }
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            // Cast to the SMD3 Mode enum the value was checked against at the top.
                            device.Smd3Mode = (SMD3API.Mode)value;
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
            }
        }
        /// <summary>
        /// Mode of the selected devices
        /// </summary>
        /// <returns></returns>
        public int[] Mode()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            // Modes come back as their int values in selection order, the same numbers Mode(int)
            // accepts.
            int[] res = new int[selectedDevice.Count()];

            for (int i = 0; i < res.Count(); i++) {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(
                        () =>
                        {
                            res[i] = (int)selectedDevice[i].Smd4Mode;
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(
                        () =>
                        {
                            res[i] = (int)selectedDevice[i].Smd3Mode;
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Sets the joystick mode of the selected devices
        /// </summary>
        /// <param name="value">
        /// The joystick mode to set
        /// </param>
        public void JoystickMode(int value)
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            // The value must be defined in both joystick enums whatever device types are selected,
            // and both checks run before any device is queued, so a rejected value changes
            // nothing.
            if (!Enum.IsDefined(typeof(SMD3API.Jsmode), value))
            {
                throw new ArgumentException("Value out of range");
            }
            if (!Enum.IsDefined(typeof(Valberio.Equipment.SMD4Api.JoystickMode), value))
            {
                throw new ArgumentException("Value out of range");
            }
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            // The checked int is cast to the SMD4 enum and set through the view
                            // model inside the job.
                            device.SMD4DeviceJoyStickMode = (Valberio.Equipment.SMD4Api.JoystickMode)value;
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.DeviceJoyStickMode = (SMD3API.Jsmode)value;
                            scriptCommandInQueue = false;
                        });
                    WaitExecuteInstruction();
                }
            }
        }
        /// <summary>
        /// Get the current joystick mode
        /// </summary>
        /// <returns>
        /// The current mode:
        /// 0: Disabled
        /// 1: Percent (100%)
        /// 2: Step (rel 150 steps per direction)
        /// </returns>
        public int[] JoystickMode()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            // Results follow selection order; non-SMD4 devices are read from DeviceJoyStickMode.
            int[] res = new int[selectedDevice.Count()];

            for(int i = 0; i < res.Count(); i++)
            {
                if (selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(
                        () =>
                        {
                            res[i] = (int)selectedDevice[i].SMD4DeviceJoyStickMode;
                            scriptCommandInQueue = false;
                        }); 
                    WaitExecuteInstruction();
                }
                else
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(
                        () =>
                        {
                            res[i] = (int)selectedDevice[i].DeviceJoyStickMode;
                            scriptCommandInQueue = false;
                        }); 
                    WaitExecuteInstruction();
                }
            }
            return res;
        }

        /// <summary>
        /// Sets wetherber the joystick mode of the device will activate as soon as the joystick is touched
        /// </summary>
        /// <param name="value">
        /// True : Enables the mode of the joystick
        /// False: Use the joystick input only when the joystickmode property is set
        /// </param>
        public void JoystickAutoSelect(bool value)
        {
            // Both device types set the same view-model property, JoystickEnable; the type split
            // only keeps devices of other types out.
            if (selectedDevice.Count() == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.JoystickEnable = value;
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(
                        () =>
                        {
                            device.JoystickEnable = value;
                            scriptCommandInQueue = false;
                        }) ;
                    WaitExecuteInstruction();
                } 
            }
        }
    }
}
