namespace VRMeeting.Altatro.Bulletin
{
    // The bulletins handler under its Viverse name.
    public class CreateViverseBulletinsHandler : CreateAltatroBulletinsHandler
    {
    }
}
