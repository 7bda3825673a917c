// Stand-in for Xamarin.Essentials (not the real library): Host-set connectivity and location; Launcher, Share, AppInfo reported through Platform.Reported.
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

    public enum NetworkAccess { None, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// Settable here and Internet until something sets it; in Xamarin.Essentials it is
        /// read-only and follows the device's connection.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public enum GeolocationAccuracy { Medium }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { DesiredAccuracy = accuracy; Timeout = timeout; }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        public static Location Current { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current);
        /// <summary>
        /// The request's accuracy and timeout are ignored and the Host-set Current, which may be
        /// null, is returned; Essentials queries the device.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Current);
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => Platform.Report("uri", uri);
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) =>
            Platform.Report("share", string.Join(" | ", new[] { request.Title, request.Uri }.Where(s => !string.IsNullOrEmpty(s))));
    }

    public static class AppInfo
    {
        public static void ShowSettingsUI() => Platform.Report("settings", "");
    }
}
