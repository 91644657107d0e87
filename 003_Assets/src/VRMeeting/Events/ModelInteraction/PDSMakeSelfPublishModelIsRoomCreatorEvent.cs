/*
 * Carries one readonly isPublishedByRoomCreator flag for the models the user has self-published.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class PDSMakeSelfPublishModelIsRoomCreatorEvent
    {
        public readonly bool isPublishedByRoomCreator;

        public PDSMakeSelfPublishModelIsRoomCreatorEvent(bool inIsPublishedByRoomCreator)
        {
            this.isPublishedByRoomCreator = inIsPublishedByRoomCreator;
        }
    }
}
