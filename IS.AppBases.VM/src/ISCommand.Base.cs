/*
 * Wraps delegates as bindable ICommands. Execute passes the parameter to the action, and
 * CanExecute asks the predicate, or answers true when none was given. AsyncCommand<T> does the
 * same with the parameter cast to T and an action that returns a Task, which Execute awaits.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IS.AppBases.VM {
    /// <summary>
    /// An ICommand over delegates; the base of ISCommand&lt;T&gt;.
    /// </summary>
    public class ISCommand : ICommand {
        readonly Action<object> _Execute;
        readonly Func<object, bool> _CanExecute;

        public ISCommand(Action<object> execute) {
            _Execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public ISCommand(Action<object> execute, Func<object, bool> canExecute) : this(execute) {
            _CanExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// With the one-argument constructor _CanExecute stays null, so the command is always
        /// enabled.
        /// </summary>
        public bool CanExecute(object parameter) => _CanExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _Execute(parameter);
    }

    /// <summary>
    /// An ICommand whose execution is awaited; the base of AsyncCommand.
    /// </summary>
    public class AsyncCommand<T> : ICommand {
        readonly Func<T, Task> _Execute;
        readonly Func<T, bool> _CanExecute;

        public AsyncCommand(Func<T, Task> execute) {
            _Execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute) : this(execute) {
            _CanExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The parameter is cast to T, so the binding must pass a T; a value of another type throws
        /// InvalidCastException.
        /// </summary>
        public bool CanExecute(object parameter) => _CanExecute?.Invoke((T)parameter) ?? true;

        /// <summary>
        /// Execute returns to its caller once the task first yields, so the caller does not wait
        /// for the work to finish.
        /// </summary>
        public async void Execute(object parameter) => await _Execute((T)parameter);
    }
}
