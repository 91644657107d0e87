using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// One annotation (sticky note) of a meeting room: its text, owner, who edits it, and its place and size.
    /// </summary>
    [Serializable]
    public class SingleAnnotationData
    {
        public long id;
        public string guid;
        public string content;
        public string version;
        public string ownerId;
        public string ownerName;
        public string editingUserId;
        public string belongRoomToken;
        // Creation time in seconds since 1970 (UTC), null when the server gave none
        public long? createTime;

        public float posX;
        public float posY;
        public float posZ;
        public float rotEulerX;
        public float rotEulerY;
        public float rotEulerZ;
        /// <summary>
        /// Scale defaults to 1, not 0, so a new or partly filled annotation is not shrunk to
        /// nothing.
        /// </summary>
        public float scaleX = 1;
        public float scaleY = 1;
        public float scaleZ = 1;

        public float upperLeftCornerX;
        public float upperLeftCornerY;
        public float bottomRightCornerX;
        public float bottomRightCornerY;
        public float minUpperLeftX;
        public float minUpperLeftY;
        public float minBottomRightX;
        public float minBottomRightY;

        public override string ToString()
        {
            // Content and owner name are left out, so the log line shows ids, place and size only.
            return String.Format("id: {0}, guid: {1}, owner: {2}, editing user: {3}, pos: ({4}, {5}, {6}), rot: ({7}, {8}, {9}), corners: ({10}, {11}) - ({12}, {13})",
                id, guid, ownerId, editingUserId, posX, posY, posZ, rotEulerX, rotEulerY, rotEulerZ,
                upperLeftCornerX, upperLeftCornerY, bottomRightCornerX, bottomRightCornerY);
        }
    }
}
