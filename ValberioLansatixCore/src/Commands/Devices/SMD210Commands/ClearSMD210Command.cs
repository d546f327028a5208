/*
 * Clears every instruction line from the SMD210 program, after a warning confirmation.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using static Valberio.Lansatix.Core.Controls.Mk_MessageBox;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class ClearSMD210Command : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public ClearSMD210Command(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            // An empty program skips the confirmation box entirely.
            if (_viewmodel.SMD210Code.Count > 0)
            {
                // Only OK clears the list; any other result keeps every line.
                if (Mk_MessageBox.Show("Are you sure you want to clear the instructions?", MessageBoxIcons.Warning)
                    == MessageboxNew.ButtonResults.OK)
                {
                    _viewmodel.SMD210Code.Clear();
                    _viewmodel.HasLines = true;
                }
            }
        }
    }
}
