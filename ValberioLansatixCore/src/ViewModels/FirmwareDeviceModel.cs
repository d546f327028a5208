/*
 * Defines one row of the firmware list: a step motor together with the status text, button caption
 * and button state shown for it, each raising a change notification when set.
 */
namespace Valberio.Lansatix.Core.ViewModels
{
	public class FirmwareDeviceModel : ViewModelBase
	{
		public DeviceBaseClassViewModel Device { get; set; }

		public string Details
		{
			get { return details; }

			set
			{
				details = value;
				OnPropertyChanged("Details");
			}
		}

		public bool ButtonEnabled
		{
			get { return buttonEnabled; }

			set
			{
				buttonEnabled = value;
				OnPropertyChanged("ButtonEnabled");
			}
		}

		public string ButtonMessage
		{
			get { return buttonMessage; }

			set
			{
				buttonMessage = value;
				OnPropertyChanged("ButtonMessage");
			}
		}

		private string buttonMessage = "Check For Updates";

		/// <summary>
		/// Starts false, so a row's button stays disabled until a newer firmware version is found
		/// for its device.
		/// </summary>
		private bool buttonEnabled;

		private string details = "Device up to date";

		/// <summary>
		/// A plain field with no change notification; it is set alongside the button and Details
		/// when an update is found.
		/// </summary>
		public bool needsUpdate = false;
	}
}
