using System;

namespace VRMeeting.Events.Multiplayer.HostControl
{
    // Host control locks of one user as the server returns them.
    [Serializable]
    public class HostControlIndividualUserStatusData
    {
        /// <summary>
        /// Field names form the serialized shape; renaming one stops it from matching the data.
        /// </summary>
        public string userId;
        public bool mute;
        public bool lockTeleport;
        public bool lockShare;
        public bool lockToSeat;
        public bool lockSnapshot;
        public bool lockDrawingPen;
        public bool lockEmoji;
        public bool lockLaserPen;
        public bool lockAnnotation;

        /// <summary>
        /// Gives a readable dump of every lock, e.g. "userId: a, mute: True, teleport: False, ...".
        /// </summary>
        public override string ToString()
        {
            return "userId: " + userId + ", mute: " + mute + ", teleport: " + lockTeleport + ", share: " + lockShare + ", to seat: " + lockToSeat +
                ", snapshot: " + lockSnapshot + ", drawing pen: " + lockDrawingPen + ", emoji: " + lockEmoji + ", laser pen: " + lockLaserPen +
                ", annotation: " + lockAnnotation;
        }
    }
}
