/*
 * The device properties workspace. The WinForms PropertyGrid shows and edits the
 * DevicePropertiesViewModel itself; as the grid does not follow INotifyPropertyChanged, a change the
 * view model raises (selection, values read back from the devices) refreshes it once per dispatcher
 * round.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Valberio.Lansatix.Wpf.View
{
    /// <summary>
    /// Interaction logic for DevicePropertiesView.xaml
    /// </summary>
    public partial class DevicePropertiesView : UserControl
    {
        /// <summary>
        /// True while a refresh is queued, so a burst of notifications gives one refresh.
        /// </summary>
        private bool _refreshQueued;

        public DevicePropertiesView()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyPropertyChanged oldViewModel)
            {
                oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            propertyGrid.SelectedObject = e.NewValue;
            if (e.NewValue is INotifyPropertyChanged newViewModel)
            {
                newViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_refreshQueued)
            {
                return;
            }
            _refreshQueued = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _refreshQueued = false;
                propertyGrid.Refresh();
            }), DispatcherPriority.Background);
        }
    }
}
