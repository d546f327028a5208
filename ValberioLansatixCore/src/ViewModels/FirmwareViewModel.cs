/*
 * Backs the firmware update screen. On construction it lists the project's SMD4 and SMD3 step
 * motors, downloads an XML description of the latest firmware, and marks each device whose version
 * is older as needing an update. Per-device state lives in the FirmwareDeviceModel items inside
 * Devices, while UpdateText, the file-recognition properties and the log text describe the screen
 * as a whole. Log lines from cubeProgApi are appended to Message, and logTimer's ticks announce
 * Message to bindings. Browse and update actions go to command objects that are handed this
 * instance.
 */
using Valberio.CubeProgApi_1;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Commands.Project;
using Valberio.Lansatix.Core.Data;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace Valberio.Lansatix.Core.ViewModels
{
    public class FirmwareViewModel : ViewModelBase
    {
        #region Fields / Properties
        private System.Threading.SynchronizationContext synchronizationContext;
        private ObservableCollection<FirmwareDeviceModel> _selected;
        /// <summary>
        /// Latest firmware information deserialized in CheckForUpdates; it stays null if the
        /// download or deserialization fails.
        /// </summary>
        public Data.FirmwareUpdateInfoEventArgs args;
        private string color = "";
        private bool correctFile;
        /// <summary>
        /// Number of devices found to need an update; it starts at zero, is only incremented, and
        /// is reported in UpdateText.
        /// </summary>
        public int count = 0;
        public CubeProgApi cubeProgApi;
        private ObservableCollection<FirmwareDeviceModel> devices;
        private string fileName;
        public string FilePath;
        private string iconPath = "";
        public DispatcherTimer logTimer;
        public MainWindowViewModel mainWindowViewModel;
        private bool notUpdating = true;
        public RichTextBox rtb;
        private string toolTip = "";
        private string updateText = "Checking devices!";
        #endregion

        #region NotifyProperty

        public string UpdateText
        {
            get { return updateText; }
            set
            {
                updateText = value;
                OnPropertyChanged("UpdateText");
            }
        }

        /// <summary>
        /// Its setter raises no change notification, so bindings learn of appended log text only
        /// through LogTimer_Tick.
        /// </summary>
        public string Message { get; set; }

        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public string IconPath
        {
            get { return iconPath; }
            set
            {
                iconPath = value;
                OnPropertyChanged("IconPath");
            }
        }

        public string Color
        {
            get { return color; }
            set
            {
                color = value;
                OnPropertyChanged("Color");
            }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set
            {
                toolTip = value;
                OnPropertyChanged("ToolTip");
            }
        }

        public bool NotUpdating
        {
            get { return notUpdating; }
            set
            {
                notUpdating = value;
                OnPropertyChanged("NotUpdating");
            }
        }

        public bool CorrectFile
        {
            get { return correctFile; }
            set
            {
                // Sets the colour, the vector path data for the icon and the tool tip first, each
                // raising its own notification, then stores the flag; false selects the red state.
                if (value)
                {
                    Color = "Green";
                    IconPath = "M21,7L9,19L3.5,13.5L4.91,12.09L9,16.17L19.59,5.59L21,7Z";
                    ToolTip = "File Recognized";
                }
                else
                {
                    Color = "Red";
                    IconPath = "M13,13H11V7H13M13,17H11V15H13M12,2A10,10 0 0,0 2,12A10,10 0 0,0 12,22A10,10 0 0,0 22,12A10,10 0 0,0 12,2Z";
                    ToolTip = "Wrong file type";
                }

                correctFile = value;
                OnPropertyChanged("CorrectFile");
            }
        }

        public ObservableCollection<FirmwareDeviceModel> Devices
        {
            get { return devices; }
            set
            {
                devices = value;
                OnPropertyChanged("Devices");
            }
        }

        public ObservableCollection<FirmwareDeviceModel> SelectedForFirmware
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged("SelectedForFirmware");
            }
        }

        #endregion NotifyProperty

        #region commands

        public ICommand UpdateCommand { get; }
        public ICommand BrowseCommand { get; }

        #endregion commands

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareViewModel"/> class.
        /// </summary>
        public FirmwareViewModel(MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            // Captures the synchronization context of the constructing thread, which is null if
            // that thread has none.
            synchronizationContext = SynchronizationContext.Current;
            cubeProgApi = new CubeProgApi();
            Devices = new ObservableCollection<FirmwareDeviceModel>();
            SelectedForFirmware = new ObservableCollection<FirmwareDeviceModel>();
            SelectedForFirmware.CollectionChanged += SelectedForFirmware_CollectionChanged;
            // Log messages from cubeProgApi reach Message through FirmwareStatusMessage.
            cubeProgApi.OnNewLogMessage += FirmwareStatusMessage;

            // Both commands are handed this view model instance.
            BrowseCommand = new BrowseFirmwareCommand(this);
            UpdateCommand = new UpdateFirmwareCommand(this);

            logTimer = new DispatcherTimer();
            logTimer.Tick += LogTimer_Tick;
            // The timer is configured but not started here; only while it runs is Message
            // announced to bindings, every 5 ms.
            logTimer.Interval = TimeSpan.FromMilliseconds(5);

            // Only SMD4 and SMD3 controllers are listed, and other step motor types are skipped.
            // Devices must be filled before CheckForUpdates, which iterates it.
            foreach (var device in mainWindowViewModel.ProjectViewModel.Dvm.StepMotors)
            {
                if (device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                    Devices.Add(new FirmwareDeviceModel() { Device = device });
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                    Devices.Add(new FirmwareDeviceModel() { Device = device });
            }

            // Runs synchronously on the constructing thread, network download included.
            CheckForUpdates();
        }

        #region Implementation

        private void CheckForUpdates()
        {
            try
            {
                Uri path = new Uri("https://updates.example/dev/software/lansatix/firmwareupdates.xml");
                string data;
                using (WebClient client = new WebClient())
                {
                    // Any failure in the download, the parsing or the product lookups below falls
                    // through to the catch block.
                    data = client.DownloadString(path);
                }

                var serializer = new XmlSerializer(typeof(Data.FirmwareUpdateInfoEventArgs));
                // With XmlResolver set to null, external resources referenced by the document are
                // not resolved.
                XmlReader reader = new XmlTextReader(new StringReader(data))
                {
                    XmlResolver = null,
                };

                args = (Data.FirmwareUpdateInfoEventArgs)serializer.Deserialize(reader);

                foreach (var model in Devices)
                {
                    if (model.Device.DeviceType == CandidatesViewModel.ControllerType.SMD4)
                    {
                        // Only a strictly newer server version marks the device. An equal or older
                        // one keeps the defaults "Device up to date" and a disabled button. For
                        // versions printing as 3 on the device and 4 on the server, Details
                        // becomes "3 - Update to 4 available!".
                        if (args.Products.smd4.Current.Version > model.Device.FirmwareVersion)
                        {
                            count++;
                            model.Details = model.Device.FirmwareVersion.ToString() + " - Update to " + args.Products.smd4.Current.Version.ToString() + " available!";
                            model.ButtonEnabled = true;
                            model.ButtonMessage = "Update";
                            model.needsUpdate = true;
                        }
                    }
                    else if (model.Device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                    {
                        {
                            // The same check, made against the smd3 entry.
                            if (args.Products.smd3.Current.Version > model.Device.FirmwareVersion)
                            {
                                count++;
                                model.Details = model.Device.FirmwareVersion.ToString() + " - Update to " + args.Products.smd3.Current.Version.ToString() + " available!";
                                model.ButtonEnabled = true;
                                model.ButtonMessage = "Update";
                                model.needsUpdate = true;
                            }
                        }
                    }
                }

                // With two devices needing an update, the text reads "There are updates available
                // for 2 devices."
                if (count > 0)
                {
                    UpdateText = "There are updates available for " + count.ToString() + " devices.";
                }
                else
                {
                    UpdateText = "Devices are all up to date.";
                }

            }
            catch (Exception)
            {
                // Devices checked before the failure keep any update details already set on them.
                UpdateText = "Can't connect to server!";
                Mk_MessageBox.Show("Could not contact the update server. Please check your internet connection and try again.", Mk_MessageBox.MessageBoxIcons.Error, "");
            }
        }

        private void LogTimer_Tick(object sender, EventArgs e)
        {
            // Raised on every tick whether or not new text has arrived.
            OnPropertyChanged("Message");
        }

        private void FirmwareStatusMessage(CubeProgApi.MSGTYPE mtype, string msg)
        {
            // Skips empty messages and lone newlines, and puts each kept message on its own line.
            // Message starts null, and null plus a string yields the string, so a first message
            // "Erasing" makes Message "Erasing\n".
            if (msg != "" && msg != "\n")
            {
                Message += msg + "\n";
            }
        }

        private void SelectedForFirmware_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing items does not replace the collection instance, so its change is
            // raised by hand. CorrectFile is raised with it so bindings re-read that flag.
            OnPropertyChanged("SelectedForFirmware");
            OnPropertyChanged("CorrectFile");
        }
        #endregion
    }
}
