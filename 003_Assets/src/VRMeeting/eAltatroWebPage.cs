/*
 * Web page choices: createAvatar is zero and myAvatar is one.
 */
namespace VRMeeting
{
    public enum eAltatroWebPage
    {
        createAvatar,
        myAvatar,
    }
}
