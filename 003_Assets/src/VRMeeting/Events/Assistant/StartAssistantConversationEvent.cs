using CommonComponent;

namespace VRMeeting.Events.Assistant
{
    public class StartAssistantConversationEvent
    {
        /// <summary>
        /// True when started by a voice command. The hand is carried either way.
        /// </summary>
        public readonly bool isVoiceCommand;
        public readonly Hand hand;

        public StartAssistantConversationEvent(bool inIsVoiceCommand, Hand inHand)
        {
            isVoiceCommand = inIsVoiceCommand;
            hand = inHand;
        }
    }
}
