/*
 * Tests Find Parks Nearby and Trip Routing against the club server and the directions server that
 * PhoneTest starts. The device location is set with the "location latitude longitude" command
 * before a page reads it. RouteAtlantaToHouston fills in the two ends, runs any extra commands,
 * then taps Route Trip. Saving a route needs a login, and a saved route reopens on Trip Routing
 * with its route computed again.
 */
using System.Linq;
using Xunit;

namespace MelbeNor.Tests
{
    public class TripTests : PhoneTest
    {
        /// <summary>
        /// Works like CampgroundTests.InOrder, but appends the whole screen to the failure message.
        /// </summary>
        static void InOrder(string screen, params string[] texts)
        {
            for (int i = 1; i < texts.Length; i++)
                Assert.True(screen.IndexOf(texts[i - 1]) >= 0 && screen.IndexOf(texts[i - 1]) < screen.IndexOf(texts[i]), texts[i - 1] + " before " + texts[i] + "\n" + screen);
        }

        /// <summary>
        /// Extra commands run after the ends are typed but before Route Trip is tapped, so they can
        /// add stops or options. Returns the screen after routing.
        /// </summary>
        string RouteAtlantaToHouston(params string[] more) =>
            Do(new[] { "menu Trip Routing", "type txtFrom Atlanta, GA", "type txtTo Houston, TX" }.Concat(more).Append("tap Route Trip").ToArray());

        /// <summary>
        /// From a point near Orlando, parks are listed nearest first with their distances. The map
        /// shows the same parks in the same order.
        /// </summary>
        [Fact]
        public void ParksNearbyListsTheCampgroundsAroundTheLocationNearestFirstOnListAndMap()
        {
            Start();
            // The location is set before the page opens, because the page uses it when it loads.
            var list = Do("location 28.5383 -81.3792", "menu Find Parks Nearby");
            InOrder(list, "Palm Hammock RV Resort | Kissimmee, FL", "22.0 mi", "Gulf Breeze Pines Campground", "87.6 mi", "St. Johns River Camp", "102.0 mi");
            // Texas parks are too far away to be listed.
            Assert.DoesNotContain("Bayou Bend", list);

            var map = Do("tap Map");
            Assert.Contains("Toolbar: [List]", map);
            // Pins appear in list order, followed by the Search Area button.
            InOrder(map, "Map (3 pins)", "Pin: Palm Hammock RV Resort", "Pin: Gulf Breeze Pines Campground", "Pin: St. Johns River Camp", "[Search Area]");
            // The toolbar button switches between map and list and shows the other view's name.
            Assert.Contains("Toolbar: [Map]", Do("tap List"));
            Assert.Contains("2950 Old Lake Wilson Rd Kissimmee, FL 34747", Do("select lvCampgrounds 0"));
        }

        /// <summary>
        /// After a favorite is removed elsewhere, Search Area reloads the list with an empty heart.
        /// </summary>
        [Fact]
        public void SearchAreaSearchesAgain()
        {
            Start();
            LogIn();
            // Logged in, a favorited park's row ends with a filled heart.
            Assert.Contains("Palm Hammock RV Resort | Kissimmee, FL | $58 - $74 | $29 - $37 | 22.0 mi | ♥", Do("location 28.5383 -81.3792", "menu Find Parks Nearby"));
            // Removes the favorite on the details page, then goes back to the map.
            Do("select 0", "tap favorited.png", "back", "tap Map");
            Assert.Contains("| 22.0 mi | ♡", Do("tap Search Area", "tap List"));
        }

        /// <summary>
        /// Without a location the page offers the settings, a location far from every park gives an
        /// empty result, and offline mode blocks both pages.
        /// </summary>
        [Fact]
        public void ParksNearbyWithoutLocationNothingNearOrOfflineShowsItsStates()
        {
            Start();
            var screen = Do("tap Find Parks Nearby");
            Assert.Contains("Your location services are disabled.", screen);
            Assert.Contains("Opened: settings", Do("tap Go to Settings"));
            Assert.Contains("Your location services are disabled.", Do("tap Map", "tap Search Area"));
            // Once a location is set, Search Area on the map finds the park.
            Assert.Contains("Pin: Palm Hammock RV Resort", Do("location 28.5383 -81.3792", "tap List", "tap Map", "tap Search Area"));
            // A point far from every park gives the empty message.
            Assert.Contains("No campgrounds found", Do("location 45 -70", "menu Find Parks Nearby"));

            Do("menu Offline Data Settings", "tap Update Offline Data", "check Offline Mode");
            foreach (var item in new[] { "Find Parks Nearby", "Trip Routing" })
            {
                screen = Do("menu " + item);
                Assert.Contains("This feature is unavailable in offline mode.", screen);
                Assert.DoesNotContain("Pin:", screen);
                Assert.DoesNotContain("[Route Trip]", screen);
            }
            Assert.Contains("== Offline Data Settings ==", Do("tap Tap here to access offline data settings."));
        }

