/*
 * Reports transcribe state for one user through userId and userName strings, a long startTime and
 * an isSingleLanguage flag. All four are readonly and set in the constructor.
 */
using System;
namespace VRMeeting.Events.LiveCaption
{
    public class TranscribeStateUpdateEvent
    {
        public readonly string userId;
        public readonly string userName;
        public readonly long startTime;
        public readonly bool isSingleLanguage;

        public TranscribeStateUpdateEvent(String userId, String userName, long startTime, bool isSingleLanguage)
        {
            this.userId = userId;
            this.userName = userName;
            this.startTime = startTime;
            this.isSingleLanguage = isSingleLanguage;
        }
    }
}
