/*
 * Builds in code the visual for one home card: a padded, shadowed frame holding a full-size image,
 * a darkening gradient and a title and description pinned to the bottom. The image and labels bind
 * to the card item's own ImageSource, Title and Description, while the tap command is looked up on
 * the binding context of cvHomeCards and receives the item's NavigatePage as its parameter. The
 * finished tree is returned as an object.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;
using MelbeNor.Controls;

namespace MelbeNor.Views
{
    public partial class TabletHomePage : ContentPage
    {
        // ===== Home card item template =====
        private object LoadHomeCardTemplate()
        {
            // The fixed 300 height sets the card size, and IsClippedToBounds keeps the image
            // inside the rounded corners.
            var frame = new CustomFrame
            {
                HasShadow = true,
                CornerRadius = 5,
                IsClippedToBounds = true,
                HeightRequest = 300,
                Padding = 0
            };

            var tap = new TapGestureRecognizer();
            // The path is resolved against cvHomeCards because the card's own binding context is
            // the item, so without this source the command would be looked up on the card data
            // instead.
            tap.SetBinding(
                TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.HomeCardTappedCommand",
                    source: cvHomeCards));

            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                           new Binding("NavigatePage"));

            frame.GestureRecognizers.Add(tap);

            var relativeLayout = new RelativeLayout();

            var image = new CachedImage
            {
                Aspect = Aspect.AspectFill
            };
            image.SetBinding(CachedImage.SourceProperty,
                new Binding("ImageSource"));

            // Sizing the image, overlay and text panel all to the parent stacks them over the
            // whole card, and each child added later draws over the ones before it.
            image.SetValue(RelativeLayout.WidthConstraintProperty,
                Constraint.RelativeToParent(parent => parent.Width));

            image.SetValue(RelativeLayout.HeightConstraintProperty,
                Constraint.RelativeToParent(parent => parent.Height));

            relativeLayout.Children.Add(image);

            var overlay = new CustomFrame
            {
                HasShadow = false,
                CornerRadius = 5
            };

            overlay.SetValue(RelativeLayout.WidthConstraintProperty,
                Constraint.RelativeToParent(parent => parent.Width));

            overlay.SetValue(RelativeLayout.HeightConstraintProperty,
                Constraint.RelativeToParent(parent => parent.Height));

            overlay.BackgroundColor = Color.Transparent;

            // From (0,0) to (0,1) the gradient runs top to bottom. It stays clear down to 10% of
            // the height, is black at alpha 128 of 255 at the middle and reaches alpha 230 at the
            // bottom, so the white text stays readable.
            var gradient = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1)
            };

            gradient.GradientStops.Add(new GradientStop
            {
                Color = Color.Transparent,
                Offset = 0.1f
            });

            gradient.GradientStops.Add(new GradientStop
            {
                Color = Color.FromRgba(0, 0, 0, 128),
                Offset = 0.5f
            });

            gradient.GradientStops.Add(new GradientStop
            {
                Color = Color.FromRgba(0, 0, 0, 230),
                Offset = 1f
            });

            overlay.Background = gradient;

            relativeLayout.Children.Add(overlay);

            var textPanel = new StackLayout();

            textPanel.SetValue(RelativeLayout.WidthConstraintProperty,
                Constraint.RelativeToParent(parent => parent.Width));

            textPanel.SetValue(RelativeLayout.HeightConstraintProperty,
                Constraint.RelativeToParent(parent => parent.Height));

            // EndAndExpand pushes the labels to the bottom of the full-height panel, and the
            // bottom padding of 10 keeps them off the edge.
            var textStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, 0, 0, 10)
            };
            var title = new Label
            {
                TextColor = Color.White,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };
            title.SetBinding(Label.TextProperty, new Binding("Title"));
            textStack.Children.Add(title);

            var description = new Label
            {
                TextColor = Color.White,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center
            };
            description.SetBinding(Label.TextProperty, new Binding("Description"));
            textStack.Children.Add(description);

            textPanel.Children.Add(textStack);
            relativeLayout.Children.Add(textPanel);

            frame.Content = relativeLayout;

            // The 10-unit side padding sets the gap between neighbouring cards.
            return new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 0),
                Children = { frame }
            };
        }
    }
}
