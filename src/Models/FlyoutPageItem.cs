/*
 * Menu entry model holding a title, an icon source, a target page Type, and secondary text with a
 * flag for its visibility.
 */
using System;

namespace MelbeNor.Models
{
    public class FlyoutPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
        public string SecondaryText { get; set; }
        public bool IsSecondaryTextVisible { get; set; }

        public FlyoutPageItem()
        {
        }
    }
}
