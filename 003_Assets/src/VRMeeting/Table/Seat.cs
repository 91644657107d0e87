namespace VRMeeting.Table
{
    // One seat of the shared table; empty while occupiedUserId is empty.
    public class Seat
    {
        public string occupiedUserId = string.Empty;

        public bool IsOccupied
        {
            // A null id also counts as a free seat.
            get { return !string.IsNullOrEmpty(occupiedUserId); }
        }
    }
}
