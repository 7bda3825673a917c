/*
 * Bundles membership types and countries; the constructor creates both collections empty so they
 * are non-null unless reassigned, and additions raise change notifications.
 */
using System.Collections.ObjectModel;

namespace MelbeNor.Models
{
    public class LocateAccountComboData
    {
        public ObservableCollection<MembershipType> MembershipTypes { get; set; }
        public ObservableCollection<Country> Countries { get; set; }

        public LocateAccountComboData()
        {
            MembershipTypes = new ObservableCollection<MembershipType>();
            Countries = new ObservableCollection<Country>();
        }
    }
}
