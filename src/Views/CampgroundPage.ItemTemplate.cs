/*
 * Builds the row template for the campground list: a horizontal row with a 40x40 image bound to
 * ImageFileName beside a label bound to Name.
 */
using Xamarin.Forms;

namespace MelbeNor.Views
{
    public partial class CampgroundPage : ContentPage
    {
        private static DataTemplate CreateItemTemplate()
        {
            // The factory runs for each created row, so rows never share view instances.
            return new DataTemplate(() =>
            {
                var image = new Image
                {
                    HeightRequest = 40d,
                    WidthRequest = 40d
                };
                // Binding paths are plain strings, so renaming the item property is not caught at
                // compile time.
                image.SetBinding(Image.SourceProperty, "ImageFileName");

                var label = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 14d,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, "Name");

                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5d),
                    Children = { image, label }
                };
            });
        }
    }
}
