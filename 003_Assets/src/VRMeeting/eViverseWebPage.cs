namespace VRMeeting
{
    // The pages of the Viverse web site that the app opens.
    public enum eViverseWebPage
    {
        /// <summary>
        /// createAvatar is pinned to 0; the others follow in declared order.
        /// </summary>
        createAvatar = 0,
        editAvatar,
        profile
    }
}
