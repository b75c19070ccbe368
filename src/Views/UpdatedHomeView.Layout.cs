/*
 * Builds the home page in code: a three-row grid with a header (logo, cart, bell), an auto-playing
 * banner rotator, and a scrolling area of service tiles, cards, a chat banner and a services list.
 * Tap commands bind by name to the view model that ViewModelLocator wires up. Styles and colours
 * come through FindResource.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using IPatient.Controls;
using Syncfusion.SfRotator.XForms;
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    public partial class UpdatedHomeView : ContentPage
    {
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Falls back to application-wide resources when the page has none or lacks the key;
            // TryGetValue also looks in the merged dictionaries, which the indexer skips.
            Application.Current.Resources.TryGetValue(key, out value);
            // Returns null when neither the page nor the application holds the key.
            return value;
        }

        /// <summary>
        /// homeView is assigned first because the All Tests tap binding uses it as its source.
        /// </summary>
        private void InitializeComponent()
        {
            homeView = this;

            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
            BackgroundColor = Color.White;
            NavigationPage.SetHasNavigationBar(this, false);

            var pageGrid = new Grid { Padding = new Thickness(10) };
            var pagePadding = new OnPlatform<Thickness>();
            pagePadding.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = new Thickness(10, 0, 10, 10) });
            pagePadding.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = new Thickness(10, 40, 10, 10) });
            pagePadding.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = new Thickness(20, 60, 20, 20) });
            pageGrid.Padding = pagePadding;
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.2, GridUnitType.Star) });
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header: logo, cart and notifications
            var headerStack = new StackLayout
            {
                Margin = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(headerStack, 0);

            var logoImage = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Source = ImageSource.FromFile("clllogolatest.png"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            headerStack.Children.Add(logoImage);

            var cartIcon = new CartIcon
            {
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            headerStack.Children.Add(cartIcon);

            var notificationLabel = new Label
            {
                Margin = new Thickness(0, 10, 10, 10),
                FontFamily = (string)FindResource("FontAwesomeSolid"),
                FontSize = 23,
                HorizontalOptions = LayoutOptions.End,
                Text = "\uF0F3",
                TextColor = (Color)FindResource("Primary"),
                VerticalOptions = LayoutOptions.End
            };
            var notificationTap = new TapGestureRecognizer();
            notificationTap.SetBinding(TapGestureRecognizer.CommandProperty, "ViewRequestsCommand");
            notificationLabel.GestureRecognizers.Add(notificationTap);
            headerStack.Children.Add(notificationLabel);
            pageGrid.Children.Add(headerStack);

            // Banner slider
            var sliderGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(sliderGrid, 1);

            rotator = new SfRotator
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                EnableAutoPlay = true,
                EnableLooping = true,
                EnableSwiping = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                NavigationDelay = 3000,
                NavigationDirection = NavigationDirection.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rotator.SetBinding(SfRotator.ItemsSourceProperty, "SliderCollection");
            rotator.ItemTemplate = BannerItemTemplate;
            sliderGrid.Children.Add(rotator);
            pageGrid.Children.Add(sliderGrid);

            // Scrollable content
            var scrollView = new ScrollView
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(scrollView, 2);
            Grid.SetColumn(scrollView, 0);

            var contentGrid = new Grid
            {
                BackgroundColor = Color.White,
                RowSpacing = 8
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(90) });

            // Quick services header
            var quickServicesGrid = new Grid { VerticalOptions = LayoutOptions.EndAndExpand };
            Grid.SetRow(quickServicesGrid, 0);
            quickServicesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            quickServicesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var quickServicesLabel = new Label
            {
                Style = (Style)FindResource("TextHeadline"),
                Text = "Quick Services",
                TextColor = (Color)FindResource("Primary")
            };
            Grid.SetColumn(quickServicesLabel, 0);
            quickServicesGrid.Children.Add(quickServicesLabel);

            var quickServicesDots = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
                Source = (ImageSource)FindResource("IconDots"),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(quickServicesDots, 1);
            quickServicesGrid.Children.Add(quickServicesDots);
            contentGrid.Children.Add(quickServicesGrid);

            // Service tiles
            var tilesGrid = new Grid { ColumnSpacing = 10 };
            Grid.SetRow(tilesGrid, 1);
            tilesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.4, GridUnitType.Star) });
            tilesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.6, GridUnitType.Star) });

            // Book home sampling
            var bookFrame = CreateTileFrame(Color.FromHex("#AFC4F9"), 5);
            Grid.SetColumn(bookFrame, 0);

            var bookGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            bookGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            bookGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            var bookTap = new TapGestureRecognizer { CommandParameter = "1" };
            bookTap.SetBinding(TapGestureRecognizer.CommandProperty, "ServiceRequestCommand");
            bookGrid.GestureRecognizers.Add(bookTap);

            var bookImage = CreateTileImage("iconsamplecollect.png");
            Grid.SetRow(bookImage, 0);
            bookGrid.Children.Add(bookImage);

            var bookStack = new StackLayout
            {
                Margin = new Thickness(10, 0, 0, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(bookStack, 1);
            bookStack.Children.Add(CreateTileLabel("Book"));
            bookStack.Children.Add(CreateTileLabel("Home"));
            bookStack.Children.Add(CreateTileLabel("Sampling"));
            bookGrid.Children.Add(bookStack);
            bookFrame.Content = bookGrid;
            tilesGrid.Children.Add(bookFrame);

            var rightTilesGrid = new Grid { RowSpacing = 10 };
            Grid.SetColumn(rightTilesGrid, 1);
            rightTilesGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });
            rightTilesGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });

            // View reports
            var reportsFrame = CreateTileFrame(Color.FromHex("#7CA1EE"), 5);
            Grid.SetRow(reportsFrame, 0);

            var reportsGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            reportsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            reportsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            var reportsTap = new TapGestureRecognizer();
            reportsTap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateToReportsCommand");
            reportsGrid.GestureRecognizers.Add(reportsTap);

            var reportsImage = CreateTileImage("iconsprescription.png");
            Grid.SetColumn(reportsImage, 1);
            reportsGrid.Children.Add(reportsImage);

            var reportsStack = new StackLayout
            {
                Margin = new Thickness(10, 10, 0, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(reportsStack, 0);
            reportsStack.Children.Add(CreateTileLabel("View"));
            reportsStack.Children.Add(CreateTileLabel("Reports"));
            reportsGrid.Children.Add(reportsStack);
            reportsFrame.Content = reportsGrid;
            rightTilesGrid.Children.Add(reportsFrame);

            // All tests
            var testsFrame = CreateTileFrame(Color.FromHex("#7CB8F2"), 5);
            Grid.SetRow(testsFrame, 1);

            var testsGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            testsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            testsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            var testsTap = new TapGestureRecognizer();
            testsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SampleCollectionCommand", source: homeView));
            testsGrid.GestureRecognizers.Add(testsTap);

            var testsImage = CreateTileImage("iconsmicroscop.png");
            Grid.SetColumn(testsImage, 1);
            testsGrid.Children.Add(testsImage);

            var testsStack = new StackLayout
            {
                Margin = new Thickness(10, 10, 0, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(testsStack, 0);
            testsStack.Children.Add(CreateTileLabel("All"));
            testsStack.Children.Add(CreateTileLabel("Tests"));
            testsGrid.Children.Add(testsStack);
            testsFrame.Content = testsGrid;
            rightTilesGrid.Children.Add(testsFrame);

            tilesGrid.Children.Add(rightTilesGrid);
            contentGrid.Children.Add(tilesGrid);

            // Health cards and order tracking
            var cardsGrid = new Grid
            {
                ColumnSpacing = 10,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(cardsGrid, 3);
            cardsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cardsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var healthCardsFrame = new Frame
            {
                BackgroundColor = Color.FromHex("#7CB8F2"),
                CornerRadius = 10,
                HasShadow = false
            };
            Grid.SetColumn(healthCardsFrame, 0);
            var healthCardsTap = new TapGestureRecognizer();
            healthCardsTap.SetBinding(TapGestureRecognizer.CommandProperty, "BlueCardCollectionCommand");
            healthCardsFrame.GestureRecognizers.Add(healthCardsTap);
            healthCardsFrame.Content = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("TextSubHeadline"),
                Text = "Health Cards",
                TextColor = Color.White
            };
            cardsGrid.Children.Add(healthCardsFrame);

            var trackOrderFrame = new Frame
            {
                BackgroundColor = Color.FromHex("#CDDEFF"),
                CornerRadius = 10,
                HasShadow = false
            };
            Grid.SetColumn(trackOrderFrame, 1);
            var trackOrderTap = new TapGestureRecognizer();
            trackOrderTap.SetBinding(TapGestureRecognizer.CommandProperty, "ViewRequestsCommand");
            trackOrderFrame.GestureRecognizers.Add(trackOrderTap);
            trackOrderFrame.Content = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("TextSubHeadline"),
                Text = "Track Order",
                TextColor = Color.FromHex("#212564")
            };
            cardsGrid.Children.Add(trackOrderFrame);

            cardsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var travelFrame = new Frame { BackgroundColor = Color.FromHex("#AFC4F9"), CornerRadius = 10, HasShadow = false };
            Grid.SetColumn(travelFrame, 2);
            var travelTap = new TapGestureRecognizer();
            travelTap.SetBinding(TapGestureRecognizer.CommandProperty, "TravelRequestCollectionCommand");
            travelFrame.GestureRecognizers.Add(travelTap);
            travelFrame.Content = new Label { HorizontalTextAlignment = TextAlignment.Center, Style = (Style)FindResource("TextSubHeadline"), Text = "Travel", TextColor = Color.White };
            cardsGrid.Children.Add(travelFrame);
            contentGrid.Children.Add(cardsGrid);

            // Chat
            var chatFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#9CD15B"),
                CornerRadius = 10,
                HasShadow = false
            };
            Grid.SetRow(chatFrame, 2);
            var chatTap = new TapGestureRecognizer();
            chatTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChatCommand");
            chatFrame.GestureRecognizers.Add(chatTap);

            var chatGrid = new Grid();
            chatGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
            chatGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });

            var chatImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = ImageSource.FromFile("iconswhatsapp.png"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(chatImage, 1);
            chatGrid.Children.Add(chatImage);

            var chatStack = new StackLayout
            {
                Margin = new Thickness(10, 0, 0, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(chatStack, 0);
            chatStack.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("TextHeadline"),
                Text = "Talk with us on",
                TextColor = (Color)FindResource("Primary"),
                VerticalOptions = LayoutOptions.End
            });
            chatStack.Children.Add(CreateTileLabel("Whatsapp"));
            chatGrid.Children.Add(chatStack);
            chatFrame.Content = chatGrid;
            contentGrid.Children.Add(chatFrame);

            // Other services header
            var othersGrid = new Grid { VerticalOptions = LayoutOptions.EndAndExpand };
            Grid.SetRow(othersGrid, 4);
            othersGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            othersGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var othersLabel = new Label
            {
                Style = (Style)FindResource("TextHeadline"),
                Text = "Others",
                TextColor = (Color)FindResource("Primary")
            };
            Grid.SetColumn(othersLabel, 0);
            othersGrid.Children.Add(othersLabel);

            var othersDots = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
                Source = (ImageSource)FindResource("IconDots"),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(othersDots, 1);
            othersGrid.Children.Add(othersDots);
            contentGrid.Children.Add(othersGrid);

            // Other services list
            var otherServicesView = new CollectionView
            {
                Margin = new Thickness(3),
                HeightRequest = 50,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 5 }
            };
            Grid.SetRow(otherServicesView, 5);
            otherServicesView.SetBinding(ItemsView.ItemsSourceProperty, "OtherServices");
            otherServicesView.ItemTemplate = ServiceItemTemplate;
            contentGrid.Children.Add(otherServicesView);

            scrollView.Content = contentGrid;
            pageGrid.Children.Add(scrollView);

            Content = pageGrid;
        }

        private static Frame CreateTileFrame(Color color, float cornerRadius)
        {
            var background = new LinearGradientBrush();
            // Both stops use the same colour, so this gradient brush paints a solid fill.
            background.GradientStops.Add(new GradientStop { Offset = 0.1f, Color = color });
            background.GradientStops.Add(new GradientStop { Offset = 1f, Color = color });

            return new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = cornerRadius,
                HasShadow = false,
                IsVisible = true,
                Background = background
            };
        }

        private static CachedImage CreateTileImage(string source)
        {
            // The 100 width matches the fixed 100-unit image column in the report and test tiles.
            return new CachedImage
            {
                Margin = new Thickness(0, 5, 0, 2),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromFile(source),
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
        }

        /// <summary>
        /// Not static because it calls FindResource, which reads the page's Resources.
        /// </summary>
        private Label CreateTileLabel(string text)
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("TextHeadline"),
                Text = text,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End
            };
        }
    }
}
