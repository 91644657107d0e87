namespace VRMeeting.Events.PlacedObjects
{
    // Asks the model viewing device to stop sharing the placed model with this id.
    public class RemovePlacedSharedModelEvent
    {
        /// <summary>
        /// A numeric id, unlike the string guids that the other remove events use.
        /// </summary>
        public readonly long id;

        public RemovePlacedSharedModelEvent(long id)
        {
            this.id = id;
        }
    }
}
