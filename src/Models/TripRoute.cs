/*
 * Data holder for a saved trip: TripId, the owning LoginId, title, description, DateSaved, From
 * and To text, AdditionalStops, an IncludePAParks flag and DistanceRadius.
 */
using System;

namespace MelbeNor.Models
{
    public class TripRoute
    {
        public string TripId { get; set; }
        public int LoginId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime DateSaved { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string AdditionalStops { get; set; }
        public bool IncludePAParks { get; set; }
        public int DistanceRadius { get; set; }

        public TripRoute()
        {
        }
    }
}
