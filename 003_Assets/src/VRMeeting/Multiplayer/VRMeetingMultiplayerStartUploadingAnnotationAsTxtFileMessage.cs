using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the sender started uploading the annotation annoGuid as a text file. timeStamp is a
    /// long set by the sender and passed on unchanged.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerStartUploadingAnnotationAsTxtFileMessage : VRMeetingMultiplayerBaseMessage
    {
        public string annoGuid;
        public long timeStamp;

        public VRMeetingMultiplayerStartUploadingAnnotationAsTxtFileMessage(string senderPlayerId, int serialNum, string inAnnoGuid, long inTimeStamp) : base(senderPlayerId, serialNum)
        {
            this.annoGuid = inAnnoGuid;
            this.timeStamp = inTimeStamp;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("annoGuid: {0}, timeStamp: {1}", annoGuid, timeStamp);
        }
    }
}
