/*
 * Abstract base for a selectable device entry: subclasses supply Device, DeviceType tags its
 * controller kind, including dummy kinds, and IsSelected notifies bindings.
 */
using Valberio.Lansatix.Core.Models;

namespace Valberio.Lansatix.Core.ViewModels
{
    public abstract class CandidatesViewModel : ViewModelBase
    {
        public enum ControllerType
        {
            SMD4,
            SMD3,
            NGC3,
            SMD210,
            DummySMD4,
            DummySMD3,
            DummyNGC3,
            DummySMD210
        }

        public abstract DeviceModel Device { get; set; }

        public ControllerType DeviceType { get; set; }

        private bool isSelected;

        /// <summary>
        /// Raises change notification on every set, even when the value has not changed.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

    }
}
