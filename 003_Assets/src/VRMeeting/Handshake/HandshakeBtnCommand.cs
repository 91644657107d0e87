using VRMeeting.Commands;

namespace VRMeeting.Handshake
{
    /// <summary>
    /// Bound over the trigger and grip buttons of a hand that touches another hand: the handshake controller reads those
    /// buttons itself, so the commands under them (teleport, laser pointer) must not run meanwhile
    /// </summary>
    public class HandshakeBtnCommand : Command
    {
    }
}
