/*
 * The application preferences and the command that saves them. The DataContext is the MainWindowViewModel.
 */
using System.Windows;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// Interaction logic for PreferencesView.xaml
    /// </summary>
    public partial class PreferencesView : Window
    {
        public PreferencesView()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
