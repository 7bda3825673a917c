/*
 * Model holding a banner ad's image URL and the URL it navigates to.
 */
namespace MelbeNor.Models
{
    public class BannerAd
    {
        public string ImageURL { get; set; }
        public string NavigateURL { get; set; }

        public BannerAd()
        {
        }
    }
}
