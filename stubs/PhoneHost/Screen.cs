// Stands in for the Android renderers: what a phone draws for the top page, here as numbered text
// lines, and what a finger does to each (tap, typing, picking from a list).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using IS.AnimationUtilities.Effects;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Pickers;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace PhoneHost
{
    /// <summary>One numbered line of the screen and what a user can do to it.</summary>
    public sealed class ScreenLine
    {
        public int Number { get; set; }
        public int Depth { get; set; }
        public string Text { get; set; }
        public Element Element { get; set; }
        public Action Tap { get; set; }
        public Action<string> Type { get; set; }
        public Action<string> Pick { get; set; }

        public override string ToString() => $"{Number,3} {new string(' ', Depth * 2)}{Text}";
    }

    /// <summary>Turns a page into lines; list items are realised from their templates as a list's renderer would.</summary>
    public sealed class Screen
    {
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> Realised =
            new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        readonly List<ScreenLine> _lines = new List<ScreenLine>();
        readonly WebPages _web;

        public Screen(WebPages web) => _web = web;

        public List<ScreenLine> Draw(Page page)
        {
            _lines.Clear();
            foreach (var item in page.ToolbarItems)
                Add(0, $"[toolbar {item.Text}]", item, item.IsEnabled ? () => ((IMenuItemController)item).Activate() : (Action)null);
            Walk(page, 0);
            for (var i = 0; i < _lines.Count; i++)
                _lines[i].Number = i + 1;
            return new List<ScreenLine>(_lines);
        }

        ScreenLine Add(int depth, string text, Element element, Action tap = null)
        {
            var line = new ScreenLine { Depth = depth, Text = text, Element = element, Tap = tap };
            _lines.Add(line);
            return line;
        }

        void Walk(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            switch (element)
            {
                case Label label:
                    // A glyph of an icon font (the private use area) shows only when it is itself tappable, as [icon].
                    var text = label.FormattedText?.ToString() ?? label.Text ?? "";
                    // A label made only of icon-font glyphs gets a line here only when it is
                    // tappable, unlike a renderer, which draws every glyph it is given.
                    if (text.Length > 0 && text.All(c => c >= '\uE000' && c <= '\uF8FF'))
                    {
                        if (label.IsEnabled && TouchOf(label) != null)
                            Add(depth, "[icon]", label, TouchOf(label));
                    }
                    else if (!string.IsNullOrWhiteSpace(text))
                        Add(depth, text.Trim() + (TapOf(label) != null ? " >" : ""), label, TapOf(label));
                    return;
                case Button button:
                    Add(depth, $"[{button.Text}]" + Disabled(button), button,
                        button.IsEnabled ? () => ((IButtonController)button).SendClicked() : (Action)null);
                    return;
                case ImageButton imageButton:
                    Add(depth, "[image button]" + Disabled(imageButton), imageButton,
                        imageButton.IsEnabled ? () => ((IButtonController)imageButton).SendClicked() : (Action)null);
                    return;
                case InputView input:
                    DrawInput(input, depth);
                    return;
                case Switch toggle:
                    // The tap toggles the switch even when it is disabled, unlike the Android
                    // renderer, which ignores touches on a disabled switch.
                    Add(depth, toggle.IsToggled ? "[switch on]" : "[switch off]", toggle,
                        () => ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled));
                    return;
                case CheckBox check:
                    // A disabled check box also toggles here when tapped, unlike the renderer.
                    Add(depth, check.IsChecked ? "[x]" : "[ ]", check,
                        () => ((IElementController)check).SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked));
                    return;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    Add(depth, $"[pick {picker.Title}: {selected}] ({string.Join(" | ", picker.Items)})", picker).Pick =
                        item => ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, IndexOf(picker.Items, item));
                    return;
                case DatePicker date:
                    Add(depth, $"[date {date.Date:yyyy-MM-dd}]", date).Type =
                        value => ((IElementController)date).SetValueFromRenderer(DatePicker.DateProperty, DateTime.Parse(value));
                    return;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning)
                        Add(depth, "(busy)", spinner);
                    return;
                case WebView webView:
                    _web.Draw(webView, depth, Add);
                    return;
                case ListView list:
                    // A ListView's Header and Footer are not drawn here, unlike the platform list,
                    // which shows them around the rows.
                    DrawList(list, depth);
                    return;
                case ItemsView items:
                    // A StructuredItemsView's Header is never drawn, and IsGrouped is not read, so
                    // group headers are not drawn either; the Android renderer shows both.
                    DrawItems(items, depth);
                    // A footer view follows the items, bound to the list's own context.
                    if ((items as StructuredItemsView)?.Footer is View footer)
                    {
                        if (footer.Parent == null)
                            items.AddLogicalChild(footer);
                        Walk(footer, depth);
                    }
                    return;
                case RadioButton radio:
                    // The radio's mark goes before the first line of what it shows.
                    var first = _lines.Count;
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        Walk(child, depth);
                    if (first == _lines.Count)
                        Add(depth, radio.Content as string ?? "", radio);
                    _lines[first].Text = (radio.IsChecked ? "(o) " : "( ) ") + (_lines[first].Text.EndsWith(" >") ? _lines[first].Text[..^2] : _lines[first].Text);
                    _lines[first].Tap = radio.IsEnabled ? () => ((IElementController)radio).SetValueFromRenderer(RadioButton.IsCheckedProperty, true) : (Action)null;
                    return;
                case SfBusyIndicator busy:
                    if (busy.IsBusy)
                        Add(depth, $"(busy: {busy.Title})", busy);
                    return;
                case SfComboBox combo:
                    var choices = combo.DataSource?.Cast<object>().ToList() ?? new List<object>();
                    var names = choices.Select(item => NameOf(combo, item)).ToList();
                    Add(depth, $"[pick: {(combo.SelectedItem == null ? "" : NameOf(combo, combo.SelectedItem))}] ({string.Join(" | ", names)})", combo).Pick =
                        item => ((IElementController)combo).SetValueFromRenderer(SfComboBox.SelectedItemProperty, choices[IndexOf(names, item)]);
                    return;
                case SfTimePicker time:
                    Add(depth, $"[time {time.Time:hh\\:mm}]", time).Type =
                        value => ((IElementController)time).SetValueFromRenderer(SfTimePicker.TimeProperty, TimeSpan.Parse(value));
                    return;
                case RefreshView refresh:
                    // A pull on the content starts the refresh, as the platform's swipe does; the content follows.
                    Add(depth, refresh.IsRefreshing ? "(refreshing)" : "[pull to refresh]", refresh, refresh.IsEnabled && !refresh.IsRefreshing
                        ? () => ((IElementController)refresh).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true) : (Action)null);
                    break;
                case View view when TouchOf(view) != null:
                    // The lines inside take the tap themselves; a view with none inside gets one line.
                    var start = _lines.Count;
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        Walk(child, depth);
                    if (start == _lines.Count)
                        Add(depth, $"[tap {view.AutomationId ?? view.GetType().Name}]", view, TapOf(view));
                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, depth);
        }

        void DrawInput(InputView input, int depth)
        {
            var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder ?? "";
            var shown = (input as Entry)?.IsPassword == true ? new string('*', input.Text?.Length ?? 0) : input.Text;
            var line = Add(depth, $"[{(placeholder.Length > 0 ? placeholder + ": " : "")}{shown}_]" + Disabled(input), input);
            // Typed text is set whole and MaxLength is not applied, unlike the Android entry,
            // which stops input at that length.
            if (input.IsEnabled && !input.IsReadOnly)
                line.Type = value => ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, value);
        }

        void DrawList(ListView list, int depth)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var index = i;
                var start = _lines.Count;
                DrawCell(cell, depth);
                if (!list.IsGroupingEnabled)
                {
                    Item(start, depth, cell, list.IsEnabled ? () => list.NotifyRowTapped(index, cell) : (Action)null);
                    continue;
                }

                // A grouped list's cells are the group headers; the group's rows follow each header.
                var rows = cells.GetGroup(i);
                for (var j = 0; j < rows.Count; j++)
                {
                    var row = rows[j];
                    var inGroup = j;
                    start = _lines.Count;
                    DrawCell(row, depth + 1);
                    Item(start, depth + 1, row, list.IsEnabled ? () => list.NotifyRowTapped(index, inGroup, row) : (Action)null);
                }
            }
        }

        void DrawCell(Cell cell, int depth)
        {
            if (cell is TextCell textCell)
                Add(depth + 1, textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " / " + textCell.Detail), cell);
            else if (cell is ViewCell { View: { } content })
                Walk(content, depth + 1);
        }

        void DrawItems(ItemsView items, int depth)
        {
            var views = Realised.GetOrCreateValue(items);
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var gone in views.Keys.Where(item => !source.Contains(item)).ToList())
            {
                items.RemoveLogicalChild(views[gone]);
                views.Remove(gone);
            }

            if (source.Count == 0)
            {
                if (items.EmptyView is View emptyView)
                    Walk(emptyView, depth);
                else if (items.EmptyView != null)
                    Add(depth, items.EmptyView.ToString(), items);
                return;
            }

            // Every item in the source gets a view and is drawn at once; the platform list creates
            // views only for the rows in sight and reuses them.
            foreach (var item in source)
            {
                if (!views.TryGetValue(item, out var view) && items.ItemTemplate != null)
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    view = (View)template.CreateContent();
                    views[item] = view;
                    items.AddLogicalChild(view);
                    view.BindingContext = item;
                }

                var start = _lines.Count;
                if (view != null)
                    Walk(view, depth + 1);
                var chosen = items is SelectableItemsView selectable && (Equals(selectable.SelectedItem, item) || selectable.SelectedItems?.Contains(item) == true);
                Item(start, depth, items, SelectAction(items, item), item, chosen);
            }
        }

        /// <summary>Marks the item's first line (or a line for an item that shows nothing) as the item; a touch there selects it unless the line takes the touch itself.</summary>
        void Item(int start, int depth, Element element, Action select, object item = null, bool chosen = false)
        {
            var mark = chosen ? "* " : "- ";
            if (start == _lines.Count)
                _lines.Add(new ScreenLine { Depth = depth + 1, Text = "" + (item ?? element.BindingContext), Element = element });
            _lines[start].Text = mark + _lines[start].Text;
            _lines[start].Tap = _lines[start].Tap ?? select;
        }

        static Action SelectAction(ItemsView items, object item)
        {
            if (!(items is SelectableItemsView selectable) || !items.IsEnabled)
                return null;
            switch (selectable.SelectionMode)
            {
                case SelectionMode.Single:
                    return () => selectable.SelectedItem = item;
                case SelectionMode.Multiple:
                    return () =>
                    {
                        var chosen = selectable.SelectedItems.ToList();
                        if (!chosen.Remove(item))
                            chosen.Add(item);
                        selectable.UpdateSelectedItems(chosen);
                    };
                default:
                    return null;
            }
        }

        /// <summary>A touch goes to the nearest view that takes it (a tap gesture or a touch effect), or to a tappable span of a label.</summary>
        static Action TapOf(View view)
        {
            for (Element element = view; element != null && !(element is Page); element = element.Parent)
            {
                var touch = element is View target && target.IsEnabled ? TouchOf(target) : null;
                if (touch != null)
                    return touch;
            }

            // Only the first span with a tap gesture can be reached, whereas on a phone any such
            // span can be touched.
            var span = (view as Label)?.FormattedText?.Spans.FirstOrDefault(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            if (span != null)
                return () => span.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
            return null;
        }

        /// <summary>What a tap on the view itself does: its tap gesture, or the command of its touch effect as that effect's renderer runs it.</summary>
        static Action TouchOf(View view)
        {
            // Only the first tap gesture counts, and NumberOfTapsRequired is ignored, so a
            // double-tap gesture fires on a single tap here, unlike on a phone.
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null)
                return () => tap.SendTapped(view);
            if (TouchEffect.GetCommand(view) is ICommand touch)
                return () => Run(touch, TouchEffect.GetCommandParameter(view));
            if (AnimationViewEffects.GetHasTapFeedback(view))
                return () =>
                {
                    TapFeedbackEffect.GetTapped(view)?.Invoke(view, EventArgs.Empty);
                    Run(TapFeedbackEffect.GetCommand(view), TapFeedbackEffect.GetCommandParameter(view));
                };
            return null;
        }

        static void Run(ICommand command, object parameter)
        {
            if (command?.CanExecute(parameter) == true)
                command.Execute(parameter);
        }

        /// <summary>An item as the combo box shows it: its DisplayMemberPath property, else its text.</summary>
        static string NameOf(SfComboBox combo, object item) =>
            (string.IsNullOrEmpty(combo.DisplayMemberPath) ? item : item.GetType().GetProperty(combo.DisplayMemberPath)?.GetValue(item))?.ToString() ?? "";

        static int IndexOf(IList<string> items, string item)
        {
            for (var i = 0; i < items.Count; i++)
                if (string.Equals(items[i], item, StringComparison.OrdinalIgnoreCase))
                    return i;
            throw new FormatException($"there is no item '{item}'");
        }

        static string Disabled(VisualElement element) => element.IsEnabled ? "" : " (disabled)";
    }
}
