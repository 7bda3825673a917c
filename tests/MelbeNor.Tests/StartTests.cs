/*
 * Opens each of the ten flyout entries once on a fresh, logged-out device, checking that no screen
 * renders exception or error text.
 */
using Xunit;

namespace MelbeNor.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void TheFlyoutOpensEveryPageItLists()
        {
            Start();
            foreach (var item in new[] { "Home", "Campgrounds", "Find Parks Nearby", "Trip Routing", "Favorites", "My Account",
                                         "My Campground Notes", "Visited Campgrounds", "Offline Data Settings", "More" })
            {
                var screen = Do("menu " + item);
                Assert.DoesNotContain("Exception", screen);
                Assert.DoesNotContain("Error:", screen);
            }
        }
    }
}
