/*
 * Builds the home page in code: an auto-playing image rotator above a scrolling grid of category
 * items, action cards and six service tiles, all bound to view-model properties and commands.
 */
namespace IPatient.Views
{
    using FFImageLoading.Forms;
    using IPatient.Controls;
    using IPatient.ViewModels.Base;
    using IPatient.Views;
    using Syncfusion.SfRotator.XForms;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class HomeView : ContentPage
    {
        /// <summary>
        /// FindResource falls back to application resources, since the page dictionary here holds
        /// only itemTemplate; service tiles pass their number as the ServiceRequestCommand
        /// parameter.
        /// </summary>
        private void InitializeComponent()
        {
            object FindResource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var value))
                    return value;
                Application.Current.Resources.TryGetValue(key, out value);
                return value;
            }

            GridLength AdaptiveLength(double android, double ios, double windowsPhone, double windowsTablet)
            {
                if (Device.Idiom != TargetIdiom.Phone && Device.Idiom != TargetIdiom.Tablet)
                    return default(GridLength);
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return new GridLength(android);
                    case Device.iOS:
                        return new GridLength(ios);
                    case Device.UWP:
                        return new GridLength(Device.Idiom == TargetIdiom.Phone ? windowsPhone : windowsTablet);
                    default:
                        return default(GridLength);
                }
            }

            Grid CreateSectionHeader(int row, string title)
            {
                var header = new Grid
                {
                    Margin = (Thickness)FindResource("HeaderMargin"),
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                Grid.SetRow(header, row);

                var titleLabel = new Label
                {
                    Style = (Style)FindResource("TextSubHeadline"),
                    Text = title
                };
                titleLabel.SetDynamicResource(Label.TextColorProperty, "DynamicPrimaryOnBackgroundColor");
                Grid.SetColumn(titleLabel, 0);
                header.Children.Add(titleLabel);

                var dotsImage = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                    IsVisible = false,
                    Source = (ImageSource)FindResource("IconDots"),
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetColumn(dotsImage, 1);
                header.Children.Add(dotsImage);

                return header;
            }

            Sharpnado.MaterialFrame.MaterialFrame CreateActionCard(int row, bool isVisible, string commandPath, string imageSource, string text)
            {
                var card = new Sharpnado.MaterialFrame.MaterialFrame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 5f,
                    HasShadow = false,
                    IsVisible = isVisible
                };
                Grid.SetRow(card, row);

                var content = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(120) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
                content.GestureRecognizers.Add(tap);

                var icon = new CachedImage
                {
                    Source = imageSource,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(icon, 0);
                content.Children.Add(icon);

                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)FindResource("TextSubheadSecondary"),
                    Text = text,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(label, 1);
                content.Children.Add(label);

                card.Content = content;
                return card;
            }

            Sharpnado.MaterialFrame.MaterialFrame CreateServiceTile(int row, int column, string parameter, string imageSource, string text)
            {
                var tile = new Sharpnado.MaterialFrame.MaterialFrame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 5f
                };
                Grid.SetRow(tile, row);
                Grid.SetColumn(tile, column);

                var content = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = AdaptiveLength(25, 30, 100, 200) }
                    }
                };
                var tap = new TapGestureRecognizer { CommandParameter = parameter };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "ServiceRequestCommand");
                content.GestureRecognizers.Add(tap);

                content.Children.Add(new CachedImage
                {
                    Source = imageSource,
                    VerticalOptions = LayoutOptions.FillAndExpand
                });

                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("TextSubtitleSecondary"),
                    Text = text,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(label, 1);
                content.Children.Add(label);

                tile.Content = content;
                return tile;
            }

            homeView = this;

            Resources = new ResourceDictionary
            {
                { "itemTemplate", new DataTemplate(LoadCategoryItem) }
            };

            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
            BackgroundColor = Color.Black;

            navBar = new Header
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            NavigationPage.SetTitleView(this, navBar);

            var rootPadding = default(Thickness);
            if (Device.RuntimePlatform == Device.Android)
                rootPadding = new Thickness(10, 0, 10, 10);
            else if (Device.RuntimePlatform == Device.iOS)
                rootPadding = new Thickness(10, 2, 10, 10);
            else if (Device.RuntimePlatform == Device.UWP)
                rootPadding = new Thickness(20, 60, 20, 20);

            var rootGrid = new Grid
            {
                Padding = rootPadding,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(120) },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            rotator = new SfRotator
            {
                BackgroundColor = Color.FromRgb(240, 243, 250),
                EnableAutoPlay = true,
                EnableLooping = true,
                EnableSwiping = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                NavigationDelay = 3000,
                NavigationDirection = NavigationDirection.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(LoadImageItem)
            };
            rotator.SetBinding(SfRotator.ItemsSourceProperty, "SliderCollection");
            Grid.SetRow(rotator, 0);
            rootGrid.Children.Add(rotator);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(scrollView, 1);

            var contentGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = new GridLength(120) },
                    new RowDefinition { Height = new GridLength(0) },
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            contentGrid.Children.Add(CreateSectionHeader(0, "Popular Categories"));

            var categories = new CollectionView
            {
                Margin = new Thickness(3),
                HeightRequest = 50,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 2 },
                ItemTemplate = new DataTemplate(new CategoryTileTemplate { parentValues = new object[] { this } }.LoadDataTemplate)
            };
            categories.SetBinding(ItemsView.ItemsSourceProperty, "PopularCategories");
            Grid.SetRow(categories, 1);
            contentGrid.Children.Add(categories);

            contentGrid.Children.Add(CreateActionCard(2, false, "UploadPrescriptionCommand", "iconsprescription.png", "Upload Prescription"));
            contentGrid.Children.Add(CreateActionCard(3, true, "ChatCommand", "iconswhatsapp.png", "Chat with Us"));

            contentGrid.Children.Add(CreateSectionHeader(4, "Service @ Home"));

            var servicesContainer = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(servicesContainer, 5);

            var servicesGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(.3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(.3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(.3, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = AdaptiveLength(110, 110, 100, 200) },
                    new RowDefinition { Height = AdaptiveLength(110, 110, 100, 200) }
                }
            };

            servicesGrid.Children.Add(CreateServiceTile(0, 0, "1", "iconsamplecollect.png", "Sample Request"));
            servicesGrid.Children.Add(CreateServiceTile(0, 1, "2", "iconsmedicine.png", "Medicine "));
            servicesGrid.Children.Add(CreateServiceTile(0, 2, "4", "iconsxray.png", "Radiology"));
            servicesGrid.Children.Add(CreateServiceTile(1, 0, "7", "iconshosp.png", "Appointment"));
            servicesGrid.Children.Add(CreateServiceTile(1, 1, "5", "iconsambulancehome.png", "Home Care"));
            servicesGrid.Children.Add(CreateServiceTile(1, 2, "6", "iconsambulance.png", "Ambulance"));

            servicesContainer.Children.Add(servicesGrid);
            contentGrid.Children.Add(servicesContainer);

            scrollView.Content = contentGrid;
            rootGrid.Children.Add(scrollView);

            Content = rootGrid;
        }
    }
}
