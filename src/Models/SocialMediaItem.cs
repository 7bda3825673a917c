/*
 * Describes a social media entry; ImgVisible and TextVisible are independent, so both or neither
 * may be shown.
 */
namespace MelbeNor.Models
{
    public class SocialMediaItem
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public string IconSource { get; set; }
        public bool ImgVisible { get; set; }
        public bool TextVisible { get; set; }

        public SocialMediaItem()
        {
        }
    }
}
