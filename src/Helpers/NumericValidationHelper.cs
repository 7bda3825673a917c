/*
 * Behavior that removes every non-digit from a CustomEntry's text as the text changes. It
 * subscribes to PropertyChanged on attach and unsubscribes on detach.
 */
using MelbeNor.Controls;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace MelbeNor.Helpers
{
    public class NumericValidationHelper : Behavior<CustomEntry>
    {
        protected override void OnAttachedTo(CustomEntry entry)
        {
            entry.PropertyChanged += OnEntryPropertyChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(CustomEntry entry)
        {
            entry.PropertyChanged -= OnEntryPropertyChanged;
            base.OnDetachingFrom(entry);
        }

        static void OnEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var entry = (CustomEntry)sender;
            // Only Text changes are handled, and empty or null text is left alone.
            if (e.PropertyName != nameof(CustomEntry.Text) || string.IsNullOrEmpty(entry.Text))
                return;

            string digits = new string(entry.Text.Where(char.IsDigit).ToArray());
            // Writing back raises a second Text change, but that pass finds only digits and stops.
            // Example: "12a3" becomes "123".
            if (digits != entry.Text)
                entry.Text = digits;
        }
    }
}
