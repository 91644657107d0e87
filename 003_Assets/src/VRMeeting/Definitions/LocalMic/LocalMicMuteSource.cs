namespace VRMeeting.Definitions.LocalMic
{
    // Sources that mute the local mic for a while, sent as the requester of LocalMicMuteEvent / LocalMicUnmuteEvent.
    public static class LocalMicMuteSource
    {
        // Voice input (speech to text) is listening: the mic must not send the user's speech or the TTS output to the room.
        public const int LOCAL_MIC_MUTE_SOURCE_VOICE_INPUT = VRMeeting.Events.LocalMic.LocalMicRequester.SpeechToText;
    }
}
