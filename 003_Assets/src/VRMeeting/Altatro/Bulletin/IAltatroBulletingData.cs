namespace VRMeeting.Altatro.Bulletin
{
    // A bulletin shown on the space bulletin board (dynamic or persistent meeting data).
    public interface IAltatroBulletingData
    {
    }
}
