using MelbeNor.ViewModels;
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampgroundPage : ContentPage
    {

        /// <summary>
        /// Builds the page for the campground identified by idNumber and hands it to a view model
        /// that also receives this page and its navigation.
        /// </summary>
        [Obsolete]
        public CampgroundPage(int idNumber)
        {
            InitializeComponent();
            // Set after InitializeComponent, because lvAmenities exists only once the XAML has
            // loaded.
            lvAmenities.ItemTemplate = CreateItemTemplate();

            BindingContext = new CampgroundPageViewModel(Navigation, this, idNumber);
        }

        protected override bool OnBackButtonPressed()
        {
            // Goes back only when a page lies beneath this one; at the root, the back button opens
            // the flyout menu instead.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                ((FlyoutPage)Xamarin.Forms.Application.Current.MainPage).IsPresented = true;
            }
            // True marks the press as handled, so the root page stays open.
            return true;
        }
    }
}
