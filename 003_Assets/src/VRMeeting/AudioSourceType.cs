namespace VRMeeting
{
    // The sets of audio the audio loader loads and unloads together.
    public enum AudioSourceType
    {
        /// <summary>
        /// Values count up from zero in this order, so moving an entry renumbers the ones after it.
        /// </summary>
        IntroSFX = 0,
        IntroVO,
        UISFX,
        InMeetingSFX
    }
}
