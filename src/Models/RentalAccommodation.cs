/*
 * Describes one campground's rental offering with location fields, string coordinates and photo,
 * plus favorite, visited and notes flags that are plain values set by whoever builds the object.
 */
namespace MelbeNor.Models
{
    public class RentalAccommodation
    {
        public string Campground { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public int IdNumber { get; set; }
        public string Rentals { get; set; }
        public string Country { get; set; }
        public string Abrv { get; set; }
        public int CountryId { get; set; }
        public int StateId { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Photo { get; set; }
        public string Location { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsVisited { get; set; }
        public bool HasNotes { get; set; }

        public RentalAccommodation()
        {
        }
    }
}
