/*
 * Immutable message that makes ViewModel the current entry of Root; the builders use it for both
 * master details and selected tabs.
 */
using System;

namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class SetCurrentMsg : INavMsg
    {
        public Type Root { get; }
        public Type ViewModel { get; }

        public SetCurrentMsg(Type root, Type viewModel)
        {
            Root = root;
            ViewModel = viewModel;
        }
    }
}
