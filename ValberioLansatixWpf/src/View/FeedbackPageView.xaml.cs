/*
 * Sends a problem report or a feature suggestion. The DataContext is a FeedbackPageViewModel.
 */
using System.Windows;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// Interaction logic for FeedbackPageView.xaml
    /// </summary>
    public partial class FeedbackPageView : Window
    {
        public FeedbackPageView()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
