/*
 * Registers controller view models into a project's per-type device collections, removes them
 * again, and raises DevicesChanged after each change so listening view models can refresh. For
 * real hardware, the add to the collection is posted to the synchronization context captured at
 * construction, while the device is initialised and started at once on the calling thread. Dummy
 * devices are added synchronously. Removal asks the user to confirm each device, stops its
 * connection timer, disconnects its controller, and drops it from both the project model and the
 * devices view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Services;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Stores
{
    public class OwnedDevicesStore : IOwnedDevicesStore
    {
        private readonly List<DeviceModel> _devices;
        /// <summary>
        /// Captured on the constructing thread, so the store must be created on a thread that has a
        /// context, such as the UI thread. On a thread without one, Current is null and the Post
        /// calls below would throw.
        /// </summary>
        private readonly System.Threading.SynchronizationContext synchronizationContext;

        /// <summary>
        /// Raised with no arguments after each add and after each removed device, so subscribers
        /// must re-read the collections they need.
        /// </summary>
        public event Action DevicesChanged;

        /// <summary>
        /// Exposes only entries whose Name is set; entries with a null Name stay in the list but
        /// are hidden.
        /// </summary>
        public IEnumerable<DeviceModel> Devices => _devices.Where(i => i.Name is not null);

        public OwnedDevicesStore()
        {
            _devices = new List<DeviceModel>();
            synchronizationContext = System.Threading.SynchronizationContext.Current;
        }

        public void AddNewDevice(DeviceBaseClassViewModel device, ProjectModel model)
        {
            // Because the add is posted, it runs later on the context's thread, so InitDevice and
            // StartValues usually run before the device appears in the model collection. NGC3 and
            // DummyNGC3 skip InitDevice and only call StartValues. A DeviceType matching no case
            // adds nothing but still raises DevicesChanged.
            switch (device.DeviceType)
            {
                case CandidatesViewModel.ControllerType.SMD4:
                    synchronizationContext.Post(o => { model.SMD4.Add((SMD4Model)device.Device); }, device.Device);
                    device.InitDevice();

                    device.StartValues();
                    break;

                case CandidatesViewModel.ControllerType.SMD3:
                    synchronizationContext.Post(o => { model.SMD3.Add((SMD3Model)device.Device); }, device.Device);
                    device.InitDevice();

                    device.StartValues();

                    break;

                case CandidatesViewModel.ControllerType.NGC3:
                    synchronizationContext.Post(o => { model.NGC3.Add((NGC3Model)device.Device); }, device.Device);
                    device.StartValues();

                    break;

                case CandidatesViewModel.ControllerType.SMD210:
                    synchronizationContext.Post(o => { model.SMD210.Add((SMD210Model)device.Device); }, device.Device);
                    device.InitDevice();

                    device.StartValues();
                    break;

                // Dummy types are added straight to the model on the calling thread, so they are
                // already in the collection when InitDevice runs.
                case CandidatesViewModel.ControllerType.DummySMD4:
                    model.SMD4.Add((SMD4Model)device.Device);
                    device.InitDevice();

                    device.StartValues();
                    break;

                case CandidatesViewModel.ControllerType.DummySMD3:
                    model.SMD3.Add((SMD3Model)device.Device);
                    device.InitDevice();
                    device.StartValues();
                    break;

                case CandidatesViewModel.ControllerType.DummyNGC3:
                    model.NGC3.Add((NGC3Model)device.Device);
                    device.StartValues();
                    break;

                case CandidatesViewModel.ControllerType.DummySMD210:
                    model.SMD210.Add((SMD210Model)device.Device);
                    device.InitDevice();
                    device.StartValues();
                    break;
            }

            OnDevicesChanged();
        }

        /// <summary>
        /// Mirrors the SMD210 branches of AddNewDevice: a real SMD210 is posted to the captured
        /// context, and every other DeviceType value takes the direct path used for dummies.
        /// </summary>
        public void AddNewSMD210(SMD210ViewModel device, ProjectModel model)
        {
            if (device.DeviceType == CandidatesViewModel.ControllerType.SMD210)
            {
                synchronizationContext.Post(o => { model.SMD210.Add((SMD210Model)device.Device); }, device.Device);
                device.InitDevice();

                device.StartValues();
            }
            else
            {
                model.SMD210.Add((SMD210Model)device.Device);
                device.InitDevice();

                device.StartValues();
            }
            
            OnDevicesChanged();
        }

        /// <summary>
        /// Shows one confirmation per device, so removing three devices asks three times, and any
        /// answer other than OK skips only that device. Each removal stops the connection timer
        /// before disconnecting, removes the model from the project, removes the view model from
        /// its typed list and from StepMotors, then raises DevicesChanged.
        /// </summary>
        public void RemoveDevice(ProjectModel model, List<DeviceBaseClassViewModel> devices)
        {
            foreach (var d in devices)
            {
                if (Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.RemoveDeviceAreYouSure).GetValueOrDefault() == MessageboxNew.ButtonResults.OK)
                {
                    switch (d.DeviceType)
                    {
                        case CandidatesViewModel.ControllerType.SMD4:
                            d.ConnectionTimer.Stop();
                            d.Device.smd4Controller.Disconnect();

                            model.SMD4.Remove((SMD4Model)d.Device);
                            d.devicesViewModel.SMD4s.Remove((SMD4ViewModel)d);
                            d.devicesViewModel.StepMotors.Remove(d);
                            OnDevicesChanged();
                            break;

                        case CandidatesViewModel.ControllerType.SMD3:
                            d.ConnectionTimer.Stop();
                            d.Device.smdController.Disconnect();

                            model.SMD3.Remove((SMD3Model)d.Device);
                            d.devicesViewModel.SMD3s.Remove((SMD3ViewModel)d);
                            d.devicesViewModel.StepMotors.Remove(d);
                            OnDevicesChanged();

                            break;

                        case CandidatesViewModel.ControllerType.NGC3:
                            d.ConnectionTimer.Stop();
                            d.Device.ngc3controller.Disconnect();

                            model.NGC3.Remove((NGC3Model)d.Device);
                            d.devicesViewModel.NGC3s.Remove((NGC3ViewModel)d);
                            d.devicesViewModel.StepMotors.Remove(d);
                            OnDevicesChanged();

                            break;

                        case CandidatesViewModel.ControllerType.SMD210:
                            d.ConnectionTimer.Stop();
                            d.Device.smd210Controller.Disconnect();

                            model.SMD210.Remove((SMD210Model)d.Device);
                            d.devicesViewModel.SMD210s.Remove((SMD210ViewModel)d);
                            d.devicesViewModel.StepMotors.Remove(d);
                            OnDevicesChanged();
                            break;
                        // Dummy types go through exactly the same teardown as their real
                        // counterparts, including disconnecting the controller.
                        case CandidatesViewModel.ControllerType.DummySMD4:
                            d.ConnectionTimer.Stop();
                            d.Device.smd4Controller.Disconnect();

                            model.SMD4.Remove((SMD4Model)d.Device);
                            d.devicesViewModel.SMD4s.Remove((SMD4ViewModel)d);
                            d.devicesViewModel.StepMotors.Remove(d);
                            OnDevicesChanged();
                            break;

                        case CandidatesViewModel.ControllerType.DummySMD3:
                            d.ConnectionTimer.Stop();
                            d.Device.smdController.Disconnect();

                            model.SMD3.Remove((SMD3Model)d.Device);
                            d.devicesViewModel.SMD3s.Remove((SMD3ViewModel)d);
                            d.devicesViewModel.StepMotors.Remove(d);
                            OnDevicesChanged();

                            break;

                        case CandidatesViewModel.ControllerType.DummyNGC3:
                            d.ConnectionTimer.Stop();
                            d.Device.ngc3controller.Disconnect();

                            model.NGC3.Remove((NGC3Model)d.Device);
                            d.devicesViewModel.NGC3s.Remove((NGC3ViewModel)d);
                            d.devicesViewModel.StepMotors.Remove(d);
                            OnDevicesChanged();

                            break;

                        case CandidatesViewModel.ControllerType.DummySMD210:
                            d.ConnectionTimer.Stop();
                            d.Device.smd210Controller.Disconnect();

                            model.SMD210.Remove((SMD210Model)d.Device);
                            d.devicesViewModel.SMD210s.Remove((SMD210ViewModel)d);
                            d.devicesViewModel.StepMotors.Remove(d);
                            OnDevicesChanged();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same per-device confirmation and teardown as RemoveDevice, but the view model is removed
        /// only from SMD210s and StepMotors is left as it is.
        /// </summary>
        public void RemoveSMD210(ProjectModel model, List<SMD210ViewModel> devices)
        {
            foreach (var d in devices)
            {
                if (Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.RemoveDeviceAreYouSure).GetValueOrDefault() == MessageboxNew.ButtonResults.OK)
                {
                    d.ConnectionTimer.Stop();
                    d.Device.smd210Controller.Disconnect();

                    model.SMD210.Remove((SMD210Model)d.Device);
                    d.devicesViewModel.SMD210s.Remove(d);
                    OnDevicesChanged();
                }
            }
        }

        /// <summary>
        ///     Calls the DevicesChanged event to update the devices in any viewmodel any
        ///     Stores can add new devices to.
        /// </summary>
        private void OnDevicesChanged()
        {
            // The null-conditional call means raising with no subscribers does nothing.
            DevicesChanged?.Invoke();
        }

    }
}
