/*
 * Shows the results of a text search over campgrounds, as a list or as a map. The constructor
 * stores the search text and wires the list/map toggle and the link to offline-data settings.
 * Unless it redirects to NoInternetPage, it then starts InitializeAsync. In offline mode the
 * search runs locally over every stored campground; online it goes to DataAccess with the user's
 * login id. Results land in DisplayCampgrounds, CampgroundListHelper builds the map from them, and
 * CurrentState ends as Success, Empty, Error or the NoOfflineData custom state.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace MelbeNor.ViewModels
{
    public class SearchPageViewModel : BaseViewModel, IAsyncInitialization
    {
        DataAccess da;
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

        private string _SearchText;
        public string SearchText
        {
            get { return _SearchText; }
            set
            {
                _SearchText = value;
                OnPropertyChanged(nameof(SearchText));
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

        public SearchPageViewModel(INavigation navigation, string searchText)
        {
            Navigation = navigation;
            da = new DataAccess();
            SearchText = searchText;
            // Copies the mode once, at construction, for the page to bind to; later changes to
            // OfflineMode are not reflected here.
            InOfflineMode = OfflineMode;

            ToolBarItemCommand = new Command(() =>
            {
                // IsListVisible is kept as the inverse of IsMapVisible, and the toolbar text names
                // the view the next tap shows, so it reads "List" while the map is visible.
                IsMapVisible = !IsMapVisible;
                IsListVisible = !IsMapVisible;
                ToolBarItemText = IsMapVisible ? "List" : "Map";
            });

            OfflineModeSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            // Offline searches need no connection, so only online ones are redirected. The
            // commands above are already assigned when this returns.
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
                // A null search becomes empty text, which the offline filter matches against every
                // non-null field.
                string text = SearchText ?? "";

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
                    // A campground is kept when its name, city, state or zip code contains the
                    // text, ignoring case. For example, "pine" keeps a campground whose city is
                    // "Pinedale".
                    DisplayCampgrounds = new ObservableCollection<StateCampground>(campgrounds.Where(x =>
                        Contains(x.Campground, text) || Contains(x.City, text) || Contains(x.State, text) || Contains(x.Zipcode, text)));
                }
                else
                {
                    DisplayCampgrounds = await da.SearchCampgrounds(text, await CampgroundListHelper.GetLoginId());
                }

                // Checked before the map is built, so an empty result shows the Empty layout and
                // leaves Map unset.
                if (DisplayCampgrounds.Count == 0)
                {
                    CurrentState = LayoutState.Empty;
                    return;
                }

                Map = CampgroundListHelper.CreateMap(DisplayCampgrounds, x => x.Campground, x => x.Latitude, x => x.Longitude);
                CurrentState = LayoutState.Success;
            }
            catch (Exception)
            {
                // Any exception, from the local store or the remote search, ends in the Error
                // layout.
                CurrentState = LayoutState.Error;
            }
        }

        private static bool Contains(string value, string text)
        {
            // Null fields never match. IndexOf returns 0 for empty text, so empty text matches any
            // non-null value.
            return value != null && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
