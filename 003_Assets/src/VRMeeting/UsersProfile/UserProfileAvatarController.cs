/*
 * Shows a preview of an avatar built from supplied avatar data in a spot far from the scene,
 * viewed by an orthographic camera with two zoom presets. GenerateAvatar stores the data and
 * starts a coroutine that waits for the local user's own avatar to finish loading, then asks the
 * avatar creator for a model. The success callback hands the model to OnAvatarLoaded, which keeps
 * only the newest model, freezes its controller and LOD switching, parents it under the root and
 * assigns its layer. Start and SetZoomIn both set the camera through UpdateCamera.
 */
using System.Collections;
using UnityEngine;
using VRAvatar.AvatarData;
using CommonComponent;
using VRAvatar.AvatarCreator;

namespace VRMeeting.UsersProfile
{
    public class UserProfileAvatarController : MonoBehaviour
    {
        private static readonly string TAG = nameof(UserProfileAvatarController);

        /// <summary>
        /// Start moves the root here, so the preview model sits 10000 units along x, away from the
        /// rest of the scene.
        /// </summary>
        private readonly Vector3 rootPos = new Vector3(10000, 0, 0f);

        [SerializeField]
        private Transform avatarRootTransform;

        [SerializeField]
        private Camera avatarCamera;

        [SerializeField]
        private SwitchButtonCtrl zoomSwitchBtnCtrl;

        private readonly AvatarGenerateLod lod = AvatarGenerateLod.Lod4;

        private readonly float avatarHeight = 1.7f;
        private readonly float zoomInViewSize = 0.72f;
        private readonly float zoomOutViewSize = 1.2f;
        private readonly float zoomInPosY = 1.4f;
        private readonly float zoomOutPosY = 1f;

        private VRAvatarData avatarData;
        private GameObject avatarObj;

        /// <summary>
        /// Starts zoomed in, and Start pushes this value to the switch button so the button matches
        /// the camera.
        /// </summary>
        private bool isZoomIn = true;

        private void Start()
        {
            avatarRootTransform.position = rootPos;
            zoomSwitchBtnCtrl.SetDefaultValue(isZoomIn);
            UpdateCamera();
        }

        private void OnDestroy()
        {
            if(avatarObj != null)
            {
                Destroy(avatarObj);
            }
        }

        public void GenerateAvatar(VRAvatarData avatarData)
        {
            this.avatarData = avatarData;
            if (avatarObj != null)
            {
                Destroy(avatarObj);
            }
            // The coroutine reads the avatarData field when it resumes, so if this is called again
            // while still waiting, both runs build from the latest data.
            StartCoroutine(GenerateAvatar());
        }

        public void SetZoomIn(bool isZoomIn)
        {
            this.isZoomIn = isZoomIn;
            UpdateCamera();
        }

        private IEnumerator GenerateAvatar()
        {
            while (
                VRMeetingAvatarManager.instance.SelfAvatar == null ||
                !VRMeetingAvatarManager.instance.SelfAvatar.IsAvatarLoaded
            )
            {
                yield return new WaitForSeconds(0.1f);
            }

            Debug.Log("[" + TAG + ":GenerateAvatar] Avatar id: " + avatarData.Id);

            VRMeetingAvatarCreatorManager.instance.GenerateAvatar(avatarData, lod, Vector3.zero, Quaternion.identity, (GameObject avatarObj, VRAvatarData avatarData) =>
            {
                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so a model that arrives after this object is gone is destroyed here instead of
                // being left in the scene.
                if (this == null) // Gameobject was destroyed.
                {
                    Destroy(avatarObj);
                    Debug.LogError("[" + TAG + ":GenerateAvatar] Auto destroy avatar because script was been destroyed!");

                    return;
                }
                StartCoroutine(OnAvatarLoaded(avatarObj));
            },
            (string errorString) =>
            {
                Debug.LogError("[" + TAG + ":GenerateAvatar] Failed to generate avatar. Error: " + errorString);
            });
        }

        private IEnumerator OnAvatarLoaded(GameObject avatarObj)
        {
            // Two overlapping generations can each reach this point; whichever finishes last is
            // kept and the earlier model is destroyed.
            if (this.avatarObj != null && this.avatarObj != avatarObj)
            {
                Destroy(this.avatarObj);
            }
            this.avatarObj = avatarObj;

            var c = avatarObj.GetComponent<VRAvatar.VRAvatarController>();
            c.CalibrateAvatar(avatarHeight);
            // The controller is disabled after calibrating the model to 1.7 units so it no longer
            // drives the preview, and the LOD group below is switched off so the model stops
            // changing detail level.
            c.enabled = false;

            var a = avatarObj.GetComponent<AvatarBase>();
            if (a != null && a.ModelRoot != null)
            {
                var lodGroup = a.ModelRoot.GetComponent<LODGroup>();
                if(lodGroup != null)
                {
                    lodGroup.enabled = false;
                }
            }

            // Passing false keeps the model's local zero pose, so it lands exactly on the root.
            avatarObj.transform.SetParent(avatarRootTransform, false);

            VRMeetingAvatarCreatorManager.instance.SetupAnimator(avatarObj, avatarData, false);

            yield return new WaitForSeconds(1f);

            LayerUtils.SetLayerRecursively(avatarObj.transform, "Avatar");
        }

        private void UpdateCamera()
        {
            // Orthographic size is half the visible height: zoomed in shows y 0.68 to 2.12 (1.4 ±
            // 0.72) in the camera's local frame, zoomed out shows -0.2 to 2.2 (1 ± 1.2), taking in
            // the full 1.7-unit height.
            var p = avatarCamera.transform.localPosition;
            if (isZoomIn)
            {
                avatarCamera.orthographicSize = zoomInViewSize;
                avatarCamera.transform.localPosition = new Vector3(p.x, zoomInPosY, p.z);
            }
            else
            {
                avatarCamera.orthographicSize = zoomOutViewSize;
                avatarCamera.transform.localPosition = new Vector3(p.x, zoomOutPosY, p.z);
            }
        }
    }
}
