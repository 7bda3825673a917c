/*
 * Builds the row for one campground item in a list as a ViewCell. Its grid puts a rounded, clipped
 * photo in a fixed 100-unit column and the text details plus status icons in the remaining width.
 * Each value comes from a binding by property name, so the row shows whatever item becomes its
 * binding context, and each call returns a new cell. Three flags each drive a pair of icon labels,
 * one bound directly and one through the inverted converter, so the two labels of a pair show
 * opposite states. Glyphs, colors and the converter are read from application resources, which
 * must already hold these keys.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace MelbeNor.Views
{
    public partial class RentalAccommodationsPage : ContentPage
    {
        private sealed partial class CampgroundItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // The resource dictionary indexer throws when a key is absent, and each cast below
                // fails if the stored value has a different type. So "InvertedBoolConverter",
                // "Heart", "PARed" and the other keys must be defined before this runs.
                var resources = Application.Current.Resources;
                var invertedBoolConverter = (IValueConverter)resources["InvertedBoolConverter"];

                var cell = new ViewCell();

                var rowGrid = new Grid
                {
                    Padding = new Thickness(10, 5, 0, 5)
                };
                // The fixed 100 matches the photo frame's WidthRequest. The star column gives the
                // details everything left after the photo and the row's 10-unit left padding.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Photo column
                var photoStack = new StackLayout
                {
                    Padding = new Thickness(5, 0, 5, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(photoStack, 0);

                // IsClippedToBounds together with CornerRadius trims the image to the rounded 100
                // by 80 box. Without the clip, an AspectFill image would draw square corners past
                // the frame.
                var photoFrame = new Frame
                {
                    HasShadow = false,
                    HeightRequest = 80,
                    WidthRequest = 100,
                    IsClippedToBounds = true,
                    CornerRadius = 5f,
                    Padding = new Thickness(0)
                };

                // AspectFill scales the picture to cover the whole frame and crops whatever
                // overflows, so wide and tall photos both fill the 100 by 80 box.
                var photo = new CachedImage
                {
                    Aspect = Aspect.AspectFill
                };
                // If the bound item has no "Photo" property, the binding leaves the source at its
                // default and the frame stays empty rather than throwing.
                photo.SetBinding(CachedImage.SourceProperty, new Binding("Photo"));

                photoFrame.Content = photo;
                photoStack.Children.Add(photoFrame);
                rowGrid.Children.Add(photoStack);

                // Details column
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

                var rentalsLabel = new Label
                {
                    FontSize = 14,
                    TextColor = Color.Black
                };
                rentalsLabel.SetBinding(Label.TextProperty, new Binding("Rentals"));
                detailsStack.Children.Add(rentalsLabel);

                // Only column 1 gets a child, so the Auto column 0 collapses to zero width. The
                // star column plus End alignment then pushes the icons to the right edge.
                var iconGrid = new Grid();
                iconGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                iconGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var iconStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                Grid.SetRow(iconStack, 0);
                Grid.SetColumn(iconStack, 1);

                var heartLabel = new Label
                {
                    Text = (string)resources["Heart"],
                    TextColor = Color.Black,
                    FontSize = 16,
                    FontFamily = "FinderIcons",
                    Padding = new Thickness(0, 0, 5, 0)
                };
                // For IsFavorite false, the converter makes this outline heart visible while the
                // filled heart below, bound directly, is hidden. When the flag is true the two
                // swap.
                heartLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFavorite", converter: invertedBoolConverter));
                iconStack.Children.Add(heartLabel);

                var heartFilledLabel = new Label
                {
                    Text = (string)resources["HeartFilled"],
                    TextColor = (Color)resources["PARed"],
                    FontSize = 16,
                    FontFamily = "FinderIcons",
                    Padding = new Thickness(0, 0, 5, 0)
                };
                heartFilledLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFavorite"));
                iconStack.Children.Add(heartFilledLabel);

                var checkboxLabel = new Label
                {
                    Text = (string)resources["Checkbox"],
                    TextColor = Color.Black,
                    FontSize = 16,
                    FontFamily = "FinderIcons",
                    Padding = new Thickness(0, 0, 5, 0)
                };
                // Same pairing for IsVisited: the black checkbox shows when the item is not
                // visited, and the green checked one shows when it is.
                checkboxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisited", converter: invertedBoolConverter));
                iconStack.Children.Add(checkboxLabel);

                var checkboxCheckedLabel = new Label
                {
                    Text = (string)resources["CheckboxChecked"],
                    TextColor = (Color)resources["PAGreen"],
                    FontSize = 16,
                    FontFamily = "FinderIcons",
                    Padding = new Thickness(0, 0, 5, 0)
                };
                checkboxCheckedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisited"));
                iconStack.Children.Add(checkboxCheckedLabel);

                // Both pencil labels use the same "Pencil" glyph and differ only in color: black
                // without notes and PAOrange with notes. Unlike the heart and checkbox pairs,
                // neither pencil label has right padding.
                var pencilLabel = new Label
                {
                    Text = (string)resources["Pencil"],
                    TextColor = Color.Black,
                    FontSize = 16,
                    FontFamily = "FinderIcons"
                };
                pencilLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNotes", converter: invertedBoolConverter));
                iconStack.Children.Add(pencilLabel);

                var pencilNotesLabel = new Label
                {
                    Text = (string)resources["Pencil"],
                    TextColor = (Color)resources["PAOrange"],
                    FontSize = 16,
                    FontFamily = "FinderIcons"
                };
                pencilNotesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNotes"));
                iconStack.Children.Add(pencilNotesLabel);

                iconGrid.Children.Add(iconStack);
                detailsStack.Children.Add(iconGrid);
                rowGrid.Children.Add(detailsStack);

                // The cell is returned typed as object; the caller receives this ViewCell with the
                // grid as its only view.
                cell.View = rowGrid;
                return cell;
            }
        }
    }
}
