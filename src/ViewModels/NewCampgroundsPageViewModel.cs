/*
 * Plugs new-campground rows into the shared list view model: the Campground member serves as the
 * name, and rows come either from the offline database or from DataAccess for the current login
 * id.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class NewCampgroundsPageViewModel : CampgroundListPageViewModel<StateCampground>
    {
        public NewCampgroundsPageViewModel(INavigation navigation, Page page)
            : base(navigation, x => x.CountryId, x => x.StateId, x => x.City, x => x.Campground, x => x.Latitude, x => x.Longitude)
        {
        }

        protected override Task<ObservableCollection<StateCampground>> LoadOffline(CampgroundDatabase database) => database.GetNewCampgrounds();

        protected override Task<ObservableCollection<StateCampground>> LoadOnline(DataAccess da, int loginId) => da.GetNewCampgrounds(loginId);
    }
}
