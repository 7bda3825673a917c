/*
 * Sets up the tablet home page: it loads the XAML, binds a home view model built from the page's
 * navigation and the page itself, then gives three collection views their item templates.
 */
using FFImageLoading.Forms;
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabletHomePage : ContentPage
    {
        public TabletHomePage()
        {
            // Must run first, because it creates the named collection views that the following
            // lines assign templates to.
            InitializeComponent();
            BindingContext = new HomePageViewModel(Navigation, this);
            cvHomeCards.ItemTemplate = new DataTemplate(LoadHomeCardTemplate);
            cvFeaturedLocations.ItemTemplate = CreateFeaturedLocationTemplate();
            // The template object gets this page through parentValues, and its LoadDataTemplate
            // method builds each item's view.
            cvNewCampgrounds.ItemTemplate = new DataTemplate(new NewCampgroundTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
        }
    }
}
