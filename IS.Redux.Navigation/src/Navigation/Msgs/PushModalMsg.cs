/*
 * Immutable message to push ViewModel modally; Safe defaults to true, and the builders pass false
 * only from UnsafePush.
 */
using System;

namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class PushModalMsg : INavMsg
    {
        public Type ViewModel { get; }
        public bool Safe { get; }

        public PushModalMsg(Type viewModel, bool safe = true)
        {
            ViewModel = viewModel;
            Safe = safe;
        }
    }
}
