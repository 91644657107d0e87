namespace VRMeeting.PDS.UI.Helper
{
    /// <summary> Names of the color groups of the window buttons (the group name is the enum name). </summary>
    public enum PDSUiColorGroupEnum
    {
        /// <summary>
        /// Member names are the groupName strings in PDSUiStyleChanger, so renaming one needs the
        /// same change in the inspector data.
        /// </summary>
        BtnPublishedBg,
        BtnPrivateBg
    }
}
