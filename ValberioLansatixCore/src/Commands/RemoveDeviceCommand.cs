/*
 * Removes devices from the project through the owned-device store and is enabled only while the
 * devices view model's isSelected is true, checked again on every property change. If removal
 * throws, the exception is appended with a timestamp to log.txt under the user's ApplicationData
 * folder, and a message box names that path and offers to open its folder.
 */
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace Valberio.Lansatix.Core.Commands
{
    public class RemoveDeviceCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        private readonly ProjectModel _model;
        private readonly IOwnedDevicesStore _ownedDevicesStore;
        private readonly DevicesViewModel _viewModel;

        public RemoveDeviceCommand(IOwnedDevicesStore ownedDevicesStore, ObservableCollection<DeviceBaseClassViewModel> devicesToRemove, ProjectModel model, DevicesViewModel viewModel)
        {
            _ownedDevicesStore = ownedDevicesStore;
            _model = model;
            _devices = devicesToRemove;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            return _viewModel.isSelected;
        }

        public override void Execute(object parameter)
        {
            try
            {
                // ToList hands the store a snapshot, so the list it receives stays fixed even if
                // the original observable collection changes during removal.
                _ownedDevicesStore.RemoveDevice(_model, _devices.ToList());
            }
            catch (Exception ex)
            {
                // Full path of the log file; its directory part is used below both to create the
                // folder and to open it.
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Valberio\\Valberio Device Control\\log.txt");

                StringBuilder logmessage = new StringBuilder();
                // Two blank lines set each appended entry apart from the previous one in the same
                // file.
                logmessage.AppendLine();
                logmessage.AppendLine();
                logmessage.AppendLine(DateTime.Now.ToString());
                logmessage.AppendLine(ex.ToString());

                // CreateDirectory does nothing when the folder already exists, and AppendAllText
                // creates the file when it is missing, so the first failure starts a new log.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(dir));
                System.IO.File.AppendAllText(dir, logmessage.ToString());

                if (MessageBox.Show("An internal error has occurred, and this application will now close.\r\n\r\nDiagnostic info has been saved to '" + dir + "'.\r\n\r\nClick ok to go to this location. Please consider emailing this file to support@vendor.example so the crash can be investigated.", "SMD3") == MessageBoxResult.OK)
                {
                    // Opens the log's folder, not the file itself, when the user answers OK.
                    System.Diagnostics.Process.Start(Path.GetDirectoryName(dir));
                }
            }
        }
    }
}
