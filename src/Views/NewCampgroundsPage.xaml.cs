using MelbeNor.Models;
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.StoreReview;
using Xamarin.CommunityToolkit.Converters;
using MelbeNor.Controls;
using FFImageLoading.Forms;
using FFImageLoading;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewCampgroundsPage : ContentPage
    {
        public NewCampgroundsPage()
        {
            InitializeComponent();
        }
    }
}
