namespace VRMeeting.NoneVR
{
    /// <summary>
    /// None is 0, so an unset icon type falls back to the generated head render.
    /// </summary>
    public enum ViewerAvatarIconType
    {
        //None: Use generated head render
        None = 0,
        //Default: Use predefined icon
        Default,
        //Custom: Use custom icon from user
        Custom,
    }
}
