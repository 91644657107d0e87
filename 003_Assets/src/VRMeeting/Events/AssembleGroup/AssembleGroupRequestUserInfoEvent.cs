namespace VRMeeting.Events.AssembleGroup
{
    /// <summary>
    /// Asks for the assemble group user info. It carries no data.
    /// </summary>
    public class AssembleGroupRequestUserInfoEvent
    {
        public AssembleGroupRequestUserInfoEvent()
        {
        }
    }
}
