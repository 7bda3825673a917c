/*
 * Reports whether a visit is recorded and the RecentlyVisitedId it has.
 */
namespace MelbeNor.Models
{
    public class UserRecentlyVisitedCGCheck
    {
        public int RecentlyVisitedId { get; set; }
        public bool IsVisited { get; set; }

        public UserRecentlyVisitedCGCheck()
        {
        }
    }
}
