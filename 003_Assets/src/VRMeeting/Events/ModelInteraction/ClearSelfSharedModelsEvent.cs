/*
 * Asks to clear the user's own shared models. The immediately flag is false when the argument is
 * omitted.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class ClearSelfSharedModelsEvent
    {
        public readonly bool immediately;

        public ClearSelfSharedModelsEvent(bool immediately = false)
        {
            this.immediately = immediately;
        }
    }
}
