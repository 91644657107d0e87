/*
 * Carries no data and only signals that question buttons should lock briefly.
 */
using CommonComponent;

namespace VRMeeting.MWC.ChatUI
{
    public class DisableAiChatDefaultQForAWhileEvent
    {
        public DisableAiChatDefaultQForAWhileEvent()
        {

        }
    }
}
