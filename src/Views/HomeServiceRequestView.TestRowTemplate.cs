/*
 * Builds the view for one test row: a white grid with a 40-unit content row and a 5-unit separator
 * row, holding the bound name and rate, a delete control and a full-width strip. Text comes from
 * the row item's Name and Rate. Taps on either delete control run RemoveTestCommand from the
 * BindingContext of the enclosing HomeServiceRequestView and pass the row item as the parameter.
 * Each call creates new element instances, so no row shares views with another.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IPatient.Views
{
    public partial class HomeServiceRequestView : ContentPage
    {
        private sealed partial class TestRowTemplate
        {
            internal object LoadDataTemplate()
            {
                Grid grid = new Grid();
                // A new NameScope per grid keeps any element names inside each row separate from
                // other rows and from the page.
                NameScope.SetNameScope(grid, new NameScope());
                grid.BackgroundColor = Color.White;
                RowDefinition contentRow = new RowDefinition();
                Label nameLabel;
                TapGestureRecognizer deleteLabelTap;
                Image deleteImage;
                RowDefinition separatorRow = new RowDefinition();
                ColumnDefinition nameColumn = new ColumnDefinition();
                ColumnDefinition rateColumn = new ColumnDefinition();
                Label rateLabel;
                Label deleteLabel;
                ColumnDefinition deleteColumn = new ColumnDefinition();
                TapGestureRecognizer deleteImageTap;
                BoxView separator;
                contentRow.Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40");
                grid.RowDefinitions.Add(contentRow);
                separatorRow.Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5");
                grid.RowDefinitions.Add(separatorRow);
                // The star widths split whatever is left after the fixed 35-unit delete column in
                // a 7:2 ratio. For example, a 395-wide grid leaves 360, which gives 280 to the
                // name and 80 to the rate.
                nameColumn.Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(".7*");
                grid.ColumnDefinitions.Add(nameColumn);
                rateColumn.Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(".2*");
                grid.ColumnDefinitions.Add(rateColumn);
                deleteColumn.Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("35");
                grid.ColumnDefinitions.Add(deleteColumn);
                nameLabel = new Label();
                nameLabel.SetValue(Grid.RowProperty, 0);
                nameLabel.SetValue(Grid.ColumnProperty, 0);
                nameLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                // Tail truncation cuts long names short instead of wrapping them, so they stay
                // inside the fixed 40-unit row.
                nameLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
                // The style is looked up as a dynamic resource, so the label picks up a change to
                // that resource at runtime.
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "TextSubheadSecondary");
                // A binding with no source reads from the row's BindingContext, which is the list
                // item.
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: null, source: null));
                nameLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                rateLabel = new Label();
                rateLabel.SetValue(Grid.RowProperty, 0);
                rateLabel.SetValue(Grid.ColumnProperty, 1);
                rateLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                rateLabel.SetDynamicResource(VisualElement.StyleProperty, "TextSubtitle");
                // The "0" format rounds Rate to a whole number before adding the suffix, so 1250.6
                // shows as "1251 PKR".
                rateLabel.SetBinding(Label.TextProperty, new Binding("Rate", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: "{0:0} PKR", source: null));
                rateLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                deleteLabel = new Label();
                deleteLabel.SetValue(Grid.RowProperty, 0);
                deleteLabel.SetValue(Grid.ColumnProperty, 2);
                deleteLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
                deleteLabel.SetDynamicResource(Label.FontSizeProperty, "SizeMediumSmallIcon");
                deleteLabel.SetValue(VisualElement.HeightRequestProperty, 15.0);
                deleteLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                // This label is shown only on iOS. The image in the same column is shown only on
                // Android, so on any other platform neither delete control appears.
                deleteLabel.IsVisible = Device.RuntimePlatform == Device.iOS;
                deleteLabel.SetValue(Label.TextProperty, "\uf068");
                deleteLabel.SetValue(Label.TextColorProperty, Color.DarkRed);
                deleteLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                deleteLabelTap = new TapGestureRecognizer();
                // FindAncestor walks up the visual tree to the HomeServiceRequestView. This lets
                // the command come from the page's BindingContext rather than from the row item.
                deleteLabelTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveTestCommand", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: null, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(HomeServiceRequestView))));
                // The "." path passes the whole row item as the parameter, so the command can tell
                // which test to remove.
                deleteLabelTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: null, source: null));
                deleteLabel.GestureRecognizers.Add(deleteLabelTap);
                deleteImage = new Image();
                deleteImage.SetValue(Grid.RowProperty, 0);
                deleteImage.SetValue(Grid.ColumnProperty, 2);
                deleteImage.SetValue(Image.AspectProperty, Aspect.AspectFit);
                deleteImage.SetValue(VisualElement.HeightRequestProperty, 15.0);
                deleteImage.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                deleteImage.IsVisible = Device.RuntimePlatform == Device.Android;
                deleteImage.SetDynamicResource(Image.SourceProperty, "IconDelete");
                deleteImage.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                deleteImageTap = new TapGestureRecognizer();
                // This uses the same ancestor binding as the label's tap, so the visible control
                // triggers the same command on every platform where one is shown.
                deleteImageTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveTestCommand", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: null, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(HomeServiceRequestView))));
                deleteImageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", mode: BindingMode.Default, converter: null, converterParameter: null, stringFormat: null, source: null));
                deleteImage.GestureRecognizers.Add(deleteImageTap);
                separator = new BoxView();
                separator.SetValue(Grid.RowProperty, 1);
                separator.SetValue(Grid.ColumnProperty, 0);
                // The separator spans all three columns of row 1, drawing a line under the whole
                // row.
                separator.SetValue(Grid.ColumnSpanProperty, 3);
                separator.SetValue(VisualElement.BackgroundColorProperty, new Color(0.9411764740943909, 0.9529411792755127, 0.9803921580314636, 1.0));
                grid.Children.Add(nameLabel);
                grid.Children.Add(rateLabel);
                // The label and the image both sit in column 2. At most one of them is visible at
                // a time, so they never show on top of each other.
                grid.Children.Add(deleteLabel);
                grid.Children.Add(deleteImage);
                grid.Children.Add(separator);
                // The grid is returned as object. Callers must cast it to use it as a view.
                return grid;
            }
        }
    }
}
