/*
 * Shows one state's campgrounds, with the state name as the page title and the page's navigation
 * and state id handed to a view model; a back press on the root page opens the flyout menu, and
 * selecting a row opens that campground's page.
 */
using MelbeNor.Controls;
using MelbeNor.Models;
using MelbeNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatePage : ContentPage
    {
        ListView lvCampgrounds;
        CustomPicker ddlCities, ddlSort;
        Button btnApply, btnCancel;

        public StatePage(int stateId, string stateName)
        {
            InitializeComponent();

            Title = stateName;
            BindingContext = new StatePageViewModel(Navigation, this, stateId);
        }

        protected override bool OnBackButtonPressed()
        {
            // Only pages pushed above this one are popped by the normal back behaviour.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }

            ((FlyoutPage)App.Current.MainPage).IsPresented = true;

            // Returning true marks the press handled, so the app stays open while the menu shows.
            return true;
        }

        private async void lvCampgrounds_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with null, and this check
            // ignores that pass.
            if (lvCampgrounds.SelectedItem != null)
            {
                var campground = (StateCampground)e.SelectedItem;
                if (campground != null)
                {
                    await Navigation.PushAsync(new CampgroundPage(campground.IdNumber));
                    // Clearing the selection lets the same row be tapped again.
                    lvCampgrounds.SelectedItem = null;
                }
            }
        }
    }
}
