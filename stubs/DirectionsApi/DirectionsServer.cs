// Stand-in for the Google Directions web service (not the real service): places known by name, each route
// made of straight legs origin → waypoints → destination, driven at 60 mph.
using MelbeNor.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using G = MelbeNor.Models.GoogleDirectionsResponse;

namespace DirectionsApi
{
    public static class DirectionsServer
    {
        static readonly Dictionary<string, (double Lat, double Lng)> Places = new Dictionary<string, (double, double)>(StringComparer.OrdinalIgnoreCase)
        {
            ["Atlanta, GA"] = (33.7490, -84.3880), ["Birmingham, AL"] = (33.5186, -86.8104), ["Montgomery, AL"] = (32.3668, -86.3000),
            ["Mobile, AL"] = (30.6954, -88.0399), ["Biloxi, MS"] = (30.3960, -88.8853), ["New Orleans, LA"] = (29.9511, -90.0715),
            ["Baton Rouge, LA"] = (30.4515, -91.1871), ["Lake Charles, LA"] = (30.2266, -93.2174), ["Beaumont, TX"] = (30.0802, -94.1266),
            ["Houston, TX"] = (29.7604, -95.3698), ["Dallas, TX"] = (32.7767, -96.7970), ["Austin, TX"] = (30.2672, -97.7431),
            ["San Antonio, TX"] = (29.4241, -98.4936), ["Corpus Christi, TX"] = (27.8006, -97.3964), ["El Paso, TX"] = (31.7619, -106.4850),
            ["Pensacola, FL"] = (30.4213, -87.2169), ["Tallahassee, FL"] = (30.4383, -84.2807), ["Jacksonville, FL"] = (30.3322, -81.6557),
            ["Orlando, FL"] = (28.5383, -81.3792), ["Tampa, FL"] = (27.9506, -82.4572), ["Miami, FL"] = (25.7617, -80.1918),
            ["Savannah, GA"] = (32.0809, -81.0912), ["Phoenix, AZ"] = (33.4484, -112.0740), ["Tucson, AZ"] = (32.2226, -110.9747),
            ["Las Vegas, NV"] = (36.1699, -115.1398), ["Los Angeles, CA"] = (34.0522, -118.2437), ["San Diego, CA"] = (32.7157, -117.1611),
            ["Fresno, CA"] = (36.7378, -119.7871), ["Sacramento, CA"] = (38.5816, -121.4944), ["San Francisco, CA"] = (37.7749, -122.4194),
        };

        public static void Main(string[] args)
        {
            string url = new ConfigurationBuilder().AddCommandLine(args).Build()["urls"] ?? "http://127.0.0.1:5090";
            Console.WriteLine("DirectionsApi listening on " + url);
            Create(url).Run();
        }

        public static WebApplication Create(string url)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            // Only origin, destination and waypoints are read; the public Directions service also
            // needs a key and answers REQUEST_DENIED without a valid one, and honours mode, units
            // and other options that this stub ignores, so every step here is DRIVING.
            app.MapGet("/maps/api/directions/json", (string origin, string destination, string waypoints) =>
                Results.Content(JsonConvert.SerializeObject(Route(origin, destination, waypoints)), "application/json"));
            return app;
        }

