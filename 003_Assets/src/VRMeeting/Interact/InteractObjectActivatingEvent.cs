/*
 * Immutable message pairing an id with an active flag, both fixed when it is constructed.
 */
namespace VRMeeting.Interact
{
    public class InteractObjectActivatingEvent
    {
        public readonly string id;
        public readonly bool active;

        public InteractObjectActivatingEvent(string id, bool active)
        {
            this.id = id;
            this.active = active;
        }
    }
}
