/*
 * Groups an IdNumber, email and password for account registration.
 */
namespace MelbeNor.Models
{
    public class RegisterAccountPayload
    {
        public int IdNumber { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }

        public RegisterAccountPayload()
        {
        }
    }
}
