/*
 * ICommand that forwards Execute and CanExecute to delegates supplied at construction. Without a
 * predicate the command is always executable. CanExecuteChanged is routed to
 * CommandManager.RequerySuggested, so WPF re-checks CanExecute on its own requery cycle.
 */
using System;
using System.Windows.Input;

namespace JaldaVo
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A missing execute delegate fails at construction rather than when the command is
            // first invoked.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
