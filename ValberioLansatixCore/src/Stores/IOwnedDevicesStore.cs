/*
 * Contract for a store of DeviceModel entries that adds and removes devices per project, with
 * SMD210-specific variants beside the general ones. DevicesChanged carries no arguments, so
 * listeners re-read Devices.
 */
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Collections.Generic;

namespace Valberio.Lansatix.Core.Stores
{
    public interface IOwnedDevicesStore
    {
        IEnumerable<DeviceModel> Devices { get; }

        event Action DevicesChanged;

        void AddNewSMD210(SMD210ViewModel device, ProjectModel model);

        void AddNewDevice(DeviceBaseClassViewModel device, ProjectModel model);

        void RemoveSMD210(ProjectModel model, List<SMD210ViewModel> devices);

        void RemoveDevice(ProjectModel model, List<DeviceBaseClassViewModel> devices);
    }
}
