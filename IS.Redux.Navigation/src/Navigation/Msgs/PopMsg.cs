/*
 * Immutable navigation message that names, as a Type, the Root to pop from.
 */
using System;

namespace IS.Redux.Navigation.Navigation.Msgs
{
    public class PopMsg : INavMsg
    {
        public Type Root { get; }

        public PopMsg(Type root)
        {
            Root = root;
        }
    }
}
