/*
 * Shows a page bound to a view model built from the given id, and on the root page turns the back
 * button into opening the flyout menu.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelbeNor.Models;
using MelbeNor.ViewModels;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampgroundUpdatesPage : ContentPage
    {
        public CampgroundUpdatesPage(int idNumber)
        {
            InitializeComponent();
            this.BindingContext = new CampgroundUpdatesPageViewModel(idNumber);
        }
        protected override bool OnBackButtonPressed()
        {               
                // With more than one page stacked, the default back handling applies.
                if (Navigation.NavigationStack.Count > 1)
                {
                    return base.OnBackButtonPressed();
                }
                else
                {
                    ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
                    // Returning true marks the press as handled, so the platform does not also act
                    // on it.
                    return true;
                }
        }
    }
}
