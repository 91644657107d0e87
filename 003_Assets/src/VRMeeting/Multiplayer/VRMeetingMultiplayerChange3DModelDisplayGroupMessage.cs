using System;

namespace VRMeeting.Multiplayer
{
    // Message: the display group of a shared 3D model changed.
    [Serializable]
    public class VRMeetingMultiplayerChange3DModelDisplayGroupMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// The model is named by a long id, while displayGroup is stored as given; a null group
        /// prints as blank text.
        /// </summary>
        public long modelId;
        public string displayGroup;

        public VRMeetingMultiplayerChange3DModelDisplayGroupMessage(string senderPlayerId, int serialNum, long inModelId, string inDisplayGroup) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.displayGroup = inDisplayGroup;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("modelId: {0}, displayGroup: {1}", modelId, displayGroup);
        }
    }
}
