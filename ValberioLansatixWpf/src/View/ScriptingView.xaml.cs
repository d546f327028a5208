/*
 * The scripting workspace. It hands ScriptingViewModel the code editor and the output box the view
 * model works on, then lets it build its command line (WireUp); the editor's caret and help events go
 * to the view model's handlers, and the help text (RTF) the view model keeps is shown as it changes.
 */
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// Interaction logic for ScriptingView.xaml
    /// </summary>
    public partial class ScriptingView : UserControl
    {
        public ScriptingView()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is ScriptingViewModel vm))
            {
                return;
            }
            codeEditor.vm = vm;
            vm.codeEditor = codeEditor;
            vm.richTextBox = richTextBox;
            vm.WireUp();
            codeEditor.SelectionCaretChanged += vm.CodeEditor_SelectionCaretChanged;
            codeEditor.HelpTextAdded += vm.ScriptEditorViewModel_HelpTextChanged;
            vm.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ScriptingViewModel.HelpTextDescription))
            {
                return;
            }
            var rtf = ((ScriptingViewModel)sender).HelpTextDescription;
            if (string.IsNullOrEmpty(rtf))
            {
                return;
            }
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(rtf)))
            {
                new TextRange(helpText.Document.ContentStart, helpText.Document.ContentEnd).Load(stream, DataFormats.Rtf);
            }
        }

        private void Snippet_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Button button && DataContext is ScriptingViewModel vm)
            {
                vm.SnippetPlacer((string)button.Tag);
            }
        }
    }
}
