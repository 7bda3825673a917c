/*
 * Member account model, as returned by DataAccess.GetMemberData. It holds the member's and
 * spouse's names, join and expiration dates, contact and login emails, and an email subscription
 * flag. It also has flags for pending contact or address updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MelbeNor.Models
{
    public class Member
    {
        public string Account { get; set; }
        public string MemberType { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string SpouseFirstName { get; set; }
        public string SpouseMiddleName { get; set; }
        public string SpouseLastName { get; set; }
        public DateTime JoinDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string Email { get; set; }
        public string LoginEmail { get; set; }
        public bool EmailSubscribe { get; set; }
        public bool PendingContactUpdate { get; set; }
        public bool PendingAddressUpdate { get; set; }
        /// <summary>
        /// Phone numbers are a list, while the member has a single Address.
        /// </summary>
        public List<PhoneNumber> PhoneNumbers { get; set; }
        public Address Address { get; set; }
        /// <summary>
        /// Carries country and state lists alongside the member's own Address.
        /// </summary>
        public ObservableCollection<Country> Countries { get; set; }
        public ObservableCollection<State> States { get; set; }

        public Member()
        {
        }
    }
}
