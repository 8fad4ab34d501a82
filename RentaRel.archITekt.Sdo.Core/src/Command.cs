/*
 * Wraps a parameterless Action as an ICommand. Availability is a settable flag that raises
 * CanExecuteChanged only when it actually changes.
 */
using System;
using System.Windows.Input;

namespace RentaRel.archITekt.Sdo.Core
{
    internal class Command : ICommand
    {
        private readonly Action _action;
        private bool _canExecute = true;

        public Command(Action action)
        {
            _action = action;
        }

        public bool CanExecute
        {
            get { return _canExecute; }
            set
            {
                if (_canExecute == value)
                    return;

                _canExecute = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The parameter is ignored; the answer depends only on the flag.
        /// </summary>
        bool ICommand.CanExecute(object parameter) => CanExecute;

        public void Execute(object parameter) => _action();

        public event EventHandler CanExecuteChanged;
    }
}
