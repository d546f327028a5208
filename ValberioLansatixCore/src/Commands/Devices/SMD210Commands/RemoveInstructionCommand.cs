/*
 * Removes the line whose Id equals LineNumber, or the last line when LineNumber lies past the end.
 * It then renumbers every remaining line's Id to its list index.
 */
using System.Linq;

using Valberio.Lansatix.Core.Data;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class RemoveInstructionCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public RemoveInstructionCommand(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            if (_viewmodel.SMD210Code.Count > _viewmodel.LineNumber)
            {
                _viewmodel.SMD210Code.Remove(_viewmodel.SMD210Code.Where(X => X.Id == _viewmodel.LineNumber).First());
            }
            else if (_viewmodel.SMD210Code.Count != 0)
            {
                // With LineNumber past the end, the last line goes. On an empty list nothing is
                // removed.
                _viewmodel.SMD210Code.Remove(_viewmodel.SMD210Code.Last());
            }

            // Renumbering closes the gap: after removing Id 2 from 0 to 4, the old 3 and 4 become
            // 2 and 3.
            for (int i = 0; i < _viewmodel.SMD210Code.Count; i++)
            {
                _viewmodel.SMD210Code[i].Id = i;
            }

            _viewmodel.HasLines = true;
        }
    }
}
