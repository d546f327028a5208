/*
 * The SMD210 program editor workspace. It hands SMD210WorkspaceViewModel the console and help boxes
 * and the program grid, which the view model and its instruction commands write to and move through.
 */
using System.Windows;
using System.Windows.Controls;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// Interaction logic for SMD210WorkspaceView.xaml
    /// </summary>
    public partial class SMD210WorkspaceView : UserControl
    {
        public SMD210WorkspaceView()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is SMD210WorkspaceViewModel vm)
            {
                vm.commandline = commandline;
                vm.helplog = helplog;
                vm.DataGrid = dataGrid;
            }
        }
    }
}
