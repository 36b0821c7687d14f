/*
 * Navigator contract keyed by Type. Each operation names the root it acts on plus any target
 * view-model types, and push, pop and reset return a Task.
 */
using System;
using System.Threading.Tasks;

namespace IS.Redux.Navigation.Navigation
{
    public interface IFormsReduxNavigator
    {
        void SetAppRoot(Type root);
        void SetCurrent(Type root, Type viewModel);
        Task PushAsync(Type root, Type viewModel, bool safePush = true);
        void InsertBefore(Type root, Type before, Type viewModel);
        Task PopAsync(Type root);
        void RemovePage(Type root, Type viewModel);
        Task Reset(Type root);
    }
}
