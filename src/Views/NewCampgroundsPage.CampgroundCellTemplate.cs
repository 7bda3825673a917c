/*
 * Builds in code the visual row for each campground list item: a rounded photo on the left and,
 * beside it, name, location, two rate lines, a badge text and a strip of status icons. Glyph text
 * and colours are looked up as resources, first on the owning page and then on the application.
 * Each shown value is bound by property path, so every row takes its data from its own binding
 * context. Status icons come in pairs bound to the same flag, one shown when the flag is false and
 * its coloured twin when true.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using MelbeNor.Models;
using MelbeNor.ViewModels;

namespace MelbeNor.Views
{
    public partial class NewCampgroundsPage : ContentPage
    {
        // Row template of the campground list.
        private sealed class CampgroundCellTemplate
        {
            /// <summary>
            /// Owning page, used only to reach its resource dictionary; it may be null, in which
            /// case only application resources are searched.
            /// </summary>
            readonly NewCampgroundsPage Page;

            public CampgroundCellTemplate(NewCampgroundsPage page)
            {
                Page = page;
            }

            /// <summary>
            /// A page entry wins over an application entry with the same key. A key that is
            /// missing, or holds a value of another type, falls through to the next source and
            /// finally yields default(T), which is null for strings and converters and the default
            /// Color for colours.
            /// </summary>
            T Resource<T>(string key)
            {
                if (Page != null && Page.Resources.TryGetValue(key, out var value) && value is T pageValue)
                    return pageValue;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) && value is T appValue)
                    return appValue;
                return default(T);
            }

            /// <summary>
            /// Makes one font-glyph icon whose visibility follows a boolean path. With inverted
            /// set, the value goes through the InvertedBoolConverter resource, so the icon shows
            /// while the flag is false.
            /// </summary>
            Label IconLabel(string iconKey, Color color, string visiblePath, bool inverted, bool padded)
            {
                var label = new Label
                {
                    Text = Resource<string>(iconKey),
                    TextColor = color,
                    FontSize = 16,
                    FontFamily = "FinderIcons"
                };
                var converter = inverted ? Resource<IValueConverter>("InvertedBoolConverter") : null;
                // A null converter leaves the bound value unchanged, which is the case for the
                // non-inverted icon of each pair.
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath, converter: converter));
                // The last pair passes false, so the rightmost icons get no trailing gap.
                if (padded)
                    label.Padding = new Thickness(0, 0, 5, 0);
                return label;
            }

            /// <summary>
            /// The object return type fits the Func&lt;object&gt; that a DataTemplate accepts; each
            /// call builds a fresh, independent cell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var photo = new CachedImage { Aspect = Aspect.AspectFill };
                photo.SetBinding(CachedImage.SourceProperty, "Photo");

                // Clipping with a 5-unit corner radius and zero padding rounds the photo's
                // corners, while AspectFill crops it to fill the 100×80 frame.
                var photoFrame = new Frame
                {
                    HasShadow = false,
                    HeightRequest = 80,
                    WidthRequest = 100,
                    IsClippedToBounds = true,
                    CornerRadius = 5,
                    Padding = new Thickness(0),
                    Content = photo
                };

                var photoStack = new StackLayout
                {
                    Padding = new Thickness(5, 0, 5, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                photoStack.Children.Add(photoFrame);

                var nameLabel = new Label
                {
                    Padding = new Thickness(0, 0, 5, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = Color.Black
                };
                nameLabel.SetBinding(Label.TextProperty, "Campground");

                var locationLabel = new Label { FontSize = 14, TextColor = Color.Black };
                locationLabel.SetBinding(Label.TextProperty, "Location");

                // The struck-through regular rate sits directly above the bold, blue PARates line.
                var regRatesLabel = new Label { FontSize = 14, TextDecorations = TextDecorations.Strikethrough };
                regRatesLabel.SetBinding(Label.TextProperty, "RegRates");

                var paRatesLabel = new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Resource<Color>("PABlue")
                };
                paRatesLabel.SetBinding(Label.TextProperty, "PARates");

                var badgeLabel = new Label { FontSize = 14, TextColor = Color.Black };
                badgeLabel.SetBinding(Label.TextProperty, "ListBadgeText");

                var iconStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                // Each flag has two icons in adjacent positions, so toggling IsFavorite, IsVisited
                // or HasNotes swaps which of the two is visible in the same place.
                iconStack.Children.Add(IconLabel("Heart", Color.Black, "IsFavorite", true, true));
                iconStack.Children.Add(IconLabel("HeartFilled", Resource<Color>("PARed"), "IsFavorite", false, true));
                iconStack.Children.Add(IconLabel("Checkbox", Color.Black, "IsVisited", true, true));
                iconStack.Children.Add(IconLabel("CheckboxChecked", Resource<Color>("PAGreen"), "IsVisited", false, true));
                iconStack.Children.Add(IconLabel("Pencil", Color.Black, "HasNotes", true, false));
                iconStack.Children.Add(IconLabel("Pencil", Resource<Color>("PAOrange"), "HasNotes", false, false));

                // The auto column sizes to the badge text and the star column takes the remaining
                // width, letting the End-aligned icon strip sit at the right edge.
                var badgeGrid = new Grid();
                badgeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                badgeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                Grid.SetRow(badgeLabel, 0);
                Grid.SetColumn(badgeLabel, 0);
                badgeGrid.Children.Add(badgeLabel);
                Grid.SetRow(iconStack, 0);
                Grid.SetColumn(iconStack, 1);
                badgeGrid.Children.Add(iconStack);

                var detailsStack = new StackLayout();
                detailsStack.Children.Add(nameLabel);
                detailsStack.Children.Add(locationLabel);
                detailsStack.Children.Add(regRatesLabel);
                detailsStack.Children.Add(paRatesLabel);
                detailsStack.Children.Add(badgeGrid);

                var rowGrid = new Grid { Padding = new Thickness(10, 5, 0, 5) };
                // A fixed first column keeps the details text starting at the same x position in
                // every row, whatever the photo's size.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                Grid.SetColumn(photoStack, 0);
                rowGrid.Children.Add(photoStack);
                Grid.SetColumn(detailsStack, 1);
                rowGrid.Children.Add(detailsStack);

                return new ViewCell { View = rowGrid };
            }
        }
    }
}
