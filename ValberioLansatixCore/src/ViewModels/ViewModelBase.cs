/*
 * A base for bindable view models: setters call OnPropertyChanged with the property's name, and
 * the call does nothing when no one is subscribed.
 */
using System.ComponentModel;

namespace Valberio.Lansatix.Core.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected ViewModelBase()
        {
        }
    }
}
