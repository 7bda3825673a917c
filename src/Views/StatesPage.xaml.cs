/*
 * Lists a country's states, pushes a detail page for a tapped state, and opens the flyout menu
 * instead of leaving when this page is at the navigation root.
 */
using MelbeNor.Models;
using MelbeNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatesPage : ContentPage
    {
        public StatesPage(int countryId)
        {
            InitializeComponent();
            BindingContext = new StatesPageViewModel(Navigation, this, countryId);
        }

        protected override bool OnBackButtonPressed()
        {
            // With another page beneath, the default back handling pops this one; otherwise
            // returning true consumes the press after showing the menu.
            if (Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }

            ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
            return true;
        }

        async void lvStates_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this handler again with no item, and this check
            // keeps that from navigating.
            if (this.lvStates.SelectedItem != null)
            {
                State state = (State)e.SelectedItem;

                if (state != null)
                {
                    await Navigation.PushAsync(new StatePage(state.Id, state.Name));
                    lvStates.SelectedItem = null; //deselect the state from list
                }
            }
        }
    }
}
