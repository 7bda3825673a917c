/*
 * Shown when online data is needed but there is no connection; back never pops this page and
 * always opens the flyout menu of the FlyoutPage root.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternetPage : ContentPage
    {
        public NoInternetPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
            return true;
        }
    }
}
