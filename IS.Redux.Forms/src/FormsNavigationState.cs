using System;
using System.Collections.Immutable;

namespace IS.Redux.Forms
{
    /// <summary>
    /// The view model types of a navigation stack and of its modal stack; the top of each is the
    /// last page shown.
    /// </summary>
    public class FormsNavigationState
    {
        public ImmutableStack<Type> Normal { get; }

        public ImmutableStack<Type> Modal { get; }

        public FormsNavigationState(ImmutableStack<Type> normal, ImmutableStack<Type> modal)
        {
            Normal = normal;
            Modal = modal;
        }
    }
}
