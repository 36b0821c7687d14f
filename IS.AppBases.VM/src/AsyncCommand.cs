/*
 * Adapts parameterless async delegates to the generic command by wrapping them in lambdas that
 * ignore the command parameter.
 */
using System;
using System.Threading.Tasks;

namespace IS.AppBases.VM {
    public class AsyncCommand : AsyncCommand<object>
    {

        public AsyncCommand(Func<Task> execute) : base((o) => execute()) { }
        public AsyncCommand(Func<Task> execute, Func<bool> canExecute) : base((o) => execute(), (o) => canExecute()) { }
    }

}
