/*
 * Groups two ContentMediaInfo entries, a cover and a media item.
 */
namespace Braribex.Magnet.Apis
{
    public class ContentPreviewInfo
    {
        public ContentMediaInfo Cover { get; set; }

        public ContentMediaInfo Media { get; set; }
    }
}
