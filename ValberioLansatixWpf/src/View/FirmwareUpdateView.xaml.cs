/*
 * Firmware update of the project's SMD3 and SMD4 devices. The DataContext is the FirmwareViewModel that the ribbon control builds.
 */
using System.Windows;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// Interaction logic for FirmwareUpdateView.xaml
    /// </summary>
    public partial class FirmwareUpdateView : Window
    {
        public FirmwareUpdateView()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
