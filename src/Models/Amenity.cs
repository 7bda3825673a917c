/*
 * Model for one amenity, with its name, image file name and an IsSelected flag.
 */
namespace MelbeNor.Models
{
    public class Amenity
    {
        public int AmenityId { get; set; }
        public string Name { get; set; }
        public string ImageFileName { get; set; }
        public bool IsSelected { get; set; }

        public Amenity()
        {
        }
    }
}
