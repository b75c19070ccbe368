// What a user does on the phone's screen, for this machine's head: reads what is shown and
// taps, types and picks on it, as the renderers would pass the touches on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
        /// templates as a renderer makes them (a list view's header and footer around its rows).
        /// </summary>
        public static IEnumerable<Element> Elements(Element root)
        {
            if (root is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return root;
            IEnumerable<Element> children = root is ItemsView items ? Rows(items)
                : root is ListView list ? new[] { list.HeaderElement }.Concat(list.TemplatedItems).Concat(new[] { list.FooterElement })
                : root is ViewCell cell ? new Element[] { cell.View }
                : root is Page page && NavigationPage.GetTitleView(page) != null
                    ? new Element[] { NavigationPage.GetTitleView(page) }.Concat(LogicalChildren(root))
                : LogicalChildren(root);
            if (root is Page withToolbar)
            {
                children = children.Concat(withToolbar.ToolbarItems);
            }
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
        /// One view per item of a list, kept while the item stays in the list (a reset or a
        /// removal of the list makes its views anew, as a renderer rebinds its cells).
        /// </summary>
        sealed class ConditionalWeakTableOfRows
        {
            readonly System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, View>> rows =
                new System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
            readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, object> watched =
                new System.Runtime.CompilerServices.ConditionalWeakTable<object, object>();

            public View Get(ItemsView items, object item)
            {
                var views = rows.GetOrCreateValue(items);
                if (items.ItemsSource is System.Collections.Specialized.INotifyCollectionChanged source && !watched.TryGetValue(source, out _))
                {
                    watched.Add(source, null);
                    source.CollectionChanged += (s, e) =>
                    {
                        lock (views)
                        {
                            foreach (var old in e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset ? views.Keys.ToList() : e.OldItems?.Cast<object>() ?? Enumerable.Empty<object>())
                            {
                                views.Remove(old);
                            }
                        }
                    };
                }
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
                    return picker.SelectedItem == null || picker.SelectedIndex < 0 ? picker.Title : picker.ItemDisplayBinding == null ? $"{picker.SelectedItem}" : picker.Items[picker.SelectedIndex];
                case DatePicker date:
                    return date.Date.ToString(date.Format);
                case Switch toggle:
                    return toggle.IsToggled ? "[on]" : "[off]";
                case CheckBox check:
                    return check.IsChecked ? "[x]" : "[ ]";
                case Syncfusion.XForms.Buttons.SfSegmentedControl segments:
                    return string.Join(" | ", Segments(segments).Select((s, i) => i == segments.SelectedIndex ? $"[{s}]" : s));
                case Xamarin.Forms.GoogleMaps.Map map:
                    return $"[map{(map.VisibleRegion == null ? "" : $" {map.VisibleRegion.Center.Latitude:0.0000},{map.VisibleRegion.Center.Longitude:0.0000} {map.VisibleRegion.Radius.Kilometers:0.#} km")}] "
                        + string.Join("; ", map.Pins.Select(p => $"{p.Label} ({p.Address})"));
                case Image image when image.GestureRecognizers.Any() && image.Source is FileImageSource file:
                    return file.File;
                case ToolbarItem item:
                    return item.Text ?? (item.IconImageSource as FileImageSource)?.File;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The n-th (from 1) shown element whose text is the given one (in its case first), or
        /// failing that contains it, ignoring case; a tappable image shows its file name.
        /// </summary>
        static Element Find(string text, int nth = 1, Page page = null)
        {
            var shown = Elements(page ?? Current).Where(e => TextOf(e) != null).ToList();
            var found = shown.Where(e => string.Equals(TextOf(e).Trim(), text, StringComparison.Ordinal)).ToList();
            if (found.Count < nth)
            {
                found = shown.Where(e => string.Equals(TextOf(e).Trim(), text, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            if (found.Count < nth)
            {
                found = shown.Where(e => TextOf(e).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            }
            if (found.Count < nth)
            {
                // An image that shows no text: its file name.
                found = Elements(page ?? Current).Where(e => e is Image image && image.Source is FileImageSource file && string.Equals(file.File, text, StringComparison.OrdinalIgnoreCase)).ToList();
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
            if (Find(text, nth) is Syncfusion.XForms.Buttons.SfSegmentedControl segments)
            {
                segments.SelectedIndex = Segments(segments).FindIndex(s => string.Equals(s, text, StringComparison.OrdinalIgnoreCase));
                return;
            }
            Tap(Find(text, nth));
        }

        static List<string> Segments(Syncfusion.XForms.Buttons.SfSegmentedControl segments)
        {
            return ((segments.ItemsSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>()).Select(s => $"{s}").ToList();
        }

        static void Tap(Element element)
        {
            if (element is Button button)
            {
                button.SendClicked();
                return;
            }
            if (element is MenuItem menuItem)
            {
                ((IMenuItemController)menuItem).Activate();
                return;
            }
            HookPickers();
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
        /// A picker the app opens by focusing it (a tap on something else), as a renderer opens
        /// its list; the user then picks in it.
        /// </summary>
        static Picker Opened { get; set; }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Picker, object> Openable =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Picker, object>();

        static void HookPickers()
        {
            foreach (var picker in Elements(Current).SelectMany(LogicalChildren).OfType<Picker>().ToList())
            {
                if (!Openable.TryGetValue(picker, out _))
                {
                    Openable.Add(picker, null);
                    picker.FocusChangeRequested += (s, e) =>
                    {
                        Opened = e.Focus ? picker : null;
                        e.Result = true;
                    };
                }
            }
        }

        /// <summary>
        /// Picks ITEM in the list a tap opened.
        /// </summary>
        public static void Pick(string item)
        {
            var picker = Opened ?? throw new InvalidOperationException("no list is open");
            Opened = null;
            Choose(picker, item);
        }

        /// <summary>
        /// The field that shows the text, or the field that follows a label that shows it.
        /// </summary>
        static Element Field(string text)
        {
            var found = Find(text);
            return found is Label ? Elements(Current).SkipWhile(e => e != found).FirstOrDefault(e => e is InputView || e is Picker || e is DatePicker) ?? found : found;
        }

        /// <summary>
        /// Types into the entry, editor or search bar that shows the text or placeholder (or
        /// follows a label that shows it); a search bar then searches.
        /// </summary>
        public static void Type(string field, string text)
        {
            switch (Field(field))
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
        /// Picks an item in the picker that shows the text (or follows a label that shows it), or
        /// sets the date picker's date.
        /// </summary>
        public static void Pick(string field, string item)
        {
            switch (Field(field))
            {
                case Picker picker:
                    Choose(picker, item);
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(item, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case var other:
                    throw new InvalidOperationException($"\"{TextOf(other)}\" is not a list");
            }
        }

        static void Choose(Picker picker, string item)
        {
            var index = Enumerable.Range(0, picker.Items.Count)
                .FirstOrDefault(i => string.Equals(picker.Items[i], item, StringComparison.OrdinalIgnoreCase), -1);
            picker.SelectedIndex = index >= 0 ? index : throw new InvalidOperationException($"\"{item}\" is not in the list ({string.Join(", ", picker.Items)})");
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
    }
}
