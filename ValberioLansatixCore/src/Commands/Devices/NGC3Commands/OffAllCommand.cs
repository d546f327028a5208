/*
 * Sends StopIg to every NGC3 listed in the devices view model, queuing each call on that device's
 * own service queue. A device that is not remote or is a dummy is skipped and produces a message
 * instead.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using System.Threading;

namespace Valberio.Lansatix.Core.Commands.Devices.NGC3Commands
{
    public class OffAllCommand : BaseCommand
    {
        private readonly DevicesViewModel _viewmodel;

        public OffAllCommand(DevicesViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            foreach (NGC3ViewModel item in _viewmodel.NGC3s)
            {
                if (item.Remote && !item.isDummy)
                {
                    item.smdService.Enqueue(() =>
                      {
                          item.Device.ngc3controller.StopIg();

                          Thread.Sleep(100);
                      });
                }
                else
                {
                    // One message box appears per skipped device, so three skipped devices give
                    // three messages in a row.
                    Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.DeviceNeedsToBeInRemoteMode);
                }
            }
        }
    }
}
