/*
 * Builds, in code, the view for one new-campground item: a rounded, shadowed card 300 units tall
 * with 10 units of side padding. Inside the card, a RelativeLayout stacks three full-size layers:
 * the bound photo, a dark vertical gradient, and a bottom-aligned row with the name, the location
 * and a price badge. Tapping the card runs a command taken from the page's "cvNewCampgrounds"
 * element and passes the item's IdNumber.
 */
using MelbeNor.Models;
using MelbeNor.Views;
using MelbeNor.Helpers;
using MelbeNor.Controls;
using FFImageLoading.Forms;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using MelbeNor.ViewModels;

namespace MelbeNor.Views
{
	public partial class TabletHomePage : ContentPage
	{
		private sealed partial class NewCampgroundTemplate
{
/// <summary>
/// Objects handed in by the caller; LoadDataTemplate reads it to find the owning TabletHomePage, so
/// it must be set before the template is loaded.
/// </summary>
internal object[] parentValues;

internal object LoadDataTemplate() {
				var mainStack = new StackLayout () { Padding = new Thickness (10, 0, 10, 0) };

				var cvItem = new CustomFrame () {
					HasShadow = true,
					CornerRadius = 5,
					IsClippedToBounds = true,
					HeightRequest = 300,
					Padding = 0
				};

				// If no TabletHomePage is in parentValues, page is null and the command binding
				// below gets no explicit source.
				var page = parentValues.OfType<TabletHomePage> ().FirstOrDefault ();
				var tapGestureRecognizer = new TapGestureRecognizer ();
				// The path starts at the named element's BindingContext, so the command comes from
				// the page-level view model, not from the item.
				tapGestureRecognizer.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.NewCampgroundTappedCommand", source: page?.FindByName<object> ("cvNewCampgrounds")));
				// This binding has no source, so IdNumber is read from the card's own item
				// context.
				tapGestureRecognizer.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("IdNumber"));
				cvItem.GestureRecognizers.Add (tapGestureRecognizer);

				#region Image
				var relativeLayout = new RelativeLayout ();
				var imgCampground = new CachedImage {
					Aspect = Aspect.AspectFill };
				imgCampground.SetBinding (CachedImage.SourceProperty, new Binding ("Photo"));
				// The width and height constraints make each layer fill the card, so the layers
				// overlap exactly.
				imgCampground.SetValue (RelativeLayout.WidthConstraintProperty, Constraint.RelativeToParent (parent => parent.Width));
				imgCampground.SetValue (RelativeLayout.HeightConstraintProperty, Constraint.RelativeToParent (parent => parent.Height));
				relativeLayout.Children.Add (imgCampground);
				#endregion

				var imgLabelFrame = new CustomFrame () { HasShadow = false,
					CornerRadius = 5 };
                imgLabelFrame.SetValue(RelativeLayout.WidthConstraintProperty, Constraint.RelativeToParent(parent => parent.Width));
				imgLabelFrame.SetValue (RelativeLayout.HeightConstraintProperty, Constraint.RelativeToParent (parent => parent.Height));
				imgLabelFrame.BackgroundColor = Color.Transparent;

				// The points run from top (0,0) to bottom (0,1), so the shade darkens downward
				// behind the text.
				var gradientBrush = new LinearGradientBrush () {
					StartPoint = new Point (0, 0),
					EndPoint = new Point (0, 1)
				};
				// The top tenth stays clear, the middle is about half-opaque black and the bottom
				// is nearly opaque.
				gradientBrush.GradientStops.Add (new GradientStop () {
					Color = Color.Transparent,
					Offset = 0.1f
				});
				gradientBrush.GradientStops.Add (new GradientStop () {
					Color = new Color (0, 0, 0, 0.5019607843137255),
					Offset = 0.5f
				});
				gradientBrush.GradientStops.Add (new GradientStop () {
					Color = new Color (0, 0, 0, 0.9019607843137255),
					Offset = 1f
				});

				imgLabelFrame.Background = gradientBrush;
				// Children are added in drawing order: photo, then gradient, then text, so the
				// text sits on top.
				relativeLayout.Children.Add (imgLabelFrame);

				var imglabelStack = new StackLayout ();
				imglabelStack.SetValue (RelativeLayout.HeightConstraintProperty, Constraint.RelativeToParent (parent => parent.Height));
				imglabelStack.SetValue (RelativeLayout.WidthConstraintProperty, Constraint.RelativeToParent (parent => parent.Width));

				// The star column takes the leftover width for the name and location; the auto
				// column sizes to the price badge.
				var name = new ColumnDefinition() { Width = GridLength.Star };
                var priceFrame = new ColumnDefinition() {
					Width = GridLength.Auto
				};
				var titleGrid = new Grid () {
					VerticalOptions = LayoutOptions.EndAndExpand,
					Padding = new Thickness (0, 0, 0, 10),
					ColumnDefinitions = new ColumnDefinitionCollection () {
						name, 
                        priceFrame
					}
				};

				var campgroundStack = new StackLayout () {
					Margin = new Thickness (10, 0, 0, 0)
				};
				Grid.SetRow (campgroundStack, 0);
				Grid.SetColumn (campgroundStack, 0);

				var lblCampground = new Label () {
					TextColor = Color.White,
					FontSize = 16,
					FontAttributes = FontAttributes.Bold
				};
				lblCampground.SetBinding (Label.TextProperty, new Binding ("Campground"));
				campgroundStack.Children.Add (lblCampground);

				var lblLocation = new Label () {
					TextColor = Color.White,
					FontSize = 14
				};
				lblLocation.SetBinding (Label.TextProperty, new Binding ("Location"));
				campgroundStack.Children.Add (lblLocation);

				titleGrid.Children.Add (campgroundStack);

				var priceStack = new Frame () {
					CornerRadius = 5,
					BackgroundColor = (Color)Application.Current.Resources["PARed"],
					Padding = 5,
					Margin = new Thickness (0, 0, 10, 0),
					VerticalOptions = LayoutOptions.End
				};
				Grid.SetRow (priceStack, 0);
				Grid.SetColumn (priceStack, 1);

				var txtrate = new Label {
					TextColor = Color.White,
					FontSize = 14,
					FontAttributes = FontAttributes.Bold
				};
				txtrate.SetBinding (Label.TextProperty, new Binding ("PARates"));
				priceStack.Content = txtrate;
				titleGrid.Children.Add (priceStack);

				imglabelStack.Children.Add (titleGrid);
				relativeLayout.Children.Add (imglabelStack);

				cvItem.Content = relativeLayout;

				mainStack.Children.Add (cvItem);
				// The padded outer stack, not the card, is the template's root.
				return mainStack;
}
}
	}
}
