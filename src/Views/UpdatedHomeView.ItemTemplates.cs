/*
 * Builds the page's two item templates in code, one for banner entries and one for service cards.
 * Each template property returns a new DataTemplate around a factory method, which runs once for
 * every item view the consuming list creates. A banner item is a single image bound to the item's
 * Url. A service item is a fixed-size card: its icon file is bound to Description, its caption to
 * Name, and a tap runs the page's ServiceRequestCommand with the item's Code.
 */
using FFImageLoading.Forms;
using IPatient.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    public partial class UpdatedHomeView : ContentPage
    {
        private static readonly Color ServiceCardColor = Color.FromRgba(0.9254902005195618, 0.9490196108818054, 1d, 1d);

        /// <summary>
        /// Every read of this property creates a new DataTemplate, though each one calls the same
        /// factory method.
        /// </summary>
        public DataTemplate BannerItemTemplate => new DataTemplate(CreateBannerItem);

        public DataTemplate ServiceItemTemplate => new DataTemplate(CreateServiceItem);

        private object CreateBannerItem()
        {
            var image = new CachedImage
            {
                Aspect = Aspect.AspectFit
            };
            image.SetBinding(CachedImage.SourceProperty, "Url");
            return image;
        }

        private object CreateServiceItem()
        {
            var container = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HeightRequest = 130,
                WidthRequest = 120
            };

            var tap = new TapGestureRecognizer();
            // Using the page as the source makes the command come from the page's BindingContext
            // rather than from the item. The parameter binding below has no source, so it reads
            // Code from the item.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ServiceRequestCommand", source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Code");
            container.GestureRecognizers.Add(tap);

            var background = new LinearGradientBrush();
            // Both stops use the same color, so the card gets a flat fill.
            background.GradientStops.Add(new GradientStop { Offset = 0.1f, Color = ServiceCardColor });
            background.GradientStops.Add(new GradientStop { Offset = 1f, Color = ServiceCardColor });

            var card = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 10,
                HasShadow = false,
                Background = background
            };

            var content = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // The fixed caption row takes 25 units and the star row takes the rest, about 105 of
            // the 130-unit request.
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });

            var iconSource = new FileImageSource();
            iconSource.SetBinding(FileImageSource.FileProperty, "Description");
            var icon = new CachedImage
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = iconSource
            };
            content.Children.Add(icon);

            var caption = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("TextSubhead"),
                TextColor = (Color)FindResource("PrimaryColor"),
                VerticalOptions = LayoutOptions.Start
            };
            // The caption goes into the second row, while the icon stays in row 0 because it has
            // no row set.
            Grid.SetRow(caption, 1);
            caption.SetBinding(Label.TextProperty, "Name");
            content.Children.Add(caption);

            card.Content = content;
            container.Children.Add(card);
            return container;
        }
    }
}
