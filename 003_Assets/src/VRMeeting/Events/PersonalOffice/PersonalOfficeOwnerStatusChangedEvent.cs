using VRMeeting.AgoraRtm;

namespace VRMeeting.Events.PersonalOffice
{
    /// <summary>
    /// Sent when the owner of the personal office changes the status shown to the visitors.
    /// </summary>
    public class PersonalOfficeOwnerStatusChangedEvent
    {
        /// <summary>
        /// The new status the owner chose, to be shown to the visitors.
        /// </summary>
        public readonly OwnerStatus ownerStatus;

        public PersonalOfficeOwnerStatusChangedEvent(OwnerStatus ownerStatus)
        {
            this.ownerStatus = ownerStatus;
        }
    }
}
