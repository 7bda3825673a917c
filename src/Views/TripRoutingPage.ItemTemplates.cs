/*
 * Builds in code the list-row templates for TripRoutingPage: one for the text of route steps and
 * one for campgrounds along the route. A route step row shows the item itself as HTML text.
 * CampgroundItemTemplate reads InvertedBoolConverter from the owning page's resources, and colors
 * and icon glyphs from application resources. It stacks the bound campground name, location and
 * struck-through regular rates above a row holding rates, a badge and status icons. Favorite and
 * visited icons come in pairs bound to the same flag, one through the converter and one directly,
 * so each pair switches glyph as the flag changes.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.ViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    public partial class TripRoutingPage : ContentPage
    {
        private DataTemplate CreateRouteStepTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontSize = 16,
                    Padding = new Thickness(10),
                    TextType = TextType.Html,
                    TextColor = Color.Black
                };
                // Path "." binds the row item itself, not a property of it; TextType.Html makes
                // the label render that text as HTML markup.
                label.SetBinding(Label.TextProperty, ".");
                return new ViewCell { View = label };
            });
        }

        // Row template of the campgrounds along the route.
        private sealed class CampgroundItemTemplate
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, because that method reads root.Resources
            /// for the converter.
            /// </summary>
            internal TripRoutingPage root;

            internal object LoadDataTemplate()
            {
                // Looked up once per template load and shared by the three converter-bound icons
                // in each row.
                var converter = (IValueConverter)root.Resources["InvertedBoolConverter"];
                var resources = Application.Current.Resources;

                var detailStack = new StackLayout { Padding = new Thickness(10, 5, 10, 5) };
                detailStack.Children.Add(BoundLabel("Campground", 16, Color.Black, FontAttributes.Bold));
                detailStack.Children.Add(BoundLabel("Location", 14, Color.Black, FontAttributes.None));
                // Regular rates are shown struck through, beside the bold rates in the row below.
                var regRates = BoundLabel("RegRates", 14, Color.Black, FontAttributes.None);
                regRates.TextDecorations = TextDecorations.Strikethrough;
                detailStack.Children.Add(regRates);

                var ratesStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                ratesStack.Children.Add(BoundLabel("PARates", 14, (Color)resources["PABlue"], FontAttributes.Bold));
                ratesStack.Children.Add(BoundLabel("ListBadgeText", 14, (Color)resources["PARed"], FontAttributes.Bold));
                // The Heart icon binds IsFavorite through the converter and HeartFilled binds it
                // directly; the Checkbox pair works the same way for IsVisited.
                ratesStack.Children.Add(Icon("Heart", Color.Black, "IsFavorite", converter));
                ratesStack.Children.Add(Icon("HeartFilled", (Color)resources["PARed"], "IsFavorite", null));
                ratesStack.Children.Add(Icon("Checkbox", Color.Black, "IsVisited", converter));
                ratesStack.Children.Add(Icon("CheckboxChecked", (Color)resources["PAGreen"], "IsVisited", null));
                // Only the Pencil icon has no counterpart: it shows when HasNotes is true and
                // nothing replaces it when false.
                ratesStack.Children.Add(Icon("Pencil", (Color)resources["PAOrange"], "HasNotes", null));
                detailStack.Children.Add(ratesStack);

                return new ViewCell { View = detailStack };
            }

            private static Label BoundLabel(string path, double fontSize, Color textColor, FontAttributes attributes)
            {
                var label = new Label { FontSize = fontSize, TextColor = textColor, FontAttributes = attributes };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            /// <summary>
            /// The glyph text is read from application resources by key when the row is built, not
            /// bound, and is drawn in the FinderIcons font. A null converter binds visiblePath to
            /// IsVisible directly.
            /// </summary>
            private static Label Icon(string glyphKey, Color textColor, string visiblePath, IValueConverter converter)
            {
                var icon = new Label { Text = (string)Application.Current.Resources[glyphKey], TextColor = textColor, FontSize = 16, FontFamily = "FinderIcons" };
                icon.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath, converter: converter));
                return icon;
            }
        }
    }
}
