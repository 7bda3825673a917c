/*
 * Interface for showing a message as a toast; ToastService implements it.
 */
namespace MelbeNor.Helpers
{
    public interface IToastService
    {
        void LongAlert(string message);
    }
}
