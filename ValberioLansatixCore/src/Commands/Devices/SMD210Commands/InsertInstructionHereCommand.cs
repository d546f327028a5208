/*
 * Inserts an empty Comment line at the current LineNumber, or appends it when LineNumber lies past
 * the end. It then renumbers every line's Id to its list index and refreshes the code list and
 * data grid.
 */
using System.Windows.Controls;

using Valberio.Lansatix.Core.Data;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class InsertInstructionHereCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public InsertInstructionHereCommand(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            // An index equal to Count is accepted by Insert and appends. For example, with 3 lines
            // and LineNumber 3, the new line goes to index 3.
            if (_viewmodel.SMD210Code.Count >= _viewmodel.LineNumber)
            {
                _viewmodel.SMD210Code.Insert(_viewmodel.LineNumber, new SMD210CodeLine(_viewmodel.LineNumber, SMD210CodeLine.Instructions.Comment, "", ""));
            }
            else
            {
                _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.LineNumber, SMD210CodeLine.Instructions.Comment, "", ""));
            }

            // Keeping each Id equal to its position is what lets RemoveInstructionCommand find the
            // current line by Id.
            for(int i = 0; i < _viewmodel.SMD210Code.Count; i++)
            {
                _viewmodel.SMD210Code[i].Id = i;
            }

            _viewmodel.UpdateCodeList();
            _viewmodel.DataGrid.Items.Refresh();
            _viewmodel.HasLines = true;
        }
    }
}
