/*
 * Holds an image URI together with its integer height and width.
 */
namespace Braribex.Magnet.Apis
{
    public class UserImageInfo
    {
        public int Height { get; set; }

        public System.Uri ImageUri { get; set; }

        public int Width { get; set; }
    }
}
