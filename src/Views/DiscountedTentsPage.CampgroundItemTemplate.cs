/*
 * Builds, in code, the list row shown for each campground item: a ViewCell whose grid puts a
 * rounded, cropped photo in a fixed-width column beside a stack holding the name, the location,
 * the tents text and a row of status icons. Every shown value comes from a binding on the item, so
 * one template serves all rows. Icon glyphs, colors and the converter are looked up by key through
 * FindResource. FindResource searches the elements in parentValues first and then the application
 * resources.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MelbeNor.Views
{
    public partial class DiscountedTentsPage : ContentPage
    {
        private sealed partial class CampgroundItemTemplate
        {
            /// <summary>
            /// Elements that FindResource searches in array order before it falls back to the
            /// application resources; when null, only the application resources are searched.
            /// </summary>
            internal object[] parentValues;
            internal DiscountedTentsPage root;

            /// <summary>
            /// Builds a new cell on each call; the bindings stay unresolved until the cell's
            /// BindingContext is set to an item, and the ViewCell is returned typed as object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var rowGrid = new Grid
                {
                    Padding = new Thickness(10, 5, 0, 5)
                };
                // The 100-unit column equals the frame's WidthRequest, so the photo fills it; the
                // star column takes whatever width is left.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var photoStack = new StackLayout
                {
                    Padding = new Thickness(5, 0, 5, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(photoStack, 0);

                // IsClippedToBounds with CornerRadius 5 crops the AspectFill image to the rounded
                // corners, since AspectFill lets the image overflow the frame to cover it.
                var photoFrame = new Frame
                {
                    HasShadow = false,
                    HeightRequest = 80,
                    WidthRequest = 100,
                    IsClippedToBounds = true,
                    CornerRadius = 5f,
                    Padding = new Thickness(0)
                };
                var photo = new CachedImage
                {
                    Aspect = Aspect.AspectFill
                };
                photo.SetBinding(CachedImage.SourceProperty, new Binding("Photo"));
                photoFrame.Content = photo;
                photoStack.Children.Add(photoFrame);
                rowGrid.Children.Add(photoStack);

                var detailsStack = new StackLayout();
                Grid.SetColumn(detailsStack, 1);

                var campgroundLabel = new Label
                {
                    Padding = new Thickness(0, 0, 5, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = Color.Black
                };
                campgroundLabel.SetBinding(Label.TextProperty, new Binding("Campground"));
                detailsStack.Children.Add(campgroundLabel);

                var locationLabel = new Label
                {
                    FontSize = 14,
                    TextColor = Color.Black
                };
                locationLabel.SetBinding(Label.TextProperty, new Binding("Location"));
                detailsStack.Children.Add(locationLabel);

                var infoGrid = new Grid();
                infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The Auto column sizes to the icons, and the star column gives the tents text the
                // rest of the row.
                infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var tentsLabel = new Label
                {
                    FontSize = 14,
                    TextColor = Color.Black
                };
                tentsLabel.SetBinding(Label.TextProperty, new Binding("Tents"));
                Grid.SetRow(tentsLabel, 0);
                Grid.SetColumn(tentsLabel, 0);
                infoGrid.Children.Add(tentsLabel);

                var iconStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                Grid.SetRow(iconStack, 0);
                Grid.SetColumn(iconStack, 1);

                // Each flag drives two labels: one bound through this converter and one bound
                // directly. If the converter negates its input, exactly one of each pair is
                // visible. For example, when IsFavorite is true, only the PARed filled heart
                // shows.
                var invertedBoolConverter = (IValueConverter)FindResource("InvertedBoolConverter");

                var heartLabel = CreateIconLabel((string)FindResource("Heart"), Color.Black);
                heartLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFavorite", converter: invertedBoolConverter));
                heartLabel.Padding = new Thickness(0, 0, 5, 0);
                iconStack.Children.Add(heartLabel);

                // Casting the looked-up value to Color throws when the resource holds another
                // type, or when nothing is found and the lookup returns null.
                var heartFilledLabel = CreateIconLabel((string)FindResource("HeartFilled"), (Color)FindResource("PARed"));
                heartFilledLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFavorite"));
                heartFilledLabel.Padding = new Thickness(0, 0, 5, 0);
                iconStack.Children.Add(heartFilledLabel);

                var checkboxLabel = CreateIconLabel((string)FindResource("Checkbox"), Color.Black);
                checkboxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisited", converter: invertedBoolConverter));
                checkboxLabel.Padding = new Thickness(0, 0, 5, 0);
                iconStack.Children.Add(checkboxLabel);

                var checkboxCheckedLabel = CreateIconLabel((string)FindResource("CheckboxChecked"), (Color)FindResource("PAGreen"));
                checkboxCheckedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisited"));
                checkboxCheckedLabel.Padding = new Thickness(0, 0, 5, 0);
                iconStack.Children.Add(checkboxCheckedLabel);

                // Both pencil labels use the same glyph and differ only in color, black without
                // notes and PAOrange with notes. This last pair has no right padding because
                // iconStack's right margin of 10 already spaces it from the edge.
                var pencilLabel = CreateIconLabel((string)FindResource("Pencil"), Color.Black);
                pencilLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNotes", converter: invertedBoolConverter));
                iconStack.Children.Add(pencilLabel);

                var pencilNotesLabel = CreateIconLabel((string)FindResource("Pencil"), (Color)FindResource("PAOrange"));
                pencilNotesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNotes"));
                iconStack.Children.Add(pencilNotesLabel);

                infoGrid.Children.Add(iconStack);
                detailsStack.Children.Add(infoGrid);
                rowGrid.Children.Add(detailsStack);

                cell.View = rowGrid;
                return cell;
            }

            /// <summary>
            /// The resource strings are drawn as glyphs of the FinderIcons font at size 16, so the
            /// same text renders as different icons only through this font.
            /// </summary>
            private static Label CreateIconLabel(string text, Color textColor)
            {
                return new Label
                {
                    Text = text,
                    TextColor = textColor,
                    FontSize = 16,
                    FontFamily = "FinderIcons"
                };
            }

            /// <summary>
            /// Returns the first match from the elements in parentValues, skipping entries that are
            /// not VisualElements or have no Resources. For example, if two parents both define
            /// "Heart", the one earlier in the array wins.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                // Reached when no parent holds the key; this needs Application.Current to be set,
                // and the ResourceDictionary indexer throws KeyNotFoundException for an absent
                // key.
                return Application.Current.Resources[key];
            }
        }
    }
}
