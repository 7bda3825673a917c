/*
 * Carries a note's id, its LoginId, campground IdNumber and note text.
 */
namespace MelbeNor.Models
{
    public class UserCampgroundNotePayload
    {
        public int NoteId { get; set; }
        public int LoginId { get; set; }
        public int IdNumber { get; set; }
        public string NoteText { get; set; }
    }
}
