namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// Ids of the local room canvases of the none VR UI (ViewerModeCanvasController.uiId).
    /// </summary>
    public static class NoneVRUI
    {
        /// <summary>
        /// Values are explicit and not contiguous. Changing one changes which canvas that id refers
        /// to.
        /// </summary>
        public enum UIId
        {
            Unknown = 0,
            MainSelectMode = 20,
            ViviveSyncReleaseNote = 21,
            PersonalOfficeRtm = 22,
        }
    }
}
