/*
 * Base for the app's commands: CanExecute returns true unless a subclass overrides it, and
 * subclasses call OnCanExecuteChanged so bound controls query CanExecute again.
 */
using System;
using System.Windows.Input;

namespace Valberio.Lansatix.Core.Commands
{
    public abstract class BaseCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);

        protected void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }
    }
}
