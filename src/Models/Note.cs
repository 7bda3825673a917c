/*
 * Stores one user note about a campground as a SQLite row, with copies of the campground's
 * location, rates and photo beside the text and its saved date in both DateTime and string form.
 */
using SQLite;
using System;

namespace MelbeNor.Models
{
    public class Note
    {
        [PrimaryKey]
        [AutoIncrement]
        public int NoteId { get; set; }
        public int LoginId { get; set; }
        public int IdNumber { get; set; }
        public string NoteText { get; set; }
        public DateTime DateSaved { get; set; }
        public string StrDateSaved { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Campground { get; set; }
        public string Location { get; set; }
        public string RegRates { get; set; }
        public string PARates { get; set; }
        public string Photo { get; set; }

        public Note()
        {
        }
    }
}
