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
    public sealed class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<T> execute) : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            // Only execute is required; a null canExecute means the command is enabled for any
            // parameter.
            _execute = execute ?? throw new ArgumentNullException("execute");
            _canExecute = canExecute;
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged;

        /// <inheritdoc />
        public bool CanExecute(object parameter)
        {
            // A direct cast: a parameter of the wrong type throws InvalidCastException, and null
            // throws when T is a value type.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            // The same cast rules as CanExecute apply, so the bound CommandParameter must match T.
            _execute((T)parameter);
        }

        /// <summary>
        /// Help raising the CanExecuteChange method. Use for setting cases where 
        /// the execution check may change.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
