// What a user does on the phone's screen, for this machine's head: reads what is shown and
// taps, types and picks on it, as the renderers would pass the touches on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace IPatient.Host
{
    public static class Screen
    {
        /// <summary>
        /// The page on top: the last popup, else the last modal, else the shown page of the main
        /// page's tabs and navigation stacks.
        /// </summary>
        public static Page Current
        {
            get
            {
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (popup != null)
                {
                    return popup;
                }
                var main = Application.Current.MainPage;
                var modal = main?.Navigation.ModalStack.LastOrDefault();
                return Shown(modal ?? main);
            }
        }

        static Page Shown(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation when navigation.CurrentPage != null:
                    return Shown(navigation.CurrentPage);
                case TabbedPage tabs when tabs.CurrentPage != null:
                    return Shown(tabs.CurrentPage);
                default:
                    return page;
            }
        }

        /// <summary>
        /// The visible elements of a page in order, with the rows of its lists made from their
        /// templates as a renderer makes them.
        /// </summary>
        public static IEnumerable<Element> Elements(Element root)
        {
            if (root is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return root;
            IEnumerable<Element> children = root is ItemsView items ? Rows(items)
                : root is ListView list ? list.TemplatedItems.Cast<Element>()
                : root is ViewCell cell ? new Element[] { cell.View }
                : root is Page page && NavigationPage.GetTitleView(page) != null
                    ? new Element[] { NavigationPage.GetTitleView(page) }.Concat(LogicalChildren(root))
                : LogicalChildren(root);
            foreach (var child in children.Where(c => c != null).ToList())
            {
                foreach (var element in Elements(child))
                {
                    yield return element;
                }
            }
        }

        static IEnumerable<Element> LogicalChildren(Element element)
        {
            return ((IElementController)element).LogicalChildren;
        }

        static readonly ConditionalWeakTableOfRows RowCache = new ConditionalWeakTableOfRows();

        static IEnumerable<Element> Rows(ItemsView items)
        {
            if (!(items.ItemsSource is IEnumerable source) || items.ItemTemplate == null)
            {
                return Enumerable.Empty<Element>();
            }
            return source.Cast<object>().Select(item => RowCache.Get(items, item)).ToList();
        }

        /// <summary>
        /// One view per item of a list, kept while the item stays in the list.
        /// </summary>
        sealed class ConditionalWeakTableOfRows
        {
            readonly System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, View>> rows =
                new System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

            public View Get(ItemsView items, object item)
            {
                var views = rows.GetOrCreateValue(items);
                lock (views)
                {
                    if (!views.TryGetValue(item, out var view))
                    {
                        var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                        view = (View)template.CreateContent();
                        view.BindingContext = item;
                        view.Parent = items;
                        views[item] = view;
                    }
                    return view;
                }
            }
        }

        /// <summary>
        /// The text an element shows, or null.
        /// </summary>
        public static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text;
                case Button button:
                    return button.Text;
                case Entry entry:
                    return string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                case Editor editor:
                    return string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text;
                case SearchBar search:
                    return string.IsNullOrEmpty(search.Text) ? search.Placeholder : search.Text;
                case Picker picker:
                    return picker.SelectedItem == null ? picker.Title : picker.ItemDisplayBinding == null ? $"{picker.SelectedItem}" : picker.Items[picker.SelectedIndex];
                case DatePicker date:
                    return date.Date.ToString(date.Format);
                case Switch toggle:
                    return toggle.IsToggled ? "[on]" : "[off]";
                case CheckBox check:
                    return check.IsChecked ? "[x]" : "[ ]";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Every text shown on the page on top, one line each.
        /// </summary>
        public static List<string> Texts(Page page = null)
        {
            return Elements(page ?? Current).Select(TextOf).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
        }

        /// <summary>
        /// The n-th (from 1) shown element whose text is the given one (those in the same case
        /// first), or failing that contains it, ignoring case.
        /// </summary>
        public static Element Find(string text, int nth = 1, Page page = null)
        {
            var shown = Elements(page ?? Current).Where(e => TextOf(e) != null).ToList();
            var found = shown.Where(e => string.Equals(TextOf(e).Trim(), text, StringComparison.OrdinalIgnoreCase))
                .OrderBy(e => TextOf(e).Trim() == text ? 0 : 1).ToList();
            if (found.Count < nth)
            {
                found = shown.Where(e => TextOf(e).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            }
            if (found.Count < nth)
            {
                throw new InvalidOperationException($"\"{text}\" is not on the screen ({(page ?? Current).GetType().Name})");
            }
            return found[nth - 1];
        }

        /// <summary>
        /// Taps what shows the text: a button, or the nearest element around it that takes taps.
        /// </summary>
        public static void Tap(string text, int nth = 1)
        {
            Tap(Find(text, nth));
        }

        public static void Tap(Element element)
        {
            if (element is Button button)
            {
                button.SendClicked();
                return;
            }
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        tap.SendTapped(view);
                    }
                    return;
                }
                if (e is SelectableItemsView items && items.SelectionMode != SelectionMode.None)
                {
                    var row = element;
                    while (row.Parent != items)
                    {
                        row = row.Parent;
                    }
                    items.SelectedItem = row.BindingContext;
                    return;
                }
                if (e is Cell cell && cell.Parent is ListView list)
                {
                    list.NotifyRowTapped(list.TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), cell);
                    return;
                }
            }
            throw new InvalidOperationException($"\"{TextOf(element)}\" takes no taps");
        }

        /// <summary>
        /// Types into the entry, editor or search bar that shows the text or placeholder; a search
        /// bar then searches.
        /// </summary>
        public static void Type(string field, string text)
        {
            switch (Find(field))
            {
                case Entry entry:
                    entry.Text = text;
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    editor.Text = text;
                    break;
                case SearchBar search:
                    search.Text = text;
                    search.OnSearchButtonPressed();
                    break;
                case var other:
                    throw new InvalidOperationException($"\"{TextOf(other)}\" takes no typing");
            }
        }

        /// <summary>
        /// Picks an item in the picker that shows the text, or sets the date picker's date; a
        /// caption stands for the first picker after it (a picker with no title shows nothing).
        /// </summary>
        public static void Pick(string field, string item)
        {
            var found = Find(field);
            switch (found is Picker || found is DatePicker ? found : Elements(Current).SkipWhile(e => e != found).FirstOrDefault(e => e is Picker || e is DatePicker) ?? found)
            {
                case Picker picker:
                    var index = Enumerable.Range(0, picker.Items.Count)
                        .FirstOrDefault(i => string.Equals(picker.Items[i], item, StringComparison.OrdinalIgnoreCase), -1);
                    picker.SelectedIndex = index >= 0 ? index : throw new InvalidOperationException($"\"{item}\" is not in the list ({string.Join(", ", picker.Items)})");
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(item, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case var other:
                    throw new InvalidOperationException($"\"{TextOf(other)}\" is not a list");
            }
        }

        /// <summary>
        /// Flips the n-th switch or check box on the screen.
        /// </summary>
        public static void Toggle(int nth = 1)
        {
            switch (Elements(Current).Where(e => e is Switch || e is CheckBox).ElementAtOrDefault(nth - 1))
            {
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    break;
                default:
                    throw new InvalidOperationException($"there is no switch {nth} on the screen");
            }
        }

        /// <summary>
        /// Brings the tab with the title to the front.
        /// </summary>
        public static void Tab(string title)
        {
            var tabs = Application.Current.MainPage is NavigationPage navigation ? navigation.RootPage as TabbedPage : Application.Current.MainPage as TabbedPage;
            tabs.CurrentPage = tabs?.Children.First(p => string.Equals(p.Title, title, StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException("there are no tabs");
        }

        /// <summary>
        /// The back button: closes the popup on top, else goes back a page.
        /// </summary>
        public static void Back()
        {
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                PopupNavigation.Instance.PopAsync().Wait();
            }
            else
            {
                Application.Current.MainPage.Navigation.PopAsync().Wait();
            }
        }

        /// <summary>
        /// Waits until the condition holds, as a user waits for the screen; false after the time.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < until)
            {
                try
                {
                    if (condition())
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                }
                Thread.Sleep(50);
            }
            return false;
        }
    }
}
