/*
 * Declares AppSuspended.Msg, a message with no fields whose type alone identifies it. Nothing in
 * this file handles it.
 */
using System.Reactive.Linq;
using RaltaTix.Functional;
using RaltaTix.Redux;
using RaltaTix.Redux.Navigation;
using RaltaTix.Redux.Navigation.PageNavigation;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;

namespace eBill.ViewModels.Initialization
{
    public static class AppSuspended
    {
        public class Msg : IMsg
        {
        }
    }
}
