/*
 * Model of a country with an Id and a Name; CampgroundListHelper uses Id 0 for its "All Countries"
 * entry.
 */
namespace MelbeNor.Models
{
    public class Country
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public Country()
        {
        }
    }
}
