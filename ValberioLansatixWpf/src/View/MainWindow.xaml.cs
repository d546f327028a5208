/*
 * The main window. Its DataContext is the MainWindowViewModel that App.OnStartup builds. The two
 * lists keep their selection in step with the project's selection collections (Dvm.SelectedStepMotors
 * and Svm.Selected), in both directions, and the buttons without a command open the dialogs with
 * the view models they need.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set while one side of a selection is being copied to the other, so the copy does not
        /// come back.
        /// </summary>
        private bool _syncingDevices;
        private bool _syncingScripts;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the view model's constructor failed (it logs and leaves the project unset).
        /// </summary>
        private ProjectViewModel Project => (DataContext as MainWindowViewModel)?.ProjectViewModel;

        #region Selection

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Project == null)
            {
                return;
            }
            Project.Dvm.SelectedStepMotors.CollectionChanged += SelectedDevices_CollectionChanged;
            Project.Svm.Selected.CollectionChanged += SelectedScripts_CollectionChanged;
        }

        private void DeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CopySelection(e, Project?.Dvm.SelectedStepMotors, ref _syncingDevices);
        }

        private void ScriptList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CopySelection(e, Project?.Svm.Selected, ref _syncingScripts);
        }

        private void SelectedDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowSelection(deviceList, (IList)sender, ref _syncingDevices);
        }

        private void SelectedScripts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowSelection(scriptList, (IList)sender, ref _syncingScripts);
        }

        private static void CopySelection(SelectionChangedEventArgs e, IList selected, ref bool syncing)
        {
            if (syncing || selected == null)
            {
                return;
            }
            syncing = true;
            try
            {
                foreach (var item in e.RemovedItems)
                {
                    selected.Remove(item);
                }
                foreach (var item in e.AddedItems)
                {
                    if (!selected.Contains(item))
                    {
                        selected.Add(item);
                    }
                }
            }
            finally
            {
                syncing = false;
            }
        }

        private static void ShowSelection(ListBox list, IList selected, ref bool syncing)
        {
            if (syncing)
            {
                return;
            }
            syncing = true;
            try
            {
                list.SelectedItems.Clear();
                foreach (var item in selected)
                {
                    list.SelectedItems.Add(item);
                }
            }
            finally
            {
                syncing = false;
            }
        }

        #endregion

        #region Dialogs

        private void AddSerialDevice_Click(object sender, RoutedEventArgs e)
        {
            new AddDevice_SerialView { Owner = this, DataContext = Project.AddDevicesViewModel }.Show();
        }

        private void AddUSBDevice_Click(object sender, RoutedEventArgs e)
        {
            new AddDevice_USBView { Owner = this, DataContext = Project.AddDevicesViewModel }.Show();
        }

        private void BuildAScript_Click(object sender, RoutedEventArgs e)
        {
            new BuildAScript { Owner = this, DataContext = ((MainWindowViewModel)DataContext).ScriptingViewModel.buildAScript }.Show();
        }

        private void RenameScript_Click(object sender, RoutedEventArgs e)
        {
            new RenameView { Owner = this, DataContext = new RenameViewModel(DataContext) }.ShowDialog();
        }

        private void Preferences_Click(object sender, RoutedEventArgs e)
        {
            new PreferencesView { Owner = this, DataContext = DataContext }.ShowDialog();
        }

        /// <summary>
        /// The menu item's Tag is the feedback kind: 0 reports a problem, 1 suggests a feature.
        /// </summary>
        private void Feedback_Click(object sender, RoutedEventArgs e)
        {
            var kind = int.Parse((string)((FrameworkElement)sender).Tag);
            new FeedbackPageView { Owner = this, DataContext = new FeedbackPageViewModel((MainWindowViewModel)DataContext, kind) }.ShowDialog();
        }

        #endregion
    }
}
