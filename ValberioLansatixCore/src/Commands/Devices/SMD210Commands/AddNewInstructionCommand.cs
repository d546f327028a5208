/*
 * Appends an empty comment line to the SMD210 program, selects it and marks the workspace as
 * having lines.
 */
using Valberio.Lansatix.Core.Data;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class AddNewInstructionCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public AddNewInstructionCommand(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            // The new line's number is the count before adding; for example, with 3 lines the new
            // one is numbered 3, and LineNumber becomes 4 - 1 = 3.
            _viewmodel.SMD210Code.Add(new SMD210CodeLine(_viewmodel.SMD210Code.Count, SMD210CodeLine.Instructions.Comment, "", ""));
            _viewmodel.LineNumber = _viewmodel.SMD210Code.Count - 1;
            _viewmodel.HasLines = true;
        }
    }
}
