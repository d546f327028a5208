/*
 * Asks before the settings of the selected devices are stored in their memory. The DataContext is the MainWindowViewModel of the ribbon control that opens it.
 */
using System.Windows;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// Interaction logic for SaveToDeviceView.xaml
    /// </summary>
    public partial class SaveToDeviceView : Window
    {
        public SaveToDeviceView()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
