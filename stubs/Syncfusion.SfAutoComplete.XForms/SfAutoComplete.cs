// Stand-in for Syncfusion.SfAutoComplete.XForms (Syncfusion Essential Studio for Xamarin.Forms): the autocomplete
// box. It keeps its DataSource and the settings the XAML gives it; picking an item is setting SelectedItem, which
// raises SelectionChanged.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public enum SuggestionMode
    {
        Contains
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object Value { get; set; }
    }

    /// <summary>
    /// Nothing is shown and no text can be typed, so DataSource is never filtered;
    /// DisplayMemberPath, MinimumPrefixCharacters, SuggestionMode and Watermark are only stored,
    /// whereas the control uses them to offer suggestions as the user types.
    /// </summary>
    public class SfAutoComplete : View
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfAutoComplete));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfAutoComplete), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfAutoComplete)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs { Value = n }));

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
    }
}
