/*
 * Drives the app through scripted taps, typing, picks and answers to check the account features
 * end to end. Each step's result is compared by text against the rendered screen. Every test calls
 * Start first, optionally in tablet layout. Tests then log in as one of the seeded members, either
 * the active default or the expired Pat, and assert on screen text, the current page type or
 * opened addresses. Tests that switch members log out with a confirmed answer before logging in
 * again.
 */
using System;
using System.Net.Http;
using Xunit;

namespace MelbeNor.Tests
{
    /// <summary>
    /// Login, device data transfer, locate account and create login, activate link, forgot password, logout,
    /// join/renew, My Account and its edits, account updates, member card, orders and commissions.
    /// Seed: dan (active, R-100234), pat (expired, no orders, commissions or updates), Robert Hale R-100412 without a login.
    /// </summary>
    public class AccountTests : PhoneTest
    {
        const string Pat = "pat.nguyen@example.com", PatPassword = "Trailhead2@";
        const string Failed = "Login failed, please check your email and password and try again.";
        const string NotFound = "Unable to locate your account, please try again.";

        /// <summary>
        /// Page class name of the current screen, compared against names such as HomePage or
        /// TabletHomePage to tell which layout was opened.
        /// </summary>
        string Shown => CurrentPage.GetType().Name;

        /// <summary>
        /// Fills the locate-account form with the given membership type, number, names and state,
        /// then taps Next and returns the resulting screen. Country is always United States, so the
        /// state must be one of its states.
        /// </summary>
        string Locate(string type, string id, string first, string last, string state) =>
            Do("pick ddlMembershipType " + type, "type txtIdNumber " + id, "type txtFirstName " + first, "type txtLastName " + last,
               "pick ddlCountry United States", "pick ddlState " + state, "tap Next");

        [Fact]
        public void LogInShowsRequiredAndWrongPasswordMessagesThenOpensMyAccount()
        {
            Start();
            // Tapping Login on the empty form makes both required-field messages appear together
            // on one screen.
            var screen = Do("menu My Account", "tap Login");
            Assert.Contains("Email Address is required", screen);
            Assert.Contains("Password is required", screen);
            Assert.Contains(Failed, LogIn(password: "Campfire2!"));
            // With no arguments LogIn uses the seeded active member, whose number R-100234 must
            // then be shown on My Account.
            screen = LogIn();
            Assert.Contains("== My Account ==", screen);
            Assert.Contains("R-100234", screen);
        }

        [Fact]
        public void RepeatedFailuresLockTheLoginOut()
        {
            Start();
            // Four wrong passwords each give the plain failure message.
            for (int i = 0; i < 4; i++)
                Assert.Contains(Failed, LogIn(Pat, "wrong"));
            const string locked = "Your login has been locked out from too many login attempts. Please contact (800) 555-0100.";
            // After the lockout, even an empty Login tap shows the locked message. A correct
            // password on the next line is refused too, so the lock does not clear on success.
            Assert.Contains(locked, Do("tap Login"));
            Assert.Contains(locked, LogIn(Pat, PatPassword));
        }

        [Theory]
        [InlineData("Yes")]
        [InlineData("No")]
        public void DeviceDataIsOfferedForTransferAfterLogin(string answer)
        {
            const string cg = "Pacific Bluffs Campground";
            Start();
            // Stores one favorite, one visited mark and one saved note on the device while logged
            // out, so that logging in triggers the transfer prompts.
            Do("tap " + cg, "tap favorite.png", "tap Mark as Visited", "tap My Campground Notes", "tap Add Note",
               "type edNote Ocean view sites", "tap Save", "answer Yes");
            Assert.Contains("You have 1 favorite(s) stored to your local device.", LogIn());
            // The three prompts come in a fixed order (favorites, notes, visited). Each answer
            // returns the next prompt, and the last answer lands on My Account.
            Assert.Contains("You have 1 note(s) stored to your local device.", Do("answer " + answer));
            Assert.Contains("You have 1 visited campgrounds(s) stored to your local device.", Do("answer " + answer));
            Assert.Contains("== My Account ==", Do("answer " + answer));
            // Logged-in lists show account data and logged-out lists show device data. With Yes
            // the campground is listed while logged in and gone after logout. With No it is the
            // reverse.
            bool moved = answer == "Yes";
            foreach (var item in new[] { "Favorites", "My Campground Notes", "Visited Campgrounds" })
                Assert.Equal(moved, Do("menu " + item).Contains(cg));
            Do("menu My Account", "tap Logout", "answer Yes");
            foreach (var item in new[] { "Favorites", "My Campground Notes", "Visited Campgrounds" })
                Assert.Equal(!moved, Do("menu " + item).Contains(cg));
        }

