/*
 * Mirrors the JSON shape of a Google Directions API reply so a JSON deserializer can fill it. Root
 * holds the status, geocoded waypoints and routes; each route holds legs, and each leg holds
 * turn-by-turn steps. Property names copy the JSON keys exactly, lowercase with underscores,
 * because name matching depends on them. The outer class carries no data itself and only groups
 * the nested types.
 */
using System.Collections.Generic;

namespace MelbeNor.Models
{
    public class GoogleDirectionsResponse
    {
        public GoogleDirectionsResponse()
        {
        }

        /// <summary>
        /// Corner points of a box enclosing the route; the two corners have separate types with the
        /// same lat and lng shape, so they are not interchangeable.
        /// </summary>
        public class Bounds
        {
            public Northeast northeast { get; set; }
            public Southwest southwest { get; set; }
        }

        /// <summary>
        /// The text field is ready for display, while value holds the bare number, in meters as the
        /// service reports it.
        /// </summary>
        public class Distance
        {
            public string text { get; set; }
            public int value { get; set; }
        }

        public class Duration
        {
            public string text { get; set; }
            public int value { get; set; }
        }

        public class EndLocation
        {
            public double lat { get; set; }
            public double lng { get; set; }
        }

        public class GeocodedWaypoint
        {
            public string geocoder_status { get; set; }
            public string place_id { get; set; }
            public List<string> types { get; set; }
        }

        public class Leg
        {
            public Distance distance { get; set; }
            public Duration duration { get; set; }
            public string end_address { get; set; }
            public EndLocation end_location { get; set; }
            public string start_address { get; set; }
            public StartLocation start_location { get; set; }
            public List<Step> steps { get; set; }
            /// <summary>
            /// Entries here are left as untyped objects, so their contents stay unparsed.
            /// </summary>
            public List<object> traffic_speed_entry { get; set; }
            public List<object> via_waypoint { get; set; }
        }

        public class Northeast
        {
            public double lat { get; set; }
            public double lng { get; set; }
        }

        /// <summary>
        /// Holds the whole route as an encoded polyline string, which must be decoded into
        /// coordinates before drawing.
        /// </summary>
        public class OverviewPolyline
        {
            public string points { get; set; }
        }

        public class Polyline
        {
            public string points { get; set; }
        }

        public class Root
        {
            public List<GeocodedWaypoint> geocoded_waypoints { get; set; }
            public List<Route> routes { get; set; }
            /// <summary>
            /// Status text from the service, worth checking before reading routes, which may be
            /// empty when a request fails.
            /// </summary>
            public string status { get; set; }
        }

        public class Route
        {
            public Bounds bounds { get; set; }
            public string copyrights { get; set; }
            public List<Leg> legs { get; set; }
            public OverviewPolyline overview_polyline { get; set; }
            public string summary { get; set; }
            public List<object> warnings { get; set; }
            public List<int> waypoint_order { get; set; }
        }

        public class Southwest
        {
            public double lat { get; set; }
            public double lng { get; set; }
        }

        public class StartLocation
        {
            public double lat { get; set; }
            public double lng { get; set; }
        }

        public class Step
        {
            public Distance distance { get; set; }
            public Duration duration { get; set; }
            public EndLocation end_location { get; set; }
            public string html_instructions { get; set; }
            public Polyline polyline { get; set; }
            public StartLocation start_location { get; set; }
            public string travel_mode { get; set; }
            public string maneuver { get; set; }
        }
    }
}
