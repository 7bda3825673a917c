// Stand-in for Xamarin.CommunityToolkit (not the real library): Popup shown through the Host's overlay, toasts reported to it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Popup : ContentView
    {
        internal OverlayItem Shown;

        public Size Size { get; set; }
        public bool IsLightDismissEnabled { get; set; } = true;

        public event EventHandler<PopupDismissedEventArgs> Dismissed;

        public void Dismiss(object result)
        {
            Dismissed?.Invoke(this, new PopupDismissedEventArgs(result));
            Shown?.Close(result);
        }
    }

    public class PopupDismissedEventArgs : EventArgs
    {
        public PopupDismissedEventArgs(object result) => Result = result;
        public object Result { get; }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensions
    {
        public static Task<object> ShowPopupAsync(this INavigation navigation, Popup popup)
        {
            popup.Shown = Overlay.Show(null, null, new List<string>(), popup.Content);
            return popup.Shown.Result;
        }
    }

    public static class VisualElementExtensions
    {
        public static Task DisplayToastAsync(this VisualElement element, string message, int durationMilliseconds = 3000)
        {
            Overlay.Report("toast", message);
            return Task.CompletedTask;
        }
    }
}
