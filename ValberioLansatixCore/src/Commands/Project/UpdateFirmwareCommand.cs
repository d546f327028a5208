/*
 * Updates a device's firmware. It downloads the current image for SMD4 or SMD3 devices, or uses a
 * .hex file the user picked. It puts the device into its bootloader, then writes and verifies the
 * image through CubeProgApi and restarts the device. Execute records the target device, its type
 * and the image path in fields, which the asynchronous download handler and Flash read later. The
 * busy flag makes CanExecute false for the whole run. Every path ends by setting the view model's
 * NotUpdating to true, and the PropertyChanged handler then clears the busy flag and unsubscribes
 * the progress logger. UI updates from worker threads go through the dispatcher captured in the
 * constructor.
 */
using Valberio.CubeProgApi_1;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Threading;
using System.Net.Mime;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Valberio.Lansatix.Core.Services;
using Valberio.Lansatix.Core.Models;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class UpdateFirmwareCommand : BaseCommand
    {
        private readonly FirmwareViewModel _viewmodel;
        /// <summary>
        /// This is captured from the constructing thread, so the command must be created on the UI
        /// thread for its Invoke calls to reach the UI.
        /// </summary>
        private readonly Dispatcher uiDispatcher;

        /// <summary>
        /// Temporary file the download is written to before it is renamed.
        /// </summary>
        private String _tempFile;

        private MyWebClient _webClient;

        /// <summary>
        /// The device entry being updated. It is set by Execute and read by the progress handlers
        /// and Flash.
        /// </summary>
        private FirmwareDeviceModel model;

        private CandidatesViewModel.ControllerType type;

        /// <summary>
        /// Full path of the image that Flash writes: either the chosen .hex file or the renamed
        /// download.
        /// </summary>
        private string tempPath;

        /// <summary>
        /// True from the start of Execute until the run finishes. CanExecute returns its negation.
        /// </summary>
        private bool busyUpdating = false;

        public UpdateFirmwareCommand(FirmwareViewModel viewmodel)
        {
            uiDispatcher = Dispatcher.CurrentDispatcher;
            _viewmodel = viewmodel;

            _viewmodel.PropertyChanged +=
                //this will register for command propertychanged event and execute method onCanEcecuteCompleted 
                _viewmodel_PropertyChanged;
            
        }

        /// <summary>
        /// This does not raise CanExecuteChanged itself. The button refreshes only when the view
        /// model next raises PropertyChanged, for example when NotUpdating changes.
        /// </summary>
        private void SetBusyUpdatingFlag(bool state)
        {
            busyUpdating = state;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // every attempt, whatever its outcome, ends by setting NotUpdating
            if (e.PropertyName == "NotUpdating" && _viewmodel.NotUpdating)
            {
                SetBusyUpdatingFlag(false);
                // only the window that updates follows the programmer's progress, and only while it does
                CubeProgApi.OnNewProgressMessage -= LogProgress;
            }
            // This runs for every property, so CanExecute is re-read after any view model change.
            OnCanExecuteChanged();
        }
            
        public override bool CanExecute(object parameter)
        {
            return !busyUpdating;
        }

        public override void Execute(object parameter)
        {
            // The flag is set before the device lookup, so a second click is refused while the
            // lookup and the update run.
            SetBusyUpdatingFlag(true);
            // This find the firmware device model for which the button was clicked.
            model = null;
            // The button's parameter is the device serial, compared as a string. The loop does not
            // stop at a match, so if two devices share a serial, the last one wins.
            foreach(var device in _viewmodel.Devices)
            {
                if(device.Device.Device.Metadata.Serial == parameter?.ToString())
                {
                    model = device;
                    type = device.Device.DeviceType;
                }
            }
            // If no device matches, the flag is cleared and nothing else happens. The button is
            // re-enabled only on the view model's next property change.
            if (model == null)
            {
                SetBusyUpdatingFlag(false);
            }
            else if (_viewmodel.CorrectFile)
            {
                // A .hex chosen with Browse is written as it is, instead of the download.
                _viewmodel.NotUpdating = false;
                tempPath = _viewmodel.FilePath;
                // Flash waits several seconds and blocks while it does, so it runs on the thread
                // pool.
                Task.Run(() => Flash());
            }
            else if (model.needsUpdate)
            {
                if (type == CandidatesViewModel.ControllerType.SMD4)
                {
                    // This is for updating the SMD4 products.
                    _viewmodel.NotUpdating = false;
                    var uri = new Uri(_viewmodel.args.Products.smd4.Current.DownloadURL);
                    _webClient = new MyWebClient();
                    // GetTempFileName creates an empty file, which DownloadFileAsync then fills.
                    _tempFile = Path.GetTempFileName();
                    _webClient.DownloadProgressChanged += OnDownloadProgressChanged;
                    _webClient.DownloadFileCompleted += WebClientOnDownloadFileCompleted;
                    // The download runs asynchronously, and progress and completion come back
                    // through the two handlers attached just above.
                    _webClient.DownloadFileAsync(uri, _tempFile);
                }
                else if(type == CandidatesViewModel.ControllerType.SMD3)
                {
                    // This is for the SMD3 products.
                    _viewmodel.NotUpdating = false;
                    var uri = new Uri(_viewmodel.args.Products.smd3.Current.DownloadURL);
                    _webClient = new MyWebClient();
                    _tempFile = Path.GetTempFileName();
                    _webClient.DownloadProgressChanged += OnDownloadProgressChanged;
                    _webClient.DownloadFileCompleted += WebClientOnDownloadFileCompleted;
                    _webClient.DownloadFileAsync(uri, _tempFile);
                }
            }
            else
            {
                model.Details = "No updates found";
                _viewmodel.NotUpdating = true;
            }
        }
        
        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // This is for watching the download progress of the file
            model.Details = "Downloading - " + e.ProgressPercentage + "%"; 

        }
        
        /// <summary>
        /// Progress callback from CubeProgApi. The value uses integer division, so index 50 of size
        /// 200 shows "Updating - 25%", and index 199 of size 200 shows 99% instead of 99.5%.
        /// </summary>
        void LogProgress(int index, int size)
        {
            // This is for watching the upload progress.
            int percentage = (index * 100) / size;
            model.Details = "Updating - " + percentage + "%";
        }

        /// <summary>
        /// Queries every Plug and Play entity through WMI and returns true if any description
        /// contains the given text. This is a substring test and is case-sensitive, and entities
        /// with no description are skipped.
        /// </summary>
        bool DeviceWithDescriptionExists(string description)
        {
            // This is for finding a device with a specific description when connecting.
            var searcher = new ManagementObjectSearcher("Select * from Win32_PnPEntity");
            var devices = searcher.Get();
            foreach ( var device in devices)
            {
                var deviceDescriptionObject = device.GetPropertyValue("Description");
                if (deviceDescriptionObject != null)
                {
                    var deviceDescription = deviceDescriptionObject.ToString();
                    if (deviceDescription.Contains(description))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Flash compares this check before and after the reset to detect a bootloader that
        /// appeared with the other driver.
        /// </summary>
        bool DeviceWithObsoleteDriverExists()
        {
            return DeviceWithDescriptionExists("STM Device in DFU Mode");
        }

        bool DeviceWithCurrentDriverExists()
        {
            return DeviceWithDescriptionExists("STM32 Bootloader");
        }

        static void ShowUpgradeFailedMessage()
        {
            Mk_MessageBox.Show("Firmware upgrade failed.\r\nIf the device will not reconnect after being power cycled, please contact Example Instruments Ltd. for support.", Mk_MessageBox.MessageBoxIcons.Error);
        }

        // The device offers a retry and the failure message is shown; on the UI thread.
        void UpgradeFailed()
        {
            // Setting NotUpdating triggers the PropertyChanged handler, which clears the busy flag
            // and unsubscribes LogProgress.
            model.Details = "Upgrade Failed";
            model.ButtonMessage = "Retry";
            _viewmodel.NotUpdating = true;
            ShowUpgradeFailedMessage();
        }

        private void WebClientOnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A cancelled download returns without changing any state.
            if (e.Cancelled)
            {
                return;
            }
            // A download error goes through the same failure path as a failed flash.
            if (e.Error != null)
            {
                UpgradeFailed();
                return;
            }
            try
            {
                ContentDisposition disposition = null;
                // Get Filename from the Content-Disposition Header that the download server delivered
                if (!string.IsNullOrWhiteSpace(_webClient.ResponseHeaders?["Content-Disposition"]))
                {
                    disposition = new ContentDisposition(_webClient.ResponseHeaders["Content-Disposition"]);
                }
                // The Content-Disposition file name is preferred, and the last segment of the
                // final response URI is the fallback. For example, a response URI ending in
                // /files/app.hex gives "app.hex".
                var filename = string.IsNullOrEmpty(disposition?.FileName) ? Path.GetFileName(_webClient.ResponseUri.LocalPath) : Path.GetFileName(disposition.FileName);
                tempPath = Path.Combine(Path.GetTempPath(), filename);
                // a file of that name left by an earlier download would make the move fail
                File.Delete(tempPath);
                // The download keeps its server name in the temp folder, and that path is what
                // Flash writes.
                File.Move(_tempFile, tempPath);
            }
            catch (Exception)
            {
                UpgradeFailed();
                return;
            }
            // Flash waits for the bootloader (seconds) and queries WMI: off the UI thread
            Task.Run(() => Flash());
        }

        private void Flash()
        {
            // This is recorded before the device is reset, so a device that already had the other
            // driver is not blamed on this run.
            bool deviceWithObsoleteDriverPresentBeforeWeStarted = DeviceWithObsoleteDriverExists();

            //the next if, else statements are for switching the product into bootloader mode.
            if (type == CandidatesViewModel.ControllerType.SMD4)
            {
                try
                {
                    // SMD4 is switched through its own API. After 2 s it is disconnected, and any
                    // exception is ignored, because the reset can break the connection.
                    model.Device.Device.smd4Controller.ResetToBootloader();
                    Thread.Sleep(2000);
                    model.Device.Device.smd4Controller.Disconnect();
                }
                catch (Exception)
                {
                }
            }
            else if(type == CandidatesViewModel.ControllerType.SMD3)
            {
                var serialPort = new SerialPort();
                try
                {
                    // For SMD3, the controller's port is released first so this SerialPort can
                    // open it and send the text command. WriteLine appends the port's NewLine
                    // after the "\r\n" already in the string.
                    serialPort.PortName = model.Device.Device.smdController.PortName;
                    model.Device.Device.smdController.Disconnect();
                    serialPort.Open();
                    serialPort.WriteLine("prog\r\n");
                    Thread.Sleep(2000);
                    serialPort.Close();
                    serialPort.Dispose();
                }
                catch (Exception)
                {

                }
            }

            // This allows time for the device to come back in bootloader mode before the connect
            // attempt.
            Thread.Sleep(5000);
            try
            {
                // This stays subscribed until NotUpdating becomes true. The PropertyChanged
                // handler removes it then.
                CubeProgApi.OnNewProgressMessage += LogProgress;
                _viewmodel.logTimer.Start();
                // Only the subscription, the timer start and the launch of this task are inside
                // the surrounding try. Exceptions thrown inside the task body are not handled by
                // the outer catch.
                Task.Run(() =>
                {
                    // Connect to bootloader
                    if (_viewmodel.cubeProgApi.Connect())
                    {
                        var retries = 0;
                        // A false result reports the failure and leaves the loop after one
                        // attempt. A thrown exception is retried once. For example, if the first
                        // attempt throws, retries becomes 1 and the loop continues. If the second
                        // throws, retries becomes 2 and UpgradeFailed runs.
                        while (retries < 2)
                        {
                            try
                            {

                                // Send firmware image
                                bool result = _viewmodel.cubeProgApi.EraseDownloadAndVerify(tempPath);
                                if (result)
                                {
                                    uiDispatcher.Invoke(() =>
                                    {

                                        model.Details = "Upgrade successful";
                                        model.needsUpdate = false;
                                        model.ButtonMessage = "Check for Updates";
                                        _viewmodel.UpdateText = "Updates available for " + _viewmodel.count + " of " + _viewmodel.Devices.Count + " found!";

                                        _viewmodel.NotUpdating = true;
                                        Mk_MessageBox.Show("Firmware upgrade was successful.", Mk_MessageBox.MessageBoxIcons.Info);
                                    });
                                    // The busy flag is cleared directly as well as through
                                    // NotUpdating. The break then leads to the restart step below.
                                    SetBusyUpdatingFlag(false);
                                    break;
                                }
                                uiDispatcher.Invoke(() =>
                                {

                                    model.Details = "Upgrade Failed";
                                    model.ButtonMessage = "Retry";
                                    _viewmodel.NotUpdating = true;
                                    ShowUpgradeFailedMessage();
                                });
                            }
                            catch (Exception)
                            {
                                retries++;
                                if (retries < 2)
                                {
                                    continue;
                                }
                                uiDispatcher.Invoke(UpgradeFailed);
                            }

                            break;
                        }
                    }
                    else if (!deviceWithObsoleteDriverPresentBeforeWeStarted && DeviceWithObsoleteDriverExists())
                    {
                        uiDispatcher.Invoke(() =>
                        {
                            _viewmodel.logTimer.Stop();
                            Mk_MessageBox.Show(
                                "Failed to connect to device for firmware update. \r\n" +
                                "\r\n" +
                                "It looks like the wrong driver might be selected for your device.\r\n" +
                                "\r\n" +
                                "Try these troubleshooting steps (you can leave this window open while you follow them):\r\n" +
                                "\r\n" +
                                "    1. Open device manager (Windows key, type 'Device manager' to find it).\r\n" +
                                "    2. In the menu bar, click 'View' then choose 'Devices by container'.\r\n" +
                                "    3. Locate 'STM32 BOOTLOADER' in the list.\r\n" +
                                "    4. Expand it, right click 'STM Device in DFU Mode' then 'Update driver'.\r\n" +
                                "    5. Choose 'Browse my computer for drivers' then 'Let me pick from \r\n" +
                                "        a list of available drivers on my computer'.\r\n" +
                                "    6. There should be two options listed:\r\n" +
                                "          a. STM Device in DFU Mode\r\n" +
                                "          b. STM32 Bootloader\r\n" +
                                "    7. Pick option 'b', 'STM32 Bootloader' then click 'Next' to finish\r\n" +
                                "        installation. If option 'b' does not exist in the list, see note *\r\n" +
                                "        at the bottom of this dialog.\r\n" +
                                "    8. Close this dialog and exit the application. Turn your VALBERIO product\r\n" +
                                "        off then on again.\r\n" +
                                "    9. Restart the VALBERIO Device Control application, and try the firmware\r\n" +
                                "        update process again.\r\n" +
                                "\r\n" +
                                "* The required driver is not installed. You can fix this by re-installing the\r\n" +
                                "  VALBERIO Device Control Application, and ensuring that the checkbox to install\r\n" +
                                "  drivers is ticked.\r\n", Mk_MessageBox.MessageBoxIcons.Warning);
                            model.Details = "Upgrade Failed";
                            model.ButtonMessage = "Retry";
                            _viewmodel.NotUpdating = true;
                        });
                        return;
                    }
                    else
                    {
                        // This is the general bootloader connect failure. The log timer is stopped
                        // and the device offers a retry.
                        uiDispatcher.Invoke(() =>
                        {
                            _viewmodel.logTimer.Stop();
                            Mk_MessageBox.Show("Bootloader could not connect. Troubleshooting steps:\r\n" +
                                               "\r\n" +
                                               "1. Try another USB port, for example on a USB hub, or a rear panel port instead of a front panel one.\r\n" +
                                               "\r\n" +
                                               "2. Try a USB 2.0 port. USB 3.0 ports may not work reliably.\r\n" +
                                               "\r\n" +
                                               "3. Required drivers may not be installed correctly; try re-installing the application to fix this.", Mk_MessageBox.MessageBoxIcons.Warning);
                            model.Details = "Upgrade Failed";
                            model.ButtonMessage = "Retry";
                            _viewmodel.NotUpdating = true;
                        });
                        return;
                    }
                    // Control reaches here only after the bootloader connect has succeeded and the
                    // retry loop has ended. A nonzero return from Execute is treated as a failed
                    // restart.
                    if (_viewmodel.cubeProgApi.Execute(0x08000000) != 0)
                    {
                        uiDispatcher.Invoke(() =>
                        {
                            _viewmodel.logTimer.Stop();
                            Mk_MessageBox.Show("Could not restart the device. Please power cycle the device and connect again.", Mk_MessageBox.MessageBoxIcons.Error);
                            model.Details = "Could not restart";
                            _viewmodel.NotUpdating = true;
                        });
                        return;
                    }
                    // A clean finish stops the log timer and sets NotUpdating. The PropertyChanged
                    // handler then clears the busy flag and unsubscribes the progress logger.
                    uiDispatcher.Invoke(() =>
                    {
                        _viewmodel.NotUpdating = true;
                        _viewmodel.logTimer.Stop();
                    });
                });
            }
            catch (Exception)
            {
                // Any exception while starting the programming task is reported as a failed
                // update, with a retry offered.
                uiDispatcher.Invoke(() =>
                {
                    _viewmodel.logTimer.Stop();
                    ShowUpgradeFailedMessage();
                    model.Details = "Update Failed";
                    model.ButtonMessage = "Retry";
                    _viewmodel.NotUpdating = true;
                });
            }
        }
      }
    }
