/*
 * Presents a menu of further sections. Its view model takes no arguments, while four button
 * handlers each push a new page onto the current navigation stack, so back from those pages
 * returns here. The handlers are async void, as event handlers must be. Back on this page pops
 * when another page lies beneath it, and otherwise opens the flyout menu, which assumes the app
 * root is a FlyoutPage.
 */
using MelbeNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : ContentPage
    {
        public MorePage()
        {
            InitializeComponent();
            BindingContext = new MorePageViewModel();
        }

        protected override bool OnBackButtonPressed()
        {
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
                return true;
            }
        }

        private async void BtnAmenitySearch_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AmenitySearchPage());
        }

        private async void BtnNewCampgrounds_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewCampgroundsPage());
        }

        private async void BtnDiscountedTents_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DiscountedTentsPage());
        }

        private async void BtnRentalAccommodations_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RentalAccommodationsPage());
        }
    }
}
