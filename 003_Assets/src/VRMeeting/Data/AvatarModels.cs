/*
 * Serializable shapes for recording or removing the last space a user joined, keyed by room token,
 * and the stored record that adds an id, an account id and a join timestamp.
 */
using UnityEngine;

namespace VRMeeting.Data
{
    [System.Serializable]
    public class SetLastJoinedSpaceRequestInputData
    {
        public string roomToken;
        public string password;
    }

    [System.Serializable]
    public class RemoveLastJoinedSpaceRequestInputData
    {
        public string roomToken;
    }

    [System.Serializable]
    public class LastJoinedSpaceData
    {
        public long id;
        public string accountId;
        public string roomToken;
        public string password;
        public long joinedTimeStamp;
    }
}
