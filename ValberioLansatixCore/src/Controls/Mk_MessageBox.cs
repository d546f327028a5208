/*
 * Shows the program's dialogs through the WPF MessageBox. Every Show overload ends in the
 * three-argument one, which picks the buttons from the text, fills in a caption, maps the
 * program's icon enum to a MessageBoxImage and turns the WPF result into a
 * MessageboxNew.ButtonResults value. The canned-message overload only chooses a text and an icon
 * for each enum value before passing them on.
 */
using System.Windows;

namespace Valberio.Lansatix.Core.Controls
{
    /// <summary>
    /// The program's message box, on the WPF one. A message that asks a question (it holds a '?')
    /// gets OK and Cancel; any other gets OK only.
    /// </summary>
    public static class Mk_MessageBox
    {
        /// <summary>
        /// Used whenever the caption passed in is null or empty, which is always the case through
        /// the one- and two-argument overloads because they pass "".
        /// </summary>
        private const string DefaultCaption = "Lansatix";

        public enum MessageBoxIcons
        {
            None,
            Info,
            Warning,
            Error
        }

        public enum CannedMessages
        {
            SelectDeviceFirst,
            DeviceNeedsToBeInRemoteMode,
            StopMotorFirst,
            RemoveDeviceAreYouSure,
            FailedToAssignPropertyToDeviceAfterRetriesNowResyncing
        }

        /// <summary>
        /// Callers that need the answer, such as a remove confirmation, read the returned value;
        /// callers that only inform, such as the SMD4 commands' no-selection message, can ignore
        /// it.
        /// </summary>
        public static MessageboxNew.ButtonResults? Show(CannedMessages message)
        {
            switch (message)
            {
                case CannedMessages.SelectDeviceFirst:
                    return Show("Select a device first.", MessageBoxIcons.Info);
                case CannedMessages.DeviceNeedsToBeInRemoteMode:
                    return Show("The device needs to be in remote mode.", MessageBoxIcons.Info);
                case CannedMessages.StopMotorFirst:
                    return Show("Stop the motor first.", MessageBoxIcons.Warning);
                case CannedMessages.RemoveDeviceAreYouSure:
                    return Show("Are you sure you want to remove the selected device(s)?", MessageBoxIcons.Warning);
                // Any value not matched above,
                // FailedToAssignPropertyToDeviceAfterRetriesNowResyncing included, lands here and
                // shows the error text with the Error icon.
                default:
                    return Show("Failed to assign the property to the device after several retries. Now resyncing with the device.", MessageBoxIcons.Error);
            }
        }

        public static MessageboxNew.ButtonResults? Show(string message)
        {
            return Show(message, MessageBoxIcons.None, "");
        }

        public static MessageboxNew.ButtonResults? Show(string message, MessageBoxIcons icon)
        {
            return Show(message, icon, "");
        }

        public static MessageboxNew.ButtonResults? Show(string message, MessageBoxIcons icon, string caption)
        {
            // Only text containing '?' gets OK and Cancel; of the canned texts only the
            // RemoveDeviceAreYouSure one holds a '?', so it is the only canned message whose
            // caller can get Cancel back.
            var buttons = message.Contains("?") ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
            var result = MessageBox.Show(message, string.IsNullOrEmpty(caption) ? DefaultCaption : caption, buttons, ToImage(icon));
            switch (result)
            {
                case MessageBoxResult.OK:
                    return MessageboxNew.ButtonResults.OK;
                case MessageBoxResult.Cancel:
                    return MessageboxNew.ButtonResults.Cancel;
                // Any other result maps to null, which is why every Show returns a nullable value.
                default:
                    return null;
            }
        }

        private static MessageBoxImage ToImage(MessageBoxIcons icon)
        {
            switch (icon)
            {
                case MessageBoxIcons.Info:
                    return MessageBoxImage.Information;
                case MessageBoxIcons.Warning:
                    return MessageBoxImage.Warning;
                case MessageBoxIcons.Error:
                    return MessageBoxImage.Error;
                // None and any unlisted value give no image.
                default:
                    return MessageBoxImage.None;
            }
        }
    }
}
