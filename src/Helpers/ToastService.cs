/*
 * Shows the message as a toast on the current main page without awaiting it, so the call returns
 * at once.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace MelbeNor.Helpers
{
    public class ToastService : IToastService
    {
        public void LongAlert(string message)
        {
            Application.Current.MainPage.DisplayToastAsync(message);
        }
    }
}
