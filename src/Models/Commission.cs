/*
 * Model of one commission entry, with Amount held as a string; DataAccess.GetMemberCommissions
 * returns a list of these.
 */
using System;

namespace MelbeNor.Models
{
    public class Commission
    {
        public int CommissionId { get; set; }
        public DateTime CommissionDate { get; set; }
        public string Description { get; set; }
        public string Amount { get; set; }
        public string Status { get; set; }

        public Commission()
        {
        }
    }
}
