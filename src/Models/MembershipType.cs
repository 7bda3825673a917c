/*
 * Wraps a single membership type name, listed in LocateAccountComboData.
 */
namespace MelbeNor.Models
{
    public class MembershipType
    {
        public string Name { get; set; }

        public MembershipType()
        {
        }
    }
}
