/*
 * Binds a view model built from the page's id, and makes the back button open the flyout menu when
 * the navigation stack holds at most one page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampgroundTestimonialsPage : ContentPage
    {
        public CampgroundTestimonialsPage(Int32 idNumber)
        {
            InitializeComponent();

            this.BindingContext = new ViewModels.CampgroundTestimonialsPageViewModel(idNumber);
        }

        protected override bool OnBackButtonPressed()
        {
            if (this.Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }

            ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
            // True marks the press as handled, so the default back action does not run.
            return true;
        }
    }
}
