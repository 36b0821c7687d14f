/*
 * Immutable message to push ViewModel as a popup with no root; Safe defaults to true.
 */
using System;

namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class PushPopupMsg : INavMsg
    {
        public Type ViewModel { get; }
        public bool Safe { get; }

        public PushPopupMsg(Type viewModel, bool safe = true)
        {
            ViewModel = viewModel;
            Safe = safe;
        }
    }
}
