namespace VRMeeting.Events.Clock
{
    /// <summary>
    /// Names, by player id, the clock card to remove.
    /// </summary>
    public class RemoveClockCardEvent
    {
        public readonly string playerId;

        public RemoveClockCardEvent(string inPlayerId)
        {
            playerId = inPlayerId;
        }
    }
}
