namespace VRMeeting
{
	/// <summary>
	/// ViewerMode Ui state enum.
	/// </summary>
    public enum ViewerModeUiEnum
    {
		None = 0,
		SelectVRNonVRMode,
		Logo,
		Login,
		Welcome,
		LoadPersonalResource,
		ReleaseNote,
		LanguageSelection,
		WaitLogin,
		OnlineRoom,
        SelectAccount,
        BootUpScreen,
        BulletinBoard,
        VersionCheck,
        RTMPersonalOffice,
        SettingState,
    }

	/// <summary>
	/// ViewerMode put Ui on different Canvas base on orientation.
	/// </summary>
    public enum ViewerModeUiOrientation
    {
        Unknown = -1,
        Landscape,
        Portrait,
    }

	/// <summary>
	/// ViewerMode support different device.
	/// </summary>
    public enum ViewerModeUiPlatform
    {
        NotDefine = -1,
        PC,
        MobilePhone,
        Ipad,
        Headset,
        /// <summary>
        /// Number of platforms, not a platform. It must stay after the real entries.
        /// </summary>
        Size,

        // Other spellings used by some modules.
        WindowsPC = PC,
        VR = Headset,
    }
}
