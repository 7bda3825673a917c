/*
 * Drives the app with scripted text commands and checks the screen text to confirm that favorites,
 * visited marks and notes follow the store in use. Each test calls Start, sometimes LogIn, then
 * chains commands through Do, whose returned text is the screen after its last command. Each step
 * acts on the screen the previous step left, so the order of commands inside a test matters.
 * Logging in or out switches which list the same menus show, and offline mode with the network off
 * switches the lists back to the device.
 */
using Xunit;

namespace MelbeNor.Tests
{
    /// <summary>
    /// Favorites, visited campgrounds and notes; on the club server when logged in and online, on the device otherwise.
    /// Seed: dan's favorites Palm Hammock and Bayou Bend, visited Big Thicket, one note on Palm Hammock.
    /// </summary>
    public class UserDataTests : PhoneTest
    {
        /// <summary>
        /// Serves both as expected screen text and as the label tapped in the Favorites list.
        /// </summary>
        const string MissionBay = "Mission Bay Harbor RV Park";

        /// <summary>
        /// Three index-0 selections from the Campgrounds menu reach the Mission Bay detail screen,
        /// as the toolbar and button checks on its result show; it returns that screen's text.
        /// </summary>
        string OpenMissionBay() => Do("menu Campgrounds", "select 0", "select 0", "select 0");

        [Fact]
        public void TheToolbarIconFavoritesOnTheClubServerWhenLoggedIn()
        {
            Start();
            LogIn();
            // The toolbar icon name shows the state: favorite.png means not yet favorited,
            // favorited.png means favorited.
            Assert.Contains("Toolbar: [favorite.png]", OpenMissionBay());
            Assert.Contains("Toolbar: [favorited.png]", Do("tap favorite.png"));
            Assert.Contains(MissionBay, Do("menu Favorites"));
            // Tapping the row by its name reopens the campground, which must still show the
            // favorited icon.
            Assert.Contains("Toolbar: [favorited.png]", Do("tap " + MissionBay));
            Assert.Contains("Toolbar: [favorite.png]", Do("tap favorited.png"));
            Assert.DoesNotContain(MissionBay, Do("menu Favorites"));
            Do("menu My Account", "tap Logout", "answer Yes");
            // After logout the device list is empty, so the favorite set while logged in went only
            // to the club server.
            Assert.Contains("No favorites found", Do("menu Favorites"));
        }

        [Fact]
        public void FavoritesOpensAndDeletesOnTheDeviceThenOnTheClubServer()
        {
            Start();
            OpenMissionBay();
            Do("tap favorite.png");
            // Rows render as "#index: name | city, state", which later tests rely on for
            // index-based actions.
            Assert.Contains("#0: " + MissionBay + " | San Diego, CA", Do("menu Favorites"));
            var screen = Do("select 0");
            Assert.Contains("== Campground ==", screen);
            Assert.Contains("Toolbar: [favorited.png]", screen);
            Do("back");
            // Here a list delete needs no confirmation, unlike the note delete further down.
            Assert.Contains("No favorites found", Do("action 0 Delete"));
            // Deleting from the list also clears the icon on the campground screen.
            Assert.Contains("Toolbar: [favorite.png]", OpenMissionBay());

            LogIn();
            screen = Do("tap My Favorites");
            Assert.Contains("Bayou Bend RV Ranch", screen);
            // In the seeded order Palm Hammock sits at index 1, which is the row the next delete
            // targets.
            Assert.Contains("#1: Palm Hammock RV Resort", screen);
            Do("action 1 Delete");
            screen = Do("menu Favorites");
            Assert.Contains("Bayou Bend RV Ranch", screen);
            // Only the chosen row goes; Bayou Bend at index 0 stays.
            Assert.DoesNotContain("Palm Hammock", screen);
        }

        [Fact]
        public void TheVisitedButtonFollowsOnTheDevice()
        {
            Start();
            Assert.Contains("[Mark as Visited]", OpenMissionBay());
            Assert.Contains("[Remove as Visited]", Do("tap Mark as Visited"));
            // Reopening the campground proves the mark was stored, not just redrawn.
            Assert.Contains("[Remove as Visited]", OpenMissionBay());
            Assert.Contains("[Mark as Visited]", Do("tap Remove as Visited"));
            Assert.Contains("[Mark as Visited]", OpenMissionBay());
        }

        [Fact]
        public void VisitedCampgroundsOpensAndDeletesOnTheClubServer()
        {
            Start();
            LogIn();
            Assert.Contains("#0: Big Thicket Piney Woods Park", Do("menu Visited Campgrounds"));
            var screen = Do("select 0");
            Assert.Contains("Big Thicket Piney Woods Park", screen);
            Assert.Contains("[Remove as Visited]", screen);
            Do("back");
            // The seed holds one visited campground, so removing index 0 empties the list.
            Assert.Contains("No campgrounds found", Do("action 0 Delete"));
            Assert.Contains("No campgrounds found", Do("menu Visited Campgrounds"));
            OpenMissionBay();
            Assert.Contains("[Remove as Visited]", Do("tap Mark as Visited"));
            Assert.Contains("#0: " + MissionBay, Do("menu Visited Campgrounds"));
        }

