/*
 * Builds, in code, the view for one featured-location card on the home page: an outer padded
 * StackLayout holding a rounded, shadowed frame 200 units tall. Inside the frame a RelativeLayout
 * stacks a cached image, a dark vertical gradient and a block of white title and description
 * labels, each sized to the layout's full width and height. Image, title, description and tap
 * parameter bind to the item's ImageSource, Title, Description and NavigatePage. The tap command
 * comes from the binding context of the element named cvFeaturedLocations, found through the
 * HomePage in parentValues, so parentValues must be set before LoadDataTemplate runs.
 */
using System.Linq;
using FFImageLoading.Forms;
using MelbeNor.Controls;
using Xamarin.Forms;

namespace MelbeNor.Views
{
    public partial class HomePage : ContentPage
    {
        private sealed partial class FeaturedLocationTemplate
        {
            /// <summary>
            /// Searched for a HomePage instance when the card is built; other entries are ignored.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var parentView = new StackLayout
                {
                    Padding = new Thickness(10, 0, 10, 0)
                };

                // Clipping with the corner radius trims the image to the rounded corners, and the
                // fixed height gives the relative children their size.
                var cardFrame = new CustomFrame
                {
                    HasShadow = true,
                    CornerRadius = 5f,
                    IsClippedToBounds = true,
                    HeightRequest = 200d,
                    Padding = new Thickness(0)
                };

                // With no HomePage here, or no element of that name, the binding source is null
                // and the command path resolves against the recognizer's own binding context
                // instead.
                HomePage page = parentValues.OfType<HomePage>().FirstOrDefault();
                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.FeaturedLocationTappedCommand", source: page?.FindByName("cvFeaturedLocations")));
                // No source is given, so this uses the item's context and passes the tapped item's
                // NavigatePage to the command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("NavigatePage"));
                cardFrame.GestureRecognizers.Add(tapGesture);

                var relativeLayout = new RelativeLayout();

                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill
                };
                image.SetBinding(CachedImage.SourceProperty, new Binding("ImageSource"));
                // Order of adding sets stacking: image at the bottom, gradient above it, text on
                // top.
                relativeLayout.Children.Add(image,
                    widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                    heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

                // Runs top to bottom: clear until 10% of the height, half-opaque black by the
                // middle, nearly opaque at the bottom, so white text stays readable.
                var gradientBrush = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1)
                };
                gradientBrush.GradientStops.Add(new GradientStop { Color = Color.Transparent, Offset = 0.1f });
                gradientBrush.GradientStops.Add(new GradientStop { Color = Color.FromRgba(0, 0, 0, 128), Offset = 0.5f });
                gradientBrush.GradientStops.Add(new GradientStop { Color = Color.FromRgba(0, 0, 0, 230), Offset = 1f });

                var overlayFrame = new CustomFrame
                {
                    HasShadow = false,
                    CornerRadius = 5f,
                    BackgroundColor = Color.Transparent,
                    Background = gradientBrush
                };
                relativeLayout.Children.Add(overlayFrame,
                    widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                    heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

                var textLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Padding = new Thickness(0, 0, 0, 10)
                };

                var titleLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    TextColor = Color.White,
                    FontSize = 16d,
                    FontAttributes = FontAttributes.Bold
                };
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                textLayout.Children.Add(titleLabel);

                var descriptionLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    TextColor = Color.White,
                    FontSize = 14d
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                textLayout.Children.Add(descriptionLabel);

                relativeLayout.Children.Add(textLayout,
                    widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                    heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

                // The outer layout's 10-unit left and right padding spaces neighbouring cards
                // apart.
                cardFrame.Content = relativeLayout;
                parentView.Children.Add(cardFrame);
                return parentView;
            }
        }
    }
}
