/*
 * Shows search results, binding a view model built from the navigation service and search text.
 * When this page is the root of its stack, the back button opens the flyout menu instead. Picking
 * a campground pushes its detail page and then clears the selection.
 */
using System;
using MelbeNor.Models;
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SearchPage : ContentPage
    {
        public SearchPage(string searchText)
        {
            this.InitializeComponent();

            BindingContext = new SearchPageViewModel(Navigation, searchText);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so at the root the app stays open and the
            // menu shows.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            ((FlyoutPage)Xamarin.Forms.Application.Current.MainPage).IsPresented = true;
            return true;
        }

        private async void lvCampgrounds_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lvCampgrounds.SelectedItem != null)
            {
                var item = (StateCampground)e.SelectedItem;

                if (item != null)
                {
                    await Navigation.PushAsync(new CampgroundPage(item.IdNumber));
                    // Clearing lets the same campground be picked again; the resulting
                    // null-selection event is ignored by the check above.
                    lvCampgrounds.SelectedItem = null;
                }
            }
        }
    }
}
