/*
 * Stores one favorite as a SQLite table row holding its own copies of campground display fields
 * such as location, rates and photo.
 */
using SQLite;
using System;

namespace MelbeNor.Models
{
    public class Favorite
    {
        /// <summary>
        /// sqlite-net assigns FavoriteId on insert, so a new object keeps 0 until inserted.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int FavoriteId { get; set; }
        public int LoginId { get; set; }
        public int IdNumber { get; set; }
        public string Campground { get; set; }
        public string Location { get; set; }
        public string RegRates { get; set; }
        public string PARates { get; set; }
        public string Photo { get; set; }
        public DateTime DateFavorited { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }

        public Favorite()
        {
        }
    }
}
