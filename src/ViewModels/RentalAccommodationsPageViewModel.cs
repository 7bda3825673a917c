/*
 * Lists rental accommodations through the generic campground list view model. The base receives
 * selectors for country id, state id, city, name and coordinates, and the two overrides load the
 * rows either from the offline CampgroundDatabase or, with the user's login id, from DataAccess.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class RentalAccommodationsPageViewModel : CampgroundListPageViewModel<RentalAccommodation>
    {
        public RentalAccommodationsPageViewModel(INavigation navigation, Page page)
            : base(navigation, x => x.CountryId, x => x.StateId, x => x.City, x => x.Campground, x => x.Latitude, x => x.Longitude)
        {
        }

        protected override Task<ObservableCollection<RentalAccommodation>> LoadOffline(CampgroundDatabase database) => database.GetRentalAccommodations();

        protected override Task<ObservableCollection<RentalAccommodation>> LoadOnline(DataAccess da, int loginId) => da.GetRentalAccommodations(loginId);
    }
}
