#pragma warning disable 1591

using FFImageLoading.Forms;
using Xamarin.Forms;

namespace IPatient.Views {
    
    
    public partial class HomeView : global::Xamarin.Forms.ContentPage {

        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private object LoadCategoryItem() {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectCategory", source: homeView));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("ID"));

            var icon = new CachedImage {
                Aspect = Aspect.AspectFit,
                HeightRequest = 80d,
                WidthRequest = 80d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = (ImageSource)FindResource("IconDots")
            };
            icon.GestureRecognizers.Add(tapGesture);

            var nameLabel = new Label {
                Margin = new Thickness(5d, 5d, 0d, 0d),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HeightRequest = 25d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TextColor = (Color)FindResource("Primary")
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

            var content = new StackLayout {
                Padding = new Thickness(5d),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };
            content.Children.Add(icon);
            content.Children.Add(nameLabel);

            var frame = new Frame {
                Margin = new Thickness(5d),
                Padding = new Thickness(0d),
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#B0BEC5"),
                CornerRadius = 10f,
                HasShadow = true,
                Content = content
            };
            return frame;
        }

        private object LoadImageItem() {
            var image = new CachedImage {
                Aspect = Aspect.AspectFit
            };
            image.SetBinding(CachedImage.SourceProperty, new Binding("Url"));
            return image;
        }
    }
}
#pragma warning restore 1591
