// Stand-in for Xamarin.Forms (not the real library): the platform-specific namespaces the app names, and Shell's attached properties used in XAML.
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

        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
    }
}

namespace Xamarin.Forms
{
    /// <summary>Only the attached properties the app's XAML sets on pages (Shell.BackgroundColor, TitleColor, CenterVertically).</summary>
    public static class Shell
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TitleColorProperty = BindableProperty.CreateAttached("TitleColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty CenterVerticallyProperty = BindableProperty.CreateAttached("CenterVertically", typeof(bool), typeof(Shell), false);

        public static void SetBackgroundColor(BindableObject obj, Color value) => obj.SetValue(BackgroundColorProperty, value);
        public static void SetTitleColor(BindableObject obj, Color value) => obj.SetValue(TitleColorProperty, value);
        public static void SetCenterVertically(BindableObject obj, bool value) => obj.SetValue(CenterVerticallyProperty, value);
    }
}
