/*
 * Turns ribbon clicks into device dialogs or a success toast. The save and reset windows share
 * this control's DataContext and stay modeless, while the firmware window gets a new view model
 * built from it and opens modally.
 */
#region Usings

using System.Windows;
using System.Windows.Controls;
using Valberio.Lansatix.Core.ViewModels;

#endregion

namespace Valberio.Lansatix.Wpf.View.Ribbon
{
    /// <summary>
    /// Interaktionslogik für "RibbonDevicesProjectView_Configuration.xaml"
    /// </summary>
    public partial class RibbonDevicesProjectView_Configuration : UserControl
    {
        /// <summary>
        /// One toast view model per control instance, reused for every success message.
        /// </summary>
        private readonly ToastViewModel _toastViewModel = new ToastViewModel();

        #region Construktor

        public RibbonDevicesProjectView_Configuration()
        {
            InitializeComponent();
        }

        #endregion

        #region Button-Events

        private void SaveToDevice(object sender, RoutedEventArgs e)
        {
            var savedialog = new SaveToDeviceView { DataContext = DataContext };
            savedialog.Show();
        }

        private void ResetToDefaults(object sender, RoutedEventArgs e)
        {
            var resetview = new ResetToDefaultsView { DataContext = DataContext };
            resetview.Show();
        }

        private void FirmwareUpdate(object sender, RoutedEventArgs e)
        {
            // DataContext must be a MainWindowViewModel or the cast throws; Owner ties the modal
            // window to the hosting window.
            var firmview = new FirmwareUpdateView { Owner = Window.GetWindow(this), DataContext = new FirmwareViewModel((MainWindowViewModel)DataContext) };
            firmview.ShowDialog();
        }

        private void CallShowSuccess(object sender, RoutedEventArgs e)
        {
            _toastViewModel.ShowSuccess("Successfully saved settings to device.");
        }
        #endregion
    }
}
