/*
 * Runs an amenity search for a country, an optional state and a set of amenities, then shows the
 * hits as a list or a map. In offline mode it reads every campground from CampgroundDatabase and
 * filters them in memory; online it sends the same criteria to DataAccess.AmenitySearch along with
 * the login id. An empty result shows the Empty layout and skips building the map. The toolbar
 * command switches between the list view and the map view.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace MelbeNor.ViewModels
{
    public class AmenitySearchResultsPageViewModel : BaseViewModel, IAsyncInitialization
    {
        DataAccess da;
        Country SelectedCountry;
        /// <summary>
        /// State filter; 0 means every state in the country, whether it came from a null selection
        /// or from the "All States" entry.
        /// </summary>
        int StateId;
        /// <summary>
        /// Kept as strings so they can be compared with StateCampground.AmenityIds offline and
        /// comma-joined for the online call.
        /// </summary>
        List<string> AmenityIds;
        /// <summary>
        /// True requires a campground to have every chosen amenity; false accepts a campground that
        /// has any of them.
        /// </summary>
        bool ExactMatch;
        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        #region Commands
        public ICommand ToolBarItemCommand { get; set; }
        public ICommand OfflineModeSettingsCommand { get; set; }
        #endregion

        #region Properties
        private LayoutState _CurrentState = LayoutState.Loading;
        public LayoutState CurrentState
        {
            get { return _CurrentState; }
            set
            {
                _CurrentState = value;
                OnPropertyChanged(nameof(CurrentState));
            }
        }

        private string _CustomState;
        public string CustomState
        {
            get { return _CustomState; }
            set
            {
                _CustomState = value;
                OnPropertyChanged(nameof(CustomState));
            }
        }

        private bool _InOfflineMode;
        public bool InOfflineMode
        {
            get { return _InOfflineMode; }
            set
            {
                _InOfflineMode = value;
                OnPropertyChanged(nameof(InOfflineMode));
            }
        }

        private string _ToolBarItemText = "Map";
        public string ToolBarItemText
        {
            get { return _ToolBarItemText; }
            set
            {
                _ToolBarItemText = value;
                OnPropertyChanged(nameof(ToolBarItemText));
            }
        }

        private Map _Map;
        public Map Map
        {
            get { return _Map; }
            set
            {
                _Map = value;
                OnPropertyChanged(nameof(Map));
            }
        }

        private bool _IsMapVisible;
        public bool IsMapVisible
        {
            get { return _IsMapVisible; }
            set
            {
                _IsMapVisible = value;
                OnPropertyChanged(nameof(IsMapVisible));
            }
        }

        private bool _IsListVisible = true;
        public bool IsListVisible
        {
            get { return _IsListVisible; }
            set
            {
                _IsListVisible = value;
                OnPropertyChanged(nameof(IsListVisible));
            }
        }

        private ObservableCollection<StateCampground> _DisplayCampgrounds;
        public ObservableCollection<StateCampground> DisplayCampgrounds
        {
            get { return _DisplayCampgrounds; }
            set
            {
                _DisplayCampgrounds = value;
                OnPropertyChanged(nameof(DisplayCampgrounds));
            }
        }

        private StateCampground _SelectedCampground;
        public StateCampground SelectedCampground
        {
            get { return _SelectedCampground; }
            set
            {
                _SelectedCampground = value;
                OnPropertyChanged(nameof(SelectedCampground));
            }
        }
        #endregion

        public AmenitySearchResultsPageViewModel(INavigation navigation, Page page, Country selectedCountry, State selectedState, List<Amenity> selectedAmenities, bool broadMatch, bool exactMatch)
        {
            Navigation = navigation;
            da = new DataAccess();
            SelectedCountry = selectedCountry;
            // A null state maps to 0, the same no-filter value as the "All States" entry.
            StateId = selectedState == null ? 0 : selectedState.Id;
            AmenityIds = selectedAmenities.Select(x => x.AmenityId.ToString()).ToList();
            ExactMatch = exactMatch;
            InOfflineMode = OfflineMode;

            // Keeps list and map visibility opposite and labels the button with the view it will
            // switch to: from the start state (list shown, text "Map"), one tap shows the map and
            // sets the text to "List".
            ToolBarItemCommand = new Command(() =>
            {
                IsMapVisible = !IsMapVisible;
                IsListVisible = !IsMapVisible;
                ToolBarItemText = IsMapVisible ? "List" : "Map";
            });

            OfflineModeSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            // Without a connection in online mode the page is replaced and nothing loads, so
            // Initialization stays null.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            Initialization = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            try
            {
                if (OfflineMode)
                {
                    CampgroundDatabase database = new CampgroundDatabase();

                    if (!await database.HasOfflineData())
                    {
                        CurrentState = LayoutState.Custom;
                        CustomState = "NoOfflineData";
                        return;
                    }

                    var campgrounds = await database.GetAllCampgrounds();
                    // Filters in memory by country, then by state unless StateId is 0, then by
                    // amenities. Example: chosen ids "3" and "7" against a campground that has
                    // only "3": an exact match fails because All needs both ids, while a broad
                    // match passes because Any needs one.
                    DisplayCampgrounds = new ObservableCollection<StateCampground>(campgrounds.Where(x =>
                        x.CountryId == SelectedCountry.Id
                        && (StateId == 0 || x.StateId == StateId)
                        && (ExactMatch ? AmenityIds.All(x.AmenityIds.Contains) : AmenityIds.Any(x.AmenityIds.Contains))));
                }
                else
                {
                    // The amenity ids are sent as one comma-separated string, for example "3,7";
                    // the login id is awaited before the search call is made.
                    DisplayCampgrounds = await da.AmenitySearch(SelectedCountry.Id, StateId, string.Join(",", AmenityIds), ExactMatch, await CampgroundListHelper.GetLoginId());
                }

                // No results shows the Empty layout and returns before any map is built.
                if (DisplayCampgrounds.Count == 0)
                {
                    CurrentState = LayoutState.Empty;
                    return;
                }

                // The map is built once from the results, using each campground's name and string
                // coordinates; the toolbar only toggles its visibility.
                Map = CampgroundListHelper.CreateMap(DisplayCampgrounds, x => x.Campground, x => x.Latitude, x => x.Longitude);
                CurrentState = LayoutState.Success;
            }
            catch (Exception)
            {
                // Errors from either source, or from building the map, show the error layout.
                CurrentState = LayoutState.Error;
            }
        }
    }
}
