/*
 * Discounted-tent page that only supplies data sources to CampgroundListPageViewModel: selectors
 * for country, state, city, name and coordinates, with LoadOffline reading the local database and
 * LoadOnline querying DataAccess with a login id.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class DiscountedTentsPageViewModel : CampgroundListPageViewModel<DiscountedTent>
    {
        public DiscountedTentsPageViewModel(INavigation navigation, Page page)
            : base(navigation, x => x.CountryId, x => x.StateId, x => x.City, x => x.Campground, x => x.Latitude, x => x.Longitude)
        {
        }

        protected override Task<ObservableCollection<DiscountedTent>> LoadOffline(CampgroundDatabase database) => database.GetDiscountedTents();

        protected override Task<ObservableCollection<DiscountedTent>> LoadOnline(DataAccess da, int loginId) => da.GetDiscountedTents(loginId);
    }
}
