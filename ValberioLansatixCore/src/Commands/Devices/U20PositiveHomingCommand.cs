/*
 * Mirrors the negative homing command, passing "+" to StartHome instead of "-". Enabling follows
 * the view model's Upsilon20s count, refreshed on any property change. Each reachable Upsilon20
 * device with nonzero Status is marked running, and its homing call is queued on its smdService.
 */
using Valberio.Lansatix.Core.ViewModels;
using SMD210API;
using SMD3API;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Forms;

namespace Valberio.Lansatix.Core.Commands.Devices
{
    public class U20PositiveHomingCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        private readonly DevicesViewModel _viewModel;

        public U20PositiveHomingCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
        {
            _devices = devices;
            _viewModel = viewModel;
            // Any view model property change re-queries CanExecute.
            _viewModel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewModel.Upsilon20s.Count > 0;
        }


        public override void Execute(object parameter)
        {
            foreach (DeviceBaseClassViewModel dbv in _devices)
            {
                if (dbv.DeviceType == ViewModels.CandidatesViewModel.ControllerType.UPSILON20)
                {
                    // Serial devices need an open port, while Ethernet devices skip that check.
                    if (dbv.Device.upsilonController.PortIsOpen || dbv.Device.upsilonController._connection == ConectionType.ETHERNET)
                    {
                        if (dbv.Device.Status != 0)
                        {
                            // IsRunning and WidgetTimer are set before the queued work runs, so
                            // the UI reflects the start immediately.
                            dbv.IsRunning = true;
                            dbv.WidgetTimer.Start();
                            dbv.smdService.Enqueue(
                                () => {
                                    // StepsButtonTimer starts only after StartHome returns inside
                                    // the queued action.
                                    dbv.Device.upsilonController.StartHome("+");
                                    dbv.StepsButtonTimer.Start();
                                });
                        }
                    }
                }

            }
        }
    }
}
