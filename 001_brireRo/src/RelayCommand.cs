using System;
using System.Windows.Input;

namespace brireRo
{
    /// <summary>
    /// A command that runs the given action; it can always run. The second parameter is only
    /// taken, as PathViewModel passes one.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
