// Stand-in for Xamarin.CommunityToolkit (not the real library): InvertedBoolConverter, CornerRadiusEffect, placeholders for using-only namespaces.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        /// <summary>
        /// Any value that is not a bool, null included, gives true here; the toolkit's converter
        /// throws ArgumentException for it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is true);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is true);
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    public static class CornerRadiusEffect
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(CornerRadiusEffect), default(CornerRadius));
    }
}

namespace Xamarin.CommunityToolkit { internal static class Placeholder { } }
namespace Xamarin.CommunityToolkit.Helpers { internal static class Placeholder { } }
namespace Xamarin.CommunityToolkit.Core { internal static class Placeholder { } }
