/*
 * Reply model for DataAccess.AttemptLogin, holding success and lockout flags, the attempt count
 * and the user account.
 */
namespace MelbeNor.Models
{
    public class AttemptLogin
    {
        public bool Success { get; set; }
        public bool LockedOut { get; set; }
        public int Attempts { get; set; }
        public UserAccount UserAccount { get; set; }

        public AttemptLogin()
        {
        }
    }
}
