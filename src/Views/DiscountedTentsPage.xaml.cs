/*
 * Code-behind for a discounted-tents page: it binds a view model, opens a campground page for a
 * tapped item and handles the back button.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelbeNor.Models;
using MelbeNor.ViewModels;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscountedTentsPage : ContentPage
    {
        public DiscountedTentsPage()
        {
            InitializeComponent();
            BindingContext = new DiscountedTentsPageViewModel(Navigation, this);
        }

        protected override bool OnBackButtonPressed()
        {
            // With only this page on the stack, the flyout menu is shown instead, and returning
            // true marks the press as handled.
            if (Navigation.NavigationStack.Count > 1)
                return base.OnBackButtonPressed();
            ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
            return true;
        }

        async void lvCampgrounds_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lvCampgrounds.SelectedItem != null)
            {
                var model = (DiscountedTent)e.SelectedItem;
                if (model != null)
                {
                    await Navigation.PushAsync(new CampgroundPage(model.IdNumber));
                    // Clearing the selection lets the same item be tapped again; the change event
                    // this raises finds SelectedItem null and does nothing.
                    lvCampgrounds.SelectedItem = null;
                }
            }
        }
    }
}
