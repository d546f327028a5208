using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Valberio.Lansatix.Core.Scripting
{
    /// <summary>
    /// Motion of the selected SMD3/SMD4 devices: bake and target-velocity flags, velocity moves,
    /// absolute and relative moves (the Async forms return once the move has started, the others
    /// when the motor is in standby again), bake, home and stop. A device's refusal reaches the
    /// script as an error with the device's name.
    /// </summary>
    public partial class ScriptingApi
    {
        public bool[] BakeActiveFlag() => ReadFlag(device => device.BakeStatusFlag);

        public bool[] TargetVelocityReachedFlag() => ReadFlag(device => device.AtSpeedStatusFlag);

        public void MoveVelocity(string value)
        {
            if (value != "+" && value != "-")
                throw new ArgumentException("Value not valid, set '+' for positive direction or '-' for negative direction");
            if (value == "+")
                StartMotion(device => device.Device.smd4Controller.MoveClockwise(), device => device.Device.smdController.MoveVelocity(value));
            else
                StartMotion(device => device.Device.smd4Controller.MoveCounterClockwise(), device => device.Device.smdController.MoveVelocity(value));
        }

        public void MoveVelocityCW() => MoveVelocity("+");

        public void MoveVelocityCounterCW() => MoveVelocity("-");

        public void MoveAbsoluteAsync(int value)
        {
            StartMotion(device => Started(device.Device.smd4Controller.MoveAbsoluteAsync(value)), device => Started(device.Device.smdController.MoveAbsoluteAsync(value)));
        }

        public void MoveRelativeAsync(int value)
        {
            StartMotion(device => Started(device.Device.smd4Controller.MoveRelativeAsync(value)), device => Started(device.Device.smdController.MoveRelativeAsync(value)));
        }

        public void MoveAbsolute(int value)
        {
            StartMotion(device => Started(device.Device.smd4Controller.MoveAbsoluteAsync(value)), device => Started(device.Device.smdController.MoveAbsoluteAsync(value)));
            WaitUntilStandby();
        }

        public void MoveRelative(int value)
        {
            StartMotion(device => Started(device.Device.smd4Controller.MoveRelativeAsync(value)), device => Started(device.Device.smdController.MoveRelativeAsync(value)));
            WaitUntilStandby();
        }

        public void StartBake()
        {
            StartMotion(device => device.Device.smd4Controller.StartBake(), device => device.Device.smdController.StartBake());
        }

        public void StartHome(string value)
        {
            if (value != "+" && value != "-")
                throw new ArgumentException("Value not valid, set '+' for positive direction or '-' for negative direction");
            var direction = value == "+" ? Equipment.SMD4Api.Direction.Positive : Equipment.SMD4Api.Direction.Negative;
            StartMotion(device => device.Device.smd4Controller.StartHome(direction), device => device.Device.smdController.StartHome(value));
        }

        public void Stop()
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                    RunOnDevice(device, () => device.Device.smd4Controller.Stop());
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                    RunOnDevice(device, () => device.Device.smdController.Stop());
                else
                    continue;
                device.StartEnabled = true;
                device.StopEnabled = false;
            }
        }

        private bool[] ReadFlag(Func<DeviceBaseClassViewModel, bool> flag)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            bool[] res = new bool[selectedDevice.Count()];
            for (int i = 0; i < res.Length; i++)
            {
                var device = selectedDevice[i];
                RefreshFlags(device);
                res[i] = flag(device);
            }
            return res;
        }

        /// <summary>
        /// Starts a motion on each selected SMD4/SMD3, after checking that it has no fault and is stopped.
        /// </summary>
        private void StartMotion(Action<DeviceBaseClassViewModel> smd4, Action<DeviceBaseClassViewModel> smd3)
        {
            if (selectedDevice.Count() == 0)
                throw new ArgumentException("No devices selected");

            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType != CandidatesViewModel.ControllerType.SMD4 && device.DeviceType != CandidatesViewModel.ControllerType.SMD3)
                    continue;
                RefreshFlags(device);
                if (device.GetFault())
                    throw new ArgumentException(device.DisplayName + " ERR -7 Not possibile when motor disabled");
                if (!device.StandbyStatusFlag)
                    throw new ArgumentException(device.DisplayName + " ERR -1 Stop motor first");
                device.StartEnabled = false;
                device.StopEnabled = true;
                RunOnDevice(device, () => (device.DeviceType == CandidatesViewModel.ControllerType.SMD4 ? smd4 : smd3)(device));
            }
        }

        /// <summary>
        /// Waits until each selected SMD4/SMD3 reports standby (motor stopped), or the script is stopped,
        /// then has it read the values its widget shows (the position the move ended at among them).
        /// </summary>
        private void WaitUntilStandby()
        {
            foreach (DeviceBaseClassViewModel device in selectedDevice)
            {
                if (device.DeviceType != CandidatesViewModel.ControllerType.SMD4 && device.DeviceType != CandidatesViewModel.ControllerType.SMD3)
                    continue;
                RefreshFlags(device);
                while (!device.StandbyStatusFlag && _scriptingEngineService.State != ScriptingEngineService.EngineState.StopPending)
                {
                    Thread.Sleep(100);
                    RefreshFlags(device);
                }
                RefreshFlags(device, device.WidgetGetValues);
            }
        }

        /// <summary>
        /// A move that the device refused fails before its task has started waiting: that error is thrown.
        /// </summary>
        private static void Started(Task move)
        {
            if (move.IsFaulted)
                throw move.Exception.InnerException;
        }

        /// <summary>
        /// Runs the action in the device's queue and waits for it; its exception is thrown here.
        /// </summary>
        private void RunOnDevice(DeviceBaseClassViewModel device, Action action)
        {
            Exception error = null;
            scriptCommandInQueue = true;
            device.smdService.Enqueue(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = (ex as AggregateException)?.InnerException ?? ex;
                }
                finally
                {
                    scriptCommandInQueue = false;
                }
            });
            WaitExecuteInstruction();
            if (error != null)
                throw new ArgumentException(device.DisplayName + " " + error.Message);
        }

        /// <summary>
        /// Has the device read its flags (QueueFlags queues that read), or what queueReads queues, and waits until it is done.
        /// </summary>
        private void RefreshFlags(DeviceBaseClassViewModel device, Action queueReads = null)
        {
            scriptCommandInQueue = true;
            device.smdService.Enqueue(() =>
            {
                (queueReads ?? device.QueueFlags)();
                device.smdService.Enqueue(() => scriptCommandInQueue = false);
            });
            WaitExecuteInstruction();
        }
    }
}
