using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AmenitySearchPage : ContentPage
    {
        #region Constructors
        public AmenitySearchPage()
        {
            InitializeComponent();
            BindingContext = new AmenitySearchPageViewModel(Navigation, this);
        }
        #endregion

        protected override bool OnBackButtonPressed()
        {
            // This screen can be opened by deep linking, so the stack may hold a single page;
            // in that case the flyout menu is shown instead of popping to an empty screen.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            ((FlyoutPage)Application.Current.MainPage).IsPresented = true;

            // Returning true marks the back press as handled, so the platform keeps the app open
            // and the page stays while the flyout menu appears.
            return true;
        }
    }
}
