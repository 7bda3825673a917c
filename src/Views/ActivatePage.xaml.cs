/*
 * Code-behind for an activation page that is given a magstrip id, binds to an
 * ActivatePageViewModel and moves keyboard focus through its entries in order. Completing any
 * entry hides the error label and focuses the next one. The last entry drops focus instead.
 */
using MelbeNor.Helpers;
using MelbeNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivatePage : ContentPage
    {
        public ActivatePage(string magstripId)
        {
            InitializeComponent();
            // The view model gets this page's Navigation and the page itself, so it can push pages
            // and reach the UI.
            this.BindingContext = new ActivatePageViewModel(Navigation, this, magstripId);
        }

        protected override bool OnBackButtonPressed()
        {
            // With two or more pages stacked, the default back action pops one; a single page
            // opens the flyout menu instead.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }

            ((FlyoutPage)Application.Current.MainPage).IsPresented = true;

            // Returning true marks the press handled, so the platform default is skipped.
            return true;
        }

        private async void TxtMagstripId_Completed(object sender, EventArgs e)
        {
            lblError.IsVisible = false;

            txtEmailAddress.Focus();
        }

        private async void TxtEmailAddress_Completed(object sender, EventArgs e)
        {
            lblError.IsVisible = false;

            txtPassword.Focus();
        }

        private async void TxtPassword_Completed(object sender, EventArgs e)
        {
            lblError.IsVisible = false;

            txtConfirmPassword.Focus();
        }

        private async void TxtConfirmPassword_Completed(object sender, EventArgs e)
        {
            lblError.IsVisible = false;

            txtConfirmPassword.Unfocus();
        }
    }
}