        [Fact]
        public void AMemberWithoutALoginCreatesOneAndLogsIn()
        {
            Start();
            Do("tap Register");
            Assert.Contains("R-100412 Robert Hale", Locate("R", "100412", "Robert", "Hale", "California"));
            // The confirmation lacks the final symbol, so Register must refuse with the mismatch
            // message and stay on the form.
            Do("type txtEmailAddress rob.hale@example.com", "type txtPassword Sunset9$", "type txtConfirmPassword Sunset9");
            Assert.Contains("Your passwords do not match.", Do("tap Register"));
            // Retyping a matching confirmation completes registration and returns to the Login
            // page rather than logging in directly.
            Assert.Contains("== Login ==", Do("type txtConfirmPassword Sunset9$", "tap Register"));
            var screen = LogIn("rob.hale@example.com", "Sunset9$");
            Assert.Contains("R-100412", screen);
            Assert.Contains("rob.hale@example.com", screen);
        }

        [Fact]
        public void LocateAccountRefusesFloridaTypesExistingLoginsAndUnknownMembers()
        {
            Start();
            // Next on the empty form lists all five required-field messages at once; IDNumber is
            // written without a space to match the screen text.
            var screen = Do("menu My Account", "tap Create a login", "tap Next");
            foreach (var field in new[] { "IDNumber", "First Name", "Last Name", "Country", "State" })
                Assert.Contains(field + " is required", screen);
            Assert.Contains("The information you provided is for a member of our Florida office. Please visit www.campclub.example to create an account.",
                Locate("FMCA", "100234", "Daniel", "Reyes", "Florida"));
            // Same member and state as the refused attempt but with type R. The refusal therefore
            // follows the FMCA type, and this attempt reaches the existing-login message instead.
            screen = Locate("R", "100234", "Daniel", "Reyes", "Florida");
            Assert.Contains("A login already exists for this account. Please click the button below to login.", screen);
            Assert.Contains("== Login ==", Do("tap Login to your account"));
            Do("tap Create a login");
            // From the Login page, Create a login restarts the form; a number with no matching
            // member gives the shared not-found message.
            Assert.Contains(NotFound, Locate("R", "999999", "Nobody", "Here", "Texas"));
        }

        [Fact]
        public void AnActivateLinkOpensActivatePageThatCreatesTheLogin()
        {
            Start();
            // The last path segment of the link is placed into the Magstrip ID field of the
            // activate page.
            var screen = Do("link https://www.campclub.example/activate/7020100412");
            Assert.Contains("== Activate your account ==", screen);
            Assert.Contains("txtMagstripId (Magstrip ID) = 7020100412", screen);
            Assert.Contains("Your login has been created.",
                Do("type txtEmailAddress rob.hale@example.com", "type txtPassword Sunset9$", "type txtConfirmPassword Sunset9$", "tap Activate"));
            Do("tap Login to your account");
            Assert.Contains("R-100412", LogIn("rob.hale@example.com", "Sunset9$"));

            // An already-linked card and an unknown card each give their own refusal. The rest of
            // the form is valid, so only the card decides the message.
            foreach (var (card, message) in new[] { ("7020100234", "A login already exists for this account."), ("0000000000", NotFound) })
                Assert.Contains(message, Do("link https://www.campclub.example/activate/" + card, "done txtMagstripId", "type txtEmailAddress x@example.com",
                    "type txtPassword Sunset9$", "type txtConfirmPassword Sunset9$", "tap Activate"));
        }

        [Fact]
        public void ForgotPasswordSendsTheEmailForAKnownAddressOnly()
        {
            Start();
            Assert.Contains("Email address is required", Do("menu My Account", "tap Forgot your password?", "tap Submit"));
            Assert.Contains("Unable to locate your account, please check your email address and try again.",
                Do("type txtEmailAddress nobody@example.com", "tap Submit"));
            var screen = Do("type txtEmailAddress dan.reyes@example.com", "tap Submit");
            Assert.Contains("An email has been sent with a password recovery link.", screen);
            // On success the Submit button is no longer rendered, so the request cannot be sent
            // twice from that screen.
            Assert.DoesNotContain("[Submit]", screen);
        }

