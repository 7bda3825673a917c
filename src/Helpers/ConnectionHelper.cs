/*
 * Reports true only when Xamarin.Essentials sees full internet access; constrained or local-only
 * access counts as offline.
 */
using Xamarin.Essentials;

namespace MelbeNor.Helpers
{
    public static class ConnectionHelper
    {
        public static bool IsConnected()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            return false;
        }
    }
}
