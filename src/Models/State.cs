/*
 * Plain state record; AmenitySearchPageViewModel adds one with Id 0 to mean "All States".
 */
namespace MelbeNor.Models
{
    public class State
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Abrv { get; set; }
        public int CountryId { get; set; }
        public string Country { get; set; }

        public State()
        {
        }
    }
}
