namespace VRMeeting.Models.LocalMic
{
    // Who asks to mute the local mic, sent as the requester of LocalMicMuteEvent / LocalMicUnmuteEvent.
    public static class MuteRequestor
    {
        // The mic is taken by the speech to text recognition.
        public const int SpeechToTextRecognition = VRMeeting.Events.LocalMic.LocalMicRequester.SpeechToText;
    }
}
