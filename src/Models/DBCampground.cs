/*
 * Holds one campground record as a plain property bag with no behaviour of its own;
 * OfflineCampgroundData keeps these in its Campgrounds collection beside countries, states,
 * amenities and addresses.
 */
using System;

namespace MelbeNor.Models
{
    public class DBCampground
    {
        public int IdNumber { get; set; }
        public string Name { get; set; }
        public string Account { get; set; }
        public string Status { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Several text fields are followed by a bool flag of the same stem, and the two are set
        /// independently, so a value can be present while its flag is false.
        /// </summary>
        public bool EmailVisible { get; set; }
        public string ContactEmail { get; set; }
        public string Website { get; set; }
        public bool WebsiteVisible { get; set; }
        public string Facebook { get; set; }
        public bool FacebookVisible { get; set; }
        /// <summary>
        /// Coordinates are kept as strings, so any map or distance use has to parse them first.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string DisplayAddress { get; set; }
        public string City { get; set; }
        /// <summary>
        /// Both the numeric ids and the text names of state and country are stored, and nothing
        /// here keeps each pair consistent.
        /// </summary>
        public int StateId { get; set; }
        public string State { get; set; }
        public string Abrv { get; set; }
        public int CountryId { get; set; }
        public string Country { get; set; }
        public string Zipcode { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// An unset JoinDate stays at DateTime.MinValue.
        /// </summary>
        public DateTime JoinDate { get; set; }

        public string GooglePlaceId { get; set; }
        public string Directions { get; set; }

        public string Highlights { get; set; }
        public string Notes { get; set; }
        public string Rentals { get; set; }
        public bool RentalsVisible { get; set; }
        public string Tents { get; set; }
        public bool TentsVisible { get; set; }
        public string Description { get; set; }
        public bool DescriptionVisible { get; set; }
        public string AreaAttractions { get; set; }
        public bool AreaAttractionsVisible { get; set; }
        public string ParkEvents { get; set; }
        public bool ParkEventsVisible { get; set; }
        public bool Tax { get; set; }
        public bool IsFavorited { get; set; }
        public int FavoriteId { get; set; }

        /// <summary>
        /// Rates are free text rather than numbers, so they cannot be compared or summed without
        /// parsing.
        /// </summary>
        public string RegRates { get; set; }
        public string PARates { get; set; }
        public string Coordinates { get; set; }

        public string URL { get; set; }
        public int TestimonialCount { get; set; }
        public int UpdatesCount { get; set; }
        /// <summary>
        /// Exactly three fixed phone slots, each with its own number, visibility flag and type
        /// text, unlike the one-number-per-object PhoneNumber model.
        /// </summary>
        public string Local1Number { get; set; }
        public string Local2Number { get; set; }
        public string TollFreeNumber { get; set; }
        public bool Local1Viewable { get; set; }
        public bool Local2Viewable { get; set; }
        public bool TollFreeViewable { get; set; }
        public string Local1PhoneType { get; set; }
        public string Local2PhoneType { get; set; }
        public string TollFreePhoneType { get; set; }

        public bool IsNew { get; set; }
        public string StrAmenities { get; set; }

        public DBCampground()
        {
        }
    }
}