        [Theory]
        [InlineData(false, "HomePage")]
        [InlineData(true, "TabletHomePage")]
        public void LogoutAfterTheConfirmationGoesHome(bool tablet, string home)
        {
            Start(tablet);
            LogIn();
            Assert.Contains("Are you sure you want to logout of your account?", Do("tap Logout"));
            // Answering No keeps the session, so reopening My Account still shows the account
            // instead of Login.
            Assert.Contains("== My Account ==", Do("answer No", "menu My Account"));
            Assert.Contains("== Home ==", Do("tap Logout", "answer Yes"));
            // Home after logout is the layout-specific page, HomePage on phone and TabletHomePage
            // on tablet.
            Assert.Equal(home, Shown);
            Assert.Contains("== Login ==", Do("menu My Account"));
        }

        [Fact]
        public void JoinAndRenewOpenTheirAddresses()
        {
            Start();
            // Logged out, Join Now opens the plain join address without any query.
            Assert.Contains("Opened: uri https://www.trailwise.example/members/join", Do("tap Join Now"));
            LogIn(Pat, PatPassword);
            // For the expired member, Renew Now opens the join address with an spc query value
            // attached.
            Assert.Contains("Opened: uri https://www.trailwise.example/members/join?spc=8b1d4e6f-2a3c-4b5d-8e7f-9a0b1c2d3e4f",
                Do("menu Home", "tap Renew Now"));
        }

        [Fact]
        public void MyAccountShowsTheMemberAndActiveOrExpired()
        {
            Start();
            var screen = LogIn();
            // Checks status, member number, join and expiry dates, names and the prefilled contact
            // and address fields of the active member.
            foreach (var text in new[] { "ACTIVE", "R-100234", "04/12/2019", "04/30/2030", "Daniel", "Laura", "txtEmailAddress = dan.reyes@example.com",
                                         "txtCellPhone = (813) 555-0123", "txtStreetOne = 4820 Bayshore Blvd", "ddlState = Florida", "txtZipcode = 33611" })
                Assert.Contains(text, screen);
            Do("tap Logout", "answer Yes");
            screen = LogIn(Pat, PatPassword);
            // Pat is past the expiry date shown, so the status reads EXPIRED.
            Assert.Contains("EXPIRED", screen);
            Assert.Contains("05/31/2025", screen);
        }

        [Fact]
        public void ContactEditCancelRestoresAndSaveLeavesAPendingUpdate()
        {
            Start();
            LogIn();
            // Cancel discards both the typed phone and the changed subscription choice, restoring
            // the values held before editing.
            var screen = Do("tap btnEditAccount", "type txtCellPhone (813) 555-9999", "pick ddlEmailSubscribe No emails", "tap btnCancelAccount");
            Assert.Contains("txtCellPhone = (813) 555-0123", screen);
            Assert.Contains("ddlEmailSubscribe = Receive all emails", screen);
            // Saving any contact change leaves a pending notice on My Account and a Contact row in
            // Account Updates.
            Assert.Contains("You have a pending contact update.", Do("tap btnEditAccount", "type txtAltPhone (813) 555-4444", "tap btnSaveAccount"));
            Assert.Contains("#0: Update Type | Contact | Submitted", Do("tap Account Updates"));
        }

