/*
 * Pairs a LoginId with a campground IdNumber to save as a favorite.
 */
namespace MelbeNor.Models
{
    public class SaveUserFavoritePayload
    {
        public int LoginId { get; set; }
        public int IdNumber { get; set; }

        public SaveUserFavoritePayload()
        {
        }
    }
}
