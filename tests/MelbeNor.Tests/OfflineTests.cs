/*
 * Tests the offline side of the app: downloading data, switching offline mode, and which pages
 * still work from the local copy. Also covers the unavailable and no-internet screens. GoOffline
 * downloads the data while the club server is reachable, then turns offline mode and the network
 * off. It then overwrites the server address that PhoneTest set, so anything still calling the
 * server fails instead of quietly succeeding. Tests that need the live server do their online
 * steps before GoOffline.
 */
using System;
using System.IO;
using Xamarin.Essentials;
using Xunit;

namespace MelbeNor.Tests
{
    public class OfflineTests : PhoneTest
    {
        /// <summary>
        /// NoServer replaces CAMPCLUB_API_URL when a test needs the server out of reach. The
        /// messages are matched as substrings of screens.
        /// </summary>
        const string Unavailable = "This feature is unavailable in offline mode.", Banner = "You are in offline mode.",
            NoServer = "http://127.0.0.1:9/api/mobile/";

        /// <summary>Downloads the data, turns offline mode on and takes the network away; the club server is then out of reach.</summary>
        void GoOffline()
        {
            // The data must be downloaded before offline mode is checked, because the switch
            // refuses to turn on without data.
            Do("menu Offline Data Settings", "tap Update Offline Data", "check Offline Mode", "network off");
            // Overwrites the live test server's address that PhoneTest's constructor set for this
            // test.
            Environment.SetEnvironmentVariable("CAMPCLUB_API_URL", NoServer);
        }

        /// <summary>
        /// Downloads data, turns offline mode on and off, and checks that the flyout marks
        /// online-only items only while offline mode is on.
        /// </summary>
        [Fact]
        public void OfflineDataSettingsDownloadTheDataAndSwitchOfflineMode()
        {
            Assert.Contains("You have not updated your offline campground data.", Start());
            Assert.Contains("Last updated: Database not yet updated.", Do("tap Offline Data Settings"));
            // The last-updated line shows today's date in the current culture's short date format.
            Assert.Contains("Last updated: " + DateTime.Today.ToShortDateString(), Do("tap Update Offline Data"));
            Assert.DoesNotContain("You have not updated", Do("menu Home"));
            Assert.DoesNotContain("ONLINE ONLY", Do("menu"));

            // Each "check" toggles the switch, so the second one at the end turns it back off.
            Assert.Contains("Offline Mode <on>", Do("menu Offline Data Settings", "check Offline Mode"));
            var menu = Do("menu");
            // Offline, these three flyout entries are tagged as online only.
            foreach (var item in new[] { "Find Parks Nearby", "Trip Routing", "My Account" })
                Assert.Contains(item + " | ONLINE ONLY", menu);
            Assert.Contains(Banner, Do("menu Home"));

            Assert.Contains("Offline Mode <off>", Do("menu Offline Data Settings", "check Offline Mode"));
            Assert.DoesNotContain("ONLINE ONLY", Do("menu"));
        }

        /// <summary>
        /// Without a network, and then with the network but no server, the update fails. Offline
        /// mode cannot be turned on without data.
        /// </summary>
        [Fact]
        public void UpdatingNeedsTheServerAndOfflineModeNeedsData()
        {
            Start();
            Do("menu Offline Data Settings", "network off");
            Assert.Contains("No internet connection. Please connect to the internet to update your offline data.", Do("tap Update Offline Data"));
            // "answer OK" dismisses the first alert. Checking offline mode then raises the no-data
            // alert.
            Assert.Contains("No offline data found. Please update your offline data before turning on offline mode.", Do("answer OK", "check Offline Mode"));
            // After that alert, the switch is still off.
            Assert.Contains("Offline Mode <off>", Do("answer OK"));

            // With the network back but the server unreachable, the update gives a different
            // message and the date stays unset.
            Environment.SetEnvironmentVariable("CAMPCLUB_API_URL", NoServer);
            Assert.Contains("Unable to update your offline data, please try again.", Do("network on", "tap Update Offline Data"));
            Assert.Contains("Last updated: Database not yet updated.", Do("answer OK"));
            // Offline mode was never turned on, so no entry is marked online only.
            Assert.DoesNotContain("ONLINE ONLY", Do("menu"));
        }

