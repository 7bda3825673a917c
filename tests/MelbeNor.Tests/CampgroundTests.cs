/*
 * Tests the home page, campground browsing, keyword and amenity search, the More lists, campground
 * details and banner ads by driving the app through PhoneTest's Start and Do. Both calls return
 * the rendered screen as text, and the tests assert on substrings of it. Each test gets a fresh
 * club server and an empty device from PhoneTest's constructor, so logins, favorites and local
 * databases exist only if the test creates them. Some tests write straight to the app's local
 * stores (LoginDatabase, FavoriteDatabase or the SQLite file) to reach states the UI cannot reach,
 * then check how the screen reacts.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace MelbeNor.Tests
{
    /// <summary>
    /// Every test starts from the seeded server, so counts such as "5 Campgrounds" and list
    /// positions such as "select 0" depend on that seed.
    /// </summary>
    public class CampgroundTests : PhoneTest
    {
        /// <summary>
        /// Maps each banner image address that appears on screen to the address that tapping it
        /// must open. BannerAdsOpenTheirAddress looks up whatever image it finds, so an image
        /// missing here throws KeyNotFoundException and fails that test.
        /// </summary>
        static readonly Dictionary<string, string> Ads = new Dictionary<string, string>
        {
            ["https://ads.campclub.example/banners/roadside-assist.png"] = "https://www.roadsideassist.example.com/members",
            ["https://ads.campclub.example/banners/rv-insurance.png"] = "https://www.rvinsurance.example.com/quote",
            ["https://ads.campclub.example/banners/directory-2027.png"] = "https://www.campclub.example/directory",
        };

        /// <summary>
        /// Checks only first occurrences, pair by pair: each text must be present and must start
        /// before the next text does. For InOrder(s, "A", "B", "C") it checks A before B and B
        /// before C. If the later text is absent, IndexOf returns -1 and the pair fails. With fewer
        /// than two texts nothing is checked.
        /// </summary>
        static void InOrder(string screen, params string[] texts)
        {
            // The message names the failing pair so the assertion output shows which neighbours
            // were out of order.
            for (int i = 1; i < texts.Length; i++)
                Assert.True(screen.IndexOf(texts[i - 1]) >= 0 && screen.IndexOf(texts[i - 1]) < screen.IndexOf(texts[i]), texts[i - 1] + " before " + texts[i]);
        }

        /// <summary>
        /// Covers the logged-out home page and every card or button on it that leads to another
        /// page.
        /// </summary>
        [Fact]
        public void HomeCardsFeaturedStatesNewCampgroundsAndSearchOpenTheirPages()
        {
            var home = Start();
            // A new device has no downloaded data, so home shows the never-updated reminder rather
            // than the 30-day one.
            Assert.Contains("You have not updated your offline campground data.", home);
            Assert.Contains("[Join Now]", home);
            Assert.Contains("[Register]", home);
            // Logged out, the account card offers joining and registering but not viewing an
            // account.
            Assert.DoesNotContain("[View Account]", home);
            Assert.Contains("Bayou Bend RV Ranch | Channelview, TX | $24 - $30", home);
            // "Opened:" lines on the screen record what the app asked the platform to launch; here
            // it is the join address.
            Assert.Contains("Opened: uri https://www.trailwise.example/members/join", Do("tap Join Now"));
            Assert.Contains("== Parks Nearby ==", Do("tap Find Parks Nearby"));
            // Each tap leaves home, so "menu Home" comes first to tap the next card from the home
            // page again.
            Assert.Contains("== Trip Routing ==", Do("menu Home", "tap Trip Routing"));
            Assert.Contains("== Countries ==", Do("menu Home", "tap Discount Campgrounds"));
            Assert.Contains("5 Campgrounds", Do("menu Home", "tap CALIFORNIA"));
            Assert.Contains("15600 East Fwy Channelview, TX 77530", Do("menu Home", "tap Bayou Bend RV Ranch"));
            // Tapping Search with the box empty opens the country list instead of search results.
            Assert.Contains("== Countries ==", Do("menu Home", "tap Search"));
            // With a term typed in the home search box, Search shows a results page that echoes
            // the term.
            var found = Do("menu Home", "type Search campgrounds lake", "tap Search");
            Assert.Contains("Search term: lake", found);
            Assert.Contains("Lake Lewisville Shores RV Park", found);
        }

        /// <summary>
        /// The tablet layout renders the featured cards as a named list, and its cards must open
        /// the same pages as the phone layout.
        /// </summary>
        [Fact]
        public void TabletHomeOpensTheSamePages()
        {
            var home = Start(tablet: true);
            Assert.Contains("List cvFeaturedLocations:", home);
            Assert.Contains("[Join Now]", home);
            Assert.Contains("== Texas ==", Do("tap TEXAS"));
            // Start relaunches the app on a fresh home screen, which is used here instead of
            // navigating back between taps.
            Start(tablet: true);
            Assert.Contains("== Countries ==", Do("tap Discount Campgrounds"));
            Start(tablet: true);
            Assert.Contains("Kissimmee, FL 34747", Do("tap Palm Hammock RV Resort"));
        }

        /// <summary>
        /// After a login, home shows the member card and the member's favorites. Once both
        /// favorites are deleted, it shows the empty message.
        /// </summary>
        [Fact]
        public void HomeShowsTheActiveMembersCardAndFavoritesThenNoFavorites()
        {
            Start();
            LogIn();
            var home = Do("menu Home");
            Assert.Contains("R-100234", home);
            Assert.Contains("Daniel Reyes", home);
            Assert.Contains("Expires April 2030", home);
            // Favorites appear under their heading in order, with the city and the state name
            // written out.
            InOrder(home, "My Favorites", "Bayou Bend RV Ranch", "Channelview, Texas", "Palm Hammock RV Resort");
            Assert.DoesNotContain("[Join Now]", home);
            Assert.DoesNotContain("[Renew Now]", home);
            Assert.Contains("== My Account ==", Do("tap View Account"));
            Assert.Contains("2950 Old Lake Wilson Rd", Do("menu Home", "tap Palm Hammock RV Resort"));
            // Both deletes target index 0 because the list shifts up after the first one.
            Assert.Contains("You have no favorites.", Do("menu Favorites", "action 0 Delete", "action 0 Delete", "menu Home"));
        }

        /// <summary>
        /// An expired member gets the renewal card. After the stored account is edited, the join
        /// card is shown instead.
        /// </summary>
        [Fact]
        public void HomeShowsTheRenewCardToAnExpiredMember()
        {
            Start();
            LogIn("pat.nguyen@example.com", "Trailhead2@");
            var home = Do("menu Home");
            Assert.Contains("Your membership has expired.", home);
            Assert.Contains("Expired May 2025", home);
            Assert.DoesNotContain("[View Account]", home);
            Assert.DoesNotContain("[Login]", home);
            // The renewal address carries a query parameter, unlike the plain join address in the
            // first test.
            Assert.Contains("Opened: uri https://www.trailwise.example/members/join?spc=8b1d4e6f-2a3c-4b5d-8e7f-9a0b1c2d3e4f", Do("tap Renew Now"));

            // Reads and rewrites the stored account directly, blocking on the async calls.
            // Reopening home then shows the join card and no expiry notice.
            var login = new LoginDatabase();
            var account = login.GetUserAccountAsync().Result;
            account.IdNumber = 100999;
            login.SaveUserAccountAsync(account).Wait();
            home = Do("menu Home");
            Assert.Contains("[Join Now]", home);
            Assert.DoesNotContain("Your membership has expired.", home);
        }

        /// <summary>
        /// Seeds a last-update date one day past the 30-day limit. The reminder must then appear,
        /// and it must disappear once the data is updated.
        /// </summary>
        [Fact]
        public void HomeRemindsOfOfflineDataOlderThan30DaysUntilItIsUpdated()
        {
            // PhoneTest points HOME and XDG_DATA_HOME into the test's temporary folder, so this
            // path lands inside it. The Create option makes the folder before the database file is
            // opened.
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            using (var db = new SQLite.SQLiteConnection(Path.Combine(folder, "CampgroundDatabase.db3")))
            {
                // The table has to exist before the row is inserted. The app later reads this same
                // file when it starts.
                db.CreateTable<DBInfo>();
                // Today minus 31 days is just over the 30-day threshold the reminder text names.
                db.Insert(new DBInfo { LastUpdateDate = DateTime.Today.AddDays(-31) });
            }
            Assert.Contains("You have not updated your offline campground data in over 30 days.", Start());
            // The update runs from Offline Data Settings, with a wait step before going back home.
            var home = Do("tap Offline Data Settings", "tap Update Offline Data", "wait", "menu Home");
            Assert.Contains("[Join Now]", home);
            Assert.DoesNotContain("You have not updated", home);
        }

        /// <summary>
        /// Starting the app six times on the same device must prompt for a review only on the fifth
        /// start, and not again on the sixth.
        /// </summary>
        [Fact]
        public void TheFifthStartAsksForAStoreReview()
        {
            // Each entry records whether that start's first screen contains the review launch.
            var starts = Enumerable.Range(1, 6).Select(_ => Start().Contains("Opened: review")).ToList();
            Assert.Equal(new[] { false, false, false, false, true, false }, starts);
        }

        /// <summary>
        /// Walks from country to states to a state's list, then checks the map count, the city sort
        /// and the city filter.
        /// </summary>
        [Fact]
        public void BrowseCountryStateAndFilterAndSortTheStatesCampgrounds()
        {
            Start();
            Assert.Contains("#0: United States", Do("menu Campgrounds"));
            // "select 0" opens the single country, whose states come back alphabetically.
            InOrder(Do("select 0"), "California", "Florida", "Texas");
            // Index 2 of the states list is Texas, given the alphabetical order checked just
            // above.
            var texas = Do("select lvStates 2");
            Assert.Contains("== Texas ==", texas);
            Assert.Contains("5 Campgrounds", texas);
            InOrder(texas, "Bayou Bend RV Ranch", "Big Thicket Piney Woods Park", "Padre Island Dunes Camp");
            // The map shows one pin per listed campground: 5 here.
            Assert.Contains("Map (5 pins)", Do("tap Map"));
            Assert.Contains("[Filter and Sort]", Do("tap List"));
            // Sorting by city reorders the list alphabetically by city name.
            InOrder(Do("tap Filter and Sort", "pick ddlSort City", "tap Apply Filter"), "Channelview", "Corpus Christi", "Kerrville", "Lewisville", "Lumberton");
            // Filtering to one city leaves a single park, and the count uses the singular
            // "Campground".
            var kerrville = Do("tap Filter and Sort", "pick ddlCities Kerrville", "tap Apply Filter");
            Assert.Contains("1 Campground", kerrville);
            Assert.DoesNotContain("Bayou Bend", kerrville);
            // Index 0 now refers to the filtered list, so it opens the Kerrville park.
            Assert.Contains("2800 Junction Hwy Kerrville, TX 78028", Do("select 0"));
        }

        /// <summary>
        /// A keyword matching one park lists exactly that park, while an unmatched keyword shows
        /// the empty message.
        /// </summary>
        [Fact]
        public void KeywordSearchListsMatchesOrNoCampgroundsFound()
        {
            Start();
            var found = Do("type Search campgrounds pines", "tap Search");
            Assert.Contains("#0: Gulf Breeze Pines Campground | Ruskin, FL", found);
            // No "#1:" row means exactly one result.
            Assert.DoesNotContain("#1:", found);
            Assert.Contains("1710 Shell Point Rd", Do("select 0"));
            Assert.Contains("No campgrounds found", Do("menu Home", "type Search campgrounds zzz", "tap Search"));
        }

        [Fact]
        public void AmenitySearchBroadOrExactMatch()
        {
            Start();
            // Following an app link opens the amenity search page directly.
            Assert.Contains("== Amenity Search ==", Do("link https://www.campclub.example/amenitysearch"));
            // Searching with nothing chosen raises an alert asking for a country and an amenity.
            Assert.Contains("Please select a country and at least one amenity.", Do("menu More", "tap Amenity Search", "tap Search"));
            // Without Exact Match, both Florida parks are listed for Swimming Pool and Camp Store.
            var broad = Do("answer OK", "pick ddlCountries United States", "pick ddlStates Florida", "check Swimming Pool", "check Camp Store", "tap Search");
            Assert.Contains("Emerald Coast Oaks RV Resort", broad);
            Assert.Contains("Palm Hammock RV Resort", broad);
            // "back" returns to the form with its choices kept. Turning on Exact Match then drops
            // Emerald Coast Oaks, so exact matching is stricter here.
            var exact = Do("back", "check Exact Match", "tap Search");
            Assert.DoesNotContain("Emerald Coast Oaks", exact);
            // The first exact result is Palm Hammock, identified by its street address.
            Assert.Contains("2950 Old Lake Wilson Rd", Do("select 0"));
            // Two steps back reach the form again. Adding Fishing to the exact search leaves no
            // result.
            Assert.Contains("No search results found, please try again.", Do("back", "back", "check Fishing", "tap Search"));
        }

        /// <summary>
        /// The New Campgrounds list shows join dates and can be filtered down to one state.
        /// </summary>
        [Fact]
        public void NewCampgroundsFromMoreFilteredByState()
        {
            Start();
            var all = Do("menu More", "tap New Campgrounds");
            Assert.Contains("5 Campgrounds", all);
            Assert.Contains("Joined on", all);
            var florida = Do("tap Filter and Sort", "pick ddlCountries United States", "pick ddlStates Florida", "tap Apply Filter");
            Assert.Contains("2 Campgrounds", florida);
            // Both Florida parks are listed in this order after the filter.
            InOrder(florida, "Palm Hammock RV Resort", "St. Johns River Camp");
            Assert.Contains("2950 Old Lake Wilson Rd", Do("select 0"));
        }

        /// <summary>
        /// The discounted tents list has 7 parks with their tent offers, sorts by city, and maps
        /// one pin per park.
        /// </summary>
        [Fact]
        public void DiscountedTentsSortedByCity()
        {
            Start();
            var tents = Do("menu More", "tap Discounted Tents");
            Assert.Contains("7 Campgrounds", tents);
            Assert.Contains("Desert tent sites, $12/night for members.", tents);
            InOrder(Do("tap Filter and Sort", "pick ddlSort City", "tap Apply Filter"), "Barstow", "Corpus Christi", "Homestead", "Kerrville");
            Assert.Contains("Map (7 pins)", Do("tap Map"));
        }

        /// <summary>
        /// Rental rows show the park, its city and its rental offer, and index 1 opens Pacific
        /// Bluffs.
        /// </summary>
        [Fact]
        public void RentalAccommodationsShowTheRentals()
        {
            Start();
            var rentals = Do("menu More", "tap Rental Accommodations");
            Assert.Contains("6 Campgrounds", rentals);
            Assert.Contains("#1: Pacific Bluffs Campground | Pismo Beach, CA | Ocean-view yurts for 4, $130/night.", rentals);
            Assert.Contains("900 Price St Pismo Beach, CA 93449", Do("select 1"));
        }

        /// <summary>
        /// Opens a campground's details while the current culture is German, then opens a favorite
        /// whose ID the server does not know.
        /// </summary>
        [Fact]
        public void CampgroundDetailsOrTheErrorStateForAnUnknownId()
        {
            Start();
            // de-DE uses a comma as the decimal separator. Loading details under it checks that
            // the coordinates are still read as 28.2919 and not scaled or rejected.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            string c;
            try
            {
                c = Do("tap Palm Hammock RV Resort");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // The details page's binding context is its view model, which gives direct access to
            // the map region.
            var details = (CampgroundPageViewModel)CurrentPage.BindingContext;
            Assert.Equal(28.2919, details.Map.VisibleRegion.Center.Latitude);
            // The screen must show the address, both price ranges, both phone buttons, an amenity,
            // the description, the photo count and the map pin.
            foreach (var text in new[] { "2950 Old Lake Wilson Rd Kissimmee, FL 34747", "$58 - $74", "$29 - $37", "[(407) 555-0142]", "[(800) 555-0142]",
                                         "Camp Store", "Shaded resort 12 miles", "View 3 photos", "Pin: Palm Hammock RV Resort" })
                Assert.Contains(text, c);
            // Saves a favorite for ID 99999, which the seeded server has no campground for.
            // Opening it must show the details page's error message.
            new FavoriteDatabase().SaveFavorite(new Favorite { IdNumber = 99999, Campground = "Closed Park", DateFavorited = DateTime.Now }).Wait();
            Assert.Contains("There was an error loading the data, please try again.", Do("menu Favorites", "select 0"));
        }

        /// <summary>
        /// Each contact button launches the matching uri, and Share launches a share with its text
        /// and the park's page address.
        /// </summary>
        [Fact]
        public void CallEmailWebsiteFacebookDirectionsAndShareAreOpened()
        {
            Start();
            Do("tap Palm Hammock RV Resort");
            Assert.Contains("Opened: uri tel:(407) 555-0142", Do("tap (407) 555-0142"));
            Assert.Contains("Opened: uri tel:(800) 555-0142", Do("tap (800) 555-0142"));
            Assert.Contains("Opened: uri mailto:stay@palmhammock.example.com", Do("tap stay@palmhammock.example.com"));
            Assert.Contains("Opened: uri https://www.palmhammock.example.com", Do("tap Website"));
            Assert.Contains("Opened: uri https://facebook.example.com/palmhammock", Do("tap Facebook"));
            // The directions address repeats the park's latitude and longitude, in the path and
            // after "@", with a 12z zoom.
            Assert.Contains("Opened: uri https://www.google.com/maps/place/28.2919+-81.6088/@28.2919,-81.6088,12z", Do("tap Directions"));
            // The shared address ends with the park's ID, 10101.
            Assert.Contains("Opened: share Check out this RennoNor Campground! | https://www.campclub.example/campgrounds/10101", Do("tap Share"));
        }

        /// <summary>
        /// The photo viewer lists the park's three images in order, named 1 to 3 under its ID.
        /// </summary>
        [Fact]
        public void PhotosOpenInThePhotoViewer()
        {
            Start();
            var photos = Do("tap Palm Hammock RV Resort", "tap View 3 photos");
            Assert.Contains("== Photos ==", photos);
            InOrder(photos, "10101/1.jpg", "10101/2.jpg", "10101/3.jpg");
        }

        /// <summary>
        /// A park with testimonials and updates shows both lists. A park without them hides both
        /// buttons but still accepts a new testimonial, which then shows in its list.
        /// </summary>
        [Fact]
        public void TestimonialsAndUpdatesListedAndATestimonialSubmitted()
        {
            Start();
            Assert.Contains("Great base for the parks", Do("tap Palm Hammock RV Resort", "tap Read Testimonials"));
            Assert.Contains("Amenities 9/2/2026 | Added Camp Store", Do("back", "tap Directory Updates"));
            // Campgrounds, then the country, then Florida (states index 1), then its first park:
            // Emerald Coast Oaks.
            var emerald = Do("menu Campgrounds", "select 0", "select lvStates 1", "select 0");
            Assert.Contains("Emerald Coast Oaks RV Resort", emerald);
            Assert.DoesNotContain("[Read Testimonials]", emerald);
            Assert.DoesNotContain("[Directory Updates]", emerald);
            // Submitting the empty form reports each of the four required fields.
            var empty = Do("tap Write a Testimonial", "tap Submit");
            foreach (var field in new[] { "First Name", "Last Name", "Email", "Testimonial" }) Assert.Contains(field + " is required", empty);
            // edComment is the testimonial text field.
            var sent = Do("type txtFirstName Ann", "type txtLastName Lee", "type txtEmail ann@example.com", "type edComment Big-rig heaven.", "tap Submit");
            Assert.Contains("Thank you, your testimonial has been submitted.", sent);
            // The testimonial just submitted is listed with its text and the submitter's first and
            // last name.
            Assert.Contains("Big-rig heaven. | - Ann Lee", Do("answer OK", "back", "select 0", "tap Read Testimonials"));
        }

        /// <summary>
        /// Four screens in a row each show one banner ad. Tapping it must open the address that Ads
        /// pairs with that image.
        /// </summary>
        [Fact]
        public void BannerAdsOpenTheirAddress()
        {
            Start();
            // The steps reach the country list, the states list, a state's campgrounds and then a
            // campground's details, and the loop checks the banner on each.
            foreach (var step in new[] { "menu Campgrounds", "select 0", "select 0", "select 0" })
            {
                // Single requires exactly one ad-image line on the screen. Substring(6) drops the
                // "Image " prefix, and Trim removes the trailing whitespace.
                var ad = Do(step).Split('\n').Single(l => l.StartsWith("Image https://ads.")).Substring(6).Trim();
                Assert.Contains("Opened: uri " + Ads[ad], Do("tap " + ad));
            }
        }
    }
}
