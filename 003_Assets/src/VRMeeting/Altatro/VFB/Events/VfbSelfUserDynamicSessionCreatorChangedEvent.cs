namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the self user became or stopped being a dynamic session creator.
    public class VfbSelfUserDynamicSessionCreatorChangedEvent
    {
    }
}
