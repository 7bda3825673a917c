/*
 * Data model for a postal address tied to an IdNumber. It holds the address type, status, street
 * lines, city, state, country, postal codes, start and end dates, and boolean flags ShipTo,
 * Mailings, Packages, Commissions and Important.
 */
using System;
using System.Collections.ObjectModel;

namespace MelbeNor.Models
{
    public class Address
    {
        public int AddressId { get; set; }
        public int IdNumber { get; set; }
        public string AddressType { get; set; }
        public string Status { get; set; }
        public bool ShipTo { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string City { get; set; }
        /// <summary>
        /// State and Country are full objects, while Abrv is a separate string;
        /// Campground.BuildDisplayAddress prints Abrv, not State.
        /// </summary>
        public State State { get; set; }
        public string Abrv { get; set; }
        public Country Country { get; set; }
        public string Zipcode { get; set; }
        public string PostalZone { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool Mailings { get; set; }
        public bool Packages { get; set; }
        public bool Commissions { get; set; }
        public bool Important { get; set; }
        public ObservableCollection<State> RevertStates { get; set; }

        public Address()
        {
        }
    }
}
