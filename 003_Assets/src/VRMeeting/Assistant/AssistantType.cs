namespace VRMeeting.Assistant
{
    // Which service answers the assistant conversation.
    public enum AssistantType
    {
        /// <summary>
        /// Appending a value keeps the existing underlying values. Reordering shifts them.
        /// </summary>
        Inworld,
        SolveRel,
        InHouse
    }
}
