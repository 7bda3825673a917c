/*
 * Groups countries, states, amenities, addresses and campgrounds into one object; the constructor
 * creates all five collections empty, so callers can add items straight away without null checks,
 * and each addition or removal raises a change notification. Nothing here links the collections to
 * one another.
 */
using System.Collections.ObjectModel;

namespace MelbeNor.Models
{
    public class OfflineCampgroundData
    {
        public ObservableCollection<Country> Countries { get; set; }
        public ObservableCollection<State> States { get; set; }
        public ObservableCollection<Amenity> Amenities { get; set; }
        public ObservableCollection<DBAddress> Addresses { get; set; }
        public ObservableCollection<DBCampground> Campgrounds { get; set; }

        public OfflineCampgroundData()
        {
            Countries = new ObservableCollection<Country>();
            States = new ObservableCollection<State>();
            Amenities = new ObservableCollection<Amenity>();
            Addresses = new ObservableCollection<DBAddress>();
            Campgrounds = new ObservableCollection<DBCampground>();
        }
    }
}
