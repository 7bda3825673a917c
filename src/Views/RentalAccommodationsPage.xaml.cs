/*
 * Code-behind for a page listing rental accommodations. Tapping an item opens its detail page and
 * clears the selection. The back button opens the flyout menu when this page is the root of the
 * stack.
 */
using MelbeNor.ViewModels;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RentalAccommodationsPage : ContentPage
    {
        public RentalAccommodationsPage()
        {
            InitializeComponent();
            BindingContext = new RentalAccommodationsPageViewModel(Navigation, this);
            lvCampgrounds.ItemTemplate = new DataTemplate(new CampgroundItemTemplate().LoadDataTemplate);
        }

        protected override bool OnBackButtonPressed()
        {
            // With more than one page on the stack, back pops normally; otherwise returning true
            // consumes the press.
            if (Navigation.NavigationStack.Count > 1)
                return base.OnBackButtonPressed();

            ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
            return true;
        }

        private async void lvCampgrounds_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lvCampgrounds.SelectedItem != null)
            {
                var model = (Models.RentalAccommodation)e.SelectedItem;

                if (model != null)
                {
                    await Navigation.PushAsync(new CampgroundPage(model.IdNumber));
                    // Clearing the selection lets the same item be tapped again; the null check
                    // above skips the resulting second event.
                    lvCampgrounds.SelectedItem = null;
                }
            }
        }
    }
}
