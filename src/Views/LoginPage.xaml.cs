/*
 * Code-behind for the login screen, binding a view model given the navigation and this page. Each
 * time the page appears it reads the stored account, and if one is signed in it replaces the app
 * root with the account page in a new flyout shell. Back pops when a page lies beneath this one
 * and otherwise opens the flyout menu instead of leaving.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            BindingContext = new LoginPageViewModel(Navigation, this);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            UserAccount userAccount = await new LoginDatabase().GetUserAccountAsync();
            if (userAccount != null && userAccount.IsLoggedIn)
            {
                Application.Current.MainPage = new MainPage(new MyAccountPage());
            }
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
