namespace VRMeeting.Altatro.VFB.Events
{
    // Which ui opened the public space list or detail ui.
    public enum PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI
    {
        /// <summary>
        /// NONE is 0, the value of an unset field.
        /// </summary>
        NONE,
        MINI_MAP,
        BULLETIN,
        DASHBOARD,
        USER_PROFILE
    }
}
