namespace VRMeeting.Users
{
    /// <summary>
    /// None is 0 and therefore the default value. UsersDataHandler marks non-friends as Unknown,
    /// not None.
    /// </summary>
    public enum UserRelationship
    {
        None = 0,
        Unknown,
        Friend,
        Myself
    }
}
