/*
 * Builds, in code, the list-row template for one campground. Each row is a ViewCell holding a
 * two-column grid: a rounded, cached photo sits on the left, and on the right are bound labels for
 * the name, the location, struck-through regular rates, member rates and a badge text, plus a row
 * of paired icon labels. Each icon pair shares one boolean path: one label binds through the
 * resource named InvertedBoolConverter and the other binds the value directly. Colours, glyph
 * strings and the converter are looked up first on the owning page and then on the application.
 */
using MelbeNor.Controls;
using MelbeNor.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using FFImageLoading.Forms;

namespace MelbeNor.Views
{
    public partial class StatePage : ContentPage
    {
        private sealed class CampgroundTemplate
        {
            /// <summary>
            /// Used only by FindResource. When it is null, every lookup falls through to the
            /// application resources.
            /// </summary>
            private readonly StatePage page;

            public CampgroundTemplate(StatePage page)
            {
                this.page = page;
            }

            /// <summary>
            /// Resolves resources on every call, so a missing key or a resource of the wrong type
            /// fails here when a cell is created. All bindings are relative paths resolved against
            /// the cell's BindingContext, which is the list item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var rowGrid = new Grid
                {
                    Padding = new Thickness(10, 5, 0, 5)
                };
                // The fixed 100-unit column matches the photo frame's WidthRequest of 100. The
                // star column gives the details all remaining width.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var photoStack = new StackLayout
                {
                    Padding = new Thickness(5, 0, 5, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(photoStack, 0);

                // IsClippedToBounds together with the zero padding lets the corner radius trim the
                // AspectFill image, which may overflow the 100 by 80 box.
                var photoFrame = new Frame
                {
                    HasShadow = false,
                    HeightRequest = 80,
                    WidthRequest = 100,
                    IsClippedToBounds = true,
                    CornerRadius = 5,
                    Padding = new Thickness(0)
                };

                var photo = new CachedImage
                {
                    Aspect = Aspect.AspectFill
                };
                photo.SetBinding(CachedImage.SourceProperty, "Photo");
                photoFrame.Content = photo;
                photoStack.Children.Add(photoFrame);
                rowGrid.Children.Add(photoStack);

                var detailStack = new StackLayout();
                Grid.SetColumn(detailStack, 1);

                var nameLabel = new Label
                {
                    Padding = new Thickness(0, 0, 5, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = Color.Black
                };
                nameLabel.SetBinding(Label.TextProperty, "Campground");
                detailStack.Children.Add(nameLabel);

                var locationLabel = new Label
                {
                    FontSize = 14,
                    TextColor = Color.Black
                };
                locationLabel.SetBinding(Label.TextProperty, "Location");
                detailStack.Children.Add(locationLabel);

                var regularRatesLabel = new Label
                {
                    FontSize = 14,
                    TextDecorations = TextDecorations.Strikethrough
                };
                regularRatesLabel.SetBinding(Label.TextProperty, "RegRates");
                detailStack.Children.Add(regularRatesLabel);

                // The Auto column sizes to the member-rates text. The star column takes the rest,
                // so the End-aligned icon stack sits at the row's right edge, inset by its 10-unit
                // margin.
                var ratesGrid = new Grid();
                ratesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                ratesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var memberRatesLabel = new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = (Color)FindResource("PABlue")
                };
                memberRatesLabel.SetBinding(Label.TextProperty, "PARates");
                Grid.SetRow(memberRatesLabel, 0);
                Grid.SetColumn(memberRatesLabel, 0);
                ratesGrid.Children.Add(memberRatesLabel);

                var iconStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                Grid.SetRow(iconStack, 0);
                Grid.SetColumn(iconStack, 1);

                // Fetched once and shared by the three icons that show when their flag's converted
                // value is true.
                var invertedBoolConverter = (IValueConverter)FindResource("InvertedBoolConverter");

                // Icons are added in pairs on the same path: outline and filled heart on
                // IsFavorite, then empty and checked box on IsVisited. Within a pair, visibility
                // is decided by whether the converter is applied.
                iconStack.Children.Add(CreateIcon("Heart", Color.Black, "IsFavorite", invertedBoolConverter, true));
                iconStack.Children.Add(CreateIcon("HeartFilled", (Color)FindResource("PARed"), "IsFavorite", null, true));
                iconStack.Children.Add(CreateIcon("Checkbox", Color.Black, "IsVisited", invertedBoolConverter, true));
                iconStack.Children.Add(CreateIcon("CheckboxChecked", (Color)FindResource("PAGreen"), "IsVisited", null, true));
                // Both HasNotes icons use the same glyph and differ only in colour. They are
                // unpadded, so the last visible icon adds no trailing gap.
                iconStack.Children.Add(CreateIcon("Pencil", Color.Black, "HasNotes", invertedBoolConverter, false));
                iconStack.Children.Add(CreateIcon("Pencil", (Color)FindResource("PAOrange"), "HasNotes", null, false));

                ratesGrid.Children.Add(iconStack);
                detailStack.Children.Add(ratesGrid);
                var badgeLabel = new Label { FontSize = 14, TextColor = Color.Black };
                badgeLabel.SetBinding(Label.TextProperty, "ListBadgeText");
                detailStack.Children.Add(badgeLabel);
                rowGrid.Children.Add(detailStack);

                cell.View = rowGrid;
                return cell;
            }

            /// <summary>
            /// Creates one icon label whose text is the glyph string stored under glyphKey and
            /// drawn in the FinderIcons font.
            /// </summary>
            private Label CreateIcon(string glyphKey, Color color, string visibilityPath, IValueConverter converter, bool padded)
            {
                var icon = new Label
                {
                    Text = (string)FindResource(glyphKey),
                    TextColor = color,
                    FontSize = 16,
                    FontFamily = "FinderIcons"
                };
                if (padded)
                {
                    icon.Padding = new Thickness(0, 0, 5, 0);
                }
                // A null converter binds IsVisible straight to the boolean at visibilityPath.
                icon.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, converter: converter));
                return icon;
            }

            private object FindResource(string key)
            {
                // Page-level resources win over application ones with the same key.
                if (page != null && page.Resources != null && page.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }
                // Application.Current.Resources is indexed directly, so a key absent at both
                // levels throws instead of returning null.
                return Application.Current.Resources[key];
            }
        }
    }
}
