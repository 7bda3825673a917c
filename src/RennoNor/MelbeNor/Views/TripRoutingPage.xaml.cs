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
                label.SetBinding(Label.TextProperty, ".");
                return new ViewCell { View = label };
            });
        }
    }
}
