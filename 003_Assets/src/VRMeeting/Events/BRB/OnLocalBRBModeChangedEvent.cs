namespace VRMeeting.Events.BRB
{
    // The local user went away ("be right back") or came back
    public class OnLocalBRBModeChangedEvent
    {
        /// <summary>
        /// true: the user went away; false: the user came back.
        /// </summary>
        public readonly bool isBRBMode;

        public OnLocalBRBModeChangedEvent(bool inIsBRBMode)
        {
            isBRBMode = inIsBRBMode;
        }
    }
}
