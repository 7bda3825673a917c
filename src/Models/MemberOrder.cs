/*
 * Describes one order with its date and status; all cost fields are strings, so totals cannot be
 * computed or checked here without parsing them.
 */
using System;

namespace MelbeNor.Models
{
    public class MemberOrder
    {
        public int MailingId { get; set; }
        public int OrderId { get; set; }
        public DateTime OrderDate { get; set; }
        public string Status { get; set; }
        public string Membership { get; set; }
        public string MembershipCost { get; set; }
        public string ShippingCost { get; set; }
        public string DiscountCost { get; set; }
        public string TotalCost { get; set; }

        public MemberOrder()
        {
        }
    }
}
