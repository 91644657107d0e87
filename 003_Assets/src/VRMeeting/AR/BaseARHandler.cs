using UnityEngine;
using VRMeeting.AR.ScenePerception;

namespace VRMeeting.AR
{
    /// <summary>
    /// The AR functions of one headset: pass through on/off, the planes of the real room and the objects made for them.
    /// VRMeetingARManager calls it; each headset's handler implements the Hmd functions.
    /// </summary>
    public abstract class BaseARHandler : MonoBehaviour
    {
        /// <summary>
        /// Return Succeed only when the headset really switched, because the manager raises its
        /// pass-through event only on Succeed.
        /// </summary>
        protected abstract ARResult EnableHmdPassThrough();

        protected abstract ARResult DisableHmdPassThrough();

        /// <summary>
        /// Put every plane object under arRoomRootTransform. The manager creates a fresh root for
        /// each call and destroys it together with everything under it.
        /// </summary>
        protected abstract ARResult GenerateHmd3DObject(
            Transform arRoomRootTransform,
            Material wallMat,
            Material windowMat,
            Material doorMat,
            Material tableMat,
            Material chairMat,
            Material ceilingMat,
            Material floorMat,
            Material unknownMat);

        /// <summary>
        /// The planes of the real room found by the headset (null when none yet).
        /// </summary>
        public abstract ScenePlane[] GetRoomObjects();

        /// <summary>
        /// The public wrappers keep the Hmd functions protected, so callers outside the handlers
        /// have one entry for each action.
        /// </summary>
        public ARResult EnablePassThrough()
        {
            return EnableHmdPassThrough();
        }

        public ARResult DisablePassThrough()
        {
            return DisableHmdPassThrough();
        }

        public ARResult Generate3DObject(
            Transform arRoomRootTransform,
            Material wallMat,
            Material windowMat,
            Material doorMat,
            Material tableMat,
            Material chairMat,
            Material ceilingMat,
            Material floorMat,
            Material unknownMat)
        {
            return GenerateHmd3DObject(arRoomRootTransform, wallMat, windowMat, doorMat, tableMat, chairMat, ceilingMat, floorMat, unknownMat);
        }

        /// <summary>
        /// Forgets the pass through state, e.g. after the app was paused.
        /// </summary>
        public virtual void ResetHandler()
        {
        }
    }
}
