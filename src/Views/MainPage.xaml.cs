/*
 * The app's flyout shell. The page passed in becomes the detail, wrapped in a NavigationPage so it
 * can push further pages. Choosing a menu item creates its TargetType page by reflection and shows
 * it as a fresh detail stack. It then clears the selection so the same item can fire again, and
 * closes the menu.
 */
using MelbeNor.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : FlyoutPage
    {
        public MainPage(Page page)
        {
            InitializeComponent();
            Detail = new NavigationPage(page);
            flyoutPage.flyListView.ItemSelected += flyListView_ItemSelected;
        }

        private void flyListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is FlyoutPageItem item)
            {
                // Activator needs a public parameterless constructor on TargetType, so pages that
                // take arguments cannot be menu targets this way.
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                flyoutPage.flyListView.SelectedItem = null;
                IsPresented = false;
            }
        }
    }
}
