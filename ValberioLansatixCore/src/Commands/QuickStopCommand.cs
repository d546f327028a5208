/*
 * Sends a quick stop to every device in the collection. The Start and Stop flags are reset at
 * once, and the stop is queued on each device's smdService.
 */
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Commands
{
    public class QuickStopCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;

        public QuickStopCommand(ObservableCollection<DeviceBaseClassViewModel> devices)
        {
            _devices = devices;
        }

        public override void Execute(object parameter)
        {
            foreach (DeviceBaseClassViewModel dv in _devices)
            {
                dv.StartEnabled = true;
                dv.StopEnabled = false;

                // The first non-null controller among SMD4, smdController and SMD210 is stopped,
                // with SMD210 using Kill; a device with none of these gets a queued action that
                // does nothing.
                dv.smdService.Enqueue(new System.Action(() => { if (dv.Device.smd4Controller != null) { dv.Device.smd4Controller.QuickStop(); } else if (dv.Device.smdController != null) { dv.Device.smdController.QuickStop(); } else if (dv.Device.smd210Controller != null) { dv.Device.smd210Controller.Kill(); } }));
            }
        }
    }
}
