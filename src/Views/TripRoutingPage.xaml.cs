/*
 * Page that builds its view model from a trip id (empty when none is given), opens the flyout menu
 * on back at the root of the navigation stack, and opens a campground page when a row in the list
 * is picked.
 */
using MelbeNor.Models;
using MelbeNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripRoutingPage : ContentPage
    {
        public TripRoutingPage(string tripId)
        {
			InitializeComponent ();
			this.BindingContext = new TripRoutingPageViewModel(Navigation, this, tripId);
        }
        public TripRoutingPage()
        {
            InitializeComponent();
            this.BindingContext = new TripRoutingPageViewModel(Navigation, this,"");
        }
        protected override bool OnBackButtonPressed()
        {
            // With only this page on the stack, back would leave the app, so the flyout menu is
            // shown instead and true marks the press handled.
            if(Navigation.NavigationStack.Count>1)
                return base.OnBackButtonPressed();
            else
            {
                var flyout = (FlyoutPage)Application.Current.MainPage;
                flyout.IsPresented = true;

                return true;
            }
        }

        private async void lvCampgrounds_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (this.lvCampgrounds.SelectedItem != null)
            {
                StateCampground campground = (StateCampground)e.SelectedItem;
                if (campground != null)
                {
                    await this.Navigation.PushAsync(new CampgroundPage(campground.IdNumber));
                    // Clearing the selection lets the same row be picked again; this raises
                    // ItemSelected once more, which the null check above ignores.
                    this.lvCampgrounds.SelectedItem = null;

                }
            }
        }
    }
}
