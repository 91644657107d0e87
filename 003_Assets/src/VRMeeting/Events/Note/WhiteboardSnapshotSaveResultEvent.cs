namespace VRMeeting.Events.Note
{
    public class WhiteboardSnapshotSaveResultEvent
    {
        /// <summary>
        /// Same long id as the save event's uid, so a result can be paired with its save.
        /// </summary>
        public readonly long uid;
        public readonly bool isSucc;
        public readonly string data;

        public WhiteboardSnapshotSaveResultEvent(long inUid, bool inIsSucc, string inData)
        {
            uid = inUid;
            isSucc = inIsSucc;
            data = inData;
        }
    }
}
