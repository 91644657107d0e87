namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// Ids of the viewer mode canvases (ViewerModeCanvasController.uiId), shown and hidden by ViewerModeCanvasDisplayEvent.
    /// </summary>
    public enum ViewerModeCanvasUiId
    {
        Unknown = 0,
        BasicInfoCanvas = 1,
        LanguageSelectionStateCanvasUIID = 2,
        /// <summary>
        /// The values are ids, not a sequence, so the gaps after 2 and 13 stay as they are.
        /// </summary>
        BulletinBoardCanvas = 12,
        VersionCheckCanvas = 13,
        SettingStateCanvas = 15,
    }
}
