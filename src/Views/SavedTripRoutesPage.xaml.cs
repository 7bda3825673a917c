/*
 * Lists saved trip routes through a view model given this page and its navigation; a back press at
 * the stack root opens the flyout menu, and a tapped route replaces the main page.
 */
using MelbeNor.Models;
using MelbeNor.ViewModels;
using Xamarin.CommunityToolkit.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.CommunityToolkit.UI.Views;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedTripRoutesPage : ContentPage
    {
        public SavedTripRoutesPage()
        {
            InitializeComponent();
            this.BindingContext = new SavedTripRoutesPageViewModel(Navigation, this);
        }

        protected override bool OnBackButtonPressed()
        {
            // At the stack root, returning true marks the back press as handled, so only the menu
            // opens.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                //This draws the side Menu out agian
                ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
                return true;
            }
        }

        private void lvSavedTripRoutes_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lvSavedTripRoutes.SelectedItem != null)
            {
                TripRoute tripRoute = (TripRoute)e.SelectedItem;
                if (tripRoute != null)
                {
                    // Replaces the app's main page instead of pushing onto the navigation stack.
                    Application.Current.MainPage = new MainPage(new TripRoutingPage(tripRoute.TripId));
                    // Clearing the selection lets the same route be tapped again; the null
                    // selection event this raises is skipped by the check above.
                    lvSavedTripRoutes.SelectedItem = null;
                }
            }
        }
    }
}
