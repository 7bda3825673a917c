/*
 * Finds campgrounds near the user and shows them either as a list or as map pins. The constructor
 * can leave early: offline mode shows the InOfflineMode custom state, and with no connection the
 * main page is replaced by NoInternetPage. Otherwise it creates the Map and the toggle, settings
 * and search commands, and starts InitializeAsync. InitializeAsync resolves a device location and
 * hands it to Search, which loads parks around a position, rebuilds the pins, recentres the map
 * and picks the layout. ToolBarItemText also records the current view: "List" means the map is
 * showing, and "Map" means the list is.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace MelbeNor.ViewModels
{
    public class ParksNearbyPageViewModel : BaseViewModel, IAsyncInitialization
    {
        private DataAccess da;
        private Page _Page;
        private Location Location;

        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        #region Commands
        public ICommand SettingsCommand { get; set; }
        public ICommand SearchAreaCommand { get; set; }
        public ICommand OfflineDataSettingsCommand { get; set; }
        #endregion

        #region Bindable Properties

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

        private string _ToolBarItemText;
        public string ToolBarItemText
        {
            get { return _ToolBarItemText; }
            set
            {
                _ToolBarItemText = value;
                OnPropertyChanged(nameof(ToolBarItemText));
            }
        }

        private ICommand _ToolBarItemCommand;
        public ICommand ToolBarItemCommand
        {
            get { return _ToolBarItemCommand; }
            set
            {
                _ToolBarItemCommand = value;
                OnPropertyChanged(nameof(ToolBarItemCommand));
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

        private ObservableCollection<StateCampground> _Campgrounds;
        public ObservableCollection<StateCampground> Campgrounds
        {
            get { return _Campgrounds; }
            set
            {
                _Campgrounds = value;
                OnPropertyChanged(nameof(Campgrounds));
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

        #endregion Bindable Properties

        public ParksNearbyPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();

            OfflineDataSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            // Returning here leaves Map, ToolBarItemCommand, SettingsCommand, SearchAreaCommand
            // and Initialization unassigned, so only the offline-data settings command exists in
            // this mode.
            if (OfflineMode)
            {
                CurrentState = LayoutState.Custom;
                CustomState = "InOfflineMode";
                return;
            }

            if (IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            Map = new Map();
            ToolBarItemText = "Map";
            ToolBarItemCommand = new Command(ToggleView);

            SettingsCommand = new Command(() =>
            {
                AppInfo.ShowSettingsUI();
            });

            SearchAreaCommand = new Command(async () =>
            {
                // Searches around the centre of the region the user is viewing. If the map has not
                // reported a visible region yet, it falls back to a new location lookup.
                await (Map.VisibleRegion != null ? Search(Map.VisibleRegion.Center) : InitializeAsync());
            });

            Initialization = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            try
            {
                // The cached location is used when there is one. Otherwise a medium-accuracy fix
                // is requested with a 10-second timeout, and an exception from either call is
                // handled like having no location.
                Location = await Geolocation.GetLastKnownLocationAsync()
                    ?? await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)));
            }
            catch (Exception)
            {
                Location = null;
            }

            if (Location == null)
            {
                CurrentState = LayoutState.Custom;
                CustomState = "NoLocation";
                return;
            }

            await Search(new Position(Location.Latitude, Location.Longitude));
        }

        private async Task Search(Position center)
        {
            CurrentState = LayoutState.Loading;

            try
            {
                UserAccount userAccount = await new LoginDatabase().GetUserAccountAsync();
                // A login id of 0 is sent when no account is stored or the stored account is not
                // logged in.
                int loginId = userAccount != null && userAccount.IsLoggedIn ? userAccount.LoginId : 0;
                Campgrounds = await da.GetParksNearby(center.Latitude, center.Longitude, loginId);
            }
            catch (Exception)
            {
                // Returning here skips the pin rebuild, and the failed await never assigned
                // Campgrounds, so the previous results stay behind the Error layout.
                CurrentState = LayoutState.Error;
                return;
            }

            Map.Pins.Clear();

            foreach (StateCampground campground in Campgrounds)
            {
                // Coordinates arrive as strings and are parsed with the invariant culture, so a
                // dot separator works under any device locale. A campground whose latitude or
                // longitude fails to parse stays in the list but gets no pin.
                if (double.TryParse(campground.Latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude)
                    && double.TryParse(campground.Longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
                {
                    Map.Pins.Add(new Pin { Label = campground.Campground, Type = PinType.Place, Position = new Position(latitude, longitude) });
                }
            }

            // The span is 4 degrees of latitude by 4 of longitude around the search centre. The
            // map moves even when nothing was found.
            Map.MoveToRegion(new MapSpan(center, 4, 4));

            if (Campgrounds.Count == 0)
            {
                CurrentState = LayoutState.Empty;
                return;
            }

            // Keeps the user's current view: toolbar text "List" means the map was showing, so the
            // map is shown again. The first search, with text "Map", opens the list.
            ShowView(ToolBarItemText == "List" ? "Map" : "ListView");
        }

        private void ToggleView()
        {
            // Shows the opposite view: text "Map" means the list is showing, so the map is shown
            // and the text becomes "List", and vice versa.
            ShowView(ToolBarItemText == "Map" ? "Map" : "ListView");
        }

        private void ShowView(string view)
        {
            CustomState = view;
            CurrentState = LayoutState.Custom;
            // The toolbar text always names the view the next tap will switch to.
            ToolBarItemText = view == "Map" ? "List" : "Map";
        }
    }
}
