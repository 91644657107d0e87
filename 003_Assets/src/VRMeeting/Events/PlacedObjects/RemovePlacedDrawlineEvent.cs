namespace VRMeeting.Events.PlacedObjects
{
    public class RemovePlacedDrawlineEvent
    {
        /// <summary>
        /// Keyed by a user id rather than by a single line's id.
        /// </summary>
        public readonly string userId;

        public RemovePlacedDrawlineEvent(string inUserId)
        {
            userId = inUserId;
        }
    }
}
