/*
 * Carries a long model id and whether that model is marked as published by the room creator. Note
 * that the constructor takes the id first and the flag second.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class PDSMakeModelIsRoomCreatorEvent
    {
        public readonly bool isPublishedByRoomCreator;
        public readonly long modelId;

        public PDSMakeModelIsRoomCreatorEvent(long inModelId, bool inIsPublishedByRoomCreator)
        {
            this.isPublishedByRoomCreator = inIsPublishedByRoomCreator;
            this.modelId = inModelId;
        }
    }
}