        [Fact]
        public void AddressCountryChangesTheStatesCancelRestoresAndSaveLeavesAPendingUpdate()
        {
            Start();
            LogIn();
            // Choosing Canada replaces the state list with two provinces, so picking Texas yields
            // an error line naming the allowed entries.
            Assert.Contains("Error: 'Texas' is not in ddlState: British Columbia, Ontario",
                Do("tap btnEditAddress", "pick ddlCountry Canada", "pick ddlState Texas"));
            var screen = Do("type txtCity Toronto", "tap btnCancelAddress");
            foreach (var text in new[] { "txtCity = Tampa", "ddlCountry = United States", "ddlState = Florida" })
                Assert.Contains(text, screen);
            screen = Do("tap btnEditAddress", "pick ddlCountry Canada", "pick ddlState Ontario", "type txtCity Toronto", "tap btnSaveAddress");
            Assert.Contains("You have a pending address update.", screen);
            // Only the address notice appears, because this run made no contact update.
            Assert.DoesNotContain("You have a pending contact update.", screen);
            Assert.Contains("#0: Update Type | Address | Submitted", Do("tap Account Updates"));
            // A second address save, here changing only the country, adds another Submitted row
            // dated with today's date in month/day/year form.
            Assert.Contains("#1: Update Type | Address | Submitted | " + DateTime.Today.ToString("M/d/yyyy"),
                Do("back", "tap btnEditAddress", "pick ddlCountry Canada", "tap btnSaveAddress", "tap Account Updates"));
        }

        [Fact]
        public void AccountUpdatesListPendingAndProcessedAndDeleteAPendingOne()
        {
            Start();
            LogIn();
            Do("tap btnEditAccount", "tap btnSaveAccount");
            var screen = Do("tap Account Updates");
            Assert.Contains("| Contact | Submitted |", screen);
            // Pending rows carry a Delete action; the seeded completed row on the next check has
            // none.
            Assert.Contains("| Status | Pending | [Delete]", screen);
            Assert.Contains("#1: Update Type | Address | Submitted | 8/4/2025 | Status | Completed | Completed | 8/5/2025", screen);
            Assert.Contains("Are you sure you want to delete?", Do("tap #0 Delete"));
            // Answering No to the delete confirmation keeps the Contact row.
            Assert.Contains("| Contact |", Do("answer No"));
            screen = Do("tap #0 Delete", "answer Yes");
            Assert.DoesNotContain("| Contact |", screen);
            // After deletion the remaining seeded Address row is renumbered to #0.
            Assert.Contains("#0: Update Type | Address", screen);
            Do("back", "tap Logout", "answer Yes");
            LogIn(Pat, PatPassword);
            Assert.Contains("No account updates found", Do("tap Account Updates"));
        }

        [Theory]
        [InlineData(false, "MemberCardPage")]
        [InlineData(true, "TabletMemberCardPage")]
        public void TheMemberCardIsOnlyForAnActiveMember(bool tablet, string page)
        {
            Start(tablet);
            LogIn();
            // The card image address is the API base from CAMPCLUB_API_URL plus idcard/ and the
            // member number without its R- prefix.
            var card = Environment.GetEnvironmentVariable("CAMPCLUB_API_URL") + "idcard/100234";
            Assert.Contains("Image " + card, Do("tap View Member Card"));
            Assert.Equal(page, Shown);
            // Fetches that address over HTTP and expects a PNG, so the test needs the API to be
            // reachable.
            Assert.Equal("image/png", new HttpClient().GetAsync(card).Result.Content.Headers.ContentType.MediaType);
            Do("back", "tap Logout", "answer Yes");
            // The expired member gets no View Member Card button.
            Assert.DoesNotContain("[View Member Card]", LogIn(Pat, PatPassword));
        }

        [Fact]
        public void OrdersOfTheMemberOrNone()
        {
            Start();
            LogIn();
            var screen = Do("tap My Orders");
            // The active member has at least two seeded orders, listed with number, date, item and
            // status.
            Assert.Contains("#0: Order #55012 | 04/02/2024 | 1 Year Membership | Shipped", screen);
            Assert.Contains("#1: Order #57730", screen);
            Do("back", "tap Logout", "answer Yes");
            LogIn(Pat, PatPassword);
            // Pat has no orders, so the empty message is shown instead of a list.
            Assert.Contains("No orders found", Do("tap My Orders"));
        }

        [Fact]
        public void CommissionsOfTheMemberOrNone()
        {
            Start();
            LogIn();
            var screen = Do("tap My Commissions");
            // Commission rows show the referred member, date, amount and payment status.
            Assert.Contains("#0: Referral: member R-100598 | 06/18/2025 | $10.00 | Paid", screen);
            Assert.Contains("#1: Referral: member R-100655", screen);
            Do("back", "tap Logout", "answer Yes");
            LogIn(Pat, PatPassword);
            // Pat has no commissions, so the empty message replaces the list.
            Assert.Contains("No commissions found", Do("tap My Commissions"));
        }
    }
}
