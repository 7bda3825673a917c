// Stand-in for Xamarin.Forms (not the real library): the platform-specific namespaces the app names.
namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public static class AndroidSpecificMarker { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);
    }
}
