/*
 * Code-behind for a page of favorites that binds its view model, opens the flyout menu when back
 * is pressed at the root of the navigation stack, and opens a campground page for a tapped
 * favorite.
 */
using System;
using MelbeNor.Models;
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritesPage : ContentPage
    {
        public FavoritesPage()
        {
            InitializeComponent();

            this.BindingContext = new FavoritesPageViewModel(Navigation, this);
        }

		protected override bool OnBackButtonPressed()
		{
            // More than one page on the stack means there is a page to go back to.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                ((FlyoutPage)(Application.Current.MainPage)).IsPresented = true;

                // Returning true marks the press as handled, so the default back action is
                // skipped.
                return true;
            }
		}

		async private void lvFavorites_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
            if (lvFavorites.SelectedItem != null)
            {
                Favorite f = ((Favorite)e.SelectedItem);

                if (f != null)
                {
                    await Navigation.PushAsync(new CampgroundPage(f.IdNumber));

                    // Clearing the selection lets the same item be tapped again; the resulting
                    // null selection is skipped by the check above.
                    lvFavorites.SelectedItem = null;
                }
            }
		}
    }
}
