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
            // Longitude is stored as given here, whereas the library also keeps it within -180 to
            // 180.
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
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
    }

    public enum PinType { Place, SavedPin }

    public class Pin : Element
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public Position Position { get; set; }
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

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Concat(Pins).Concat(MapElements);
    }
}
