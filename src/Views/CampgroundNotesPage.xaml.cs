/*
 * Shows one campground's notes through a view model built from this page's navigation, the page
 * and the campground, and opens a tapped note for editing.
 */
using MelbeNor.Models;
using MelbeNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampgroundNotesPage : ContentPage
    {
        public CampgroundNotesPage(Campground campground)
        {
            InitializeComponent();

            BindingContext = new CampgroundNotesPageViewModel(Navigation, this, campground);
        }

        protected override bool OnBackButtonPressed()
        {
            // With only this page on the stack, back opens the flyout menu instead, and returning
            // true marks the press as handled.
            if (Navigation.NavigationStack.Count <= 1)
                ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
            else
                return base.OnBackButtonPressed();

            return true;
        }

        private async void lvNotes_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Skips the second event that clearing the selection below raises.
            if (lvNotes.SelectedItem != null)
            {
                if (e.SelectedItem is Note m)
                {
                    await Navigation.PushAsync(new AddEditNotePage(m));
                    // Resetting lets the same note be tapped again.
                    lvNotes.SelectedItem = null;
                }
            }
        }
    }
}
