/*
 * Static helpers for campground list pages. They read the logged-in account's id from the local
 * login database and build country and state filter lists from either the local campground
 * database or the remote API. They also format a campground count and build a map with one pin per
 * row that has parseable coordinates, zoomed to fit those pins. The data-loading methods create a
 * fresh LoginDatabase, CampgroundDatabase or DataAccess on each call, so nothing is shared between
 * calls.
 */
using MelbeNor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace MelbeNor.Helpers
{
    public static class CampgroundListHelper
    {
        /// <summary>
        /// Returns the stored LoginId only when an account row exists and is marked logged in; a
        /// missing row or a logged-out row gives 0.
        /// </summary>
        public static async Task<int> GetLoginId()
        {
            LoginDatabase database = new LoginDatabase();
            UserAccount userAccount = await database.GetUserAccountAsync();

            if (userAccount != null && userAccount.IsLoggedIn)
            {
                return userAccount.LoginId;
            }
            return 0;
        }

        public static async Task<ObservableCollection<Country>> GetFilterCountries(bool offlineMode, IEnumerable<int> countryIds)
        {
            // offlineMode chooses the local SQLite copy instead of the web API; both sources
            // supply the countries that have campgrounds.
            ObservableCollection<Country> countries = offlineMode
                ? await new CampgroundDatabase().GetCountriesWithCampgrounds()
                : await new DataAccess().GetCountriesWithCampgrounds();

            // Keeps only countries whose Id is in countryIds, in source order; an empty countryIds
            // leaves just the "All Countries" entry added next.
            ObservableCollection<Country> result = new ObservableCollection<Country>(countries.Where(x => countryIds.Contains(x.Id)));
            // The sentinel Id 0 at index 0 is the value GetFilterStates treats as no country
            // selected.
            result.Insert(0, new Country { Id = 0, Name = "All Countries" });
            return result;
        }

        public static async Task<ObservableCollection<State>> GetFilterStates(bool offlineMode, int countryId, IEnumerable<int> stateIds)
        {
            ObservableCollection<State> result = new ObservableCollection<State>();

            // Country 0 skips the lookup, so the result holds only the "All States" entry.
            if (countryId != 0)
            {
                ObservableCollection<State> states = offlineMode
                    ? await new CampgroundDatabase().GetStatesWithCampgrounds(countryId)
                    : await new DataAccess().GetStatesWithCampgrounds(countryId);

                result = new ObservableCollection<State>(states.Where(x => stateIds.Contains(x.Id)));
            }

            // State Id 0 is prepended whether or not any states were loaded.
            result.Insert(0, new State { Id = 0, Name = "All States" });
            return result;
        }

        public static string CountText(int count)
        {
            // Example: 1 gives "1 Campground", 0 gives "0 Campgrounds", 5 gives "5 Campgrounds".
            return count == 1 ? "1 Campground" : count.ToString() + " Campgrounds";
        }

        /// <summary>
        /// Generic over the row type: the label and both coordinate strings are read from each row
        /// through the given delegates.
        /// </summary>
        public static Map CreateMap<T>(IEnumerable<T> rows, Func<T, string> name, Func<T, string> latitude, Func<T, string> longitude)
        {
            Map map = new Map();
            // Bounds start inverted, with each minimum at the largest legal value and each maximum
            // at the smallest, so the first parsed pin sets all four.
            double minLatitude = 90, maxLatitude = -90, minLongitude = 180, maxLongitude = -180;
            int pins = 0;

            foreach (T row in rows)
            {
                // Parsing uses the invariant culture, so "45.5" reads the same on any device
                // locale; a row whose latitude or longitude is null or unparseable gets no pin and
                // does not affect the bounds.
                if (!double.TryParse(latitude(row), NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                    || !double.TryParse(longitude(row), NumberStyles.Float, CultureInfo.InvariantCulture, out double lng))
                {
                    continue;
                }

                map.Pins.Add(new Pin
                {
                    Label = name(row),
                    Type = PinType.Place,
                    Position = new Position(lat, lng)
                });
                pins++;

                minLatitude = Math.Min(minLatitude, lat);
                maxLatitude = Math.Max(maxLatitude, lat);
                minLongitude = Math.Min(minLongitude, lng);
                maxLongitude = Math.Max(maxLongitude, lng);
            }

            // With no pins the map keeps its default region.
            if (pins > 0)
            {
                Position center = new Position((minLatitude + maxLatitude) / 2, (minLongitude + maxLongitude) / 2);
                // The span is the bounding box enlarged by 20%, with a floor of 0.1 degrees so a
                // single pin still gets a visible region. Example: latitudes 40 and 42 give centre
                // 41 and a span of 2.4; one pin gives a span of 0.1.
                map.MoveToRegion(new MapSpan(center, Math.Max((maxLatitude - minLatitude) * 1.2, 0.1), Math.Max((maxLongitude - minLongitude) * 1.2, 0.1)));
            }

            return map;
        }
    }
}
