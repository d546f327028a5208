/*
 * Kills the program on the first selected SMD210 by queuing a Kill call, after marking the
 * workspace as killed so the command disables itself.
 */
using Valberio.Lansatix.Core.ViewModels;
using System.ComponentModel;
using System.Linq;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class StopProgramCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public StopProgramCommand(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
            // Subscribes to Dvm rather than the workspace, so CanExecute is re-evaluated only when
            // Dvm raises PropertyChanged.
            _viewmodel.ProjectViewModel.Dvm.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            // All three must hold: an SMD210 is selected, no kill has been issued yet, and the
            // devices need disconnecting.
            return _viewmodel.ProjectViewModel.Dvm.SMD210Selected && !_viewmodel.killed && _viewmodel.ProjectViewModel.Dvm.DevicesNeedDisconnecting;
        }

        public override void Execute(object parameter)
        {
            // killed is set before queuing, so the next re-query disables the command even if Kill
            // has not run yet.
            _viewmodel.killed = true;
            // First throws when SelectedSMD210 is empty; the lambda calls First again when it
            // runs, so it targets whichever device is first at that time.
            _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().smdService.Enqueue(() =>
            {
                _viewmodel.ProjectViewModel.Dvm.SelectedSMD210.First().Device.smd210Controller.Kill();
            });
        }
    }
}
