using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the environment theme changed. The theme index and hostHour are stored as given,
    /// with no range check.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerChangeEnvironmentThemeMessage : VRMeetingMultiplayerBaseMessage
    {
        public int themeIndex;
        public int hostHour;

        public VRMeetingMultiplayerChangeEnvironmentThemeMessage(string senderPlayerId, int serialNum, int inThemeIndex, int inHostHour) : base(senderPlayerId, serialNum)
        {
            this.themeIndex = inThemeIndex;
            this.hostHour = inHostHour;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("themeIndex: {0}, hostHour: {1}", themeIndex, hostHour);
        }
    }
}
