/*
 * Carries a hand plus a spawn pose and scale; position, rotation and scale are each fixed once by
 * the constructor.
 */
#region Namespaces

    using UnityEngine;
#endregion

namespace VRMeeting.Events.ScreenCapture
{
    #region Classes

    public class CreateScreenCaptureOptionMenuEvent
    {
        #region Members
        public readonly CommonComponent.Hand toolHand;
        public readonly Vector3 spawnPosition;
        public readonly Quaternion spawnRotation;
        /// <summary>
        /// Vector3 and Quaternion are structs, so these fields hold copies; later changes to the
        /// caller's variables do not reach the message.
        /// </summary>
        public readonly Vector3 spawnScale;
        #endregion

        #region Constructors
        public CreateScreenCaptureOptionMenuEvent(CommonComponent.Hand toolHand, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale)
        {
            this.toolHand = toolHand;
            this.spawnPosition = spawnPosition;
            this.spawnRotation = spawnRotation;
            this.spawnScale = spawnScale;
        }

        #endregion
    }

    #endregion
}
