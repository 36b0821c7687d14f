/*
 * Immutable message carrying Root, the existing Before entry and the ViewModel to insert ahead of
 * it, all as Types.
 */
using System;

namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class InsertBeforeMsg : INavMsg
    {
        public Type Root { get; }
        public Type Before { get; }
        public Type ViewModel { get; }

        public InsertBeforeMsg(Type root, Type before, Type viewModel)
        {
            Root = root;
            Before = before;
            ViewModel = viewModel;
        }
    }
}
