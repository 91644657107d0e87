using System;

namespace VRMeeting.Altatro.DynamicSession
{
    // One scheduled (dynamic) session as the server keeps it. Times are unix milliseconds.
    [Serializable]
    public class DynamicSessionData
    {
        public long id;
        // Id and code that let a user join the session by typing them in.
        public string sessionId;
        public string sessionCode;
        public string orgId;
        public string topic;
        public string description;
        public string creatorAccountId;
        public string creatorName;
        public string dynamicRoomToken;
        public string dynamicRoomId;
        public string dynamicRoomHostCode;
        public string dynamicRoomPartCode;
        public string customScene;
        public string spaceName;
        public long sessionStartTime;
        public long sessionEndTime;
        public long remindBeforeStart;
        public bool needShowSessionCode;
        public bool allowGuestToContainer;
        public bool removed;
        // Iri of the community chat group made for the session.
        public string communityServiceTargetGroupIri;

        /// <summary>
        /// Needed because declaring the copy constructor removes the implicit parameterless one.
        /// </summary>
        public DynamicSessionData()
        {
        }

        /// <summary>
        /// Copies every field one by one, so a new field must be added here too or copies keep its
        /// default.
        /// </summary>
        public DynamicSessionData(DynamicSessionData other)
        {
            // A null source gives an object with all defaults (0, null, false) instead of
            // throwing.
            if (other == null)
            {
                return;
            }
            id = other.id;
            sessionId = other.sessionId;
            sessionCode = other.sessionCode;
            orgId = other.orgId;
            topic = other.topic;
            description = other.description;
            creatorAccountId = other.creatorAccountId;
            creatorName = other.creatorName;
            dynamicRoomToken = other.dynamicRoomToken;
            dynamicRoomId = other.dynamicRoomId;
            dynamicRoomHostCode = other.dynamicRoomHostCode;
            dynamicRoomPartCode = other.dynamicRoomPartCode;
            customScene = other.customScene;
            spaceName = other.spaceName;
            sessionStartTime = other.sessionStartTime;
            sessionEndTime = other.sessionEndTime;
            remindBeforeStart = other.remindBeforeStart;
            needShowSessionCode = other.needShowSessionCode;
            allowGuestToContainer = other.allowGuestToContainer;
            removed = other.removed;
            communityServiceTargetGroupIri = other.communityServiceTargetGroupIri;
        }
    }
}
