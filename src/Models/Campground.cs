/*
 * Campground detail model, as returned by DataAccess.GetCampgroundDetails. Most contact and text
 * fields are paired with a visibility flag, alongside location, rates, addresses, amenities, phone
 * numbers and photos. BuildDisplayAddress fills DisplayAddress from the first address, or from
 * City and Abrv when there is none, so it must run after Addresses is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeNor.Models
{
    public class Campground
    {
        public int IdNumber { get; set; }
        public string Name { get; set; }
        public string Account { get; set; }
        public string Status { get; set; }
        public string Email { get; set; }
        public bool EmailVisible { get; set; }
        public string Website { get; set; }
        public bool WebsiteVisible { get; set; }
        public string Facebook { get; set; }
        public bool FacebookVisible { get; set; }
        /// <summary>
        /// Coordinates are strings; CampgroundListHelper.CreateMap parses them in the invariant
        /// culture and drops any that fail to parse.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Coordinates { get; set; }
        public string DisplayAddress { get; set; }
        public string City { get; set; }
        public int StateId { get; set; }
        public string State { get; set; }
        public string Abrv { get; set; }
        public int CountryId { get; set; }
        public string Country { get; set; }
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

        public string RegRates { get; set; }
        public string PARates { get; set; }

        public string URL { get; set; }
        public int TestimonialCount { get; set; }
        public int UpdatesCount { get; set; }

        public List<Address> Addresses { get; set; }
        public List<Amenity> Amenities { get; set; }
        public PhoneNumber Local1 { get; set; }
        public PhoneNumber Local2 { get; set; }
        public PhoneNumber TollFree { get; set; }
        public List<string> Photos { get; set; }

        public Campground()
        {
            // Photos starts as an empty list, while the other collections start as null.
            Photos = new List<string>();
        }

        public void BuildDisplayAddress()
        {
            // A null Addresses list and an empty one both fall through to the
            // city-and-abbreviation form.
            Address address = Addresses?.FirstOrDefault();

            if (address == null)
            {
                // Example: City "Austin" and Abrv "TX" give "Austin, TX".
                DisplayAddress = City + ", " + Abrv;
                return;
            }

            DisplayAddress = address.Street1;
            // Street2 adds a line only when it is non-empty.
            if (!string.IsNullOrEmpty(address.Street2))
            {
                DisplayAddress += "\n" + address.Street2;
            }
            // Example: Street1 "1 Main St", no Street2, City "Austin", Abrv "TX" and Zipcode
            // "78701" give two lines, "1 Main St" then "Austin, TX 78701".
            DisplayAddress += "\n" + address.City + ", " + address.Abrv + " " + address.Zipcode;
        }
    }
}
