/*
 * Pairs display text with an integer Id for one sort choice.
 */
namespace MelbeNor.Models
{
    public class Sort
    {
        public string Text { get; set; }
        public int Id { get; set; }

        public Sort()
        {
        }
    }
}
