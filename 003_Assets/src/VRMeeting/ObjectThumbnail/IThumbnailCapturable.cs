/*
 * Contract for objects that hold a thumbnail texture, the objects it is captured from, a camera
 * setup, and a sprite getter.
 */
namespace VRMeeting.ObjectThumbnail
{
    public interface IThumbnailCapturable
    {
        UnityEngine.Texture2D Thumbnail { get; set; }
        UnityEngine.GameObject PrimaryObject { get; set; }
        UnityEngine.GameObject[] AccessoryObjects { get; set; }
        ThumbnailCamSetup ThumbnailCamSetup { get; set; }
        UnityEngine.Sprite GetThumbnailSprite();
    }
}
