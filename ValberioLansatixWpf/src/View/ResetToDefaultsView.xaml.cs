/*
 * Asks before the selected devices are reset to their factory settings. The DataContext is the MainWindowViewModel of the ribbon control that opens it.
 */
using System.Windows;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// Interaction logic for ResetToDefaultsView.xaml
    /// </summary>
    public partial class ResetToDefaultsView : Window
    {
        public ResetToDefaultsView()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
