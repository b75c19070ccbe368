/*
 * Builds the row template for a list of place suggestions: a location icon beside two text lines
 * bound to the item's StructuredFormatting.MainText and StructuredFormatting.SecondaryText. The
 * factory lambda runs once per cell the list creates, so every row gets its own controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    public partial class HomeServiceRequestView : ContentPage
    {
        /// <summary>
        /// Each item's binding context must expose StructuredFormatting with MainText and
        /// SecondaryText, or the labels stay empty.
        /// </summary>
        private DataTemplate CreatePlaceSuggestionTemplate()
        => new  DataTemplate(
                () =>
                {
                    var cell = new ViewCell();

                    var locationImage = new Image()
                    {
                        HeightRequest = 20,
                        WidthRequest = 20,
                        VerticalOptions = LayoutOptions.Start,
                        Source = "ic_location"
                    };
                    Grid.SetColumn(locationImage, 0);
                    Grid.SetRow(locationImage, 0);
                    // Spanning both rows keeps the icon beside the two text lines, and Start
                    // alignment pins it to the top line.
                    Grid.SetRowSpan(locationImage, 2);

                    // Middle truncation keeps the start and end of a long name and elides the
                    // centre.
                    var mainTextLabel = new Label
                    {
                        LineBreakMode = LineBreakMode.MiddleTruncation
                    };
                    Grid.SetColumn(mainTextLabel, 1);
                    Grid.SetRow(mainTextLabel, 0);
                    mainTextLabel.SetBinding(Label.TextProperty, "StructuredFormatting.MainText");

                    var secondaryTextLabel = new Label
                    {
                        LineBreakMode = LineBreakMode.MiddleTruncation,
                        TextColor = Color.Gray
                    };
                    // Sits under the main text in the same column, in gray, so it reads as a
                    // subtitle.
                    Grid.SetColumn(secondaryTextLabel, 1);
                    Grid.SetRow(secondaryTextLabel, 1);
                    secondaryTextLabel.SetBinding(Label.TextProperty, "StructuredFormatting.SecondaryText");

                    // The Auto column fits the 20-wide icon and the Star column takes the
                    // remaining width, so long text is truncated rather than pushing the row
                    // wider.
                    var grid = new Grid
                    {
                        Padding = 15,
                        ColumnSpacing = 15,
                        RowSpacing = 2,
                        BackgroundColor = Color.White,
                        RowDefinitions =
                        {
                            new RowDefinition() { Height = GridLength.Auto },
                            new RowDefinition() { Height = GridLength.Auto },
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition() { Width = GridLength.Auto },
                            new ColumnDefinition() { Width = GridLength.Star },
                        },
                        Children =
                        {
                            locationImage,
                            mainTextLabel,
                            secondaryTextLabel
                        }
                    };

                    cell.View = grid;
                    return cell;
                });
    }
}
