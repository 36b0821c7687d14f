using System;

namespace IS.AppBases.VM {
    /// <summary>
    /// A strongly-typed version of an ISCommand
    /// </summary>
    /// <typeparam name="T">The type of the command's associated data</typeparam>
    public sealed class ISCommand<T> : ISCommand{

        /// <summary>
        /// Initializes a new instance of the ISCommand&lt;T&gt; class.
        /// </summary>
        /// <param name='execute'>
        /// The action to perform while executing the command.
        /// </param>
        public ISCommand(Action<T> execute)
            : base(o => { if (!IsNullForValueType(o)) execute((T)o); }) {
            // The base lambda captures execute, so a null would otherwise only fail later, at
            // execution time, not here.
            if (execute == null) throw new ArgumentNullException("execute");
        }

        /// <summary>
        /// Initializes a new instance of the ISCommand&lt;T&gt; class.
        /// </summary>
        /// <param name='execute'>
        /// The action to perform while executing the command.
        /// </param>
        /// <param name='canExecute'>
        /// A function that is evaluated to determine whether the command should be executed.
        /// </param>
        public ISCommand(Action<T> execute, Func<T, bool> canExecute)
            : base(o => { if (!IsNullForValueType(o)) execute((T)o); }, o => !IsNullForValueType(o) && canExecute((T)o)) {
            // Checked after the base call, so a null is reported here rather than on first use.
            if (execute == null) throw new ArgumentNullException("execute");
            // Without this check, a null canExecute would surface only when the command's state is
            // first queried.
            if (canExecute == null) throw new ArgumentNullException("canExecute");
        }

        private static bool IsNullForValueType(object o) {
            return o == null && default(T) != null;
        }
    }
}
