/*
 * Space signage file categories; None is 0, then Image and Video.
 */
namespace VRMeeting.SpaceSignage
{
    public enum FileCategory
    {
        None,

        Image,
        Video
    }
}
