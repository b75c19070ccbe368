// Stand-in for Syncfusion.Buttons.XForms (Syncfusion Essential Studio for Xamarin.Forms): the segmented control
// with its selection indicator settings. Setting SelectedIndex (code, XAML or binding) raises SelectionChanged.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum SelectionIndicatorPosition
    {
        Top,
        Bottom,
        Fill,
        Border
    }

    public class SelectionIndicatorSettings : BindableObject
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(SelectionIndicatorSettings), Color.Default);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(SelectionIndicatorPosition), typeof(SelectionIndicatorSettings), SelectionIndicatorPosition.Bottom);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public SelectionIndicatorPosition Position
        {
            get => (SelectionIndicatorPosition)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; set; }
    }

    /// <summary>
    /// Nothing is drawn and no segment can be tapped, so selection changes only when SelectedIndex
    /// is set; ItemsSource and the colour, size and indicator properties are only stored, while the
    /// control renders segments from them.
    /// </summary>
    public class SfSegmentedControl : View
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfSegmentedControl)b).OnSelectedIndexChanged((int)n));

        public static readonly BindableProperty ItemsSourceProperty = Create<object>(nameof(ItemsSource), null);
        public static readonly BindableProperty ColorProperty = Create(nameof(Color), Color.Default);
        public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty FontColorProperty = Create(nameof(FontColor), Color.Default);
        public static readonly BindableProperty SelectionTextColorProperty = Create(nameof(SelectionTextColor), Color.Default);
        public static readonly BindableProperty SegmentHeightProperty = Create(nameof(SegmentHeight), 40d);
        public static readonly BindableProperty SegmentPaddingProperty = Create(nameof(SegmentPadding), 0d);
        public static readonly BindableProperty CornerRadiusProperty = Create(nameof(CornerRadius), 0d);
        public static readonly BindableProperty VisibleSegmentsCountProperty = Create(nameof(VisibleSegmentsCount), 0);
        public static readonly BindableProperty SelectionIndicatorSettingsProperty =
            Create<SelectionIndicatorSettings>(nameof(SelectionIndicatorSettings), null);

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Color FontColor
        {
            get => (Color)GetValue(FontColorProperty);
            set => SetValue(FontColorProperty, value);
        }

        public Color SelectionTextColor
        {
            get => (Color)GetValue(SelectionTextColorProperty);
            set => SetValue(SelectionTextColorProperty, value);
        }

        public double SegmentHeight
        {
            get => (double)GetValue(SegmentHeightProperty);
            set => SetValue(SegmentHeightProperty, value);
        }

        public double SegmentPadding
        {
            get => (double)GetValue(SegmentPaddingProperty);
            set => SetValue(SegmentPaddingProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public int VisibleSegmentsCount
        {
            get => (int)GetValue(VisibleSegmentsCountProperty);
            set => SetValue(VisibleSegmentsCountProperty, value);
        }

        public SelectionIndicatorSettings SelectionIndicatorSettings
        {
            get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty);
            set => SetValue(SelectionIndicatorSettingsProperty, value);
        }

        static BindableProperty Create<T>(string name, T defaultValue)
        {
            return BindableProperty.Create(name, typeof(T), typeof(SfSegmentedControl), defaultValue);
        }

        void OnSelectedIndexChanged(int index)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Index = index });
        }
    }
}
