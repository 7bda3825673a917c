using MelbeNor.Models;
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using MelbeNor.Controls;
using Xamarin.CommunityToolkit.Extensions;
using Button = Xamarin.Forms.Button;
using Label = Xamarin.Forms.Label;
using View = Xamarin.Forms.View;
using FFImageLoading.Forms;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RentalAccommodationsPage : ContentPage
    {
        public RentalAccommodationsPage()
        {
            InitializeComponent();
        }
    }
}
