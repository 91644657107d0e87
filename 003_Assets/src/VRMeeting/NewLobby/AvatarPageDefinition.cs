/*
 * Enums for avatar page types and a gender choice that also offers All.
 */
namespace VRMeeting.NewLobby
{
    public enum AvatarPageType
    {
        AvatarCreator,
        AvatarApp,
        NameEditor,
        SaveData
    }

    public enum Gender
    {
        Female,
        Male,
        All
    }
}
