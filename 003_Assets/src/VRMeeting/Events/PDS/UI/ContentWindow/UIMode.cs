/*
 * Content window modes: Normal, which is zero, and MusicEdit.
 */
namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    public enum UIMode
    {
        Normal,
        MusicEdit
    }
}
