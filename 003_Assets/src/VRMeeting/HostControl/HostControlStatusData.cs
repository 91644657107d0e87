using System;
using UnityEngine;

namespace VRMeeting.HostControl
{
    // Room-wide host control locks, stored on the server as json in HostControlServerData.hostControlData.
    [Serializable]
    public class HostControlStatusData
    {
        /// <summary>
        /// JsonUtility reads and writes these private fields by name because of SerializeField.
        /// Renaming one changes its json key, and data stored under the old key then loads as
        /// false.
        /// </summary>
        [SerializeField] private bool isRoomMute;
        [SerializeField] private bool isRoomTeleportLock;
        [SerializeField] private bool isRoomShareLock;
        [SerializeField] private bool isRoomForceSeat;
        [SerializeField] private bool isRoomSnapshotLock;
        [SerializeField] private bool isRoom3dDrawingLock;
        [SerializeField] private bool isRoomLaserPenLock;
        [SerializeField] private bool isRoomTeamNoteLock;
        [SerializeField] private bool isRoomEmojiLock;

        /// <summary>
        /// JsonUtility serializes fields, not properties, so only the backing fields above reach
        /// the json.
        /// </summary>
        public bool IsRoomMute { get { return isRoomMute; } set { isRoomMute = value; } }
        public bool IsRoomTeleportLock { get { return isRoomTeleportLock; } set { isRoomTeleportLock = value; } }
        public bool IsRoomShareLock { get { return isRoomShareLock; } set { isRoomShareLock = value; } }
        public bool IsRoomForceSeat { get { return isRoomForceSeat; } set { isRoomForceSeat = value; } }
        public bool IsRoomSnapshotLock { get { return isRoomSnapshotLock; } set { isRoomSnapshotLock = value; } }
        public bool IsRoom3dDrawingLock { get { return isRoom3dDrawingLock; } set { isRoom3dDrawingLock = value; } }
        public bool IsRoomLaserPenLock { get { return isRoomLaserPenLock; } set { isRoomLaserPenLock = value; } }
        public bool IsRoomTeamNoteLock { get { return isRoomTeamNoteLock; } set { isRoomTeamNoteLock = value; } }
        public bool IsRoomEmojiLock { get { return isRoomEmojiLock; } set { isRoomEmojiLock = value; } }

        // "Lock all" is on only while every single lock is on
        public bool IsRoomLockAll
        {
            get
            {
                // This value is derived and never stored. With eight locks on and one off it is
                // false; turning the last one on makes it true with no separate write.
                return isRoomMute && isRoomTeleportLock && isRoomShareLock && isRoomForceSeat && isRoomSnapshotLock &&
                    isRoom3dDrawingLock && isRoomLaserPenLock && isRoomTeamNoteLock && isRoomEmojiLock;
            }
        }

        /// <summary>
        /// Writes all nine fields, so IsRoomLockAll reads back inIsLock right after.
        /// </summary>
        public void SetRoomLockAll(bool inIsLock)
        {
            isRoomMute = inIsLock;
            isRoomTeleportLock = inIsLock;
            isRoomShareLock = inIsLock;
            isRoomForceSeat = inIsLock;
            isRoomSnapshotLock = inIsLock;
            isRoom3dDrawingLock = inIsLock;
            isRoomLaserPenLock = inIsLock;
            isRoomTeamNoteLock = inIsLock;
            isRoomEmojiLock = inIsLock;
        }

        /// <summary>
        /// Used in log lines. These labels are not the json keys.
        /// </summary>
        public override string ToString()
        {
            return "mute: " + isRoomMute + ", teleport: " + isRoomTeleportLock + ", share: " + isRoomShareLock + ", force seat: " + isRoomForceSeat +
                ", snapshot: " + isRoomSnapshotLock + ", 3d drawing: " + isRoom3dDrawingLock + ", laser pen: " + isRoomLaserPenLock +
                ", team note: " + isRoomTeamNoteLock + ", emoji: " + isRoomEmojiLock;
        }
    }
}
