/*
 * Holds one phone number with its IdNumber, type text and a visibility flag.
 */
namespace MelbeNor.Models
{
    public class PhoneNumber
    {
        public int IdNumber { get; set; }
        public string PhoneType { get; set; }
        public string Number { get; set; }
        public bool Viewable { get; set; }

        public PhoneNumber()
        {
        }
    }
}
