// Stand-in for Xamarin.Forms.Maps (not the real library): a Map view holding pins, map elements and the visible region.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms.Maps
{
    public readonly struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public readonly struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters) => Meters = meters;

        public double Meters { get; }
        public double Miles => Meters / MetersPerMile;

        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => new Distance(Math.Min(LatitudeDegrees, LongitudeDegrees) * 111_320 / 2);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double lat = 2 * radius.Meters / 111_320;
            double lng = lat / Math.Max(0.01, Math.Cos(center.Latitude * Math.PI / 180));
            return new MapSpan(center, lat, lng);
        }
    }

    public enum PinType { Generic, Place, SavedPin, SearchResult }
    public enum MapType { Street, Satellite, Hybrid }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }

    public class Pin : Element
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public Position Position { get; set; }

        public event EventHandler<PinClickedEventArgs> MarkerClicked;

        /// <summary>A tap on the pin's marker.</summary>
        public bool SendMarkerClick()
        {
            var args = new PinClickedEventArgs();
            MarkerClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }
    }

    public abstract class MapElement : Element { }

    public class Polyline : MapElement
    {
        public Color StrokeColor { get; set; } = Color.Default;
        public float StrokeWidth { get; set; } = 5;
        public IList<Position> Geopath { get; } = new List<Position>();
    }

    public class Map : View
    {
        public Map()
        {
            Pins = ElementCollection<Pin>.Owned(this);
            MapElements = ElementCollection<MapElement>.Owned(this);
        }

        public IList<Pin> Pins { get; }
        public IList<MapElement> MapElements { get; }
        public MapSpan VisibleRegion { get; private set; }
        public bool IsShowingUser { get; set; }
        public MapType MapType { get; set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Concat(Pins).Concat(MapElements);
    }
}
