/*
 * Wraps the club's REST API and the Google Directions API behind typed async methods. Each public
 * method builds a path and query string, sends it through Send, and deserializes the JSON reply
 * into a model. Request bodies come from anonymous objects or payload types. Methods built on
 * GetList return an empty collection on an HTTP request failure, and those built on GetOrDefault
 * return null. All other calls let the exception reach the caller. Every instance shares one
 * static HttpClient.
 */
using MelbeNor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace MelbeNor.Helpers
{
    public class DataAccess
    {
        /// <summary>
        /// Reused for every request from every instance. It has no base address, so Send always
        /// builds the full URI itself.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Read again on every access, so the CAMPCLUB_API_URL environment variable overrides the
        /// default. Paths are appended by plain concatenation, so the base must end with "/".
        /// </summary>
        public static string BaseUrl => Environment.GetEnvironmentVariable("CAMPCLUB_API_URL") ?? "https://www.campclub-api.example/api/mobile/";

        /// <summary>
        /// Same override pattern through DIRECTIONS_API_URL; GetDirections appends a query string
        /// beginning with "?".
        /// </summary>
        static string DirectionsUrl => Environment.GetEnvironmentVariable("DIRECTIONS_API_URL") ?? "https://maps.googleapis.com/maps/api/directions/json";

        public DataAccess()
        {
        }

        #region Requests

        /// <summary>
        /// Every request passes through here. A relative path is prefixed with BaseUrl, and a
        /// non-null body is sent as UTF-8 JSON. A non-success status throws HttpRequestException
        /// through EnsureSuccessStatusCode. The reply text is then deserialized to T.
        /// </summary>
        async Task<T> Send<T>(HttpMethod method, string path, object body = null)
        {
            // A path starting with "http" is used as an absolute URI; this is how GetDirections
            // reaches the directions endpoint through the same helper.
            var request = new HttpRequestMessage(method, path.StartsWith("http") ? path : BaseUrl + path);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            // For Delete and the fire-and-forget posts, T is object, so the reply is parsed and
            // then discarded.
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        Task<T> Get<T>(string path) => Send<T>(HttpMethod.Get, path);

        Task<T> Post<T>(string path, object body) => Send<T>(HttpMethod.Post, path, body);

        Task Delete(string path) => Send<object>(HttpMethod.Delete, path);

        /// <summary>
        /// Catches only HttpRequestException, which covers connection failures and non-success
        /// statuses. JSON errors, timeouts and other exceptions still propagate.
        /// </summary>
        async Task<T> GetOrDefault<T>(string path) where T : class
        {
            try
            {
                return await Get<T>(path);
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        async Task<ObservableCollection<T>> GetList<T>(string path)
        {
            // A failed request, or a JSON null body, becomes an empty collection, so callers can
            // bind the result without a null check.
            return await GetOrDefault<ObservableCollection<T>>(path) ?? new ObservableCollection<T>();
        }

        /// <summary>
        /// Formats the value in the invariant culture, so 45.5 stays "45.5" rather than "45,5",
        /// then percent-encodes it for a path segment or query value; a null value becomes an empty
        /// string.
        /// </summary>
        static string Q(object value) => Uri.EscapeDataString(Convert.ToString(value, CultureInfo.InvariantCulture));

        #endregion

        #region Login and Account

        /// <summary>
        /// Sends the credentials and the caller's attempt count in the body; the reply carries
        /// success and lockout flags and an Attempts value.
        /// </summary>
        public async Task<AttemptLogin> AttemptLogin(string email, string password, int attempts) =>
            await Post<AttemptLogin>("login", new { Email = email, Password = password, Attempts = attempts });

        public async Task<bool> SavePasswordToken(string email) => await Post<bool>("passwordtoken", new { Email = email });

        public async Task<LocateAccountComboData> GetLocateAccountComboData() => await Get<LocateAccountComboData>("locateaccount/combodata");

        /// <summary>
        /// Uses the plain states route, unlike GetStatesWithCampgrounds, which uses the
        /// campgroundstates route.
        /// </summary>
        public async Task<ObservableCollection<State>> GetStatesForCountryId(int countryId) => await GetList<State>("countries/" + countryId + "/states");

        public async Task<LocateMemberResponse> LocateMember(string memberType, string idNumber, string firstName, string lastName, int stateId) =>
            await Post<LocateMemberResponse>("members/locate", new { MemberType = memberType, IdNumber = idNumber, FirstName = firstName, LastName = lastName, StateId = stateId });

        /// <summary>
        /// The magstrip id is a free-form string, so it is escaped before going into the path.
        /// </summary>
        public async Task<LocateMemberResponse> GetMemberByMagstripId(string magstripId) => await Get<LocateMemberResponse>("members/magstrip/" + Q(magstripId));

        public async Task<RegisterResponse> RegisterAccount(RegisterAccountPayload payload) => await Post<RegisterResponse>("register", payload);

        /// <summary>
        /// Sends loginId in the query; GetMemberDataForMobileHome requests the same route without
        /// it.
        /// </summary>
        public async Task<Member> GetMemberData(int loginId, int idNumber) => await Get<Member>("members/" + idNumber + "?loginId=" + loginId);

        public async Task<Member> GetMemberDataForMobileHome(int idNumber) => await Get<Member>("members/" + idNumber);

        /// <summary>
        /// Posts the payload and ignores whatever body comes back.
        /// </summary>
        public async Task SaveMemberAccountUpdate(MemberAccountUpdatePayload payload) => await Post<object>("accountupdates", payload);

        public async Task<ObservableCollection<MemberAccountUpdate>> GetMemberAccountUpdates(int idNumber) => await GetList<MemberAccountUpdate>("members/" + idNumber + "/accountupdates");

        public async Task DeleteMemberAccountUpdate(int accountUpdateId) => await Delete("accountupdates/" + accountUpdateId);

        public async Task<ObservableCollection<MemberOrder>> GetMemberOrders(int idNumber) => await GetList<MemberOrder>("members/" + idNumber + "/orders");

        public async Task<ObservableCollection<Commission>> GetMemberCommissions(int idNumber) => await GetList<Commission>("members/" + idNumber + "/commissions");

        #endregion

        #region Favorites, Visited and Notes

        public async Task<FavoriteCheck> CheckIfFavorite(int loginId, int idNumber) => await Get<FavoriteCheck>("favorites/check?loginId=" + loginId + "&idNumber=" + idNumber);

        /// <summary>
        /// Returns the id the server assigns, which DeleteFavorite later takes.
        /// </summary>
        public async Task<int> SaveFavorite(int loginId, int idNumber) => await Post<int>("favorites", new SaveUserFavoritePayload { LoginId = loginId, IdNumber = idNumber });

        public async Task DeleteFavorite(int favoriteId) => await Delete("favorites/" + favoriteId);

        public async Task<ObservableCollection<Favorite>> GetUserFavoritesForMobileHome(int loginId) => await GetList<Favorite>("favorites?loginId=" + loginId);

        public async Task<UserRecentlyVisitedCGCheck> CheckIfVisited(int loginId, int idNumber) => await Get<UserRecentlyVisitedCGCheck>("visited/check?loginId=" + loginId + "&idNumber=" + idNumber);

        /// <summary>
        /// Sends the same SaveUserFavoritePayload type as SaveFavorite, carrying the LoginId and
        /// IdNumber pair.
        /// </summary>
        public async Task<int> SaveUserRecentlyVisitedCG(int loginId, int idNumber) => await Post<int>("visited", new SaveUserFavoritePayload { LoginId = loginId, IdNumber = idNumber });

        public async Task DeleteUserRecentlyVisitedCG(int recentlyVisitedId) => await Delete("visited/" + recentlyVisitedId);

        public async Task<ObservableCollection<UserRecentlyVisitedCG>> GetUserRecentlyVisitedCGs(int loginId) => await GetList<UserRecentlyVisitedCG>("visited?loginId=" + loginId);

        public async Task<ObservableCollection<Note>> GetNotesByCampgroundId(int idNumber, int loginId) => await GetList<Note>("notes?loginId=" + loginId + "&idNumber=" + idNumber);

        public async Task<ObservableCollection<Note>> GetAllUserCampgroundNotes(int loginId) => await GetList<Note>("notes?loginId=" + loginId);

        /// <summary>
        /// Unlike the list calls, this returns null rather than an empty object when the request
        /// fails.
        /// </summary>
        public async Task<Note> GetUserCampgroundNoteById(int noteId) => await GetOrDefault<Note>("notes/" + noteId);

        public async Task SaveUserCampgroundNote(UserCampgroundNotePayload payload) => await Post<object>("notes", payload);

        public async Task DeleteUserCampgroundNote(int noteId) => await Delete("notes/" + noteId);

        #endregion

        #region Campgrounds

        /// <summary>
        /// Uses Get directly, so a failed request throws instead of returning null.
        /// </summary>
        public async Task<Campground> GetCampgroundDetails(int idNumber, int loginId) => await Get<Campground>("campgrounds/" + idNumber + "?loginId=" + loginId);

        /// <summary>
        /// A failed request yields null, so callers must handle the case where no ad is returned.
        /// </summary>
        public async Task<BannerAd> GetRandomBannerAd(int zoneId) => await GetOrDefault<BannerAd>("bannerads/random?zoneId=" + zoneId);

        public async Task<ObservableCollection<Country>> GetCountriesWithCampgrounds() => await GetList<Country>("countries");

        public async Task<ObservableCollection<State>> GetStatesWithCampgrounds(int countryId) => await GetList<State>("countries/" + countryId + "/campgroundstates");

        public async Task<ObservableCollection<StateCampground>> GetCampgroundsInState(int stateId, int loginId) => await GetList<StateCampground>("states/" + stateId + "/campgrounds?loginId=" + loginId);

        /// <summary>
        /// The search text is escaped; a null text is sent as an empty value.
        /// </summary>
        public async Task<ObservableCollection<StateCampground>> SearchCampgrounds(string searchText, int loginId) => await GetList<StateCampground>("campgrounds/search?text=" + Q(searchText) + "&loginId=" + loginId);

        public async Task<ObservableCollection<Amenity>> GetAmenities() => await GetList<Amenity>("amenities");

        /// <summary>
        /// amenityIds is sent as one escaped string, and exactMatch is formatted as "True" or
        /// "False".
        /// </summary>
        public async Task<ObservableCollection<StateCampground>> AmenitySearch(int countryId, int stateId, string amenityIds, bool exactMatch, int loginId) =>
            await GetList<StateCampground>("campgrounds/amenitysearch?countryId=" + countryId + "&stateId=" + stateId + "&amenityIds=" + Q(amenityIds) + "&exactMatch=" + exactMatch + "&loginId=" + loginId);

        /// <summary>
        /// Coordinates go through Q, so the decimal separator stays "." on every device locale.
        /// </summary>
        public async Task<ObservableCollection<StateCampground>> GetParksNearby(double latitude, double longitude, int loginId) =>
            await GetList<StateCampground>("campgrounds/nearby?latitude=" + Q(latitude) + "&longitude=" + Q(longitude) + "&loginId=" + loginId);

        /// <summary>
        /// Same route as GetNewCampgrounds, with loginId fixed at 0.
        /// </summary>
        public async Task<ObservableCollection<StateCampground>> GetNewCampgroundsForHome() => await GetList<StateCampground>("campgrounds/new?loginId=0");

        public async Task<ObservableCollection<StateCampground>> GetNewCampgrounds(int loginId) => await GetList<StateCampground>("campgrounds/new?loginId=" + loginId);

        public async Task<ObservableCollection<DiscountedTent>> GetDiscountedTents(int loginId) => await GetList<DiscountedTent>("campgrounds/tents?loginId=" + loginId);

        public async Task<ObservableCollection<RentalAccommodation>> GetRentalAccommodations(int loginId) => await GetList<RentalAccommodation>("campgrounds/rentals?loginId=" + loginId);

        public async Task<ObservableCollection<Testimonial>> GetCampgroundTestimonials(int idNumber) => await GetList<Testimonial>("campgrounds/" + idNumber + "/testimonials");

        public async Task<bool> SaveCampgroundTestimonial(int idNumber, string firstName, string lastName, string email, string comment) =>
            await Post<bool>("campgrounds/" + idNumber + "/testimonials", new { FirstName = firstName, LastName = lastName, Email = email, Comment = comment });

        public async Task<ObservableCollection<DirectoryUpdate>> GetCampgroundUpdates(int idNumber) => await GetList<DirectoryUpdate>("campgrounds/" + idNumber + "/updates");

        /// <summary>
        /// Fetches the whole offline dataset in one request; a failure throws.
        /// </summary>
        public async Task<OfflineCampgroundData> GetOfflineData() => await Get<OfflineCampgroundData>("offlinedata");

        #endregion

        #region Trip Routing

        /// <summary>
        /// Builds an absolute URL, so Send skips BaseUrl. Waypoints are joined with "|" before
        /// escaping, and a null list sends an empty value. Example: ["A", "B"] becomes "A|B", which
        /// is sent as "A%7CB".
        /// </summary>
        public async Task<GoogleDirectionsResponse.Root> GetDirections(string origin, string destination, List<string> waypoints) =>
            await Get<GoogleDirectionsResponse.Root>(DirectionsUrl + "?origin=" + Q(origin) + "&destination=" + Q(destination) + "&waypoints=" + Q(string.Join("|", waypoints ?? new List<string>())));

        /// <summary>
        /// Posts the route polyline and radius in the body. It uses Post rather than GetList, so a
        /// failure throws instead of returning an empty list.
        /// </summary>
        public async Task<ObservableCollection<StateCampground>> GetCampgroundsAlongRoute(string overviewPolyline, int distanceRadius, int loginId) =>
            await Post<ObservableCollection<StateCampground>>("campgrounds/alongroute", new { OverviewPolyline = overviewPolyline, DistanceRadius = distanceRadius, LoginId = loginId });

        /// <summary>
        /// Posts the whole TripRoute as JSON and returns the string the server replies with.
        /// </summary>
        public async Task<string> SaveTripRoute(TripRoute tripRoute) => await Post<string>("triproutes", tripRoute);

        public async Task<ObservableCollection<TripRoute>> GetTripRoutes(int loginId) => await GetList<TripRoute>("triproutes?loginId=" + loginId);

        /// <summary>
        /// The trip id is escaped for the path, and a failed lookup yields null.
        /// </summary>
        public async Task<TripRoute> GetTripRoute(string tripId) => await GetOrDefault<TripRoute>("triproutes/" + Q(tripId));

        #endregion
    }
}
