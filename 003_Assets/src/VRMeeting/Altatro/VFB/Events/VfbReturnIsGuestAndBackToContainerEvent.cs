namespace VRMeeting.Altatro.VFB.Events
{
    // Answer of VfbQueryIsGuestAndBackToContainerEvent.
    public class VfbReturnIsGuestAndBackToContainerEvent
    {
        /// <summary>
        /// True only when the user is a guest and is also allowed back to the container.
        /// </summary>
        public readonly bool isGuestAndAllowToContainer;

        public VfbReturnIsGuestAndBackToContainerEvent(bool inIsGuestAndAllowToContainer)
        {
            isGuestAndAllowToContainer = inIsGuestAndAllowToContainer;
        }
    }
}
