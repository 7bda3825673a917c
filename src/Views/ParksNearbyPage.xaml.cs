/*
 * Code-behind for a page that lists nearby campgrounds: it binds a view model given this page's
 * navigation, makes back at the stack root open the flyout menu, and opens a campground's detail
 * page when a row is picked.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParksNearbyPage: ContentPage
    {        
        public ParksNearbyPage()
        {
            InitializeComponent();
            BindingContext = new ParksNearbyPageViewModel(Navigation, this);
        }

        protected override bool OnBackButtonPressed()
        {
            // At the stack root, back opens the flyout menu and returns true to consume the press.
            if(Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
                return true;
            }
        }

        private async void lvCampgrounds_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lvCampgrounds.SelectedItem != null)
            {
                var campground = (StateCampground)e.SelectedItem;
                if (campground != null)
                {
                    await Navigation.PushAsync(new CampgroundPage(campground.IdNumber));
                    // Clearing the selection raises ItemSelected again with null, which the check
                    // above ignores, and lets the same row be tapped again.
                    lvCampgrounds.SelectedItem = null;
                }
            }
        }
    }
}
