/*
 * Carries a camera Transform together with a separate position and rotation, each set once by the
 * constructor.
 */
#region Namespaces

    using UnityEngine;
#endregion

namespace VRMeeting.Events.ScreenCapture
{
    #region Classes

    public class ScreenCaptureUpdateTrasnformEvent
    {
        #region Members
        /// <summary>
        /// Transform is a class, so this field follows the live object, while the two Vector3
        /// fields are struct copies taken at construction.
        /// </summary>
        public readonly Transform camTransform;
        public readonly Vector3 position;
        public readonly Vector3 rotation;
        #endregion

        #region Constructors
        public ScreenCaptureUpdateTrasnformEvent(Transform camTransform, Vector3 position, Vector3 rotation)
        {
            this.camTransform = camTransform;
            this.position = position;
            this.rotation = rotation;
        }

        #endregion
    }

    #endregion
}
