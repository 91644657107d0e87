namespace VRMeeting.Altatro.Bulletin
{
    // The bulletin ui helper under its Viverse name.
    public class ViverseBulletinUIHelper : AltatroBulletinUIHelper
    {
    }
}
