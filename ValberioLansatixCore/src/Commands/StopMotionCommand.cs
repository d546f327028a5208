/*
 * Sends a stop to every device in the shared devices collection by queuing the work on each
 * device's smdService. The enabled check counts DevicesViewModel.StepMotors, while Execute walks
 * the separate devices collection given at construction. An empty devices collection shows the
 * SelectDeviceFirst message instead.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Services;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands
{
    public class StopMotionCommand : BaseCommand
    {
        private readonly DevicesViewModel _viewModel;
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;

        public StopMotionCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
        {
            _devices = devices;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewModel.StepMotors.Count > 0;
        }

        public override void Execute(object parameter)
        {
            if (_devices.Count > 0)
            {
                foreach (DeviceBaseClassViewModel i in _devices)
                {
                    // The button flags flip immediately, before the queued stop has run.
                    i.StartEnabled = true;
                    i.StopEnabled = false;

                    i.smdService.Enqueue(
                    ()=>
                    {
                        // Controllers are tried in the order smd4Controller, smdController,
                        // smd210Controller, and only the first non-null one is used. The last one
                        // gets Kill rather than Stop, and a device with none of the three is left
                        // untouched.
                        if (i.Device.smd4Controller != null)
                        {
                            i.Device.smd4Controller.Stop();
                        }
                        else if (i.Device.smdController != null)
                        {
                            i.Device.smdController.Stop();
                        }
                        else if (i.Device.smd210Controller != null)
                        {
                            i.Device.smd210Controller.Kill();
                        }
                    });
                }
            }
            else
            {
                Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.SelectDeviceFirst);
            }
        }
    }
}
