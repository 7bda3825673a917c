/*
 * Reports whether registration succeeded and whether a login already exists.
 */
namespace MelbeNor.Models
{
    public class RegisterResponse
    {
        public bool Success { get; set; }
        public bool HasLogin { get; set; }

        public RegisterResponse()
        {
        }
    }
}
