/*
 * Three enums for the version check overlay: how it is shown or acted on, which version text or
 * icon it displays, and which platforms it targets. Each enum sits in its own copy of the same
 * namespace block.
 */
namespace VRMeeting.NewLobby.Events.UI
{
    public enum VersionCheckOverlayDisplayMethod
    {
        Open,
        Close,
        Link,
        UpdateBtn
    }
}

namespace VRMeeting.NewLobby.Events.UI
{
    public enum VersionCheckOverlayDisplayType
    {
        ServerVersion,
        ClientVersion,
        IconHint,
        LofiServersion,
        LofiClientVersion,
        LofiIconHint,

    }
}

namespace VRMeeting.NewLobby.Events.UI
{
    public enum VersionCheckOverlayTarget
    {
        All,
        VROnly,
        ViewerOnly
    }
}
