// Stand-in for Syncfusion.SfAutoComplete.XForms (Syncfusion Essential Studio for Xamarin.Forms): the autocomplete
// box. Typing is setting Text; FilteredItems are the DataSource items whose DisplayMemberPath value matches Text by
// SuggestionMode once MinimumPrefixCharacters are typed; picking one is setting SelectedItem, which raises
// SelectionChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public enum SuggestionMode
    {
        StartsWith,
        StartsWithCaseSensitive,
        Contains,
        ContainsWithCaseSensitive,
        EndsWith,
        EndsWithCaseSensitive
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object Value { get; set; }
    }

    public class SfAutoComplete : View
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfAutoComplete));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfAutoComplete), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfAutoComplete)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs { Value = n }));

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfAutoComplete), string.Empty, BindingMode.TwoWay);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfAutoComplete));

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public string DisplayMemberPath { get; set; }

        public double DropDownItemHeight { get; set; }

        public int MinimumPrefixCharacters { get; set; } = 1;

        public SuggestionMode SuggestionMode { get; set; }

        public string Watermark { get; set; }

        public IEnumerable FilteredItems
        {
            get
            {
                var text = Text ?? string.Empty;
                if (DataSource == null || text.Length == 0 || text.Length < MinimumPrefixCharacters)
                {
                    return new List<object>();
                }
                return DataSource.Cast<object>().Where(item => Matches(DisplayText(item), text)).ToList();
            }
        }

        string DisplayText(object item)
        {
            if (item == null)
            {
                return string.Empty;
            }
            var property = string.IsNullOrEmpty(DisplayMemberPath) ? null : item.GetType().GetRuntimeProperty(DisplayMemberPath);
            return (property != null ? property.GetValue(item) : item)?.ToString() ?? string.Empty;
        }

        bool Matches(string candidate, string text)
        {
            switch (SuggestionMode)
            {
                case SuggestionMode.StartsWith:
                    return candidate.StartsWith(text, StringComparison.CurrentCultureIgnoreCase);
                case SuggestionMode.StartsWithCaseSensitive:
                    return candidate.StartsWith(text, StringComparison.CurrentCulture);
                case SuggestionMode.ContainsWithCaseSensitive:
                    return candidate.IndexOf(text, StringComparison.CurrentCulture) >= 0;
                case SuggestionMode.EndsWith:
                    return candidate.EndsWith(text, StringComparison.CurrentCultureIgnoreCase);
                case SuggestionMode.EndsWithCaseSensitive:
                    return candidate.EndsWith(text, StringComparison.CurrentCulture);
                default:
                    return candidate.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
        }
    }
}
