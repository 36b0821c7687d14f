// Stand-in for Rg.Plugins.Popup's popup navigation (package Rg.Plugins.Popup): one process-wide
// stack of popups, newest last, with the events raised around each push and removal.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page) => Page = page;

        public PopupPage Page { get; }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        event EventHandler<PopupNavigationEventArgs> Pushed;
        event EventHandler<PopupNavigationEventArgs> Popping;
        event EventHandler<PopupNavigationEventArgs> Popped;

        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> _PopupStack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed;
        public event EventHandler<PopupNavigationEventArgs> Popping;
        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack => _PopupStack.ToList();

        /// <summary>
        /// The animate argument is ignored in this stub, and the page is added at once with a task
        /// that is already complete. Rg.Plugins.Popup plays the popup's animation when animate is
        /// true.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (_PopupStack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");

            _PopupStack.Add(page);
            // The popup sits above the main page, so its resources and lookups reach the app's.
            page.Parent = Application.Current?.MainPage;
            page.SendAppearing();
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_PopupStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");

            return RemovePageAsync(_PopupStack.Last(), animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (_PopupStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");

            foreach (var page in _PopupStack.AsEnumerable().Reverse().ToList())
                await RemovePageAsync(page, animate);
        }

        /// <summary>
        /// The animate argument is ignored here too, and the page is removed at once. The library
        /// animates the removal when animate is true.
        /// </summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!_PopupStack.Contains(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");

            Popping?.Invoke(this, new PopupNavigationEventArgs(page));
            page.SendDisappearing();
            _PopupStack.Remove(page);
            page.Parent = null;
            Popped?.Invoke(this, new PopupNavigationEventArgs(page));
            return Task.CompletedTask;
        }
    }
}
