/*
 * Carries only the sender identifier, readonly after construction; unlike the show message it has
 * no camera position or rotation.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SpectatorCamera
{
    #region Classes

    public class OtherPlayerHideSpectatorCameraEvent
    {
        #region Members
	
        public readonly string senderId;

        #endregion
	
        #region Constructors
        public OtherPlayerHideSpectatorCameraEvent(string senderId)
        {
            this.senderId = senderId;
        }

        #endregion
    }

    #endregion
}
