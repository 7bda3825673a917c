/*
 * Shows the results of a campground search. The constructor loads the XAML and passes the page,
 * its navigation stack and the chosen country, state, amenities and match flags to a view model,
 * which becomes the binding context. Selecting a list row opens a detail page for that
 * campground's id.
 */
namespace MelbeNor.Views
{
    using System.Collections.Generic;
    using MelbeNor.Models;
    using MelbeNor.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AmenitySearchResultsPage : ContentPage
    {
        public AmenitySearchResultsPage(Country selectedCountry, State selectedState, List<Amenity> selectedAmenities, bool broadMatch, bool exactMatch)
        {
            InitializeComponent();
            this.BindingContext = new AmenitySearchResultsPageViewModel(this.Navigation,
                                                                        this,
                                                                        selectedCountry,
                                                                        selectedState,
                                                                        selectedAmenities,
                                                                        broadMatch,
                                                                        exactMatch);
        }

        private async void lvCampgrounds_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with nothing selected; this
            // check makes that second call return at once.
            if (this.lvCampgrounds.SelectedItem != null)
            {
                var campground = (StateCampground)e.SelectedItem;
                if (campground != null)
                {
                    await Navigation.PushAsync(new CampgroundPage(campground.IdNumber));
                    // The selection is reset after the detail page is pushed, so choosing the same
                    // row again still raises a change.
                    this.lvCampgrounds.SelectedItem = null;
                }
            }
        }
    }
}
