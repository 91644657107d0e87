using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using CommonComponent.Multiplayer;
using VRMeeting.GroupTeleportSummon;

namespace VRMeeting.Multiplayer
{
    // Receiving side of the group teleport summon message.
    public partial class VRMeetingMultiplayerManager
    {
        partial void DispatchGroupTeleportSummonMessage(MessageInfo message, ref bool handled)
        {
            // Other message ids return with handled untouched, so another dispatcher can still
            // claim them.
            if ((VRMeetingMultiplayerMessageId)message.messageId != VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageGroupTeleportSummon)
            {
                return;
            }

            VRMeetingMultiplayerGroupTeleportSummonUserMessage m = SerializationHelper<VRMeetingMultiplayerGroupTeleportSummonUserMessage>.DeserializeFromBytes(message.data);
            handled = m != null;
            if (m == null)
            {
                return;
            }

            // The target ids set the count. A missing id array gives an empty list, and the summon
            // event is still raised.
            List<string> tempTargetUserIds = new List<string>(m.TargetUserIds ?? new string[0]);
            List<Vector3> tempPositions = new List<Vector3>();
            List<Vector3> tempRotations = new List<Vector3>();
            for (int i = 0; i < tempTargetUserIds.Count; ++i)
            {
                tempPositions.Add(new Vector3(ValueAt(m.PosXs, i), ValueAt(m.PosYs, i), ValueAt(m.PosZs, i)));
                tempRotations.Add(new Vector3(ValueAt(m.RotXs, i), ValueAt(m.RotYs, i), ValueAt(m.RotZs, i)));
            }
            EventBus.TriggerEvent(new OtherPlayerSummonEvent(m.senderPlayerId, tempTargetUserIds, tempPositions, tempRotations, m.IsSeparateGroup));
        }

        /// <summary>
        /// A missing array, or an index past its end, reads as 0. With three targets and PosXs of
        /// length 2, the third x is 0.
        /// </summary>
        private static float ValueAt(float[] inValues, int inIndex)
        {
            return (inValues != null && inIndex < inValues.Length) ? inValues[inIndex] : 0f;
        }
    }
}
