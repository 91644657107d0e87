namespace VRMeeting.Events.MultiLanguageKeyboard
{
    // A character picked from the related-character bar of the Chinese keyboards.
    public class OnRelatedCharacterSelectedEvent
    {
        /// <summary>
        /// This is a string, not a char, so one selection may hold more than one UTF-16 unit.
        /// </summary>
        public readonly string selectCharacter;

        public OnRelatedCharacterSelectedEvent(string selectCharacter)
        {
            this.selectCharacter = selectCharacter;
        }
    }
}
