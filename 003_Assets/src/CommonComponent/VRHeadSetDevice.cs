namespace CommonComponent
{
    /// <summary> The kind of headset (or plain device in viewer mode) the app runs on. </summary>
    public enum VRHeadSetDevice
    {
        /// <summary>
        /// None is reported while the platform is not decided. Unknown means a headset is active
        /// but its name matched no entry.
        /// </summary>
        None = 0,
        NotDefined,
        Unknown,
        Vive,
        VivePro,
        VivePro2,
        Focus,
        Sunrise,
        Sunrise15,
        Hubble,
        Eyra,
        Horus,
        Index,
        Oculus,
        OculusQuest,
        PurePc,
        PureMacOS,
        PureAndroid,
        PureIos,
    }
}
