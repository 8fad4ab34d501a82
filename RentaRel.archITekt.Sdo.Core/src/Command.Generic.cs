/*
 * Wraps an Action<T> as an ICommand whose availability is a settable flag, not a test of the
 * parameter. Execute casts the parameter to T.
 */
using System;
using System.Windows.Input;

namespace RentaRel.archITekt.Sdo.Core
{
    internal class Command<T> : ICommand
    {
        private readonly Action<T> _action;
        private bool _canExecute = true;

        public Command(Action<T> action)
        {
            _action = action;
        }

        public bool CanExecute
        {
            get { return _canExecute; }
            set
            {
                // Raises CanExecuteChanged only on a real change, so bound controls are not
                // queried again for nothing.
                if (_canExecute == value)
                    return;

                _canExecute = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        bool ICommand.CanExecute(object parameter) => CanExecute;

        public void Execute(object parameter) => _action((T) parameter);

        public event EventHandler CanExecuteChanged;
    }
}
