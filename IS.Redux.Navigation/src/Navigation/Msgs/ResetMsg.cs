/*
 * Immutable message that names the Root to reset; the constructor's rootViewModel argument becomes
 * Root.
 */
using System;

namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class ResetMsg : INavMsg
    {
        public Type Root { get; }

        public ResetMsg(Type rootViewModel)
        {
            Root = rootViewModel;
        }
    }
}
