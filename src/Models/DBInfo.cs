/*
 * Carries a single LastUpdateDate value, which stays DateTime.MinValue when unset.
 */
using System;

namespace MelbeNor.Models
{
    public class DBInfo
    {
        public DateTime LastUpdateDate { get; set; }

        public DBInfo()
        {
        }
    }
}