        static G.Root Route(string origin, string destination, string waypoints)
        {
            if (string.IsNullOrWhiteSpace(origin) || string.IsNullOrWhiteSpace(destination))
            {
                return new G.Root { status = "INVALID_REQUEST", geocoded_waypoints = new List<G.GeocodedWaypoint>(), routes = new List<G.Route>() };
            }

            // Waypoints are split on the pipe and each piece is looked up as a place name; the
            // public service treats a leading optimize:true entry as a request to reorder stops,
            // but here that piece is an unknown place and gives NOT_FOUND.
            var names = new[] { origin }.Concat((waypoints ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries)).Append(destination).Select(x => x.Trim()).ToList();
            var root = new G.Root
            {
                status = names.All(Places.ContainsKey) ? "OK" : "NOT_FOUND",
                geocoded_waypoints = names.Select(n => new G.GeocodedWaypoint
                {
                    geocoder_status = Places.ContainsKey(n) ? "OK" : "ZERO_RESULTS",
                    place_id = Places.ContainsKey(n) ? "place-" + n.ToLowerInvariant().Replace(", ", "-").Replace(' ', '-') : null,
                    types = new List<string> { "locality", "political" }
                }).ToList(),
                routes = new List<G.Route>()
            };
            if (root.status != "OK")
            {
                return root;
            }

            var points = names.Select(n => Places[n]).ToList();
            var legs = new List<G.Leg>();
            var path = new List<(double Lat, double Lng)> { points[0] };
            for (int i = 0; i + 1 < points.Count; i++)
            {
                var (a, b) = (points[i], points[i + 1]);
                string heading = Heading(a, b), to = Name(names[i + 1]);
                var stops = new[] { a, Between(a, b, 0.1), Between(a, b, 0.9), b };
                var texts = new[] { "Head <b>" + heading + "</b> toward <b>" + to + "</b>", "Continue <b>" + heading + "</b> toward <b>" + to + "</b>", "Arrive at <b>" + to + "</b>" };
                var steps = Enumerable.Range(0, 3).Select(s => new G.Step
                {
                    distance = Distance(Miles(stops[s], stops[s + 1])),
                    duration = Duration(Miles(stops[s], stops[s + 1])),
                    start_location = new G.StartLocation { lat = stops[s].Lat, lng = stops[s].Lng },
                    end_location = new G.EndLocation { lat = stops[s + 1].Lat, lng = stops[s + 1].Lng },
                    html_instructions = texts[s],
                    polyline = new G.Polyline { points = Polyline.Encode(new[] { stops[s], stops[s + 1] }) },
                    travel_mode = "DRIVING",
                    maneuver = s == 1 ? "straight" : null
                }).ToList();
                legs.Add(new G.Leg
                {
                    distance = Distance(Miles(a, b)),
                    duration = Duration(Miles(a, b)),
                    start_address = Name(names[i]) + ", USA",
                    end_address = to + ", USA",
                    start_location = new G.StartLocation { lat = a.Lat, lng = a.Lng },
                    end_location = new G.EndLocation { lat = b.Lat, lng = b.Lng },
                    steps = steps,
                    traffic_speed_entry = new List<object>(),
                    via_waypoint = new List<object>()
                });
                path.AddRange(stops.Skip(1));
            }

            // waypoint_order always keeps the given stop order, whereas the public service may
            // reorder stops when optimization is requested; the stub also sets no limit on the
            // number of waypoints.
            root.routes.Add(new G.Route
            {
                bounds = new G.Bounds
                {
                    northeast = new G.Northeast { lat = path.Max(p => p.Lat), lng = path.Max(p => p.Lng) },
                    southwest = new G.Southwest { lat = path.Min(p => p.Lat), lng = path.Min(p => p.Lng) }
                },
                copyrights = "Map data ©2026 Example",
                legs = legs,
                overview_polyline = new G.OverviewPolyline { points = Polyline.Encode(path) },
                summary = Name(names[0]) + " to " + Name(names[names.Count - 1]),
                warnings = new List<object>(),
                waypoint_order = Enumerable.Range(0, names.Count - 2).ToList()
            });
            return root;
        }

        static string Name(string name) => Places.Keys.First(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));

        static (double Lat, double Lng) Between((double Lat, double Lng) a, (double Lat, double Lng) b, double t) =>
            (a.Lat + (b.Lat - a.Lat) * t, a.Lng + (b.Lng - a.Lng) * t);

        static double Miles((double Lat, double Lng) a, (double Lat, double Lng) b)
        {
            double r = Math.PI / 180, dLat = (b.Lat - a.Lat) * r, dLng = (b.Lng - a.Lng) * r;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(a.Lat * r) * Math.Cos(b.Lat * r) * Math.Pow(Math.Sin(dLng / 2), 2);
            return 2 * 3958.8 * Math.Asin(Math.Sqrt(h));
        }

        static string Heading((double Lat, double Lng) a, (double Lat, double Lng) b)
        {
            double angle = Math.Atan2((b.Lng - a.Lng) * Math.Cos(a.Lat * Math.PI / 180), b.Lat - a.Lat) * 180 / Math.PI;
            string[] names = { "north", "northeast", "east", "southeast", "south", "southwest", "west", "northwest" };
            return names[(int)Math.Round((angle + 360) % 360 / 45) % 8];
        }

        static G.Distance Distance(double miles) => new G.Distance
        {
            text = (miles >= 10 ? miles.ToString("#,0", CultureInfo.InvariantCulture) : miles.ToString("0.0", CultureInfo.InvariantCulture)) + " mi",
            value = (int)Math.Round(miles * 1609.344)
        };

        static G.Duration Duration(double miles)
        {
            int minutes = (int)Math.Round(miles), hours = minutes / 60;
            string text = (hours > 0 ? hours + (hours == 1 ? " hour " : " hours ") : "") + (minutes % 60) + " mins";
            return new G.Duration { text = text, value = minutes * 60 };
        }
    }
}