        [Fact]
        public void ANoteIsAddedEditedAndDeletedOnTheDevice()
        {
            Start();
            OpenMissionBay();
            Assert.Contains("No notes found", Do("tap My Campground Notes"));
            Do("tap Add Note", "type edNote Great sunsets", "tap Save");
            // Answering No closes the prompt without saving, so Save can be tapped again and
            // prompts again.
            Assert.Contains("Are you sure you want to save?", Do("answer No", "tap Save"));
            var screen = Do("answer Yes");
            Assert.Contains("== My Campground Notes ==", screen);
            Assert.Contains("#0: " + MissionBay, screen);
            Assert.Contains("| Great sunsets", screen);
            Assert.Contains("Opened: toast Note saved!", screen);

            // Selecting a row reopens the editor with the edNote field filled with the saved text.
            Assert.Contains("edNote = Great sunsets", Do("select 0"));
            screen = Do("type edNote Noisy road", "tap Save", "answer Yes");
            Assert.Contains("| Noisy road", screen);
            Assert.DoesNotContain("Great sunsets", screen);

            Assert.Contains("Are you sure you want to delete this note?", Do("action 0 Delete"));
            // Declining the delete prompt leaves the row in place.
            Assert.Contains("| Noisy road", Do("answer No"));
            Assert.Contains("No notes found", Do("action 0 Delete", "answer Yes"));
            Assert.Contains("No notes found", Do("menu My Campground Notes"));
        }

        [Fact]
        public void MyCampgroundNotesOnTheClubServer()
        {
            Start();
            LogIn();
            Do("menu My Campground Notes");
            Assert.Contains("edNote = Ask for a pool-side site", Do("select 0"));
            // The edit overwrites the seeded note rather than adding a second one.
            var screen = Do("type edNote Sites 40-48", "tap Save", "answer Yes");
            Assert.Contains("#0: Palm Hammock RV Resort", screen);
            Assert.Contains("| Sites 40-48", screen);
            Assert.Contains("Opened: toast Note saved!", screen);

            OpenMissionBay();
            Do("tap My Campground Notes", "tap Add Note", "type edNote Book early", "tap Save", "answer Yes");
            screen = Do("menu My Campground Notes");
            Assert.Contains("#0: " + MissionBay, screen);
            // The new Mission Bay note takes index 0 and pushes Palm Hammock to index 1.
            Assert.Contains("#1: Palm Hammock RV Resort", screen);
            screen = Do("action 1 Delete", "answer Yes");
            Assert.DoesNotContain("Palm Hammock", screen);
            Assert.Contains("#0: " + MissionBay, screen);
            Do("menu My Account", "tap Logout", "answer Yes");
            Assert.Contains("No notes found", Do("menu My Campground Notes"));
        }

        [Fact]
        public void TheStoreFollowsTheLoginAndOfflineModeAndTheListsShowItsMarks()
        {
            Start();
            Assert.Contains("== No Internet ==", Do("network off", "menu Favorites"));
            Do("network on");
            OpenMissionBay();
            Do("tap favorite.png", "tap Mark as Visited");

            // Logging in reports the favorites held on the device. Declining both prompts keeps
            // them off the server, so Mission Bay stays out of the server list below.
            Assert.Contains("1 favorite(s) stored to your local device", LogIn());
            Do("answer No", "answer No");
            var screen = Do("menu Favorites");
            Assert.Contains("Bayou Bend RV Ranch", screen);
            Assert.DoesNotContain(MissionBay, screen);
            screen = Do("menu Campgrounds", "select 0", "select 2");
            // Columns are name, location, two price ranges, then a heart for favorite (♥ set, ♡
            // unset) and a box for visited (☑ set, ☐ unset). Here they follow the server seed.
            Assert.Contains("Bayou Bend RV Ranch | Channelview, TX | $48 - $60 | $24 - $30 | ♥ ☐", screen);
            Assert.Contains("Big Thicket Piney Woods Park | Lumberton, TX | $38 - $45 | $19 - $23 | ♡ ☑", screen);
            Assert.Contains(MissionBay + " | San Diego, CA | $85 - $99 | $43 - $50 | ♡ ☐", Do("menu Campgrounds", "select 0", "select 0"));

            // Offline data is updated before offline mode and the network are switched, after
            // which lists and marks come from the device, where Mission Bay is favorited and
            // visited.
            Do("menu Offline Data Settings", "tap Update Offline Data", "check Offline Mode", "network off");
            screen = Do("menu Favorites");
            Assert.Contains("#0: " + MissionBay, screen);
            Assert.DoesNotContain("Bayou Bend", screen);
            screen = Do("menu Campgrounds", "select 0", "select 0");
            Assert.Contains(MissionBay + " | San Diego, CA | $85 - $99 | $43 - $50 | ♥ ☑", screen);
            Assert.Contains("Mojave Sands RV Park | Barstow, CA | $36 - $42 | $18 - $21 | ♡ ☐", screen);
        }
    }
}
