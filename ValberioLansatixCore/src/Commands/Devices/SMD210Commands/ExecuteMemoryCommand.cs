/*
 * Tells the first selected SMD210's controller to run the program stored on the device, as a
 * single call queued on that device's service. It uses the same CanExecute gate as ExecuteCommand,
 * re-evaluated on every Dvm property change. killed is cleared before queueing and set back to
 * true through the view model's synchronization context once the controller call returns.
 */
using System.Linq;

using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class ExecuteMemoryCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public ExecuteMemoryCommand(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
            _viewmodel.ProjectViewModel.Dvm.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewmodel.ProjectViewModel.Dvm.SMD210Selected && _viewmodel.killed && _viewmodel.ProjectViewModel.Dvm.DevicesNeedDisconnecting;
        }

        public override void Execute(object parameter)
        {

            // Clearing killed here also disables ExecuteCommand, since both gates read the same
            // flag, until the queued call completes.
            _viewmodel.killed = false;

            _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().smdService.Enqueue(() =>
                {
                    _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.Execute();
                    _viewmodel.synchronizationContext.Post(o => _viewmodel.killed = true, _viewmodel);
                });
            }
        }
    }
