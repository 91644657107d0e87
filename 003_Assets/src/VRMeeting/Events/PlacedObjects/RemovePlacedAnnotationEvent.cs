namespace VRMeeting.Events.PlacedObjects
{
    public class RemovePlacedAnnotationEvent
    {
        /// <summary>
        /// Names the annotation by its guid string, not by an object reference.
        /// </summary>
        public readonly string guid;

        public RemovePlacedAnnotationEvent(string inGuid)
        {
            guid = inGuid;
        }
    }
}