        /// <summary>
        /// Offline, the browse lists, keyword search, amenity search and the More lists all work
        /// from the downloaded copy, and the online-only pages refuse.
        /// </summary>
        [Fact]
        public void OfflineModeListsCampgroundsFromTheDownloadedData()
        {
            Start();
            GoOffline();
            Assert.Contains(Banner, Do("menu Home"));
            Assert.Contains("#0: United States", Do("menu Campgrounds"));
            Assert.Contains("#0: California | United States", Do("select 0"));
            var state = Do("select 0");
            Assert.Contains("5 Campgrounds", state);
            // Offline rows show both price ranges, icons for favorite, visited and notes, and a
            // NEW marker for new parks.
            Assert.Contains("Pacific Bluffs Campground | Pismo Beach, CA | $68 - $82 | $34 - $41 | ♡ ☐ ✎ | NEW", state);
            // The trailing newline shows that this row ends after the icons, so Mojave Sands
            // carries no NEW marker.
            Assert.Contains("Mojave Sands RV Park | Barstow, CA | $36 - $42 | $18 - $21 | ♡ ☐ ✎\n", state);
            Assert.Contains(Banner, state);

            var search = Do("menu Home", "type Search campgrounds pismo", "tap Search");
            Assert.Contains("#0: Pacific Bluffs Campground", search);
            Assert.DoesNotContain("#1:", search);

            // Searching Florida for Wi-Fi in the local data lists Emerald Coast Oaks but not Gulf
            // Breeze.
            var amenities = Do("menu More", "tap Amenity Search", "pick ddlCountries United States", "pick ddlStates Florida", "check Wi-Fi", "tap Search");
            Assert.Contains("#2: Emerald Coast Oaks RV Resort", amenities);
            Assert.DoesNotContain("Gulf Breeze", amenities);

            var recent = Do("menu More", "tap New Campgrounds");
            Assert.Contains("5 Campgrounds", recent);
            Assert.Contains("Pacific Bluffs Campground | Pismo Beach, CA | $68 - $82 | $34 - $41 | Joined on ", recent);
            Assert.Contains("Wooded tent loop, $14/night for members.", Do("back", "tap Discounted Tents"));
            Assert.Contains("Ocean-view yurts for 4, $130/night.", Do("back", "tap Rental Accommodations"));

            Assert.Contains(Unavailable, Do("menu Find Parks Nearby"));
            Assert.Contains(Unavailable, Do("menu Trip Routing"));
            // Offline, My Account still shows the login form, together with the unavailable
            // message.
            var login = Do("menu My Account");
            Assert.Contains("== Login ==", login);
            Assert.Contains(Unavailable, login);

            // Restarting keeps this test's device state, so the tablet search still returns
            // results from the local copy.
            Start(tablet: true);
            Assert.Contains("#4: Padre Island Dunes Camp", Do("type Search campgrounds Texas", "tap Search"));
        }

