/*
 * Immutable message that names the ViewModel type to remove from the popups, with no root given.
 */
using System;

namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class RemovePopupMsg : INavMsg
    {
        public Type ViewModel { get; }

        public RemovePopupMsg(Type viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
