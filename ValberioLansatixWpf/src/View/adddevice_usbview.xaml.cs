using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// AddDeviceView.xaml için etkileşim mantığı
    /// </summary>
    public partial class AddDevice_USBView : Window
    {
        /// <summary>
        /// AddDeviceView sınıfının yeni bir örneğini başlatır.
        /// </summary>
        public AddDevice_USBView()
        {
            InitializeComponent();
        }
        #region Events
        /// <summary>
        /// Pencereyi kapatır
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Pencere etkinliğini kaybedince en üstte tutar ve yeniden etkinleştirir
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            this.Topmost = true;
            this.Activate();
        }
        #endregion
    }
}
