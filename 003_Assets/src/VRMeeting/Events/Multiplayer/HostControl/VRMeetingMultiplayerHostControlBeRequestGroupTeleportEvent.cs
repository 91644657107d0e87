/*
 * Bundles a target user id, a region name, and a position and rotation split into six separate
 * floats. All of these are fixed at construction, and the sender id is handed to the base event.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    /// <summary>
    /// 接受Host觸發的群體傳送，來傳送自己讓自己傳送
    /// </summary>
    public class VRMeetingMultiplayerHostControlBeRequestGroupTeleportEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly float PosX;
        public readonly float PosY;
        public readonly float PosZ;
        /// <summary>
        /// Rotation is stored as three floats with no conversion here, so whatever convention the
        /// sender used passes through unchanged.
        /// </summary>
        public readonly float RotX;
        public readonly float RotY;
        public readonly float RotZ;
        public readonly string SlaveUserId;
        public readonly string RegionName;
        public VRMeetingMultiplayerHostControlBeRequestGroupTeleportEvent(string inSenderPlayerId,string inSlaveUserId, float inPosX, float inPosY, float inPosZ ,float inRotX,float inRotY ,float inRotZ, string inRegionName) : base(inSenderPlayerId)
        {
            SlaveUserId = inSlaveUserId;
            PosX = inPosX;
            PosY = inPosY;
            PosZ = inPosZ;
            RotX = inRotX;
            RotY = inRotY;
            RotZ = inRotZ;
            RegionName = inRegionName;
        }
    }
}
