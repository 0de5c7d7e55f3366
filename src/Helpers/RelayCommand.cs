using System;
using System.Windows.Input;

namespace ThunderboltControlApp.Helpers
{
    /// <summary>
    ///     A command whose sole purpose is to relay its functionality to other 
    ///     objects by invoking delegates. The default return value for the CanExecute 
    ///     method is 'true'.  OnCanExecuteChanged needs to be called whenever 
    ///     CanExecute is expected to return a different value.
    /// </summary>
    public sealed class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action execute) : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            // Only execute is required; a null canExecute means the command is always enabled.
            _execute = execute ?? throw new ArgumentNullException("execute");
            _canExecute = canExecute;
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged;

        /// <inheritdoc />
        public bool CanExecute(object parameter)
        {
            // Evaluated on every query, so the delegate should be quick and free of side effects.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            // The parameter is ignored; use RelayCommand<T> when the bound CommandParameter
            // matters.
            _execute();
        }

        /// <summary>
        /// Help raising the CanExecuteChange method. Use for setting cases where 
        /// the execution check may change.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            // Must be called by the owner whenever the result of canExecute may change; the UI
            // does not poll it.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
