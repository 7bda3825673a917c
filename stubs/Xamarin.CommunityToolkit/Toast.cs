// Stand-in for Xamarin.CommunityToolkit (not the real library): toasts reported to the Host's overlay.
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtensions
    {
        public static Task DisplayToastAsync(this VisualElement element, string message)
        {
            Overlay.Report("toast", message);
            return Task.CompletedTask;
        }
    }
}
