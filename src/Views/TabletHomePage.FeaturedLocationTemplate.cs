/*
 * Builds the item template for the featured-locations list in code rather than XAML. Each item
 * becomes a 300-unit-high rounded card that stacks the item's image, a darkening gradient and its
 * title and description. Tapping a card runs a command taken from the list's own binding context
 * and passes the item's NavigatePage value as the parameter. The template's factory runs once per
 * created item view, so every card gets its own controls and tap recognizer.
 */
using FFImageLoading.Forms;
using MelbeNor.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    public partial class TabletHomePage : ContentPage
    {
        private DataTemplate CreateFeaturedLocationTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The source is set to cvFeaturedLocations because inside the template the binding
                // context is the single item, and the command lives on the list's context instead.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.FeaturedLocationTappedCommand", source: cvFeaturedLocations));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "NavigatePage");

                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill
                };
                image.SetBinding(CachedImage.SourceProperty, "ImageSource");

                // StartPoint (0,0) to EndPoint (0,1) runs the gradient from top to bottom.
                var gradient = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1)
                };
                // The top 10% stays clear, then the overlay darkens to alpha 128 of 255 (about
                // half) at the middle and 230 at the bottom, so the white text laid over it stays
                // readable.
                gradient.GradientStops.Add(new GradientStop { Color = Color.Transparent, Offset = 0.1f });
                gradient.GradientStops.Add(new GradientStop { Color = Color.FromRgba(0, 0, 0, 128), Offset = 0.5f });
                gradient.GradientStops.Add(new GradientStop { Color = Color.FromRgba(0, 0, 0, 230), Offset = 1f });

                var overlay = new CustomFrame
                {
                    HasShadow = false,
                    CornerRadius = 5,
                    BackgroundColor = Color.Transparent,
                    Background = gradient
                };

                var titleLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    TextColor = Color.White,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold
                };
                titleLabel.SetBinding(Label.TextProperty, "Title");

                var descriptionLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    TextColor = Color.White,
                    FontSize = 14
                };
                descriptionLabel.SetBinding(Label.TextProperty, "Description");

                var textStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Padding = new Thickness(0, 0, 0, 10)
                };
                textStack.Children.Add(titleLabel);
                textStack.Children.Add(descriptionLabel);

                // Children are added in drawing order, image first and text last, and each
                // constraint sizes the child to the parent's full width and height so the layers
                // coincide.
                var relativeLayout = new RelativeLayout();
                relativeLayout.Children.Add(image,
                    widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                    heightConstraint: Constraint.RelativeToParent(parent => parent.Height));
                relativeLayout.Children.Add(overlay,
                    widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                    heightConstraint: Constraint.RelativeToParent(parent => parent.Height));
                relativeLayout.Children.Add(textStack,
                    widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                    heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

                // Clipping plus zero padding makes the layered content fill the card and follow
                // its 5-unit rounded corners.
                var card = new CustomFrame
                {
                    HasShadow = true,
                    CornerRadius = 5,
                    IsClippedToBounds = true,
                    HeightRequest = 300,
                    Padding = new Thickness(0),
                    Content = relativeLayout
                };
                card.GestureRecognizers.Add(tapGesture);

                // The 10-unit left and right padding keeps neighbouring cards apart.
                var container = new StackLayout
                {
                    Padding = new Thickness(10, 0, 10, 0)
                };
                container.Children.Add(card);

                return container;
            });
        }
    }
}
