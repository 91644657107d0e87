namespace VRMeeting
{
    // The mode the app runs in: in a headset, as the desktop viewer, or on an Android phone.
    public enum DeviceModeType
    {
        /// <summary>
        /// Zero, so an unset field or default value reads as no mode.
        /// </summary>
        NONE = 0,
        VRMODE,
        VIEWERMODE,
        ANDROIDMODE,
    }
}
