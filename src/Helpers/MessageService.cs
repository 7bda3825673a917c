/*
 * Shows the confirmation as an alert on the app's current main page with Yes and No buttons; the
 * task yields true when Yes is chosen.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MelbeNor.Helpers
{
    public class MessageService : IMessageService
    {
        public Task<bool> ShowConfirmationDialogAsync(string title, string message)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, "Yes", "No");
        }
    }
}
