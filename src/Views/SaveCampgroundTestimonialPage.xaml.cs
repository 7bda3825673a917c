/*
 * Binds the page to a testimonial view model built from the page and an id, and opens the flyout
 * menu instead of leaving when back is pressed at the root.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MelbeNor.ViewModels;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaveCampgroundTestimonialPage : ContentPage
    {
        public SaveCampgroundTestimonialPage(int idNumber)
        {
            InitializeComponent();

            BindingContext = new SaveCampgroundTestimonialViewModel(this, idNumber);
        }

        protected override bool OnBackButtonPressed()
        {


            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                ((FlyoutPage)Xamarin.Forms.Application.Current.MainPage).IsPresented = true;
                // Returning true marks the back press as handled, so the app is not closed.
                return true;
            }
        }
    }
}
