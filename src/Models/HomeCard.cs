/*
 * Describes a card with title, description, an image source string, and an already built
 * ContentPage instance in NavigatePage.
 */
using Xamarin.Forms;

namespace MelbeNor.Models
{
    public class HomeCard
    {

        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageSource { get; set; }
        public ContentPage NavigatePage { get; set; }

        public HomeCard()
        {
        }
    }
}
