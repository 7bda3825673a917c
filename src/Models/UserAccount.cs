/*
 * Stores a local user record as a SQLite row with login ids, email, logged-in state, last login
 * time and a GUID string.
 */
using SQLite;
using System;
using Xamarin.Essentials;

namespace MelbeNor.Models
{
    public class UserAccount
    {
        /// <summary>
        /// ID is assigned by sqlite-net on insert and is separate from LoginId.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        public int LoginId { get; set; }
        public int IdNumber { get; set; }
        public string Email { get; set; }
        public bool IsLoggedIn { get; set; }
        public DateTime LastLoginDate { get; set; }
        public string GUID { get; set; }

        public UserAccount()
        {
        }
    }
}
