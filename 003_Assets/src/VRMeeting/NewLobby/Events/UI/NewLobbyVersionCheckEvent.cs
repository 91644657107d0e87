namespace VRMeeting.NewLobby.Events.UI
{
    // Opens or closes a version check overlay (server/client version, hint icon) on the VR lobby, the viewer, or both.
    public class NewLobbyVersionCheckEvent
    {
        public readonly VersionCheckOverlayDisplayType overlayDisplayType;
        public readonly VersionCheckOverlayDisplayMethod overlayDisplayMethod;
        public readonly VersionCheckOverlayTarget overlayTarget;

        /// <summary>
        /// All three are needed: what to show, whether to open or close it, and on which surface.
        /// </summary>
        public NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType overlayDisplayType, VersionCheckOverlayDisplayMethod overlayDisplayMethod,
            VersionCheckOverlayTarget overlayTarget)
        {
            this.overlayDisplayType = overlayDisplayType;
            this.overlayDisplayMethod = overlayDisplayMethod;
            this.overlayTarget = overlayTarget;
        }
    }
}
