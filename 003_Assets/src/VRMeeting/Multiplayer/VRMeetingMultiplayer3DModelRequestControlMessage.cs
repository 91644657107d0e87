using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// The public field names make up the serialized message, so a sender and a receiver must agree
    /// on them.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayer3DModelRequestControlMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Names the model whose control is requested. requesterId can differ from the sender id
        /// passed to the base.
        /// </summary>
        public long modelId;
        public string requesterId;

        public VRMeetingMultiplayer3DModelRequestControlMessage(string senderPlayerId, int serialNum, long inModelId, string inRequesterId) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.requesterId = inRequesterId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("modelId: {0}, requesterId: {1}", modelId, requesterId);
        }
    }
}
