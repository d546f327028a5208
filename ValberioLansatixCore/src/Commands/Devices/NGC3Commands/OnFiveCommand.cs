/*
 * Starts one NGC3 device by queuing StartIg with its PreSelectedIg and the flag true. Enablement
 * requires remote mode on a non-dummy device and is refreshed on every view-model property change.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using System.ComponentModel;
using System.Threading;

namespace Valberio.Lansatix.Core.Commands.Devices.NGC3Commands
{
    public class OnFiveCommand : BaseCommand
    {
        private readonly NGC3ViewModel _viewmodel;

        public OnFiveCommand(NGC3ViewModel viewmodel)
        {
            _viewmodel = viewmodel;
            _viewmodel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return !_viewmodel.isDummy && _viewmodel.Remote;
        }

        public override void Execute(object parameter)
        {
            // Remote is re-checked here because Execute may be called without CanExecute having
            // been consulted first.
            if (_viewmodel.Remote)
            {
                _viewmodel.smdService.Enqueue(() =>
                    {
                        // PreSelectedIg is read when the queued action runs, so a selection change
                        // made before then still applies; only the true flag distinguishes this
                        // from OnPointFiveCommand.
                        _viewmodel.Device.ngc3controller.StartIg(_viewmodel.PreSelectedIg, true);

                        Thread.Sleep(100);
                    });
            }
            else
            {
                Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.DeviceNeedsToBeInRemoteMode);
            }
        }
    }
}
