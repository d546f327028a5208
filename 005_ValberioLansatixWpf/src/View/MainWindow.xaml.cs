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
            if (_syncingDevices || Project == null)
            {
                return;
            }
            _syncingDevices = true;
            try
            {
                foreach (DeviceBaseClassViewModel device in e.RemovedItems)
                {
                    Project.Dvm.SelectedStepMotors.Remove(device);
                }
                foreach (DeviceBaseClassViewModel device in e.AddedItems)
                {
                    if (!Project.Dvm.SelectedStepMotors.Contains(device))
                    {
                        Project.Dvm.SelectedStepMotors.Add(device);
                    }
                }
            }
            finally
            {
                _syncingDevices = false;
            }
        }

        private void ScriptList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_syncingScripts || Project == null)
            {
                return;
            }
            _syncingScripts = true;
            try
            {
                foreach (ScriptViewModel script in e.RemovedItems)
                {
                    Project.Svm.Selected.Remove(script);
                }
                foreach (ScriptViewModel script in e.AddedItems)
                {
                    if (!Project.Svm.Selected.Contains(script))
                    {
                        Project.Svm.Selected.Add(script);
                    }
                }
            }
            finally
            {
                _syncingScripts = false;
            }
        }

        private void SelectedDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncingDevices)
            {
                return;
            }
            _syncingDevices = true;
            try
            {
                ShowSelection(deviceList, (IList)sender);
            }
            finally
            {
                _syncingDevices = false;
            }
        }

        private void SelectedScripts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncingScripts)
            {
                return;
            }
            _syncingScripts = true;
            try
            {
                ShowSelection(scriptList, (IList)sender);
            }
            finally
            {
                _syncingScripts = false;
            }
        }

        private static void ShowSelection(ListBox list, IList selected)
        {
            list.SelectedItems.Clear();
            foreach (var item in selected)
            {
                list.SelectedItems.Add(item);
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
