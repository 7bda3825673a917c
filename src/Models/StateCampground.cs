/*
 * Data holder for one campground row in list and search results, with display text, coordinates
 * kept as strings, state and country ids, and per-user flags.
 */
using System.Collections.Generic;

namespace MelbeNor.Models
{
    public class StateCampground
    {
        public int IdNumber { get; set; }
        public string Campground { get; set; }
        public string Location { get; set; }
        public string RegRates { get; set; }
        public string PARates { get; set; }
        public string Photo { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string ListBadgeText { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zipcode { get; set; }
        public int StateId { get; set; }
        public int CountryId { get; set; }
        /// <summary>
        /// Amenity ids as strings; the offline amenity filter calls Contains on this list, so a
        /// null list there throws.
        /// </summary>
        public List<string> AmenityIds { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsVisited { get; set; }
        public bool HasNotes { get; set; }

        public StateCampground()
        {
        }
    }
}
