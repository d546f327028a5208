/*
 * Moves LineNumber one row down, selects that row in the grid, scrolls it into view and moves
 * keyboard focus into it. On the last line it does nothing.
 */
using System.Windows.Controls;
using System.Windows.Input;

using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class NextInstructionCommand : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewModel;

        public NextInstructionCommand(SMD210WorkspaceViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            // With 5 lines, LineNumber stops at 4.
            if (_viewModel.LineNumber < _viewModel.SMD210Code.Count - 1)
            {
                _viewModel.LineNumber++;
                _viewModel.DataGrid.SelectedIndex = _viewModel.LineNumber;
                _viewModel.DataGrid.ScrollIntoView(_viewModel.DataGrid.SelectedItem);
                // UpdateLayout makes the grid generate the row container after scrolling, so
                // ContainerFromIndex can return it. The null-conditional call skips the focus move
                // if no row is produced.
                _viewModel.DataGrid.UpdateLayout();
                ((DataGridRow)_viewModel.DataGrid.ItemContainerGenerator.ContainerFromIndex(_viewModel.LineNumber))?.MoveFocus(
                     new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
