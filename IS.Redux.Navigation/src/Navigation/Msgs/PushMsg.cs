/*
 * Immutable message to push ViewModel under Root, both Types; Safe defaults to true, and the
 * builders' UnsafePush passes false.
 */
using System;

namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class PushMsg : INavMsg
    {
        public Type Root { get; }
        public Type ViewModel { get; }
        public bool Safe { get; }

        public PushMsg(Type root, Type viewModel, bool safe = true)
        {
            Root = root;
            ViewModel = viewModel;
            Safe = safe;
        }
    }
}
