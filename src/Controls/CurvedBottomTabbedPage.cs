using System;
using Xamarin.Forms;

namespace IPatient.Controls
{
    /// <summary>
    /// A tabbed page whose bottom bar has a floating button; the platform renderer draws the
    /// button and raises FabIconClicked when it is tapped.
    /// </summary>
    public class CurvedBottomTabbedPage : TabbedPage
    {
        public static readonly BindableProperty FabBackgroundColorProperty =
            BindableProperty.Create(nameof(FabBackgroundColor), typeof(Color), typeof(CurvedBottomTabbedPage), Color.Default);

        public static readonly BindableProperty FabIconProperty =
            BindableProperty.Create(nameof(FabIcon), typeof(string), typeof(CurvedBottomTabbedPage));

        public event EventHandler FabIconClicked;

        public Color FabBackgroundColor
        {
            get => (Color)GetValue(FabBackgroundColorProperty);
            set => SetValue(FabBackgroundColorProperty, value);
        }

        public string FabIcon
        {
            get => (string)GetValue(FabIconProperty);
            set => SetValue(FabIconProperty, value);
        }
    }
}
