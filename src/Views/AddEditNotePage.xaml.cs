/*
 * Hosts the note add/edit screen and binds it to a view model built from this page's navigation
 * and the given note. The hardware back button pops when a page lies beneath this one, and
 * otherwise opens the flyout menu, which assumes the app root is a FlyoutPage.
 */
using MelbeNor.Models;
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditNotePage : ContentPage
    {
        public AddEditNotePage(Note note)
        {
            InitializeComponent();
            BindingContext = new AddEditNotePageViewModel(Navigation, note);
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
