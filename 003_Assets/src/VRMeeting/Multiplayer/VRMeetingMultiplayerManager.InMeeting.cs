using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Table;

namespace VRMeeting.Multiplayer
{
    // Messages of the in-meeting features: host control of single users, group teleport and summon, clock cards,
    // display groups of placed objects, the shared table, safe zone, laser pen and scene interactions.
    public partial class VRMeetingMultiplayerManager
    {
        #region Host control of single users
        // inSlaveUserId is a user id or HostControlDevice.All; every player gets the message and checks the id.
        public void SendHostControlMuteSingleUserMessage(string inSlaveUserId, bool inMute)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlMute, new VRMeetingMultiplayerHostControlMuteUserMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inMute));
        }

        public void SendHostControlLockTeleportSingleUserMessage(string inSlaveUserId, bool inLock)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockTeleport, new VRMeetingMultiplayerHostControlLockTeleportUserMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inLock));
        }

        public void SendHostControlLockShareSingleUserMessage(string inSlaveUserId, bool inLock)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockShare, new VRMeetingMultiplayerHostControlLockShareUserMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inLock));
        }

        public void SendHostControlLockToSeatSingleUserMessage(string inSlaveUserId, bool inLock)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockToSeat, new VRMeetingMultiplayerHostControlLockToSeatUserMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inLock));
        }

        // inSeatIndex -1 releases the user from the seat
        public void SendHostControlLockToSpecificSeatSingleUserMessage(string inSlaveUserId, int inTableIndex, int inSeatIndex)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockToSpecificSeat, new VRMeetingMultiplayerHostControlLockToSpecificSeatUserMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inTableIndex, inSeatIndex));
        }

        public void SendHostControlGroupTeleportSingleUserMessage(string inSlaveUserId, Vector3 inPosition, Vector3 inEulerAngles, string inRegionName)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlGroupTeleport, new VRMeetingMultiplayerHostControlGroupTeleportUserMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId,
                inPosition.x, inPosition.y, inPosition.z, inEulerAngles.x, inEulerAngles.y, inEulerAngles.z, inRegionName));
        }

        // every other player gets the message; the host's own device ignores it (it is not sent to the sender)
        public void SendHostControlKickAllGuestsMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlRemoveAllGuests, new VRMeetingMultiplayerHostControlKickAllGuestsMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        public void SendHostControlKickSingleGuestMessage(string inSlaveUserId)
        {
            // An empty id is dropped with a warning and nothing is sent.
            if (string.IsNullOrEmpty(inSlaveUserId))
            {
                Debug.LogWarning("[VRMeetingMultiplayerManager][SendHostControlKickSingleGuestMessage] No user id");
                return;
            }
            // This goes to that guest only, and the receiver also checks the id against its own
            // before leaving.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlKickSingleGuest, new VRMeetingMultiplayerHostControlKickSingleGuestMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId), inSlaveUserId);
        }
        #endregion

        #region Group teleport summon
        /// <summary>
        /// The id list sets the count. It must not be null, and neither may the two vector lists.
        /// Positions or angles shorter than the ids are padded with zero vectors, and longer ones
        /// are cut. For example, 3 ids with 2 positions send (0,0,0) for the third. Each vector is
        /// split into one float array per axis, and the receiver rebuilds them by index.
        /// </summary>
        public void SendGroupTeleportSummonForSingleUserMessage(List<string> inTargetUserIds, List<Vector3> inPositions, List<Vector3> inEulerAngles, bool inIsSeparateGroup)
        {
            int tempCount = inTargetUserIds.Count;
            float[] tempPosXs = new float[tempCount];
            float[] tempPosYs = new float[tempCount];
            float[] tempPosZs = new float[tempCount];
            float[] tempRotXs = new float[tempCount];
            float[] tempRotYs = new float[tempCount];
            float[] tempRotZs = new float[tempCount];
            for (int i = 0; i < tempCount; ++i)
            {
                Vector3 tempPos = (i < inPositions.Count) ? inPositions[i] : Vector3.zero;
                Vector3 tempRot = (i < inEulerAngles.Count) ? inEulerAngles[i] : Vector3.zero;
                tempPosXs[i] = tempPos.x;
                tempPosYs[i] = tempPos.y;
                tempPosZs[i] = tempPos.z;
                tempRotXs[i] = tempRot.x;
                tempRotYs[i] = tempRot.y;
                tempRotZs[i] = tempRot.z;
            }
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageGroupTeleportSummon, new VRMeetingMultiplayerGroupTeleportSummonUserMessage(GetLocalPlayerId(), GetSendMessageSerialNum(),
                inTargetUserIds.ToArray(), tempPosXs, tempPosYs, tempPosZs, tempRotXs, tempRotYs, tempRotZs, inIsSeparateGroup));
        }
        #endregion

        #region Clock card
        // The last clock card sent by the local player, sent again to a player who asks for the clock cards.
        private VRMeetingMultiplayerClockCardRespondMessage lastClockCardRespondMessage;
        /// <summary>
        /// This keeps the same kind of card for the world map. Both can be held at once, and a
        /// request is answered with each one that is set.
        /// </summary>
        private VRMeetingMultiplayerWorldMapClockCardRespondMessage lastWorldMapClockCardRespondMessage;

        public void SendClockCardRespondMessage(string inCountryName, int inUtcOffset, bool inShowTimeInfo)
        {
            VRMeetingMultiplayerClockCardRespondMessage tempMessage = new VRMeetingMultiplayerClockCardRespondMessage(GetLocalPlayerId(), GetSendMessageSerialNum());
            tempMessage.countryName = inCountryName;
            tempMessage.utcOffset = inUtcOffset;
            tempMessage.showTimeInfo = inShowTimeInfo;
            // The message is kept before sending, so a request that arrives later is answered with
            // these values.
            lastClockCardRespondMessage = tempMessage;
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClockCardRespond, tempMessage);
        }

        public void SendWorldMapClockCardRespondMessage(string inCountryName, int inUtcOffset, float inLongitude, float inLatitude, bool inShowTimeInfo)
        {
            VRMeetingMultiplayerWorldMapClockCardRespondMessage tempMessage = new VRMeetingMultiplayerWorldMapClockCardRespondMessage(GetLocalPlayerId(), GetSendMessageSerialNum());
            tempMessage.countryName = inCountryName;
            tempMessage.utcOffset = inUtcOffset;
            tempMessage.longitude = inLongitude;
            tempMessage.latitude = inLatitude;
            tempMessage.showTimeInfo = inShowTimeInfo;
            lastWorldMapClockCardRespondMessage = tempMessage;
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWorldMapClockCardRespond, tempMessage);
        }

        // the card of inUserId (the sender) is removed on the other players
        public void SendClockCardRemoveMessage(string inUserId)
        {
            // The warning does not stop the removal. The message names no user, and receivers
            // remove the card of the sender.
            if (inUserId != GetLocalPlayerId())
            {
                Debug.LogWarning("[VRMeetingMultiplayerManager][SendClockCardRemoveMessage] Only the own clock card can be removed, user : " + inUserId);
            }
            // With both cleared, later clock card requests get no answer from this player.
            lastClockCardRespondMessage = null;
            lastWorldMapClockCardRespondMessage = null;
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClockCardRemove, new VRMeetingMultiplayerClockCardRemoveMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        // answers a clock card request of inRequesterId with the local player's clock card, if one was sent
        private void RespondClockCardRequest(string inRequesterId)
        {
            if (lastClockCardRespondMessage != null)
            {
                // A new message is built so the answer gets its own serial number. Only the card
                // fields are copied from the kept message.
                VRMeetingMultiplayerClockCardRespondMessage tempMessage = new VRMeetingMultiplayerClockCardRespondMessage(GetLocalPlayerId(), GetSendMessageSerialNum());
                tempMessage.countryName = lastClockCardRespondMessage.countryName;
                tempMessage.utcOffset = lastClockCardRespondMessage.utcOffset;
                tempMessage.showTimeInfo = lastClockCardRespondMessage.showTimeInfo;
                // This is sent to the requester only, not to everyone.
                SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClockCardRespond, tempMessage, inRequesterId);
            }
            if (lastWorldMapClockCardRespondMessage != null)
            {
                VRMeetingMultiplayerWorldMapClockCardRespondMessage tempMessage = new VRMeetingMultiplayerWorldMapClockCardRespondMessage(GetLocalPlayerId(), GetSendMessageSerialNum());
                tempMessage.countryName = lastWorldMapClockCardRespondMessage.countryName;
                tempMessage.utcOffset = lastWorldMapClockCardRespondMessage.utcOffset;
                tempMessage.longitude = lastWorldMapClockCardRespondMessage.longitude;
                tempMessage.latitude = lastWorldMapClockCardRespondMessage.latitude;
                tempMessage.showTimeInfo = lastWorldMapClockCardRespondMessage.showTimeInfo;
                SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWorldMapClockCardRespond, tempMessage, inRequesterId);
            }
        }
        #endregion

        #region Display groups of placed objects
        public void SendChangeRoomDisplayGroupMessage(string inDisplayGroup)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeRoomDisplayGroupEvent, new VRMeetingMultiplayerChangeRoomDisplayGroupMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inDisplayGroup));
        }

        public void SendChangeWindowDisplayGroupMessage(string inWindowGuid, string inDisplayGroup)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeWindowDisplayGroupEvent, new VRMeetingMultiplayerChangeWindowDisplayGroupMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inWindowGuid, inDisplayGroup));
        }

        public void SendChange3DModelDisplayGroupMessage(long inModelId, string inDisplayGroup)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChange3DModelDisplayGroupEvent, new VRMeetingMultiplayerChange3DModelDisplayGroupMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId, inDisplayGroup));
        }
        #endregion

        #region Shared table
        public void SendShareTableMessage(TableShape inTableShape, TableSize inTableSize, string inOwnerId)
        {
            // Receivers raise RemoteShareTableEvent with the owner id carried in this message.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageShareTable, new VRMeetingMultiplayerShareTableMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inTableShape, inTableSize, inOwnerId));
        }

        public void SendCloseTableMessage(string inOwnerId)
        {
            // Receivers raise RemoteCloseTableEvent with the sender's id.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageCloseTable, new VRMeetingMultiplayerCloseTableMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inOwnerId));
        }

        /// <summary>
        /// A null or empty inUserId stands for the sender, because receivers fall back to the
        /// sender id.
        /// </summary>
        public void SendOccupySeatMessage(int inSeatIndex, string inUserId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageOccupySeat, new VRMeetingMultiplayerOccupySeatMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSeatIndex, inUserId));
        }

        /// <summary>
        /// As with occupying, an empty inUserId stands for the sender.
        /// </summary>
        public void SendReleaseSeatMessage(int inSeatIndex, string inUserId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageReleaseSeat, new VRMeetingMultiplayerReleaseSeatMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSeatIndex, inUserId));
        }
        #endregion

        #region Safe zone
        public void SendSafeZoneMessage(bool inEnableSafeZone, float inSafeZoneRadius)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSafeZone, new VRMeetingMultiplayerSafeZoneMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inEnableSafeZone, inSafeZoneRadius));
        }

        public void SendSafeZoneMessageToSpecificUser(string inTargetUserId, bool inEnableSafeZone, float inSafeZoneRadius)
        {
            // This is the same message as SendSafeZoneMessage, addressed to one user only.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSafeZone, new VRMeetingMultiplayerSafeZoneMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inEnableSafeZone, inSafeZoneRadius), inTargetUserId);
        }

        // asks inTargetUserId to send its safe zone setting back
        public void SendRequestSafeZoneMessage(string inTargetUserId)
        {
            // The target id is both written in the message and used as the only recipient.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestSafeZone, new VRMeetingMultiplayerRequestSafeZoneMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inTargetUserId), inTargetUserId);
        }
        #endregion

        #region Laser pen
        public void SendTriggerLaserPenMessage(bool inIsEmitting, Hand inHandId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageTriggerLaserPen, new VRMeetingMultiplayerTriggerLaserPenMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inIsEmitting, inHandId));
        }

        public void SendChangeLaserPenColorMessage(int inColorIndex)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeLaserPenColor, new VRMeetingMultiplayerChangeLaserPenColorMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inColorIndex));
        }
        #endregion

        #region Scene interactions (custom scene buttons, reactions, time lines)
        // The state messages go to a user who joins later (inTargetUserId), the click and trigger messages to everyone.
        public void SendInteractObjExecutingMessage(string inTargetUserId, string inControllerId, double inPlayingTime)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractObjectExecuting, new VRMeetingMultiplayerInteractObjExecutingMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inControllerId, inPlayingTime), inTargetUserId);
        }

        public void SendInteractBtnClickMessage(string inButtonId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractButtonClick, new VRMeetingMultiplayerInteractBtnClickMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inButtonId));
        }

        public void SendInteractBtnVisableMessage(string inTargetUserId, string inButtonId, bool inIsVisable)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractButtonVisable, new VRMeetingMultiplayerInteractBtnVisableMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inButtonId, inIsVisable), inTargetUserId);
        }

        public void SendInteractReactionExecutingMessage(string inTargetUserId, string inReactionId, double inPlayingTime)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractReactionExecuting, new VRMeetingMultiplayerInteractReactionExecutingMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inReactionId, inPlayingTime), inTargetUserId);
        }

        public void SendInteractObjectExecutingMessage(string inTargetUserId, string inObjectId, bool inIsActive)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractObjectActivaing, new VRMeetingMultiplayerInteractObjectActivatingMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inObjectId, inIsActive), inTargetUserId);
        }

        public void SendTimeLineEvtExecutingMessage(string inTargetUserId, string inTimeLineId, int inEvtIndex, float inEvtTime)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageTimeLineEvtExecuting, new VRMeetingMultiplayerTimeLineEvtExecutingMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inTimeLineId, inEvtIndex, inEvtTime), inTargetUserId);
        }

        public void SendInteractButtonTriggerMessage(string inButtonId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractButtonTrigger, new VRMeetingMultiplayerInteractButtonTriggerMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inButtonId));
        }
        #endregion
    }
}
