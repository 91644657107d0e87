/*
 * Immutable message carrying one string, voiceName, stored exactly as passed, null included.
 */
using UnityEngine;


namespace VRMeeting.Tutorial.Event
{
    public class VoiceOverPlayedEvent
    {
        public readonly string voiceName;

        public VoiceOverPlayedEvent(string sName)
        {
            voiceName = sName;
        }
    }
}
