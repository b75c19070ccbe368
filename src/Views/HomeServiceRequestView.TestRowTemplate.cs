using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IPatient.Views
{
    public partial class HomeServiceRequestView : ContentPage
    {
        private sealed partial class TestRowTemplate
        {
            /// <summary>
            /// Builds one test row per item; each call returns a new Grid, so rows share no views.
            /// The row's BindingContext is the test item, which supplies Name and Rate.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Grid grid = new Grid();
                // Each row gets its own name scope, so names inside one row never clash with those
                // of another row or of the page.
                NameScope.SetNameScope(grid, new NameScope());
                grid.BackgroundColor = Color.White;
                RowDefinition rowDefinition = new RowDefinition();
                Label label;
                TapGestureRecognizer tapGestureRecognizer;
                Image image;
                RowDefinition rowDefinition2 = new RowDefinition();
                ColumnDefinition columnDefinition = new ColumnDefinition();
                ColumnDefinition columnDefinition2 = new ColumnDefinition();
                Label label2;
                Label label3;
                ColumnDefinition columnDefinition3 = new ColumnDefinition();
                TapGestureRecognizer tapGestureRecognizer2;
                BoxView boxView;
                // Row 0 is a fixed 40-unit content line; row 1 is a 5-unit separator strip.
                rowDefinition.Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40");
                grid.RowDefinitions.Add(rowDefinition);
                rowDefinition2.Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5");
                grid.RowDefinitions.Add(rowDefinition2);
                // The star weights split the width left after the fixed 35-unit icon column: .7
                // and .2 give the name about 78% and the price about 22%.
                columnDefinition.Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(".7*");
                grid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition2.Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(".2*");
                grid.ColumnDefinitions.Add(columnDefinition2);
                columnDefinition3.Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("35");
                grid.ColumnDefinitions.Add(columnDefinition3);
                label = new Label();
                label.SetValue(Grid.RowProperty, 0);
                label.SetValue(Grid.ColumnProperty, 0);
                label.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                // Long test names are cut with an ellipsis so they never push into the price
                // column.
                label.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
                label.SetDynamicResource(VisualElement.StyleProperty, "TextSubheadSecondary");
                label.SetBinding(Label.TextProperty, new Binding("Name", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: null, source: null));
                label.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                label2 = new Label();
                label2.SetValue(Grid.RowProperty, 0);
                label2.SetValue(Grid.ColumnProperty, 1);
                label2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                label2.SetDynamicResource(VisualElement.StyleProperty, "TextSubtitle");
                // The "{0:0}" format rounds Rate to a whole number with no decimals, e.g. 1250.6
                // shows as "1251 PKR".
                label2.SetBinding(Label.TextProperty, new Binding("Rate", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: "{0:0} PKR", source: null));
                label2.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                label3 = new Label();
                label3.SetValue(Grid.RowProperty, 0);
                label3.SetValue(Grid.ColumnProperty, 2);
                label3.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
                label3.SetDynamicResource(Label.FontSizeProperty, "SizeMediumSmallIcon");
                label3.SetValue(VisualElement.HeightRequestProperty, 15.0);
                label3.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                // The glyph and the image share column 2; only one is visible per platform, so the
                // row shows a single delete mark. On any other platform neither shows.
                label3.IsVisible = Device.RuntimePlatform == Device.iOS;
                // A FontAwesome code point, so it renders only when the FontAwesomeSolid resource
                // font is loaded.
                label3.SetValue(Label.TextProperty, "\uf068");
                label3.SetValue(Label.TextColorProperty, Color.DarkRed);
                label3.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                tapGestureRecognizer = new TapGestureRecognizer();
                // The command lives on the page's view model, not on the row item, so the binding
                // walks up to the enclosing HomeServiceRequestView and reads its BindingContext.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveTestCommand", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: null, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(HomeServiceRequestView))));
                // "." passes the row's own item, so the remove command gets the test to delete.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: null, source: null));
                label3.GestureRecognizers.Add(tapGestureRecognizer);
                image = new Image();
                image.SetValue(Grid.RowProperty, 0);
                image.SetValue(Grid.ColumnProperty, 2);
                image.SetValue(Image.AspectProperty, Aspect.AspectFit);
                image.SetValue(VisualElement.HeightRequestProperty, 15.0);
                image.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                image.IsVisible = Device.RuntimePlatform == Device.Android;
                image.SetDynamicResource(Image.SourceProperty, "IconDelete");
                image.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                tapGestureRecognizer2 = new TapGestureRecognizer();
                // Same command and parameter as the glyph, so the delete mark does the same thing
                // on either platform.
                tapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveTestCommand", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: null, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(HomeServiceRequestView))));
                tapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: null, source: null));
                image.GestureRecognizers.Add(tapGestureRecognizer2);
                boxView = new BoxView();
                boxView.SetValue(Grid.RowProperty, 1);
                boxView.SetValue(Grid.ColumnProperty, 0);
                // The separator spans all three columns to draw one full-width line under the row.
                boxView.SetValue(Grid.ColumnSpanProperty, 3);
                boxView.SetValue(VisualElement.BackgroundColorProperty, new Color(0.9411764740943909, 0.9529411792755127, 0.9803921580314636, 1.0));
                grid.Children.Add(label);
                grid.Children.Add(label2);
                grid.Children.Add(label3);
                grid.Children.Add(image);
                grid.Children.Add(boxView);
                return grid;
            }
        }
    }
}
