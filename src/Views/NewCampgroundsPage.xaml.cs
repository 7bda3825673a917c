using System;
using FFImageLoading;
using FFImageLoading.Forms;
using MelbeNor.Helpers;
using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using MelbeNor.Models;
using Newtonsoft.Json;
using System.Linq;

namespace MelbeNor.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewCampgroundsPage : ContentPage
    {
        public NewCampgroundsPage()
        {
            InitializeComponent();

            // This is the combined viewmodel
            BindingContext = new NewCampgroundsPageViewModel(Navigation, this);
            lvCampgrounds.ItemTemplate = new DataTemplate(new CampgroundCellTemplate(this).LoadDataTemplate);
        }

        protected override bool OnBackButtonPressed()
        {
            /*Prevent error from occurring*/
            if (this.Navigation.NavigationStack.Count > 1)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                /*Present the menu if user tries to backs navigate to loading page (first page after launching the app)*/
                var mainPage = (FlyoutPage)Xamarin.Forms.Application.Current.MainPage;

                mainPage.IsPresented = true;
                // Returning true marks the back press as handled, so the app stays open and shows
                // the menu instead.
                return true;
            }
        }

        private async void lvCampgrounds_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if(lvCampgrounds.SelectedItem != null)
            {
                // This cast throws if the list holds anything other than StateCampground items.
                var campground = (StateCampground)e.SelectedItem;

                if (campground != null)
                {
                    await Navigation.PushAsync(new CampgroundPage(campground.IdNumber));
                    // Clearing the selection lets the same campground be tapped again later; it
                    // raises this handler once more with no item, which the check above stops.
                    lvCampgrounds.SelectedItem = null;
                }
            }
        }
    }
}
