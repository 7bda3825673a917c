/*
 * Lists countries through CountriesPageViewModel, which gets this page's Navigation and the page
 * itself. Picking a country pushes a StatesPage built from that country's Id. Pressing back at the
 * root of the navigation stack opens the flyout menu instead of leaving.
 */
using MelbeNor.Models;
using MelbeNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountriesPage : ContentPage
    {
        public CountriesPage()
        {
            InitializeComponent();
            BindingContext = new CountriesPageViewModel(Navigation, this);
        }

        protected override bool OnBackButtonPressed()
        {
            // More than one page on the stack means an earlier page lies below, so the default
            // back action pops to it.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            } else
            {
                var mainPage = Xamarin.Forms.Application.Current.MainPage as FlyoutPage;
                mainPage.IsPresented = true;
                // Returning true marks back as handled, so the app stays open with the menu shown.
                return true;
            }
        }

        private async void lvCountries_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if(lvCountries.SelectedItem != null)
            {
                var m = e.SelectedItem as Country;
                if (m != null)
                {
                    await Navigation.PushAsync(new StatesPage(m.Id));

                    // Clearing the selection fires ItemSelected again with null, which the null
                    // check skips. It also lets the same country be picked again later.
                    lvCountries.SelectedItem = null;
                }
            }
        }
    }
}
