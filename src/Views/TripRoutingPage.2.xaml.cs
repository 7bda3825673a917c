using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using MelbeNor.Models;
using MelbeNor.ViewModels;
using MelbeNor.Controls;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Effects;
using FFImageLoading.Forms;
using FFImageLoading;
using Xamarin.Essentials;
using MelbeNor.Services;
using MelbeNor.Converters;
using MelbeNor.Helpers;
using Plugin.FirebasePushNotification;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripRoutingPage : ContentPage
    {
        public TripRoutingPage()
        {
            InitializeComponent();
        }
    }
}
