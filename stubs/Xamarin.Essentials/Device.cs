// Stand-in for Xamarin.Essentials (not the real library): Host-set connectivity and location; Launcher, Browser, Share, PhoneDialer, AppInfo reported through Platform.Reported.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static event Action<string, string> Reported;

        internal static Task Report(string kind, string value)
        {
            Reported?.Invoke(kind, value);
            return Task.CompletedTask;
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public enum DistanceUnits { Kilometers, Miles }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            double Rad(double deg) => deg * Math.PI / 180;
            var dLat = Rad(locationEnd.Latitude - locationStart.Latitude);
            var dLng = Rad(locationEnd.Longitude - locationStart.Longitude);
            var a = Math.Pow(Math.Sin(dLat / 2), 2)
                + Math.Cos(Rad(locationStart.Latitude)) * Math.Cos(Rad(locationEnd.Latitude)) * Math.Pow(Math.Sin(dLng / 2), 2);
            var km = 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Miles ? km / 1.609344 : km;
        }
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest() { }
        public GeolocationRequest(GeolocationAccuracy accuracy) { DesiredAccuracy = accuracy; }
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { DesiredAccuracy = accuracy; Timeout = timeout; }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        public static Location Current { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current);
        public static Task<Location> GetLocationAsync() => Task.FromResult(Current);
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Current);
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => Platform.Report("uri", uri);
        public static Task OpenAsync(Uri uri) => Platform.Report("uri", uri.ToString());
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => Platform.Report("uri", uri);
        public static Task OpenAsync(Uri uri) => Platform.Report("uri", uri.ToString());
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) =>
            Platform.Report("share", string.Join(" | ", new[] { request.Title, request.Text, request.Uri }.Where(s => !string.IsNullOrEmpty(s))));
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Platform.Report("dialer", number);
    }

    public static class AppInfo
    {
        public static void ShowSettingsUI() => Platform.Report("settings", "");
    }
}
