/*
 * Sets up the home page by giving it a view model and assigning item templates to two collection
 * views in code. HomePageViewModel receives the page's Navigation and the page itself. The
 * featured list takes its template from FeaturedLocationTemplate. The new-campgrounds list builds
 * each item as a fixed-height card: a photo, a fade overlay and a bottom row showing name,
 * location and rates. Taps on a card go to a command on the page's view model, with the item's
 * IdNumber as the parameter.
 */
using MelbeNor.Controls;
using MelbeNor.ViewModels;
using Xamarin.Forms;

namespace MelbeNor.Views
{
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
            // The binding context is set before either template is assigned, so the card's command
            // binding through cvNewCampgrounds finds the view model once items render.
            BindingContext = new HomePageViewModel(Navigation, this);
            // The template factory is FeaturedLocationTemplate's LoadDataTemplate method, and that
            // instance receives the page through parentValues.
            cvFeaturedLocations.ItemTemplate = new DataTemplate(new FeaturedLocationTemplate { parentValues = new object[] { this } }.LoadDataTemplate);

            // The factory runs for each card the collection view creates, so every item gets its
            // own controls and tap recognizer.
            var newCampgroundDataTemplate = new DataTemplate(() =>
            {
                // Padding of 10 on the left and right only keeps neighbouring cards apart
                // horizontally.
                var campgroundLayout = new StackLayout
                {
                    Padding = new Thickness(10, 0, 10, 0),
                };

                var campgroundFrame = new CustomFrame
                {
                    HasShadow = true,
                    CornerRadius = 5,
                    IsClippedToBounds = true,
                    HeightRequest = 200,
                    Padding = new Thickness(0),
                };
                var campgroundTapGesture = new TapGestureRecognizer();
                // An item's binding context is the campground item itself, so the command is
                // resolved against cvNewCampgrounds' BindingContext, which is the page view model.
                campgroundTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NewCampgroundTappedCommand", source: cvNewCampgrounds));
                // With no source given, this binding resolves against the item, passing its
                // IdNumber to the command.
                campgroundTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "IdNumber");
                campgroundFrame.GestureRecognizers.Add(campgroundTapGesture);

                // Children of the RelativeLayout share the same bounds and stack in the order they
                // are added. The photo goes first, then the fade, then the text, so the text draws
                // on top.
                var campgroundRelativeLayout = new RelativeLayout();

                var campgroundImage = new FFImageLoading.Forms.CachedImage()
                {
                    Aspect = Aspect.AspectFill
                };
                campgroundImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Photo");
                // The width and height constraints make the image fill the whole card. AspectFill
                // crops the image rather than leaving empty bands.
                RelativeLayout.SetWidthConstraint(campgroundImage, Constraint.RelativeToParent(parent => parent.Width));
                RelativeLayout.SetHeightConstraint(campgroundImage, Constraint.RelativeToParent(parent => parent.Height));
                campgroundRelativeLayout.Children.Add(campgroundImage);

                var fadeRectangle = new CustomFrame
                {
                    HasShadow = false,
                    CornerRadius = 5,
                };
                RelativeLayout.SetWidthConstraint(fadeRectangle, Constraint.RelativeToParent(parent => parent.Width));
                RelativeLayout.SetHeightConstraint(fadeRectangle, Constraint.RelativeToParent(parent => parent.Height));
                fadeRectangle.BackgroundColor = Color.Transparent;
                

                // The brush runs from top (0,0) to bottom (0,1). It stays transparent over the
                // upper tenth and grows darker toward the bottom so the white text stays readable.
                LinearGradientBrush b = new LinearGradientBrush();
                b.StartPoint = new Point(0, 0);
                b.EndPoint = new Point(0, 1);
                GradientStop stop1 = new GradientStop();
                stop1.Color = Color.Transparent;
                stop1.Offset = 0.1F;
                b.GradientStops.Add(stop1);
                GradientStop stop2 = new GradientStop();
                stop2.Color = new Color(0, 0, 0, 0.501960813999176);
                stop2.Offset = 0.5F;
                b.GradientStops.Add(stop2);
                GradientStop stop3 = new GradientStop();
                stop3.Color = new Color(0, 0, 0, 0.9019607901573181);
                stop3.Offset = 1F;
                b.GradientStops.Add(stop3);
                fadeRectangle.Background = b;
                campgroundRelativeLayout.Children.Add(fadeRectangle);

                var summaryLayout = new StackLayout();

                // The summary layer also spans the full card, so its contents can be pushed to the
                // bottom edge.
                RelativeLayout.SetHeightConstraint(summaryLayout, Constraint.RelativeToParent(parent => parent.Height));
                RelativeLayout.SetWidthConstraint(summaryLayout, Constraint.RelativeToParent(parent => parent.Width));

                // EndAndExpand places the details grid at the bottom of the summary stack. The
                // bottom padding lifts the text off the edge.
                var campgroundDetails = new Grid()
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Padding = new Thickness(0, 0, 0, 10),
                };

                // The star column takes whatever width the auto-sized rates badge leaves, so long
                // names shrink that column instead of pushing the badge off the card.
                campgroundDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                campgroundDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var campgroundNameLabel = new Label()
                {
                    TextColor = Color.White,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                };
                campgroundNameLabel.SetBinding(Label.TextProperty, "Campground");

                var locationLabel = new Label()
                {
                    TextColor = Color.White,
                    FontSize = 14,
                };
                locationLabel.SetBinding(Label.TextProperty, "Location");

                var locationLayout = new StackLayout()
                {
                    Children =
                    {
                        campgroundNameLabel,
                        locationLabel,
                    },
                    Margin = new Thickness(10, 0, 0, 0),
                };

                locationLayout.SetValue(Grid.RowProperty, 0);
                locationLayout.SetValue(Grid.ColumnProperty, 0);
                campgroundDetails.Children.Add(locationLayout);

                var ratesLabel = new Label()
                {
                    TextColor = Color.White,
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold
                };
                ratesLabel.SetBinding(Label.TextProperty, "PARates");

                var ratesFrame = new Frame()
                {
                    CornerRadius = 5,
                    BackgroundColor = (Color)Application.Current.Resources["PARed"],
                    Padding = new Thickness(5),
                    Content = ratesLabel,
                    Margin = new Thickness(0, 0, 10, 0),
                    VerticalOptions = LayoutOptions.End,
                };

                ratesFrame.SetValue(Grid.RowProperty, 0);
                ratesFrame.SetValue(Grid.ColumnProperty, 1);
                campgroundDetails.Children.Add(ratesFrame);

                summaryLayout.Children.Add(campgroundDetails);
                campgroundRelativeLayout.Children.Add(summaryLayout);

                campgroundFrame.Content = campgroundRelativeLayout;

                campgroundLayout.Children.Add(campgroundFrame);

                return campgroundLayout;
            });

            // This template is assigned after the view model exists and applies to every item in
            // cvNewCampgrounds.
            cvNewCampgrounds.ItemTemplate = newCampgroundDataTemplate;
        }
    }
}
