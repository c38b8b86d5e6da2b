using System;
using System.Windows.Input;

namespace SELRELIA.CommonViews.Common
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            // A missing execute action fails at construction instead of at the first invocation.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        // If the CanExecute of the command is changed, the following will allow us to notify the View.
        // In this way, if the command allows it, a Button could become enabled/disabled, a menu option
        // could become visible/invisible, etc.
        public event EventHandler CanExecuteChanged
        {
            // CanExecute is re-queried only when WPF raises RequerySuggested. Call
            // CommandManager.InvalidateRequerySuggested to force a refresh after the predicate's
            // data changes.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate, the command can always execute.
            return _canExecute == null || _canExecute(parameter) ? true : false;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
