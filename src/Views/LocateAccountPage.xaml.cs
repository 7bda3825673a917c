/*
 * Ties the page to a view model built from its navigation and itself, and turns the back button
 * into a flyout-menu opener when this page is the stack's root.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelbeNor.ViewModels;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocateAccountPage : ContentPage
    {
        public LocateAccountPage()
        {
            InitializeComponent();
            BindingContext = new LocateAccountPageViewModel(Navigation, this);
        }

        protected override bool OnBackButtonPressed()
        {
            // With more than one page stacked, default handling pops this page; at the root there
            // is nothing to pop.
            if(Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }   
            else
            {
                ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
                // Returning true marks the press as handled, so the default back action does not
                // run.
                return true;
            }            
        }
    }
}
