/*
 * Disconnects every SMD210 in a given collection. For each device it queues an action that
 * shortens the connection timer and calls Disconnect, then flags the device for disconnect on the
 * calling thread. After the loop it clears the selection. The command is enabled whenever the
 * devices view model reports an SMD210 as selected.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class SMD210DisconnectCommand : BaseCommand
    {
        private readonly ObservableCollection<SMD210ViewModel> _devices;

        private readonly DevicesViewModel _viewModel;

        public SMD210DisconnectCommand(ObservableCollection<SMD210ViewModel> devices, DevicesViewModel viewmodel)
        {
            _viewModel = viewmodel;
            _devices = devices;
            _viewModel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewModel.SMD210Selected;
        }

        public override void Execute(object parameter)
        {
            // An empty collection changes nothing and only asks the user to select a device first.
            if (_devices.Count > 0)
            {
                _viewModel.Identifying = false;

                foreach (SMD210ViewModel item in _devices)
                {
                    item.smdService.Enqueue(() =>
                    {
                        // The timer interval is set to 100 ms inside the queued action, just
                        // before Disconnect is called.
                        item.ConnectionTimer.Interval = System.TimeSpan.FromMilliseconds(100);
                        item.Device.smd210Controller.Disconnect();
                    });

                    // The flag is set right after enqueuing, on the calling thread, without
                    // waiting for the queued disconnect to run.
                    item.Disconnect = true;
                }

                // Clear runs only after the loop has finished enumerating _devices.
                _viewModel.SelectedSMD210.Clear();
            }
            else
            {
                Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.SelectDeviceFirst);
            }
        }
    }
}
