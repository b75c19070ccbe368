/*
 * Builds the two item templates for the checkout confirmation page: a one-row test summary showing
 * a family name, a test count and an amount, and a place suggestion showing an icon beside two
 * lines of text. Each template's factory lambda runs once for each item shown, so every item gets
 * its own views. The bindings on those views resolve against that item's binding context. The
 * summary template returns a bare Grid, while the suggestion template wraps its grid in a
 * ViewCell, so only the suggestion template suits cell-based lists such as ListView.
 */
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    public partial class ConfirmCheckoutView : ContentPage
    {
        private static DataTemplate CreateTestSummaryTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(0),
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.Start
                };
                // The star weights split the width 5:2:3, so a 300-unit row gives columns of 150,
                // 60 and 90.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.3, GridUnitType.Star) });
                // The row height is fixed at 25, so long family names are cut off at the end
                // instead of wrapping.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });

                var nameLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Family.Name"));
                grid.Children.Add(nameLabel, 0, 0);

                var countLabel = new Label();
                // A count of 3 displays as "x3".
                countLabel.SetBinding(Label.TextProperty, new Binding("TotalTest", stringFormat: "x{0}"));
                grid.Children.Add(countLabel, 1, 0);

                var amountLabel = new Label();
                // The format "0" rounds to a whole number, so 1249.6 displays as "1250 PKR".
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "{0:0} PKR"));
                grid.Children.Add(amountLabel, 2, 0);

                return grid;
            });
        }

        private static DataTemplate CreatePlaceSuggestionTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(15),
                    BackgroundColor = Color.White,
                    ColumnSpacing = 15,
                    RowSpacing = 2
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var locationImage = new Image
                {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    Source = "ic_location",
                    VerticalOptions = LayoutOptions.Start
                };
                // Spanning both rows keeps the icon beside the main text and the secondary text.
                Grid.SetRowSpan(locationImage, 2);
                grid.Children.Add(locationImage, 0, 0);

                var mainTextLabel = new Label { LineBreakMode = LineBreakMode.MiddleTruncation };
                // This path reads a nested object, so a missing StructuredFormatting leaves the
                // label empty.
                mainTextLabel.SetBinding(Label.TextProperty, new Binding("StructuredFormatting.MainText"));
                grid.Children.Add(mainTextLabel, 1, 0);

                var secondaryTextLabel = new Label
                {
                    LineBreakMode = LineBreakMode.MiddleTruncation,
                    TextColor = Color.Gray
                };
                secondaryTextLabel.SetBinding(Label.TextProperty, new Binding("StructuredFormatting.SecondaryText"));
                grid.Children.Add(secondaryTextLabel, 1, 1);

                return new ViewCell { View = grid };
            });
        }
    }
}
