/*
 * Lists the campgrounds of one state, with a city filter, two sort orders, a list/map toggle and,
 * when online, an in-house banner ad. InitializeAsync loads the full set into AllCampgrounds once,
 * from the offline database or from DataAccess, builds the city choices from it, and calls
 * ApplyFilter. ApplyFilter never reloads data: it derives DisplayCampgrounds, the count text and
 * the map from AllCampgrounds using SelectedCity and SelectedSort. The filter panel's apply
 * command only re-runs it. IsListVisible, IsMapVisible and IsFilterVisible choose which panel the
 * page shows, and the commands switch them.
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
    public class StatePageViewModel : BaseViewModel, IAsyncInitialization
    {
        /// <summary>
        /// Placed first in Cities. While it is selected, ApplyFilter skips the city filter.
        /// </summary>
        const string AllCities = "All Cities";
        DataAccess da;
        int StateId;
        /// <summary>
        /// Unfiltered result of the load. ApplyFilter reads it and never changes it.
        /// </summary>
        ObservableCollection<StateCampground> AllCampgrounds;
        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        #region Commands
        public ICommand ToolBarItemCommand { get; set; }
        public ICommand FilterSortCommand { get; set; }
        public ICommand ApplyFilterCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand OfflineModeSettingsCommand { get; set; }
        public ICommand BannerAdTappedCommand { get; set; }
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

        private ObservableCollection<string> _Cities;
        public ObservableCollection<string> Cities
        {
            get { return _Cities; }
            set
            {
                _Cities = value;
                OnPropertyChanged(nameof(Cities));
            }
        }

        private string _SelectedCity;
        public string SelectedCity
        {
            get { return _SelectedCity; }
            set
            {
                _SelectedCity = value;
                OnPropertyChanged(nameof(SelectedCity));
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

        private BannerAd _InHouseBanner;
        public BannerAd InHouseBanner
        {
            get { return _InHouseBanner; }
            set
            {
                _InHouseBanner = value;
                OnPropertyChanged(nameof(InHouseBanner));
            }
        }

        private bool _IsBannerAdVisible;
        public bool IsBannerAdVisible
        {
            get { return _IsBannerAdVisible; }
            set
            {
                _IsBannerAdVisible = value;
                OnPropertyChanged(nameof(IsBannerAdVisible));
            }
        }
        #endregion

        public StatePageViewModel(INavigation navigation, Page page, int stateId)
        {
            Navigation = navigation;
            da = new DataAccess();
            StateId = stateId;
            InOfflineMode = OfflineMode;

            Sorts = new ObservableCollection<Sort>
            {
                new Sort { Id = 1, Text = "Campground Name" },
                new Sort { Id = 2, Text = "City" }
            };
            // The default sort is by campground name. ApplyFilter tests the Sort Ids, and Id 2
            // means city and then name.
            SelectedSort = Sorts[0];

            ToolBarItemCommand = new Command(() =>
            {
                // Closes the filter panel first, so after a toggle exactly one of list and map is
                // visible.
                IsFilterVisible = false;
                IsMapVisible = !IsMapVisible;
                IsListVisible = !IsMapVisible;
                ToolBarItemText = IsMapVisible ? "List" : "Map";
            });

            FilterSortCommand = new Command(() =>
            {
                // Swaps the list for the filter panel without changing IsMapVisible or the toolbar
                // text.
                IsListVisible = false;
                IsFilterVisible = true;
            });

            ApplyFilterCommand = new Command(() =>
            {
                // Applies the city and sort currently bound to SelectedCity and SelectedSort, then
                // returns to the list.
                ApplyFilter();
                IsFilterVisible = false;
                IsListVisible = true;
            });

            CancelCommand = new Command(() =>
            {
                // Closes the panel without running ApplyFilter. The displayed rows keep the
                // earlier filter, while the pickers keep whatever the user chose, and those
                // choices take effect on the next apply.
                IsFilterVisible = false;
                IsListVisible = true;
            });

            OfflineModeSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            BannerAdTappedCommand = new Command(() =>
            {
                // Does nothing unless a banner with a non-empty NavigateURL was loaded, which
                // happens only online.
                if (InHouseBanner != null && !string.IsNullOrEmpty(InHouseBanner.NavigateURL))
                {
                    Device.OpenUri(new Uri(InHouseBanner.NavigateURL));
                }
            });

            // The commands are created before this check, so they exist even when the constructor
            // redirects to NoInternetPage and returns.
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

                    AllCampgrounds = await database.GetCampgroundsInState(StateId);
                }
                else
                {
                    AllCampgrounds = await da.GetCampgroundsInState(StateId, await CampgroundListHelper.GetLoginId());

                    // The banner loads only online and is shown only when it has an image URL. An
                    // exception here reaches the catch below, so the page shows Error even though
                    // the campgrounds loaded.
                    InHouseBanner = await da.GetRandomBannerAd(0);
                    IsBannerAdVisible = InHouseBanner != null && !string.IsNullOrEmpty(InHouseBanner.ImageURL);
                }

                // The Empty layout is chosen before Cities is built, so the filter has no choices
                // in that case.
                if (AllCampgrounds.Count == 0)
                {
                    CurrentState = LayoutState.Empty;
                    return;
                }

                // "All Cities" comes first, followed by each distinct non-empty city in ascending
                // order. For rows with cities B, A, B and one with no city, the list is All
                // Cities, A, B.
                Cities = new ObservableCollection<string>(new[] { AllCities }.Concat(
                    AllCampgrounds.Select(x => x.City).Where(x => !string.IsNullOrEmpty(x)).Distinct().OrderBy(x => x)));
                // Resetting the selection before ApplyFilter makes the first display cover the
                // whole state.
                SelectedCity = AllCities;

                ApplyFilter();
                CurrentState = LayoutState.Success;
            }
            catch (Exception)
            {
                CurrentState = LayoutState.Error;
            }
        }

        private void ApplyFilter()
        {
            IEnumerable<StateCampground> campgrounds = AllCampgrounds;

            // A null selection is handled like All Cities. The comparison is exact, so only rows
            // whose City equals the picked string remain.
            if (SelectedCity != null && SelectedCity != AllCities)
            {
                campgrounds = campgrounds.Where(x => x.City == SelectedCity);
            }

            // Sort Id 2 orders by city and then by name within each city. Any other sort, or none,
            // orders by name alone.
            if (SelectedSort != null && SelectedSort.Id == 2)
            {
                campgrounds = campgrounds.OrderBy(x => x.City).ThenBy(x => x.Campground);
            }
            else
            {
                campgrounds = campgrounds.OrderBy(x => x.Campground);
            }

            // A new collection replaces the bound list each time, and the count text and map are
            // rebuilt from the same filtered rows so all three stay in step.
            DisplayCampgrounds = new ObservableCollection<StateCampground>(campgrounds);
            CampgroundCount = CampgroundListHelper.CountText(DisplayCampgrounds.Count);
            Map = CampgroundListHelper.CreateMap(DisplayCampgrounds, x => x.Campground, x => x.Latitude, x => x.Longitude);
        }
    }
}
