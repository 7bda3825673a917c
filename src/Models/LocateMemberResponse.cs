/*
 * Holds a lookup result: success, whether a login exists, and the matched IdNumber and account
 * text.
 */
namespace MelbeNor.Models
{
    public class LocateMemberResponse
    {
        public bool Success { get; set; }
        public bool HasLogin { get; set; }
        public int IdNumber { get; set; }
        public string LocatedAccount { get; set; }

        public LocateMemberResponse()
        {
        }
    }
}
