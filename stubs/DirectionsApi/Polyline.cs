// Google encoded polyline format (shared by the directions and club server stand-ins).
using System;
using System.Collections.Generic;
using System.Text;

namespace DirectionsApi
{
    internal static class Polyline
    {
        public static string Encode(IEnumerable<(double Lat, double Lng)> points)
        {
            var text = new StringBuilder();
            long lastLat = 0, lastLng = 0;
            foreach (var (lat, lng) in points)
            {
                long y = (long)Math.Round(lat * 1e5), x = (long)Math.Round(lng * 1e5);
                Write(text, y - lastLat);
                Write(text, x - lastLng);
                lastLat = y;
                lastLng = x;
            }
            return text.ToString();
        }

        static void Write(StringBuilder text, long value)
        {
            value = value < 0 ? ~(value << 1) : value << 1;
            while (value >= 0x20)
            {
                text.Append((char)((0x20 | (value & 0x1f)) + 63));
                value >>= 5;
            }
            text.Append((char)(value + 63));
        }

        public static List<(double Lat, double Lng)> Decode(string text)
        {
            var points = new List<(double, double)>();
            int index = 0;
            long lat = 0, lng = 0;
            while (index < text.Length)
            {
                lat += Read(text, ref index);
                if (index >= text.Length)
                    break;
                lng += Read(text, ref index);
                points.Add((lat / 1e5, lng / 1e5));
            }
            return points;
        }

        static long Read(string text, ref int index)
        {
            long result = 0;
            int shift = 0, b;
            do
            {
                b = text[index++] - 63;
                result |= (long)(b & 0x1f) << shift;
                shift += 5;
            } while (b >= 0x20 && index < text.Length);
            return (result & 1) != 0 ? ~(result >> 1) : result >> 1;
        }
    }
}
