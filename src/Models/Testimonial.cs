/*
 * Holds one testimonial; EntryDate is a string, so date ordering needs parsing.
 */
namespace MelbeNor.Models
{
    public class Testimonial
    {
        public int IdNumber { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string EntryDate { get; set; }

        public Testimonial()
        {
        }
    }
}
