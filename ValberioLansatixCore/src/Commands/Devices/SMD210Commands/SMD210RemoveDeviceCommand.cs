/*
 * Removes the given SMD210 devices from a project through the owned-devices store. If the store
 * throws, the exception text and a timestamp are appended to a log file under the user's
 * application-data folder, and a message box tells the user where it is. The log's folder is
 * opened when the box returns OK. Enablement follows SMD210Selected and is refreshed on every
 * view-model property change.
 */
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class SMD210RemoveDeviceCommand : BaseCommand
    {
        private readonly ObservableCollection<SMD210ViewModel> _devices;
        private readonly ProjectModel _model;
        private readonly IOwnedDevicesStore _ownedDevicesStore;
        private readonly DevicesViewModel _viewModel;

        public SMD210RemoveDeviceCommand(IOwnedDevicesStore ownedDevicesStore, ObservableCollection<SMD210ViewModel> devicesToRemove, ProjectModel model, DevicesViewModel viewModel)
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
            return _viewModel.SMD210Selected;
        }

        public override void Execute(object parameter)
        {
            try
            {
                // ToList copies the collection into the List the store requires, so the store
                // works on a snapshot rather than the live collection.
                _ownedDevicesStore.RemoveSMD210(_model, _devices.ToList());
            }
            catch (Exception e)
            {
                // The path is built from the current user's roaming ApplicationData folder, so it
                // differs per user.
                var logfile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Valberio\Valberio Device Control\log.txt");
                var output = new System.Text.StringBuilder();
                // Two blank lines separate each new entry from the previous one in the appended
                // log.
                output.AppendLine();
                output.AppendLine();
                output.AppendLine(System.DateTime.Now.ToString());
                output.AppendLine(e.ToString());
                // The folder is created first because AppendAllText creates a missing file but not
                // missing folders; CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(logfile));
                File.AppendAllText(logfile, output.ToString());

                // The box has only an OK button, so dismissing it returns OK and leads on to
                // opening the folder.
                if (MessageBox.Show("An internal error has occurred, and this application will now close.\r\n\r\nDiagnostic info has been saved to '" + logfile + "'.\r\n\r\nClick ok to go to this location. Please consider emailing this file to support@devicecontrol.example so the crash can be investigated.", "SMD3") == MessageBoxResult.OK)
                {
                    Process.Start(Path.GetDirectoryName(logfile));
                }
            }
        }
    }
}