        /// <summary>
        /// A member's favorite, visited mark and note are saved locally while offline, and each
        /// list then shows them.
        /// </summary>
        [Fact]
        public void OfflineDetailsAndAMembersFavoritesVisitedAndNotesStayOnTheDevice()
        {
            Start();
            // The login happens before GoOffline, while the club server is still reachable.
            LogIn();
            GoOffline();
            // Clears the amenities of park 10302 in the local copy, so the details page below is
            // drawn from a row with no amenities.
            using (var db = new SQLite.SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CampgroundDatabase.db3")))
                db.Execute("update DBCampground set StrAmenities = '' where IdNumber = 10302");
            // Country, California, then index 2 of its parks, which opens Pacific Bluffs.
            var details = Do("menu Campgrounds", "select 0", "select 0", "select 2");
            Assert.Contains("Bluff-top sites with a stairway down to the beach.", details);
            Assert.Contains("Ocean-view yurts for 4, $130/night.", details);
            // Offline details drop the map, testimonials, updates, ads and directions.
            foreach (var online in new[] { "Map (", "Testimonial", "Updates", "ads.campclub", "[Directions]" })
                Assert.DoesNotContain(online, details);

            // Favorites the park, marks it visited, and adds a note, confirming the save with Yes.
            Do("tap favorite.png", "tap Mark as Visited", "tap My Campground Notes", "tap Add Note", "type edNote Bring the kayak", "tap Save", "answer Yes");
            var favorites = Do("menu Favorites");
            Assert.Contains("#0: Pacific Bluffs Campground", favorites);
            Assert.DoesNotContain("#1:", favorites);
            var visited = Do("menu Visited Campgrounds");
            Assert.Contains("#0: Pacific Bluffs Campground", visited);
            Assert.DoesNotContain("#1:", visited);
            // A note row shows the park, today's date in short form, and the note text.
            Assert.Contains("Pacific Bluffs Campground | " + DateTime.Today.ToShortDateString() + " | Bring the kayak", Do("menu My Campground Notes"));
            var account = Do("menu My Account");
            Assert.Contains("== My Account ==", account);
            // The logged-in account page opens, but with the offline notice.
            Assert.Contains(Unavailable, account);
        }

        /// <summary>
        /// Offline mode is on with no downloaded data, so each page that reads the local copy
        /// instead shows a message and a button to the settings.
        /// </summary>
        [Fact]
        public void WithoutDownloadedDataTheOfflinePagesSendToTheSettings()
        {
            // Setting the preference before Start makes the app launch already in offline mode,
            // bypassing the switch's check for data.
            Preferences.Set("OfflineMode", true);
            Start();
            const string NoData = "No offline data found. Please connect to the internet and update your offline data.\n[Offline Data Settings]";
            Assert.Contains(NoData, Do("network off", "menu Campgrounds"));
            Assert.Contains(NoData, Do("menu Home", "type Search campgrounds pismo", "tap Search"));
            foreach (var page in new[] { "Amenity Search", "New Campgrounds", "Discounted Tents", "Rental Accommodations" })
                Assert.Contains(NoData, Do("menu More", "tap " + page));
            Assert.Contains("Last updated: Database not yet updated.", Do("tap Offline Data Settings"));
        }

        /// <summary>
        /// Online mode with the network off: every page that needs the server opens a No Internet
        /// page, while Offline Data Settings still opens.
        /// </summary>
        [Fact]
        public void OnlineWithoutAConnectionThePagesOpenNoInternet()
        {
            Start();
            Do("network off");
            foreach (var item in new[] { "Home", "Campgrounds", "Find Parks Nearby", "Trip Routing", "Favorites", "My Account",
                                         "My Campground Notes", "Visited Campgrounds" })
                Assert.StartsWith("== No Internet ==", Do("menu " + item));
            foreach (var page in new[] { "Amenity Search", "New Campgrounds", "Discounted Tents", "Rental Accommodations" })
                Assert.StartsWith("== No Internet ==", Do("menu More", "tap " + page));
            Assert.StartsWith("== Offline Data Settings ==", Do("menu Offline Data Settings"));
        }

        /// <summary>
        /// More opens each of its four pages and returns to itself with back. Offline, it shows a
        /// banner that leads to the settings.
        /// </summary>
        [Fact]
        public void MoreOpensItsScreensAndShowsTheOfflineBanner()
        {
            Start();
            var more = Do("menu More");
            Assert.DoesNotContain(Banner, more);
            Assert.StartsWith("== Amenity Search ==", Do("tap Amenity Search"));
            Assert.StartsWith("== New Campgrounds ==", Do("back", "tap New Campgrounds"));
            Assert.StartsWith("== Discounted Tents ==", Do("back", "tap Discounted Tents"));
            Assert.StartsWith("== Rental Accommodations ==", Do("back", "tap Rental Accommodations"));
            Assert.StartsWith("== More ==", Do("back"));

            GoOffline();
            // Offline, the banner on More carries a second line inviting a tap.
            Assert.Contains(Banner + "\nTap here to access offline data settings.", Do("menu More"));
            Assert.StartsWith("== Offline Data Settings ==", Do("tap " + Banner));
        }
    }
}
