/*
 * What a PDS big screen is showing; NoContent is 0, the default.
 */
namespace VRMeeting.PDSBigScreen
{
    public enum PDSBigScreenPlayingContent
    {
        NoContent,
        Picture,
        Video,
        Pdf,
        Powerpoint,
        Webpage,
        VirtualDesktop,
    }
}
