/*
 * Chooses the display template for each account-update list item, splitting items by their
 * Processed flag between two templates that callers assign to this selector's properties.
 */
using MelbeNor.Models;
using Xamarin.Forms;

namespace MelbeNor.Helpers
{
    public class AccountUpdateDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PendingAccountUpdate { get; set; }
        public DataTemplate CompletedAccountUpdate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var recentUpdate = item as MemberAccountUpdate;

            if (recentUpdate.Processed == false)
            {
                return PendingAccountUpdate;
            }

            return CompletedAccountUpdate;
        }
    }
}
