/*
 * Shows the member card for the given id number by handing that number to its view model. Back
 * pops when a page lies beneath this one and otherwise opens the flyout menu, which assumes the
 * app root is a FlyoutPage.
 */
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberCardPage : ContentPage
    {
        public MemberCardPage(int idNumber)
        {
            InitializeComponent();
            BindingContext = new MemberCardPageViewModel(idNumber);
        }

        protected override bool OnBackButtonPressed()
        {
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
                return true;
            }
        }
    }
}
