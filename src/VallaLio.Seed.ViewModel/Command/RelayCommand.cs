/*
 * Wraps delegates as an ICommand for data binding: Execute runs the action and CanExecute asks the
 * optional condition, and both ignore the command parameter.
 */
using System;
using System.Windows.Input;

namespace VallaLio.Seed.ViewModel.Command
{
    /// <summary>
    /// Command that runs an action, enabled while its condition (if any) holds.
    /// </summary>
    public class RelayCommand : ICommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;

        public RelayCommand(Action execute) : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// This class never raises the event, so bound controls are not told by it when the
        /// condition changes.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}
