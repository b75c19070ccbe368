/*
 * Builds the visual tree for one category tile in code: a fixed 120×130 grid with a tap gesture,
 * holding a rounded MaterialFrame whose inner grid shows a cached image above a caption. Tapping
 * runs the enclosing HomeView context's SelectCategory command with the item's ID. The image file
 * and caption text bind to the item's Description and Name.
 */
using System.Linq;

using FFImageLoading.Forms;
using Sharpnado.MaterialFrame;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    public partial class HomeView : ContentPage
    {
        private sealed partial class CategoryTileTemplate
        {
            internal object LoadDataTemplate()
            {
                // Null when no HomeView is among the parent values; the style lookup below handles
                // that case.
                var homeView = parentValues.OfType<HomeView>().FirstOrDefault();

                var tapGesture = new TapGestureRecognizer();
                // The command is read from the page's binding context, while the parameter binding
                // has no source and so reads ID from the tile's own category item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectCategory", source: homeView));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("ID"));

                var container = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    HeightRequest = 130,
                    WidthRequest = 120
                };
                container.GestureRecognizers.Add(tapGesture);

                var frame = new MaterialFrame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 5f
                };

                var content = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0)
                };
                content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // Row 0 gets the height left over after the fixed 25-unit caption row, so in a
                // 130-high tile the image gets about 105.
                content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });

                var imageSource = new FileImageSource();
                imageSource.SetBinding(FileImageSource.FileProperty, new Binding("Description"));
                var image = new CachedImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = imageSource
                };
                content.Children.Add(image);

                object style = null;
                // The page's resources win; the application dictionary is consulted only when
                // there is no page or the page lacks the key. If neither has it, style stays null
                // and the caption is unstyled.
                if (homeView == null || !homeView.Resources.TryGetValue("TextSubtitleSecondary", out style))
                {
                    Application.Current?.Resources.TryGetValue("TextSubtitleSecondary", out style);
                }

                var caption = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = style as Style,
                    VerticalOptions = LayoutOptions.Start
                };
                // Only the caption is moved to row 1; the image stays in row 0 by default.
                Grid.SetRow(caption, 1);
                caption.SetBinding(Label.TextProperty, new Binding("Name"));
                content.Children.Add(caption);

                frame.Content = content;
                container.Children.Add(frame);
                // The outer grid is the template root, so its tap gesture covers the whole tile.
                return container;
            }
        }
    }
}
