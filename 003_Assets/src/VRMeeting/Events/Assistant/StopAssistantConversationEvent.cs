using CommonComponent;

namespace VRMeeting.Events.Assistant
{
    public class StopAssistantConversationEvent
    {
        /// <summary>
        /// True when stopped by a voice command. The hand is carried either way.
        /// </summary>
        public readonly bool isVoiceCommand;
        public readonly Hand hand;

        public StopAssistantConversationEvent(bool inIsVoiceCommand, Hand inHand)
        {
            isVoiceCommand = inIsVoiceCommand;
            hand = inHand;
        }
    }
}
