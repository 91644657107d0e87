/*
 * Carries a sender identifier plus a camera position and rotation, each copied once by the
 * constructor.
 */
#region Namespaces

    using UnityEngine;
#endregion

namespace VRMeeting.Events.SpectatorCamera
{
    #region Classes

    public class OtherPlayerShowSpectatorCameraEvent
    {
        #region Members
		
        public readonly string senderId;
        public readonly Vector3 cameraPosition;
        /// <summary>
        /// Position and rotation are struct values, so they are snapshots taken when the message is
        /// built, not live links to a camera.
        /// </summary>
        public readonly Quaternion cameraRotation;

        #endregion
		
        #region Constructors
		
        public OtherPlayerShowSpectatorCameraEvent(string senderId, Vector3 cameraPosition,Quaternion cameraRotation)
        {
            this.senderId = senderId;
            this.cameraPosition = cameraPosition;
            this.cameraRotation = cameraRotation;
        }

        #endregion
    }

    #endregion
}
