/*
 * Shows member orders for the given id number through a view model that also receives the
 * navigation and this page. Back pops when a page lies beneath this one and otherwise opens the
 * flyout menu of the FlyoutPage root.
 */
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberOrdersPage : ContentPage
    {
        public MemberOrdersPage(int idNumber)
        {
            InitializeComponent();
            BindingContext = new MemberOrdersPageViewModel(Navigation, this, idNumber);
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
