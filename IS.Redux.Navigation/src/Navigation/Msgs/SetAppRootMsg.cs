/*
 * Immutable message that names, as a Type, the view model to make the app root.
 */
using System;

namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class SetAppRootMsg : INavMsg
    {
        public Type RootViewModel { get; }

        public SetAppRootMsg(Type rootViewModel)
        {
            RootViewModel = rootViewModel;
        }
    }
}
