using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: sets the flat flag of the content window named by guid. The same message both sets
    /// and clears the flag.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerSetFlatContentWindowMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public bool flat;

        public VRMeetingMultiplayerSetFlatContentWindowMessage(string senderPlayerId, int serialNum, string inGuid, bool inFlat) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.flat = inFlat;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, flat: {1}", guid, flat);
        }
    }
}
