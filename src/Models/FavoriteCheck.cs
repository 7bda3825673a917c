/*
 * Reports whether an item is favorited and, if so, its FavoriteId.
 */
namespace MelbeNor.Models
{
    public class FavoriteCheck
    {
        public bool IsFavorite { get; set; }
        public int FavoriteId { get; set; }

        public FavoriteCheck()
        {
        }
    }
}
