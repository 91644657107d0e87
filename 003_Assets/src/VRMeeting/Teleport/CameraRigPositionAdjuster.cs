using System.Collections;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Teleport
{
    // Keeps the camera rig on the ground under the user's head (stairs, slopes): casts a ray down from the head
    // and moves the rig's height toward the ground it hits.
    public class CameraRigPositionAdjuster
    {
        // set while something else places the rig (spawning, AR), so that the rig is left where it is put
        public static bool PauseRaycastingGround = false;

        /// <summary>
        /// Ground is searched only up to 10 m below the head. The rig moves at 2 m/s, and within 1
        /// cm it counts as arrived.
        /// </summary>
        private const float DELAY_BEFORE_ENABLE = 1.0f;
        private const float MAX_RAY_DISTANCE = 10.0f;
        private const float MOVE_SPEED = 2.0f;
        private const float SNAP_DISTANCE = 0.01f;

        private bool isEnabled = false;
        private bool isFallingOrAscending = false;

        public bool IsFallingOrAscending
        {
            get { return isFallingOrAscending; }
        }

        // The scene's floors are not ready at once; adjusting starts a moment later.
        public IEnumerator WaitToEnableDelayMechanism()
        {
            isEnabled = false;
            yield return new WaitForSeconds(DELAY_BEFORE_ENABLE);
            isEnabled = true;
        }

        /// <summary>
        /// Meant to be called every frame, because each call moves the rig by at most MOVE_SPEED *
        /// deltaTime. Example: a 0.5 m step at 0.016 s per frame moves 0.032 m per frame, so it
        /// takes about 16 frames.
        /// </summary>
        public void UpdateCameraRigPositionToGround()
        {
            // Reset on every call, so the flag is true only in frames that actually moved the rig.
            isFallingOrAscending = false;
            if (!isEnabled || PauseRaycastingGround || null == VRSystem.instance || null == VRSystem.instance.CameraRigRoot ||
                null == VRSystem.instance.HmdManager || null == VRSystem.instance.HmdManager.CameraHeadObj)
            {
                return;
            }

            Transform tempRig = VRSystem.instance.CameraRigRoot.transform;
            Vector3 tempHeadPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            // Only colliders on the Teleport layer count as ground.
            int tempLayerMask = 1 << LayerMask.NameToLayer("Teleport");

            RaycastHit tempHit;
            if (!Physics.Raycast(tempHeadPosition, Vector3.down, out tempHit, MAX_RAY_DISTANCE, tempLayerMask))
            {
                return;
            }

            float tempDelta = tempHit.point.y - tempRig.position.y;
            // Below 1 cm the rig is left alone, so small differences in floor height do not keep
            // it moving.
            if (Mathf.Abs(tempDelta) <= SNAP_DISTANCE)
            {
                return;
            }

            isFallingOrAscending = true;
            Vector3 tempPosition = tempRig.position;
            tempPosition.y = Mathf.MoveTowards(tempPosition.y, tempHit.point.y, MOVE_SPEED * Time.deltaTime);
            tempRig.position = tempPosition;
        }
    }
}
