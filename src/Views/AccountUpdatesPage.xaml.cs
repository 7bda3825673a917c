/*
 * Builds a page whose view model receives its navigation, the page and an id, and makes the back
 * button open the flyout menu when nothing is left to pop.
 */
using MelbeNor.ViewModels;
using Xamarin.Forms;

namespace MelbeNor.Views
{
    public partial class AccountUpdatesPage : ContentPage
    {
        public AccountUpdatesPage(int idNumber)
        {
            InitializeComponent();

            BindingContext = new AccountUpdatesPageViewModel(Navigation, this, idNumber);
        }

        protected override bool OnBackButtonPressed()
        {
            // More than one entry means a page sits below this one to go back to.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                (App.Current.MainPage as FlyoutPage).IsPresented = true;
                // True marks the press as handled.
                return true;
            }
        }
    }
}
