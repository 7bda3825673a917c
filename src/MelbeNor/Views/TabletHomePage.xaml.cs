using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.StoreReview;
using System.Net.Http;
using Newtonsoft.Json;

namespace MelbeNor.Views

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabletHomePage : ContentPage
    {
    }
}
