using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace IS.Widgets.Views
{
    /// <summary>
    /// Holds the attached IsVisible that decides whether a menu item is shown.
    /// </summary>
    public static class MenuItemCollection
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.CreateAttached("IsVisible", typeof(bool), typeof(MenuItemCollection), true);

        public static bool GetIsVisible(BindableObject item) => (bool)item.GetValue(IsVisibleProperty);

        public static void SetIsVisible(BindableObject item, bool value) => item.SetValue(IsVisibleProperty, value);
    }

    /// <summary>
    /// Keeps every item added and mirrors into the target list, in the same order, only the items
    /// whose MenuItemCollection.IsVisible is true, following later changes of that value.
    /// </summary>
    public class MenuItemCollection<T> : IEnumerable<T>, INotifyCollectionChanged where T : MenuItem
    {
        private readonly List<T> _items = new List<T>();
        private readonly IList<T> _target;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public MenuItemCollection(IList<T> target)
        {
            _target = target;
        }

        public void Add(T item)
        {
            _items.Add(item);
            item.PropertyChanged += OnItemPropertyChanged;
            UpdateTarget(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, _items.Count - 1));
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MenuItemCollection.IsVisibleProperty.PropertyName)
            {
                UpdateTarget((T)sender);
            }
        }

        private void UpdateTarget(T item)
        {
            var shown = _target.Contains(item);
            if (MenuItemCollection.GetIsVisible(item) && !shown)
            {
                // The item goes after the visible items that precede it here.
                var index = _items.TakeWhile(i => i != item).Count(i => _target.Contains(i));
                _target.Insert(index, item);
            }
            else if (!MenuItemCollection.GetIsVisible(item) && shown)
            {
                _target.Remove(item);
            }
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
