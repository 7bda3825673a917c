/*
 * Interface for a confirmation dialog with a title and a message, whose task yields a bool.
 */
using System.Threading.Tasks;

namespace MelbeNor.Helpers
{
    public interface IMessageService
    {
        Task<bool> ShowConfirmationDialogAsync(string title, string message);
    }
}
