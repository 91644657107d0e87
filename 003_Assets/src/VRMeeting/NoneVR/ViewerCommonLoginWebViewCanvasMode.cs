/*
 * Web view canvas modes for login flows; None is 0, the default.
 */
namespace VRMeeting.NoneVR
{
    public enum ViewerCommonLoginWebViewCanvasMode
    {
        None = 0,
        LoginAccount,
        AvatarCreate,
        Privacy,
        LegalAgreement,
        CreateAccount
    }
}
