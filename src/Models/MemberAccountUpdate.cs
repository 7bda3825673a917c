/*
 * Describes one account update request with its type, status, dates and their preformatted string
 * forms.
 */
using System;

namespace MelbeNor.Models
{
    public class MemberAccountUpdate
    {
        public int AccountUpdateId { get; set; }
        public string UpdateType { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// AccountUpdateDataTemplateSelector picks the pending template when this is false and the
        /// completed template otherwise.
        /// </summary>
        public bool Processed { get; set; }
        public DateTime DateSubmitted { get; set; }
        public DateTime DateCompleted { get; set; }
        public string StrDateSubmitted { get; set; }
        public string StrDateCompleted { get; set; }

        public MemberAccountUpdate()
        {
        }
    }


}
