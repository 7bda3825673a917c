/*
 * Code-behind for a page of recently visited campgrounds: tapping a row opens that campground's
 * page, and pressing back at the root opens the flyout menu.
 */
using MelbeNor.Models;
using MelbeNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyRecentlyVisitedCGs : ContentPage
    {
        public MyRecentlyVisitedCGs()
        {
            InitializeComponent();
            BindingContext = new MyRecentlyVisitedCGsViewModel(Navigation, this);
        }

        protected override bool OnBackButtonPressed()
        {
            // With more than one page on the stack, the default behaviour pops this page.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
                // Returning true marks the back press as handled, so it only opens the menu.
                return true;
            }
        }

        private async void lvVisitedCampgrounds_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lvVisitedCampgrounds.SelectedItem != null)
            {
                UserRecentlyVisitedCG m = (UserRecentlyVisitedCG)e.SelectedItem;
                if (m != null)
                {
                    await Navigation.PushAsync(new CampgroundPage(m.IdNumber));
                    // Clearing the selection lets the same row be tapped again; the null selection
                    // this raises is ignored by the check above.
                    lvVisitedCampgrounds.SelectedItem = null;
                }
            }
        }
    }
}
