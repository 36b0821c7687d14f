/*
 * Immutable message that names the ViewModel type to remove from the navigation under Root.
 */
using System;

namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class RemoveMsg : INavMsg
    {
        public Type Root { get; }
        public Type ViewModel { get; }

        public RemoveMsg(Type root, Type viewModel)
        {
            Root = root;
            ViewModel = viewModel;
        }
    }
}
