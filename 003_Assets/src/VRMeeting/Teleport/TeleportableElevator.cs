/*
 * Turns a teleport target into an elevator that carries the viewer between a ground-floor and an
 * upper-floor transform. SetTeleportableElevator reads the head height to pick a direction. That
 * direction then decides both which transform GetNextTransform returns and which icon
 * ShowTeleportableElevatorIcon places, so it should run before either of them.
 * HideTeleportableElevatorIcon removes the icon and the hover effect. PlayElevatorEffect restarts
 * the working effect and fades the screen, and two coroutines undo the effect after 1.5 seconds
 * and the fade after 0.5 seconds.
 */
using CommonComponent;
using BRARIBEX.UnityPlugin.ColliderEvent;
using BRARIBEX.UnityPlugin.Multimedia;
using BRARIBEX.UnityPlugin.PoseTracker;
using System.Collections;
using UnityEngine;
using VRMeeting.Events.ViewerMode;

namespace VRMeeting.Teleport
{
    public class TeleportableElevator : TeleportableObject
    {
        [SerializeField]
        private bool elevatorTransfer = false;
        [SerializeField]
        private Transform elevatorTransform1F = null;
        [SerializeField]
        private Transform elevatorTransform2F = null;
        [SerializeField]
        private GameObject elevatorTransferUpIconPrefab = null;
        [SerializeField]
        private GameObject elevatorTransferDownIconPrefab = null;
        [SerializeField]
        private GameObject elevatorHoverEffect = null;
        [SerializeField]
        private GameObject elevatorWorkingEffect = null;

        /// <summary>
        /// Starts as true, so the elevator counts as going up until SetTeleportableElevator has
        /// measured the head height.
        /// </summary>
        private bool elevatorTransferUp = true;
        /// <summary>
        /// One icon instance is reused across repeated Show calls and is destroyed only by
        /// HideTeleportableElevatorIcon.
        /// </summary>
        private GameObject elevatorIcon = null;

        public bool ElevatorTransfer
        {
            get
            {
                return elevatorTransfer;
            }
        }

        /// <summary>
        /// Going up returns the upper-floor transform and going down returns the ground-floor one.
        /// </summary>
        public Transform GetNextTransform()
        {
            if (!elevatorTransferUp)
            {
                return elevatorTransform1F;
            }
            else
            {
                return elevatorTransform2F;
            }
        }

        public void SetTeleportableElevator()
        {
            // A head height above 4.0 counts as the upper floor. For example, y = 5.2 sets the
            // direction to down, so GetNextTransform returns the 1F transform, while y = 1.6 or
            // exactly 4.0 sets it to up.
            if (VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y > 4.0f)
            {
                elevatorTransferUp = false;
            }
            else
            {
                elevatorTransferUp = true;
            }
        }

        public void ShowTeleportableElevatorIcon(Vector3 v3Pos)
        {
            GameObject currentElevatorIconPrefab = null;
            float _posYOffset = 0.0f;
            if (elevatorTransferUp)
            {
                currentElevatorIconPrefab = elevatorTransferUpIconPrefab;
                // The up icon floats 0.5 above the hovered point, and the down icon sits on it.
                _posYOffset = 0.5f;
            }
            else
            {
                currentElevatorIconPrefab = elevatorTransferDownIconPrefab;
                _posYOffset = 0.0f;
            }

            if (currentElevatorIconPrefab != null)
            {
                // The prefab is only used when the icon is first created, so a direction change
                // shows the other icon only after Hide has destroyed this one.
                if (elevatorIcon == null)
                {
                    elevatorIcon = Instantiate(currentElevatorIconPrefab);
                }
                Vector3 v3Add = v3Pos + new Vector3(0, _posYOffset, 0);
                elevatorIcon.transform.position = v3Add;

                Vector3 v3Forward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
                // Flattening the head's forward vector makes the icon face along the viewer's
                // horizontal heading with no tilt, even when the viewer looks up or down.
                v3Forward.y = 0.0f;
                elevatorIcon.transform.LookAt(elevatorIcon.transform.position + v3Forward);
            }

            if (elevatorHoverEffect != null && !elevatorHoverEffect.activeSelf)
            {
                elevatorHoverEffect.SetActive(true);
            }
        }

        public void HideTeleportableElevatorIcon()
        {
            if (elevatorIcon != null)
            {
                Destroy(elevatorIcon);
                elevatorIcon = null;
            }

            if (elevatorHoverEffect != null && elevatorHoverEffect.activeSelf)
            {
                elevatorHoverEffect.SetActive(false);
            }
        }

        public void PlayElevatorEffect()
        {
            if (elevatorWorkingEffect != null)
            {
                // Switching it off and then on restarts the effect even if an earlier play is
                // still showing it.
                elevatorWorkingEffect.SetActive(false);
                elevatorWorkingEffect.SetActive(true);
                StartCoroutine(DisableElevatorWorkingEffect());
            }

            // The fader is registered under this object and is faded back to the scene by
            // RemoveScreenFaderCoroutine after 0.5 seconds.
            VRMeetingScreenFaderManager.instance.AddScreenFader(this, 0.0f, 0.5f, false, null);
            StartCoroutine(RemoveScreenFaderCoroutine());
        }

        IEnumerator DisableElevatorWorkingEffect()
        {
            // The null check covers the effect object being destroyed during the 1.5 second wait.
            yield return new WaitForSeconds(1.5f);
            if (elevatorWorkingEffect != null)
            {
                elevatorWorkingEffect.SetActive(false);
            }
        }

        IEnumerator RemoveScreenFaderCoroutine()
        {
            yield return new WaitForSeconds(0.5f);
            VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);
        }
    }
}
