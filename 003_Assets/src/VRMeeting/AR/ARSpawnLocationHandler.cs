/*
 * Moves the VR camera rig to a randomly chosen spawn point when the meeting scene loads, unless
 * the local user counts as the mixed-reality user. Awake asks the space-info service whether the
 * user owns the space. The success callback combines that answer with a headset check, and the
 * error callback treats the user as a VR user. AdjustSpawnPosition picks a candidate, and
 * MoveCameraRigToPlayerToSpawnLocation turns and shifts the rig so the head lands on that point.
 * Ground raycasting in CameraRigPositionAdjuster is paused during the move and resumes one second
 * later.
 */
using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Teleport;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.AR
{
    // This is only for meeting scene in VR.
    public class ARSpawnLocationHandler : MonoBehaviour
    {
        /// <summary>
        /// Spawn points placed in the scene; the position and horizontal forward of each one decide
        /// where the user's head ends up and which way it faces.
        /// </summary>
        [SerializeField]
        private Transform[] spawnLocationCandidates;

        private void Awake()
        {
            Debug.Log($"[ARSpawnLocationHandler::Awake] SpawnLocation count: {spawnLocationCandidates.Length}");
            EnableVRUserSpawnLocationMechanism();
        }

        /// <summary>
        /// Editor aid: a yellow 0.3-unit cube marks each spawn point, and a one-unit red line shows
        /// its forward direction.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (spawnLocationCandidates != null)
            {
                foreach (var spawnLocation in spawnLocationCandidates)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawCube(spawnLocation.position, Vector3.one * 0.3f);

                    Gizmos.color = Color.red;
                    Gizmos.DrawLine(spawnLocation.position, spawnLocation.position + spawnLocation.forward);
                }
            }
        }

        private void EnableVRUserSpawnLocationMechanism()
        {
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                (VfbSpaceInfo info) =>
                {
                    bool isCreator = info.space.is_owner;
                    if (IsSelfMRUser(isCreator))
                    {
                        Debug.Log($"[ARSpawnLocationHandler::EnableVRUserSpawnLocationMechanism] MR user, do nothing.");
                        return;
                    }
                    else
                    {
                        Debug.Log($"[ARSpawnLocationHandler::EnableVRUserSpawnLocationMechanism] VR user, do spawn.");
                        AdjustSpawnPosition();
                    }

                },
                (ErrorResponse errorResponse) =>
                {
                    Debug.Log($"[ARSpawnLocationHandler::EnableVRUserSpawnLocationMechanism] Error, assume VR user. errorResponse: {errorResponse}");
                    AdjustSpawnPosition();
                },
                true);
        }

        /// <summary>
        /// The user counts as mixed-reality only when they own the space and use one particular
        /// headset type. Owners on other headsets and all non-owners are handled as VR users and
        /// get spawned.
        /// </summary>
        private bool IsSelfMRUser(bool isOwner)
        {
            return isOwner && CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Eyra;
        }

        private void AdjustSpawnPosition()
        {
            if (spawnLocationCandidates != null && spawnLocationCandidates.Length > 0)
            {
                // The int overload of Random.Range excludes the upper bound, so with three
                // candidates the index is 0, 1 or 2. With no candidates the rig is not moved.
                var seletedSpawnLocationIndex = Random.Range(0, spawnLocationCandidates.Length);
                Debug.Log($"[ARSpawnLocationHandler::AdjustSpawnPosition] Selected spawn index: {seletedSpawnLocationIndex}");
                MoveCameraRigToPlayerToSpawnLocation(spawnLocationCandidates[seletedSpawnLocationIndex]);
            }
        }

        private void MoveCameraRigToPlayerToSpawnLocation(Transform playerSpawnLocationTransform)
        {
            Debug.Log($"[ARSpawnLocationHandler::MoveCameraRigToPlayerToSpawnLocation]");

            // Ground raycasting stays off while the rig is moved; DelayRecoverRaycastGround turns
            // it back on after a delay.
            CameraRigPositionAdjuster.PauseRaycastingGround = true;

            var camHeadObj = VRSystem.instance.HmdManager.CameraHeadObj;
            // Face player to spawnSpace front
            var cameraHorizontalForward = camHeadObj.transform.forward;
            cameraHorizontalForward.y = 0;
            var spawnLocationHorizontalForward = playerSpawnLocationTransform.forward;
            spawnLocationHorizontalForward.y = 0;
            var cameraRigRootTransform = VRSystem.instance.CameraRigRoot.transform; ;
            // Signed yaw from the head's horizontal facing to the spawn's horizontal facing; the
            // sign of the cross product's y picks the direction. Example: head facing (0,0,1) and
            // spawn facing (1,0,0) give cross y = 1, so the result is +90 degrees. Opposite
            // facings give cross y = 0 and so +180.
            float angleToTargetJustHead = (Vector3.Cross(cameraHorizontalForward, spawnLocationHorizontalForward).y >= 0 ? 1 : -1) * Vector3.Angle(cameraHorizontalForward, spawnLocationHorizontalForward);
            // Rotating around the head's own position turns the view without moving the head
            // sideways.
            cameraRigRootTransform.RotateAround(VRSystem.instance.HmdManager.CameraHeadObj.transform.position, Vector3.up, angleToTargetJustHead);

            // Move player to spawn location, must after adjust camera rigroot direction.
            Vector3 moveToTargetJustHeadXZ = new Vector3(
                playerSpawnLocationTransform.position.x - VRSystem.instance.HmdManager.CameraHeadObj.transform.position.x,
                0,
                playerSpawnLocationTransform.position.z - VRSystem.instance.HmdManager.CameraHeadObj.transform.position.z);
            // The offset is measured from the head position after the rotation, in XZ only.
            // Example: head at (2,1.6,3) and spawn at (5,0,-1) move the rig by (3,0,-4).
            cameraRigRootTransform.position += moveToTargetJustHeadXZ;

            // The rig root, not the head, is set to the spawn's height, so the head keeps its
            // tracked height above the spawn point.
            cameraRigRootTransform.position = new Vector3(
                cameraRigRootTransform.position.x,
                playerSpawnLocationTransform.position.y,
                cameraRigRootTransform.position.z);

            StartCoroutine(DelayRecoverRaycastGround());
        }

        private IEnumerator DelayRecoverRaycastGround()
        {
            // After one second, ground raycasting resumes from the new position.
            yield return new WaitForSeconds(1f);
            CameraRigPositionAdjuster.PauseRaycastingGround = false;
        }
    }
}
