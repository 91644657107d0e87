using System;

namespace VRMeeting.Multiplayer
{
    // Message: the safe zone setting of the sender.
    [Serializable]
    public class VRMeetingMultiplayerSafeZoneMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool enableSafeZone;
        /// <summary>
        /// safeZoneRadius is sent whatever the value of enableSafeZone. No range check is made on
        /// it here.
        /// </summary>
        public float safeZoneRadius;

        public VRMeetingMultiplayerSafeZoneMessage(string senderPlayerId, int serialNum, bool inEnableSafeZone, float inSafeZoneRadius) : base(senderPlayerId, serialNum)
        {
            this.enableSafeZone = inEnableSafeZone;
            this.safeZoneRadius = inSafeZoneRadius;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("enableSafeZone: {0}, safeZoneRadius: {1}", enableSafeZone, safeZoneRadius);
        }
    }
}
