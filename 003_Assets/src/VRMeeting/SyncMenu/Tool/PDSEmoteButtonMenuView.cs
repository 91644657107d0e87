using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Tool
{
    /// <summary>
    /// Emoji-specific view type with no members of its own; it is the type the emote controller's
    /// SetMenuView cast expects.
    /// </summary>
    public class PDSEmoteButtonMenuView : PDSIToolButtonMenuView
    {
    }
}
