/*
 * Code-behind for a login-creation page that is built from a located member's data and binds to a
 * CreateLoginPageViewModel.
 */
using MelbeNor.Models;
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateLoginPage : ContentPage
    {
        public CreateLoginPage(LocateMemberResponse locateMemberResponse)
        {
            InitializeComponent();
            this.BindingContext = new CreateLoginPageViewModel(Navigation, this, locateMemberResponse);
        }

        protected override bool OnBackButtonPressed()
        {
            // Same back handling as activation: pop if possible, otherwise show the flyout and
            // consume the press.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }

            ((FlyoutPage)Application.Current.MainPage).IsPresented = true;

            return true;
        }
    }
}
