/*
 * Hosts the offline data settings screen with a view model given the navigation and this page.
 * Back pops when a page lies beneath it; otherwise it opens the flyout menu, since the
 * offline-mode commands open this page as the root of a new shell.
 */
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflineDataSettingsPage : ContentPage
    {
        public OfflineDataSettingsPage()
        {
            InitializeComponent();
            BindingContext = new OfflineDataSettingsPageViewModel(Navigation, this);
        }

        protected override bool OnBackButtonPressed()
        {
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }

            ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
            return true;
        }
    }
}
