using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabletHomePage : ContentPage
    {
        public TabletHomePage()
        {
            InitializeComponent();
        }
    }
}
