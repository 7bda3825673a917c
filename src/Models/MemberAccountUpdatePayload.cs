/*
 * Plain data holder for a member's account change: an IdNumber, an UpdateType string, the member's
 * and spouse's names, an email with an EmailSubscribe number, three phone numbers and an address
 * whose state and country are numeric ids. It holds no logic, and every property starts at its
 * type default.
 */
namespace MelbeNor.Models
{
    public class MemberAccountUpdatePayload
    {
        public int IdNumber { get; set; }
        public string UpdateType { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string SpouseFirstName { get; set; }
        public string SpouseMiddleName { get; set; }
        public string SpouseLastName { get; set; }
        public string Email { get; set; }
        public int EmailSubscribe { get; set; }
        public string HomePhone { get; set; }
        public string CellPhone { get; set; }
        public string AltPhone { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string City { get; set; }
        public int StateId { get; set; }
        public int CountryId { get; set; }
        public string Zipcode { get; set; }

        public MemberAccountUpdatePayload()
        {
        }
    }
}
