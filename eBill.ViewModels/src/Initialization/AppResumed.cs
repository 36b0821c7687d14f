/*
 * Declares AppResumed.Msg, a message with no fields whose type alone is what handlers match on.
 */
using System.Reactive.Linq;
using RaltaTix.Functional;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;

namespace eBill.ViewModels.Initialization
{
    public static class AppResumed
    {
        public class Msg : IMsg
        {
        }
    }
}
