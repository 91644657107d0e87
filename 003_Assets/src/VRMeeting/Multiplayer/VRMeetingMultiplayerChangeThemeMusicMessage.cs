using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the theme music changed. themeIndex and normalTime travel together and the
    /// constructor stores both without clamping them.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerChangeThemeMusicMessage : VRMeetingMultiplayerBaseMessage
    {
        public int themeIndex;
        public float normalTime;

        public VRMeetingMultiplayerChangeThemeMusicMessage(string senderPlayerId, int serialNum, int inThemeIndex, float inNormalTime) : base(senderPlayerId, serialNum)
        {
            this.themeIndex = inThemeIndex;
            this.normalTime = inNormalTime;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("themeIndex: {0}, normalTime: {1}", themeIndex, normalTime);
        }
    }
}
