/*
 * Sends an emergency stop to every device in the collection. The Start and Stop flags are reset
 * right away, and the stop itself is queued on each device's smdService.
 */
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    public class EmergencyStopCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;

        public EmergencyStopCommand(ObservableCollection<DeviceBaseClassViewModel> devices)
        {
            _devices = devices;
        }

        public override void Execute(object parameter)
        {
            foreach (DeviceBaseClassViewModel dv in _devices)
            {
                dv.StartEnabled = true;
                dv.StopEnabled = false;

                // Only the first non-null controller among SMD4, smdController and SMD210 is
                // stopped, with SMD210 using Kill; the check happens when the queued action runs,
                // and a device with none of these gets an action that does nothing.
                dv.smdService.Enqueue(new Action(() => { if (dv.Device.smd4Controller != null) { dv.Device.smd4Controller.EmergencyStop(); } else if (dv.Device.smdController != null) { dv.Device.smdController.EmergencyStop(); } else if (dv.Device.smd210Controller != null) { dv.Device.smd210Controller.Kill(); } }));
            }
        }
    }
}
