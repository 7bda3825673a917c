// Stand-in for FFImageLoading.Forms (not the real library): CachedImage, a view holding an image source and placeholders.
using Xamarin.Forms;

namespace FFImageLoading
{
    internal static class Placeholder { }
}

namespace FFImageLoading.Forms
{
    /// <summary>
    /// Only stores the bindable properties it declares; unlike the real FFImageLoading CachedImage,
    /// it never loads, caches or draws the source image or either placeholder.
    /// </summary>
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty DefaultImageSourceProperty = BindableProperty.Create(nameof(DefaultImageSource), typeof(ImageSource), typeof(CachedImage));

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
        public ImageSource ErrorPlaceholder { get => (ImageSource)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }
        public ImageSource DefaultImageSource { get => (ImageSource)GetValue(DefaultImageSourceProperty); set => SetValue(DefaultImageSourceProperty, value); }
    }
}
