using Valberio.Lansatix.Core.Commands;
using Valberio.Lansatix.Core.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// BuildAscript.xaml için etkileşim mantığı
    /// </summary>
    public partial class BuildAScript : Window
    {
        /// <summary>
        /// BuildAscript sınıfının yeni bir örneğini başlatır.
        /// </summary>
        public BuildAScript()
        {
            InitializeComponent();
        }
        /// <summary>
        /// BuildascriptViewModel örneğini alır.
        /// </summary>
        public Core.ViewModels.BuildaScriptViewModel ViewModel => (BuildaScriptViewModel)DataContext;
        #region Events
        private void ListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Liste yüklenince seçimi temizler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listbox_Loaded(object sender, RoutedEventArgs e)
        {
            listbox.SelectedItem = null;
        }
        /// <summary>
        /// Pencere yüklenince ViewModel örneğini alır
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _ = ViewModel;
        }
        private void AddToScriptText_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Enter'a basnca texti text box'ın içine yanan yeni adım öğesini oluşturur.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void inputText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var textBox = (TextBox)sender;
                var textProperty = TextBox.TextProperty;
                BindingExpression? bindingExpression = BindingOperations.GetBindingExpression(textBox, textProperty);
                bindingExpression?.UpdateSource();

                var addButton = (Button)((Grid)textBox.Parent).FindName("AddButton");
                addButton.Command.Execute(addButton.CommandParameter);
            }
        }
        #endregion
    }
}
