/*
 * Renames the selected script. The DataContext is a RenameViewModel.
 */
using System.Windows;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// Interaction logic for RenameView.xaml
    /// </summary>
    public partial class RenameView : Window
    {
        public RenameView()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
