/*
 * Drives a trip-planning page. The user gives a start, an end and up to ten extra stops, and the
 * view model fetches driving directions through DataAccess and lists each step's instruction. When
 * requested, it also finds campgrounds within a radius of the route, then draws the route, leg
 * endpoints and campgrounds on a map. A trip id reopens a saved trip: InitializeAsync fills the
 * form from the stored TripRoute and routes it at once. A signed-in user can save the current form
 * as a trip, and visibility flags switch the page between the options form and the results, while
 * CurrentState drives the loading, error and custom layouts.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace MelbeNor.ViewModels
{
    public class TripRoutingPageViewModel : BaseViewModel, IAsyncInitialization
    {
        private DataAccess da;
        /// <summary>
        /// The owning page, used here only to show alert dialogs.
        /// </summary>
        private Page _Page;
        /// <summary>
        /// Loaded in InitializeAsync and null until then, which LoginId treats the same as signed
        /// out.
        /// </summary>
        private UserAccount UserAccount;

        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        #region Commands
        public ICommand RouteTripCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand OfflineModeSettingsCommand { get; set; }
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

        /// <summary>
        /// True by default because the options form is what shows first; CancelCommand returns to
        /// it.
        /// </summary>
        private bool _IsOptionsVisible = true;
        public bool IsOptionsVisible
        {
            get { return _IsOptionsVisible; }
            set
            {
                _IsOptionsVisible = value;
                OnPropertyChanged(nameof(IsOptionsVisible));
            }
        }

        private string _From;
        public string From
        {
            get { return _From; }
            set
            {
                _From = value;
                OnPropertyChanged(nameof(From));
            }
        }

        private string _To;
        public string To
        {
            get { return _To; }
            set
            {
                _To = value;
                OnPropertyChanged(nameof(To));
            }
        }

        private bool _IncludePAParks;
        public bool IncludePAParks
        {
            get { return _IncludePAParks; }
            set
            {
                _IncludePAParks = value;
                OnPropertyChanged(nameof(IncludePAParks));
                // The radius entry is enabled exactly when park search is switched on through this
                // setter.
                IsDistanceRadiusEnabled = value;
            }
        }

        /// <summary>
        /// Kept as text for binding to an entry; RouteTrip and SaveTripRoute parse it, and anything
        /// that is not a whole number becomes 0.
        /// </summary>
        private string _DistanceRadius;
        public string DistanceRadius
        {
            get { return _DistanceRadius; }
            set
            {
                _DistanceRadius = value;
                OnPropertyChanged(nameof(DistanceRadius));
            }
        }

        private bool _IsDistanceRadiusEnabled;
        public bool IsDistanceRadiusEnabled
        {
            get { return _IsDistanceRadiusEnabled; }
            set
            {
                _IsDistanceRadiusEnabled = value;
                OnPropertyChanged(nameof(IsDistanceRadiusEnabled));
            }
        }

        private string _AdditionalStops;
        public string AdditionalStops
        {
            get { return _AdditionalStops; }
            set
            {
                _AdditionalStops = value;
                OnPropertyChanged(nameof(AdditionalStops));
            }
        }

        private bool _IsListVisible;
        public bool IsListVisible
        {
            get { return _IsListVisible; }
            set
            {
                _IsListVisible = value;
                OnPropertyChanged(nameof(IsListVisible));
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

        private bool _IsDirectionsVisible;
        public bool IsDirectionsVisible
        {
            get { return _IsDirectionsVisible; }
            set
            {
                _IsDirectionsVisible = value;
                OnPropertyChanged(nameof(IsDirectionsVisible));
            }
        }

        private ObservableCollection<string> _Directions;
        public ObservableCollection<string> Directions
        {
            get { return _Directions; }
            set
            {
                _Directions = value;
                OnPropertyChanged(nameof(Directions));
            }
        }

        private bool _IsSaveTripRouteVisible;
        public bool IsSaveTripRouteVisible
        {
            get { return _IsSaveTripRouteVisible; }
            set
            {
                _IsSaveTripRouteVisible = value;
                OnPropertyChanged(nameof(IsSaveTripRouteVisible));
            }
        }

        /// <summary>
        /// Counters shown as length/maximum; they are recomputed by the TripTitle and
        /// TripDescription setters.
        /// </summary>
        private string _TitleCount = "0/100";
        public string TitleCount
        {
            get { return _TitleCount; }
            set
            {
                _TitleCount = value;
                OnPropertyChanged(nameof(TitleCount));
            }
        }

        private string _TripTitle;
        public string TripTitle
        {
            get { return _TripTitle; }
            set
            {
                // Text over 100 characters is cut before storing and the counter is computed from
                // the stored value, so pasting 120 characters keeps the first 100 and shows
                // 100/100; null counts as 0.
                _TripTitle = Limit(value, 100);
                OnPropertyChanged(nameof(TripTitle));
                TitleCount = (_TripTitle ?? "").Length + "/100";
            }
        }

        private string _DescriptionCount = "0/500";
        public string DescriptionCount
        {
            get { return _DescriptionCount; }
            set
            {
                _DescriptionCount = value;
                OnPropertyChanged(nameof(DescriptionCount));
            }
        }

        private string _TripDescription;
        public string TripDescription
        {
            get { return _TripDescription; }
            set
            {
                // Same scheme as TripTitle with a 500-character cap.
                _TripDescription = Limit(value, 500);
                OnPropertyChanged(nameof(TripDescription));
                DescriptionCount = (_TripDescription ?? "").Length + "/500";
            }
        }

        #endregion Bindable Properties

        public TripRoutingPageViewModel(INavigation navigation, Page page, string tripId)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();

            OfflineModeSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });

            // Routing needs online services, so offline mode shows the custom InOfflineMode view
            // and returns before Map, Initialization and every command except
            // OfflineModeSettingsCommand are created.
            if (OfflineMode)
            {
                CurrentState = LayoutState.Custom;
                CustomState = "InOfflineMode";
                return;
            }

            // Without a connection the app root becomes the no-internet page, again leaving Map,
            // the other commands and Initialization unset.
            if (IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            // One Map instance serves every route of this page; DrawRoute clears it before each
            // drawing.
            Map = new Map();

            RouteTripCommand = new Command(async () =>
            {
                await RouteTrip();
            });

            SaveCommand = new Command(async () =>
            {
                await SaveTripRoute();
            });

            // Only swaps the results back for the form; the entered values, directions and
            // campgrounds are kept, so routing again starts from the same input.
            CancelCommand = new Command(() =>
            {
                IsMapVisible = false;
                IsListVisible = false;
                IsDirectionsVisible = false;
                IsSaveTripRouteVisible = false;
                IsOptionsVisible = true;
            });

            Initialization = InitializeAsync(tripId);
        }

        /// <summary>
        /// Null and strings within the limit come back unchanged; a 7-character string with
        /// maxLength 5 gives its first 5 characters.
        /// </summary>
        private static string Limit(string text, int maxLength)
        {
            return text != null && text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }

        /// <summary>
        /// 0 stands for no signed-in user: SaveTripRoute refuses to save then, and the campground
        /// search receives 0.
        /// </summary>
        private int LoginId
        {
            get { return UserAccount != null && UserAccount.IsLoggedIn ? UserAccount.LoginId : 0; }
        }

        private async Task InitializeAsync(string tripId)
        {
            // The account is read before anything else, even for a new trip, so LoginId is ready
            // by the time the user saves.
            UserAccount = await new LoginDatabase().GetUserAccountAsync();

            // A new trip has nothing to load, so the empty form shows straight away.
            if (string.IsNullOrEmpty(tripId))
            {
                CurrentState = LayoutState.Success;
                return;
            }

            TripRoute tripRoute = await da.GetTripRoute(tripId);

            // A trip id that DataAccess cannot resolve shows the Error layout and leaves the form
            // empty.
            if (tripRoute == null)
            {
                CurrentState = LayoutState.Error;
                return;
            }

            From = tripRoute.From;
            To = tripRoute.To;
            AdditionalStops = tripRoute.AdditionalStops;
            // Going through the property setter also sets IsDistanceRadiusEnabled to match.
            IncludePAParks = tripRoute.IncludePAParks;
            DistanceRadius = tripRoute.DistanceRadius.ToString();
            // Stored title and description still pass through the length caps in their setters.
            TripTitle = tripRoute.Title;
            TripDescription = tripRoute.Description;

            // A loaded trip opens on its results rather than the form; RouteTrip sets the final
            // layout state.
            await RouteTrip();
        }

        private async Task RouteTrip()
        {
            // Missing endpoints show the Error layout rather than an alert.
            if (string.IsNullOrWhiteSpace(From) || string.IsNullOrWhiteSpace(To))
            {
                CurrentState = LayoutState.Error;
                return;
            }

            // Each line is one stop, trimmed, with blank lines dropped: Dallas, TX on one line, an
            // empty line, then Austin, TX with trailing spaces gives exactly two stops. Null text
            // gives none.
            List<string> stops = (AdditionalStops ?? "").Split('\n').Select(x => x.Trim()).Where(x => x != "").ToList();

            // More than 10 stops are refused with an alert before any request is made, and the
            // form stays as it is.
            if (stops.Count > 10)
            {
                await _Page.DisplayAlert("Trip Routing", "Please enter no more than 10 additional stops.", "OK");
                return;
            }

            // A failed parse leaves distanceRadius at 0, which only matters when parks are
            // included: 25 gives 25, while 25.5 or an empty entry gives 0 and triggers the alert
            // below.
            int.TryParse(DistanceRadius, out int distanceRadius);

            if (IncludePAParks && distanceRadius <= 0)
            {
                await _Page.DisplayAlert("Trip Routing", "Please enter how many miles from your route to search for parks.", "OK");
                return;
            }

            CurrentState = LayoutState.Loading;

            GoogleDirectionsResponse.Root directions;

            // Only HttpRequestException is caught and then handled like an unusable response;
            // other exception types are not caught in this method.
            try
            {
                directions = await da.GetDirections(From.Trim(), To.Trim(), stops);
            }
            catch (HttpRequestException)
            {
                directions = null;
            }

            // Anything but status OK with at least one route shows the Error layout; earlier
            // Directions and campgrounds are not touched.
            if (directions == null || directions.status != "OK" || directions.routes == null || directions.routes.Count == 0)
            {
                CurrentState = LayoutState.Error;
                return;
            }

            // Only the first returned route is used, and the steps of all its legs are flattened
            // in travel order, so legs of 4, 6 and 5 steps give 15 directions.
            GoogleDirectionsResponse.Route route = directions.routes[0];
            List<GoogleDirectionsResponse.Step> steps = route.legs.SelectMany(x => x.steps).ToList();

            // Instructions are used as received, so they may contain HTML markup.
            Directions = new ObservableCollection<string>(steps.Select(x => x.html_instructions));

            if (IncludePAParks)
            {
                // Sends the whole route's encoded overview polyline with the radius from the form
                // and LoginId, which is 0 when nobody is signed in.
                DisplayCampgrounds = await da.GetCampgroundsAlongRoute(route.overview_polyline.points, distanceRadius, LoginId);
            }
            else
            {
                // An empty list rather than null keeps DrawRoute's campground loop and the Count
                // check below working.
                DisplayCampgrounds = new ObservableCollection<StateCampground>();
            }

            // Must follow the DisplayCampgrounds assignment, because DrawRoute adds a pin for each
            // campground in it.
            DrawRoute(route, steps);

            IsOptionsVisible = false;
            IsMapVisible = true;
            IsDirectionsVisible = true;
            // The campground list appears only when the search found at least one.
            IsListVisible = DisplayCampgrounds.Count > 0;
            IsSaveTripRouteVisible = true;
            CurrentState = LayoutState.Success;
        }

        private void DrawRoute(GoogleDirectionsResponse.Route route, List<GoogleDirectionsResponse.Step> steps)
        {
            // Clearing first keeps pins and the line of an earlier route off the map.
            Map.Pins.Clear();
            Map.MapElements.Clear();

            // The line joins every step's start point and then the last step's end point, so n
            // steps give n + 1 positions; Last needs at least one step.
            List<Position> path = steps.Select(x => new Position(x.start_location.lat, x.start_location.lng)).ToList();
            path.Add(new Position(steps.Last().end_location.lat, steps.Last().end_location.lng));

            Polyline line = new Polyline { StrokeColor = Color.Blue, StrokeWidth = 5 };

            foreach (Position position in path)
            {
                line.Geopath.Add(position);
            }

            Map.MapElements.Add(line);

            // One place pin per leg start plus one for the last leg's end, so a route with two
            // extra stops, and therefore three legs, gets four place pins.
            foreach (GoogleDirectionsResponse.Leg leg in route.legs)
            {
                Map.Pins.Add(new Pin { Label = leg.start_address, Type = PinType.Place, Position = new Position(leg.start_location.lat, leg.start_location.lng) });
            }

            GoogleDirectionsResponse.Leg lastLeg = route.legs.Last();
            Map.Pins.Add(new Pin { Label = lastLeg.end_address, Type = PinType.Place, Position = new Position(lastLeg.end_location.lat, lastLeg.end_location.lng) });

            foreach (StateCampground campground in DisplayCampgrounds)
            {
                // Campground coordinates are text parsed with the invariant culture, so a dot is
                // the decimal separator; a campground whose latitude or longitude fails to parse
                // is left off the map without an error.
                if (double.TryParse(campground.Latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude)
                    && double.TryParse(campground.Longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
                {
                    Map.Pins.Add(new Pin { Label = campground.Campground, Type = PinType.SavedPin, Position = new Position(latitude, longitude) });
                }
            }

            // The view centres on the path's bounding box; each span is the box size with a
            // 0.1-degree floor plus 20 percent, so 2 degrees tall gives 2.4 and a tiny trip still
            // gets 0.12. Campground pins do not widen the box.
            double minLatitude = path.Min(x => x.Latitude), maxLatitude = path.Max(x => x.Latitude);
            double minLongitude = path.Min(x => x.Longitude), maxLongitude = path.Max(x => x.Longitude);

            Map.MoveToRegion(new MapSpan(new Position((minLatitude + maxLatitude) / 2, (minLongitude + maxLongitude) / 2),
                Math.Max(maxLatitude - minLatitude, 0.1) * 1.2, Math.Max(maxLongitude - minLongitude, 0.1) * 1.2));
        }

        private async Task SaveTripRoute()
        {
            // The trip is stored under the login id, so saving needs a signed-in user.
            if (LoginId == 0)
            {
                await _Page.DisplayAlert("Trip Routing", "Please log in to your account to save trip routes.", "OK");
                return;
            }

            if (string.IsNullOrWhiteSpace(TripTitle))
            {
                await _Page.DisplayAlert("Trip Routing", "Please enter a title for this trip route.", "OK");
                return;
            }

            // Parsed as in RouteTrip, so an unparsable radius is saved as 0.
            int.TryParse(DistanceRadius, out int distanceRadius);

            // TripId is sent empty even when the page was opened from a saved trip, whose id is
            // not kept; null description and stops are sent as empty strings, and DateSaved is
            // local device time.
            string tripId = await da.SaveTripRoute(new TripRoute
            {
                TripId = "",
                LoginId = LoginId,
                Title = TripTitle,
                Description = TripDescription ?? "",
                DateSaved = DateTime.Now,
                From = From,
                To = To,
                AdditionalStops = AdditionalStops ?? "",
                IncludePAParks = IncludePAParks,
                DistanceRadius = distanceRadius
            });

            // A null or empty id back is taken as failure, and the save button stays visible so
            // the user can retry.
            if (string.IsNullOrEmpty(tripId))
            {
                await _Page.DisplayAlert("Trip Routing", "Unable to save your trip route, please try again.", "OK");
                return;
            }

            // Hiding the save button after success keeps this result from being saved again until
            // the trip is routed anew, which shows the button again.
            IsSaveTripRouteVisible = false;
            await _Page.DisplayAlert("Trip Routing", "Your trip route has been saved.", "OK");
        }
    }
}