        /// <summary>
        /// Routes through one stop and includes parks within 20 miles. Checks the pins, the parks
        /// list, the numbered steps and the save form.
        /// </summary>
        [Fact]
        public void TripRoutingListsTheStepsAndTheParksAlongTheRoute()
        {
            Start();
            var screen = Do("tap Trip Routing", "type txtFrom Atlanta, GA", "type txtTo Houston, TX", "type edAdditionalStops Mobile, AL",
                "check Include RennoNor parks on your trip?", "type txtDistanceRadius 20", "tap Route Trip");
            // Step numbers continue across legs: the first leg is #0 to #2 and the second is #3 to
            // #5.
            InOrder(screen, "Pin: Atlanta, GA, USA", "Pin: Mobile, AL, USA", "Pin: Houston, TX, USA", "Pin: Bayou Bend RV Ranch",
                "List lvCampgrounds:", "#0: Bayou Bend RV Ranch | Channelview, TX", "0.7 mi",
                "#0: Head southwest toward Mobile, AL", "#2: Arrive at Mobile, AL", "#3: Head west toward Houston, TX", "#5: Arrive at Houston, TX",
                "0/100", "0/500", "[Save]");
            // Big Thicket lies farther than 20 miles from the route.
            Assert.DoesNotContain("Big Thicket", screen);
            // After routing, the Route Trip button is replaced by the result.
            Assert.DoesNotContain("[Route Trip]", screen);
            Assert.Contains("15600 East Fwy Channelview, TX 77530", Do("select lvCampgrounds 0"));

            // Without a stop, the one leg ends at #2. Without the parks option, no campgrounds
            // list is shown.
            screen = RouteAtlantaToHouston();
            Assert.Contains("#2: Arrive at Houston, TX", screen);
            Assert.DoesNotContain("lvCampgrounds", screen);
            // Cancel returns to the form.
            Assert.Contains("[Route Trip]", Do("tap Cancel"));
        }

        /// <summary>
        /// A missing end, an unknown end or an unknown stop gives the error message. More than 10
        /// stops, or parks without a radius, gives an alert.
        /// </summary>
        [Fact]
        public void TripRoutingRefusesUnknownPlacesEmptyEndsAndBadOptions()
        {
            Start();
            const string error = "There was an error loading the data, please try again.";
            Assert.Contains(error, Do("menu Trip Routing", "type txtFrom Atlanta, GA", "tap Route Trip"));
            Assert.Contains(error, Do("menu Trip Routing", "type txtFrom Atlanta, GA", "type txtTo Springfield, IL", "tap Route Trip"));
            // Each \n in the command separates one stop from the next.
            Assert.Contains(error, RouteAtlantaToHouston("type edAdditionalStops Mobile, AL\\nNowhere, ZZ"));

            // Eleven stops is one over the limit.
            var screen = RouteAtlantaToHouston("type edAdditionalStops A\\nB\\nC\\nD\\nE\\nF\\nG\\nH\\nI\\nJ\\nK");
            Assert.Contains("Please enter no more than 10 additional stops.", screen);
            // Ten stops make 11 legs. At three steps per leg that is 33 steps, numbered #0 to #32.
            Assert.Contains("#32: Arrive at Houston, TX", Do("answer OK",
                "type edAdditionalStops Mobile, AL\\nNew Orleans, LA\\nBaton Rouge, LA\\nLake Charles, LA\\nBeaumont, TX\\nBiloxi, MS\\nPensacola, FL\\nMontgomery, AL\\nBirmingham, AL\\nTallahassee, FL",
                "tap Route Trip"));

            // Including parks requires a radius, and none is typed here.
            Assert.Contains("Please enter how many miles from your route to search for parks.",
                RouteAtlantaToHouston("check Include RennoNor parks on your trip?"));
        }

        /// <summary>
        /// Saving is refused without a login and without a title. Counters track the lengths, and
        /// the new route lists first.
        /// </summary>
        [Fact]
        public void SavingATripRouteNeedsALoginAndATitle()
        {
            Start();
            RouteAtlantaToHouston();
            Assert.Contains("Please log in to your account to save trip routes.", Do("type Title Gulf run", "tap Save"));
            Do("answer OK");

            LogIn();
            RouteAtlantaToHouston("type edAdditionalStops Mobile, AL");
            Assert.Contains("Please enter a title for this trip route.", Do("tap Save"));
            var screen = Do("answer OK", "type Title Gulf run", "type Description Two nights");
            // "Gulf run" is 8 characters and "Two nights" is 10, which matches the counters.
            InOrder(screen, "Title (max 100 characters) 8/100", "= Gulf run", "Description (max 500 characters) 10/500", "= Two nights");
            // A 120-character title is cut to the 100-character limit.
            Assert.Contains("100/100", Do("type Title " + new string('x', 120)));
            Assert.Contains("Your trip route has been saved.", Do("type Title Gulf run", "tap Save"));

            // The new route appears first, ahead of the route this member already had on the
            // server.
            screen = Do("answer OK", "menu My Account", "tap Saved Trip Routes");
            InOrder(screen, "#0: Gulf run | Two nights", "#1: Gulf Coast run");
        }

        /// <summary>
        /// The member's saved route reopens with all its stops, the parks along it and its title.
        /// </summary>
        [Fact]
        public void SavedTripRoutesOpenTheRouteComputedAgain()
        {
            Start();
            LogIn();
            Assert.Contains("#0: Gulf Coast run | Atlanta to Houston along the coast.", Do("tap Saved Trip Routes"));
            var screen = Do("select 0");
            // Three legs of three steps end at #8, and the 14-character title shows as 14/100.
            InOrder(screen, "== Trip Routing ==", "Pin: Atlanta, GA, USA", "Pin: Mobile, AL, USA", "Pin: New Orleans, LA, USA", "Pin: Houston, TX, USA",
                "Big Thicket Piney Woods Park", "Bayou Bend RV Ranch", "#8: Arrive at Houston, TX", "14/100", "= Gulf Coast run");
        }

        /// <summary>
        /// Another member's login sees no saved routes.
        /// </summary>
        [Fact]
        public void SavedTripRoutesOfAnotherLoginAreEmpty()
        {
            Start();
            LogIn("pat.nguyen@example.com", "Trailhead2@");
            Assert.Contains("No trip routes found", Do("tap Saved Trip Routes"));
        }
    }
}
