/*
 * Subclasses supply two loaders, one for the offline database and one for the online DataAccess,
 * plus six accessor delegates that read ids, city, name and coordinates from T. InitializeAsync
 * loads every row once into AllCampgrounds, builds the country list and runs the first filter.
 * CurrentState feeds a StateLayout that moves from Loading to a custom NoOfflineData state, Empty,
 * Success or Error. Choosing a country clears the selected state and reloads the state list in the
 * background. ApplyFilter rebuilds the displayed rows, the count text and the map from
 * AllCampgrounds each time it runs.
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
    // The campground lists of the More page (new campgrounds, discounted tents, rentals): the same map, list,
    // filter by country and state and sort, over rows of type T.
    public abstract class CampgroundListPageViewModel<T> : BaseViewModel, IAsyncInitialization
    {
        DataAccess da;
        /// <summary>
        /// The full, unfiltered set, loaded once; ApplyFilter always starts from it, so successive
        /// filters never narrow an already filtered list.
        /// </summary>
        ObservableCollection<T> AllCampgrounds;
        /// <summary>
        /// These accessors let the base class filter, sort and place pins without knowing the
        /// members of T.
        /// </summary>
        readonly Func<T, int> CountryId, StateId;
        readonly Func<T, string> City, Name, Latitude, Longitude;
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Stays null when the constructor returns early because there is no connection.
        /// </summary>
        public Task Initialization { get; private set; }

        #region Commands
        public ICommand ToolBarItemCommand { get; set; }
        public ICommand FilterSortCommand { get; set; }
        public ICommand ApplyFilterCommand { get; set; }
        public ICommand CancelCommand { get; set; }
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

        private bool _IsFilterVisible;
        public bool IsFilterVisible
        {
            get { return _IsFilterVisible; }
            set
            {
                _IsFilterVisible = value;
                OnPropertyChanged(nameof(IsFilterVisible));
            }
        }

        private ObservableCollection<T> _DisplayCampgrounds;
        public ObservableCollection<T> DisplayCampgrounds
        {
            get { return _DisplayCampgrounds; }
            set
            {
                _DisplayCampgrounds = value;
                OnPropertyChanged(nameof(DisplayCampgrounds));
            }
        }

        private T _SelectedCampground;
        public T SelectedCampground
        {
            get { return _SelectedCampground; }
            set
            {
                _SelectedCampground = value;
                OnPropertyChanged(nameof(SelectedCampground));
            }
        }

        private string _CampgroundCount;
        public string CampgroundCount
        {
            get { return _CampgroundCount; }
            set
            {
                _CampgroundCount = value;
                OnPropertyChanged(nameof(CampgroundCount));
            }
        }

        private ObservableCollection<Country> _Countries;
        public ObservableCollection<Country> Countries
        {
            get { return _Countries; }
            set
            {
                _Countries = value;
                OnPropertyChanged(nameof(Countries));
            }
        }

        private Country _SelectedCountry;
        public Country SelectedCountry
        {
            get { return _SelectedCountry; }
            set
            {
                _SelectedCountry = value;
                OnPropertyChanged(nameof(SelectedCountry));

                // A null selection leaves SelectedState and States untouched. A real country
                // clears the state, then starts LoadStates without awaiting it. For example,
                // picking a country with Id 5 sets SelectedState to null, then LoadStates(5)
                // replaces States and selects States[0].
                if (value != null)
                {
                    SelectedState = null;
                    // Discarding the task lets ApplyFilter run before the states arrive;
                    // exceptions are caught inside LoadStates itself.
                    _ = LoadStates(value.Id);
                }
            }
        }

        private ObservableCollection<State> _States;
        public ObservableCollection<State> States
        {
            get { return _States; }
            set
            {
                _States = value;
                OnPropertyChanged(nameof(States));
            }
        }

        private State _SelectedState;
        public State SelectedState
        {
            get { return _SelectedState; }
            set
            {
                _SelectedState = value;
                OnPropertyChanged(nameof(SelectedState));
            }
        }

        private ObservableCollection<Sort> _Sorts;
        public ObservableCollection<Sort> Sorts
        {
            get { return _Sorts; }
            set
            {
                _Sorts = value;
                OnPropertyChanged(nameof(Sorts));
            }
        }

        private Sort _SelectedSort;
        public Sort SelectedSort
        {
            get { return _SelectedSort; }
            set
            {
                _SelectedSort = value;
                OnPropertyChanged(nameof(SelectedSort));
            }
        }
        #endregion

        protected CampgroundListPageViewModel(INavigation navigation, Func<T, int> countryId, Func<T, int> stateId,
            Func<T, string> city, Func<T, string> name, Func<T, string> latitude, Func<T, string> longitude)
        {
            Navigation = navigation;
            (CountryId, StateId, City, Name, Latitude, Longitude) = (countryId, stateId, city, name, latitude, longitude);
            da = new DataAccess();
            // Copied once at construction; the bound value does not follow later changes to
            // OfflineMode.
            InOfflineMode = OfflineMode;

            Sorts = new ObservableCollection<Sort>
            {
                new Sort { Id = 1, Text = "Campground Name" },
                new Sort { Id = 2, Text = "City" }
            };
            // Starts sorted by name (Id 1); ApplyFilter sorts by name for every Id other than 2.
            SelectedSort = Sorts[0];

            // Toggles between map and list and always closes the filter panel. Starting from map
            // hidden and list shown, one tap gives map shown, list hidden and "List" on the
            // button; a second tap restores the original state.
            ToolBarItemCommand = new Command(() =>
            {
                IsFilterVisible = false;
                IsMapVisible = !IsMapVisible;
                IsListVisible = !IsMapVisible;
                ToolBarItemText = IsMapVisible ? "List" : "Map";
            });

            // Shows the filter panel and hides the list; IsMapVisible is left unchanged.
            FilterSortCommand = new Command(() =>
            {
                IsListVisible = false;
                IsFilterVisible = true;
            });

            // Filters before the list becomes visible again, so the list opens already showing the
            // new result.
            ApplyFilterCommand = new Command(() =>
            {
                ApplyFilter();
                IsFilterVisible = false;
                IsListVisible = true;
            });

            // Picker choices are not reverted here, so the next Apply still uses them; a country
            // chosen before Cancel has already reloaded States.
            CancelCommand = new Command(() =>
            {
                IsFilterVisible = false;
                IsListVisible = true;
            });

            OfflineModeSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            // Unlike InitializeAsync's early exits, this return happens after the commands exist;
            // CurrentState stays Loading and Initialization stays null.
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
                // In offline mode, a database without offline data shows the custom NoOfflineData
                // state, and nothing else is loaded.
                if (OfflineMode)
                {
                    CampgroundDatabase database = new CampgroundDatabase();

                    if (!await database.HasOfflineData())
                    {
                        CurrentState = LayoutState.Custom;
                        CustomState = "NoOfflineData";
                        return;
                    }

                    AllCampgrounds = await LoadOffline(database);
                }
                else
                {
                    AllCampgrounds = await LoadOnline(da, await CampgroundListHelper.GetLoginId());
                }

                // With no rows, the page shows Empty and Countries stays null.
                if (AllCampgrounds.Count == 0)
                {
                    CurrentState = LayoutState.Empty;
                    return;
                }

                // Builds the country list from the country id of every loaded row; if the helper
                // returns an empty list, Countries[0] throws and the catch sets Error.
                Countries = await CampgroundListHelper.GetFilterCountries(OfflineMode, AllCampgrounds.Select(CountryId));
                // Going through the setter clears SelectedState and starts LoadStates, so the
                // first ApplyFilter runs with no state filter.
                SelectedCountry = Countries[0];

                ApplyFilter();
                CurrentState = LayoutState.Success;
            }
            catch (Exception)
            {
                // Any failure in loading, in building the filters or in the first filter ends in
                // the Error state.
                CurrentState = LayoutState.Error;
            }
        }

        protected abstract Task<ObservableCollection<T>> LoadOffline(CampgroundDatabase database);

        protected abstract Task<ObservableCollection<T>> LoadOnline(DataAccess da, int loginId);

        private async Task LoadStates(int countryId)
        {
            try
            {
                // State choices come from the state ids of all rows together with the country id;
                // the helper decides what to keep. An empty result makes States[0] throw, and the
                // catch then switches the whole page to Error.
                States = await CampgroundListHelper.GetFilterStates(OfflineMode, countryId, AllCampgrounds.Select(StateId));
                SelectedState = States[0];
            }
            catch (Exception)
            {
                CurrentState = LayoutState.Error;
            }
        }

        /// <summary>
        /// Applies the country filter, then the state filter, then the sort. A null selection or an
        /// Id of 0 means no filter for that level. For example, country 2, state 0 and sort 2 give
        /// the rows with CountryId 2, ordered by City and then by Name.
        /// </summary>
        private void ApplyFilter()
        {
            IEnumerable<T> campgrounds = AllCampgrounds;

            if (SelectedCountry != null && SelectedCountry.Id != 0)
            {
                // The lambdas read SelectedCountry and SelectedState when the query is enumerated,
                // which happens at the new collection below, inside this same call.
                campgrounds = campgrounds.Where(x => CountryId(x) == SelectedCountry.Id);
            }

            if (SelectedState != null && SelectedState.Id != 0)
            {
                campgrounds = campgrounds.Where(x => StateId(x) == SelectedState.Id);
            }

            // Only a sort with Id 2 orders by city first; a null sort or any other Id orders by
            // name alone.
            if (SelectedSort != null && SelectedSort.Id == 2)
            {
                campgrounds = campgrounds.OrderBy(City).ThenBy(Name);
            }
            else
            {
                campgrounds = campgrounds.OrderBy(Name);
            }

            // A fresh collection is assigned instead of editing the old one, so bound views get a
            // single property change.
            DisplayCampgrounds = new ObservableCollection<T>(campgrounds);
            CampgroundCount = CampgroundListHelper.CountText(DisplayCampgrounds.Count);
            // The map is rebuilt from only the displayed rows, and assigning it replaces the map
            // view's bound content.
            Map = CampgroundListHelper.CreateMap(DisplayCampgrounds, Name, Latitude, Longitude);
        }
    }
}
