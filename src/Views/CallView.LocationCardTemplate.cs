/*
 * Builds the visual tree for a location card: a MaterialFrame holding an eleven-row, three-column
 * Grid with a title, a map tap target and three icon-and-text contact rows bound to BusinessName,
 * PrimaryPhone, Website and Address1. LoadDataTemplate lays out the frame and header, then calls
 * AddContactRow once per contact row. Each static-resource or per-platform value goes through
 * ProvideValue, which resolves a markup extension against a parent chain that starts at the target
 * element, then the grid, then the frame. Each icon appears twice in the same cell: a font glyph
 * Label shown on iOS and an Image shown on Android.
 */
#pragma warning disable 1591

using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace IPatient.Views {

    public partial class CallView {

        private sealed partial class LocationCardTemplate
        {

            /// <summary>
            /// Returns the frame as the template root. The grid becomes its content only at the
            /// end, so every child is added to the grid before the grid enters the frame.
            /// </summary>
            internal object LoadDataTemplate()
            {
                global::Sharpnado.MaterialFrame.MaterialFrame frame = new global::Sharpnado.MaterialFrame.MaterialFrame();
                Grid grid = new Grid();
                // A single name scope is attached to the frame and passed to each ProvideValue
                // call, so name lookups made by extensions resolve against the names registered
                // here, which is only mapIcon.
                NameScope nameScope = new NameScope();
                NameScope.SetNameScope(frame, nameScope);

                // mapIcon is created and registered before anything else is set on it, so its name
                // is in the scope from the start; its layout and source are filled in further
                // down, after mapLabel.
                Image mapIcon = new Image();
                ((INameScope)nameScope).RegisterName("mapIcon", mapIcon);
                // StyleId falls back to the registered name only when nothing has set it yet.
                if (mapIcon.StyleId == null) {
                    mapIcon.StyleId = "mapIcon";
                }

                // The frame has zero padding and no corner radius or shadow, so the grid's 15-unit
                // padding sets the inner spacing; the card height is fixed at 180.
                frame.SetValue(View.MarginProperty, new Thickness(3));
                frame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
                frame.SetValue(Frame.CornerRadiusProperty, 0f);
                frame.SetValue(Frame.HasShadowProperty, false);
                frame.SetValue(VisualElement.HeightRequestProperty, 180d);

                grid.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15));
                grid.HorizontalOptions = LayoutOptions.FillAndExpand;
                grid.RowSpacing = 5;
                // Row layout: row 0 is the header, row 1 the header separator and row 2 a 5-unit
                // gap. After that come pairs of an auto text row and a 1-unit separator row, and
                // AddContactRow fills rows 3/4, 5/6 and 7/8.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                // Columns are 50 wide for the row icons, star for text and 30 for the map target.
                // The title spans only the first two columns, so it stays clear of the map cell.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                Label titleLabel = new Label();
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 0);
                Grid.SetColumnSpan(titleLabel, 2);
                titleLabel.LineBreakMode = LineBreakMode.TailTruncation;
                // The trailing integer goes only into the XML line info that ProvideValue builds;
                // it does not choose the resource.
                titleLabel.Style = (global::Xamarin.Forms.Style)ProvideValue(new StaticResourceExtension { Key = "TextTitle" }, titleLabel, grid, frame, nameScope, VisualElement.StyleProperty, 212);
                titleLabel.SetBinding(Label.TextProperty, new Binding("BusinessName"));
                titleLabel.VerticalOptions = LayoutOptions.Start;
                grid.Children.Add(titleLabel);

                // mapLabel and mapIcon share row 0, column 2, and the OnPlatform values make only
                // one of them visible per platform: the glyph label on iOS, the image on Android.
                Label mapLabel = new Label();
                Grid.SetRow(mapLabel, 0);
                Grid.SetColumn(mapLabel, 2);
                mapLabel.FontFamily = (string)ProvideValue(new StaticResourceExtension { Key = "FontAwesomeSolid" }, mapLabel, grid, frame, nameScope, Label.FontFamilyProperty, 218);
                mapLabel.FontSize = (double)ProvideValue(new StaticResourceExtension { Key = "SizeMediumSmallIcon" }, mapLabel, grid, frame, nameScope, Label.FontSizeProperty, 219);
                mapLabel.IsVisible = (bool)ProvideValue(new OnPlatformExtension { Android = "False", iOS = "True" }, mapLabel, grid, frame, nameScope, VisualElement.IsVisibleProperty, 220);
                mapLabel.Text = "\uF124";
                // Text color is a dynamic resource, so it follows later changes to Primary, unlike
                // the static lookups that are resolved once here.
                mapLabel.SetDynamicResource(Label.TextColorProperty, "Primary");
                TapGestureRecognizer mapLabelTap = new TapGestureRecognizer();
                // Both map targets raise the same root.MapIcon_Tapped handler, so a tap gives the
                // same behavior whichever one the platform shows.
                mapLabelTap.Tapped += new EventHandler(root.MapIcon_Tapped);
                mapLabel.GestureRecognizers.Add(mapLabelTap);
                grid.Children.Add(mapLabel);

                Grid.SetRow(mapIcon, 0);
                Grid.SetColumn(mapIcon, 2);
                mapIcon.IsVisible = (bool)ProvideValue(new OnPlatformExtension { Android = "True", iOS = "False" }, mapIcon, grid, frame, nameScope, VisualElement.IsVisibleProperty, 232);
                mapIcon.Source = (ImageSource)ProvideValue(new StaticResourceExtension { Key = "IconMapArrow" }, mapIcon, grid, frame, nameScope, Image.SourceProperty, 234);
                TapGestureRecognizer mapIconTap = new TapGestureRecognizer();
                mapIconTap.Tapped += new EventHandler(root.MapIcon_Tapped);
                mapIcon.GestureRecognizers.Add(mapIconTap);
                grid.Children.Add(mapIcon);

                // The header separator spans all three columns, while contact-row separators start
                // at column 1 and leave the icon column open.
                BoxView headerSeparator = new BoxView();
                Grid.SetRow(headerSeparator, 1);
                Grid.SetColumn(headerSeparator, 0);
                Grid.SetColumnSpan(headerSeparator, 3);
                headerSeparator.BackgroundColor = Color.LightGray;
                headerSeparator.HorizontalOptions = LayoutOptions.FillAndExpand;
                headerSeparator.VerticalOptions = LayoutOptions.EndAndExpand;
                grid.Children.Add(headerSeparator);

                // Each call passes the row index, the iOS glyph, the Android image key, the
                // binding path and a base line; for example, the phone row fills rows 3 and 4 and
                // binds PrimaryPhone.
                AddContactRow(grid, frame, nameScope, 3, "\uF3CD", "IconMobileAlt", "PrimaryPhone", 249);
                AddContactRow(grid, frame, nameScope, 5, "\uF1FA", "IconAt", "Website", 282);
                AddContactRow(grid, frame, nameScope, 7, "\uF5A0", "IconPlace", "Address1", 315);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// Adds four views per contact row: the iOS glyph label and the Android image, both in
            /// column 0 of row; a text label in column 1 bound to textPath; and a separator in row
            /// + 1. line is a base offset for line info, so 249 yields 252, 253, 255, 263, 265 and
            /// 270 for its six lookups.
            /// </summary>
            private void AddContactRow(Grid grid, global::Sharpnado.MaterialFrame.MaterialFrame frame, INameScope nameScope, int row, string glyph, string iconKey, string textPath, int line)
            {
                Label iconLabel = new Label();
                Grid.SetRow(iconLabel, row);
                Grid.SetColumn(iconLabel, 0);
                iconLabel.FontFamily = (string)ProvideValue(new StaticResourceExtension { Key = "FontAwesomeSolid" }, iconLabel, grid, frame, nameScope, Label.FontFamilyProperty, line + 3);
                iconLabel.FontSize = (double)ProvideValue(new StaticResourceExtension { Key = "SizeMediumSmallIcon" }, iconLabel, grid, frame, nameScope, Label.FontSizeProperty, line + 4);
                iconLabel.HorizontalOptions = LayoutOptions.Center;
                iconLabel.IsVisible = (bool)ProvideValue(new OnPlatformExtension { Android = "False", iOS = "True" }, iconLabel, grid, frame, nameScope, VisualElement.IsVisibleProperty, line + 6);
                iconLabel.Text = glyph;
                iconLabel.SetDynamicResource(Label.TextColorProperty, "Primary");
                iconLabel.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(iconLabel);

                Image iconImage = new Image();
                Grid.SetRow(iconImage, row);
                Grid.SetColumn(iconImage, 0);
                iconImage.IsVisible = (bool)ProvideValue(new OnPlatformExtension { Android = "True", iOS = "False" }, iconImage, grid, frame, nameScope, VisualElement.IsVisibleProperty, line + 14);
                // iconKey is the only per-row resource key; the font, size and style keys are the
                // same for every row.
                iconImage.Source = (ImageSource)ProvideValue(new StaticResourceExtension { Key = iconKey }, iconImage, grid, frame, nameScope, Image.SourceProperty, line + 16);
                grid.Children.Add(iconImage);

                Label textLabel = new Label();
                Grid.SetRow(textLabel, row);
                Grid.SetColumn(textLabel, 1);
                textLabel.HorizontalOptions = LayoutOptions.Start;
                textLabel.Style = (global::Xamarin.Forms.Style)ProvideValue(new StaticResourceExtension { Key = "TextSubtitleSecondary" }, textLabel, grid, frame, nameScope, VisualElement.StyleProperty, line + 21);
                textLabel.SetBinding(Label.TextProperty, new Binding(textPath));
                textLabel.VerticalOptions = LayoutOptions.End;
                grid.Children.Add(textLabel);

                BoxView separator = new BoxView();
                // row + 1 puts the separator in the 1-unit row just below the text. The separator
                // spans columns 1 and 2.
                Grid.SetRow(separator, row + 1);
                Grid.SetColumn(separator, 1);
                Grid.SetColumnSpan(separator, 2);
                separator.BackgroundColor = new Color(0.9490196108818054, 0.95686274766922, 0.9725490212440491, 1);
                separator.HorizontalOptions = LayoutOptions.FillAndExpand;
                separator.WidthRequest = 1;
                grid.Children.Add(separator);
            }

            /// <summary>
            /// Resolves one markup extension with a service provider that offers the target and its
            /// parents, the name scope, a type resolver over this assembly with the page's
            /// prefixes, and line info. The result comes back untyped for the caller to cast.
            /// </summary>
            private object ProvideValue(IMarkupExtension extension, BindableObject target, Grid grid, global::Sharpnado.MaterialFrame.MaterialFrame frame, INameScope nameScope, BindableProperty property, int line)
            {
                // The parent chain is target, grid and frame, followed by parentValues copied in
                // from index 3. StaticResource lookups walk this chain in order, so the nearest
                // element's resources are checked first. A new array is built on each call, so
                // parentValues itself is left unchanged.
                object[] parents = new object[parentValues.Length + 3];
                Array.Copy(parentValues, 0, parents, 3, parentValues.Length);
                parents[0] = target;
                parents[1] = grid;
                parents[2] = frame;

                // One provider serves both IProvideValueTarget and IReferenceProvider, and the
                // latter answers name lookups from nameScope.
                SimpleValueTargetProvider valueTarget = new SimpleValueTargetProvider(parents, property, nameScope);
                XamlServiceProvider services = new XamlServiceProvider();
                services.Add(typeof(IProvideValueTarget), valueTarget);
                services.Add(typeof(IReferenceProvider), valueTarget);

                // The prefix map lets IXamlTypeResolver turn prefixed type names into types; it is
                // rebuilt on every call.
                XmlNamespaceResolver namespaces = new XmlNamespaceResolver();
                namespaces.Add("", "http://xamarin.com/schemas/2014/forms");
                namespaces.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                namespaces.Add("Fontawesome", "clr-namespace:FontAwesome");
                namespaces.Add("bindings", "clr-namespace:Xamarin.Forms.GoogleMaps.Bindings;assembly=Xamarin.Forms.GoogleMaps.Bindings");
                namespaces.Add("buttons", "clr-namespace:Syncfusion.XForms.Buttons;assembly=Syncfusion.Buttons.XForms");
                namespaces.Add("d", "http://xamarin.com/schemas/2014/forms/design");
                namespaces.Add("maps", "clr-namespace:Xamarin.Forms.GoogleMaps;assembly=Xamarin.Forms.GoogleMaps");
                namespaces.Add("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
                namespaces.Add("rv", "clr-namespace:Sharpnado.MaterialFrame;assembly=Sharpnado.MaterialFrame");
                namespaces.Add("segmentCollection", "clr-namespace:System.Collections.Generic;assembly=netstandard");
                namespaces.Add("viewModelBase", "clr-namespace:IPatient.ViewModels.Base");
                services.Add(typeof(IXamlTypeResolver), new XamlTypeResolver(namespaces, typeof(CallView.LocationCardTemplate).GetTypeInfo().Assembly));
                // The column is fixed at 37; only the line changes from one call to the next.
                services.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(line, 37)));

                // Callers cast the result to the property's type. Unboxing a null result to double
                // or bool throws NullReferenceException, and a result of the wrong type throws
                // InvalidCastException.
                return extension.ProvideValue(services);
            }
        }
    }
}
