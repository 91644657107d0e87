/*
 * Carries a hand, a position, a rotation and a selfie-mode flag, all readonly and set once by the
 * constructor.
 */
#region Namespaces

using UnityEngine;

#endregion

namespace VRMeeting.Events.ScreenCapture
{
    #region Classes

    public class ScreenCaptureObjectSpawnEvent
    {
        #region Members

        public readonly CommonComponent.Hand hand;
        public readonly Vector3 position;
        /// <summary>
        /// Rotation is a Vector3 here rather than a Quaternion, so receivers must interpret its
        /// three components themselves.
        /// </summary>
        public readonly Vector3 rotation;
        public readonly bool isSelfieMode;

        #endregion

        #region Constructors

        public ScreenCaptureObjectSpawnEvent(CommonComponent.Hand hand, Vector3 position, Vector3 rotation, bool isSelfieMode)
        {
            this.hand = hand;
            this.position = position;
            this.rotation = rotation;
            this.isSelfieMode = isSelfieMode;
        }

        #endregion
    }

    #endregion
}
