/*
 * Fades a cube of renderers around the camera rig between transparent and solid to cover or reveal
 * the view. Show turns the cube toward the head's horizontal facing, stores that facing relative
 * to the camera rig, then runs a fade that raises the shared curTransparency to 1. Hide runs a
 * fade that lowers it to 0 and then deactivates the object. UpdateToFollowCameraRig, called from
 * outside, keeps the cube placed over the rig. Enabling and disabling the object publish
 * ShowHideScreenFaderCubeBoxEvent with true or false on the EventBus.
 */
using CommonComponent;
using System.Collections;
using UnityEngine;

namespace VRMeeting.ScreenFader3D
{
    public class ScreenFaderCubeBox : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer[] allFaceRenderers;

        //  0 : surely Transparent (Camera look outside)
        //  1 : surely Solid       (Camera look inside)
        [SerializeField]
        private float curTransparency  = 0;

        /// <summary>
        /// Only one fade runs at a time: Show and Hide stop the stored one first, and both resume
        /// from the current curTransparency, so reversing mid-fade continues from that value
        /// instead of jumping.
        /// </summary>
        private IEnumerator fadingCoroutine = null;

        private bool isShow;

        /// <summary>
        /// Facing chosen in Show, kept in the camera rig's local space so the cube keeps the same
        /// facing relative to the rig when the rig turns; the default is the rig's own forward.
        /// </summary>
        private Vector3 localForwardToCameraRig = new Vector3(0,0,1);

        private void Awake()
        {
            for (int face_i = 0; face_i < allFaceRenderers.Length; face_i++)
            {
                allFaceRenderers[face_i].sortingOrder = 5;
            }
        }

        private void OnEnable()
        {
            EventBus.TriggerEvent<ShowHideScreenFaderCubeBoxEvent>(new ShowHideScreenFaderCubeBoxEvent(true));
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent<ShowHideScreenFaderCubeBoxEvent>(new ShowHideScreenFaderCubeBoxEvent(false));
        }

        /// <summary>
        /// Places the cube 1.5 units above the rig root and turns the stored local facing back into
        /// world space; does nothing while the rig root is missing.
        /// </summary>
        public void UpdateToFollowCameraRig()
        {
            if (VRSystem.instance.CameraRigRoot != null)
            {
                transform.position = VRSystem.instance.CameraRigRoot.transform.position + new Vector3(0, 1.5f, 0);
                Vector3 toForward = VRSystem.instance.CameraRigRoot.transform.TransformDirection(localForwardToCameraRig);
                transform.forward = toForward;
            }
        }

        public void Show(float fadingTime = 0.5f)
        {
            Debug.Log("[ScreenFaderCubeBox::Show]");

            // Facing is taken only on a hidden-to-shown change, so calling Show again while shown
            // keeps the current orientation; y is zeroed so the cube stays level when the head
            // looks up or down.
            if (!isShow)
            {
                if (VRSystem.instance.HmdManager.CameraHeadObj != null)
                {
                    Vector3 forward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
                    forward.y = 0.0f;
                    forward.Normalize();
                    transform.forward = forward;

                    localForwardToCameraRig = VRSystem.instance.CameraRigRoot.transform.InverseTransformDirection(forward);
                }
            }
            isShow = true;

            // The coroutine runs on the manager rather than here, because Unity cannot start a
            // coroutine on an inactive object and stops it when the object is deactivated;
            // ShowCoroutine activates this object itself and HideCoroutine deactivates it at the
            // end.
            if (fadingCoroutine != null)
            {
                VRMeetingScreenFaderManager.instance.StopCoroutine(fadingCoroutine);
            }
            fadingCoroutine = ShowCoroutine(fadingTime);
            VRMeetingScreenFaderManager.instance.StartCoroutine(fadingCoroutine);

        }

        public void Hide(float fadingTime = 0.5f)
        {
            Debug.Log("[ScreenFaderCubeBox::Hide]");

            isShow = false;
            if (fadingCoroutine != null)
            {
                VRMeetingScreenFaderManager.instance.StopCoroutine(fadingCoroutine);
            }
            fadingCoroutine = HideCoroutine(fadingTime);
            VRMeetingScreenFaderManager.instance.StartCoroutine(fadingCoroutine);
        }

        private IEnumerator ShowCoroutine(float fadingTime)
        {
            gameObject.SetActive(true);

            // Each frame adds deltaTime / fadingTime: with fadingTime 0.5 at 60 frames per second
            // a step is about 0.033, so a full fade from 0 takes about 30 frames, and one starting
            // at 0.4 reaches 1 in about 0.3 seconds.
            while (curTransparency < 1)
            {
                curTransparency = Mathf.Min(1, curTransparency + Time.deltaTime / fadingTime);
                SetTransparent(curTransparency);
                yield return null;
            }
        }

        private IEnumerator HideCoroutine(float fadingTime)
        {
            while(curTransparency > 0)
            {
                curTransparency = Mathf.Max(0, curTransparency - Time.deltaTime / fadingTime);
                SetTransparent(curTransparency);
                yield return null;
            }

            // Reached only once fully transparent; deactivating fires OnDisable, which publishes
            // the hide event.
            gameObject.SetActive(false);
        }

        private void SetTransparent(float alpha)
        {
            alpha = Mathf.Clamp01(alpha);
            for (int face_i = 0;face_i< allFaceRenderers.Length; face_i++)
            {
                allFaceRenderers[face_i].material.SetFloat("_Alpha", alpha);
            }
        }
    }

    public class ShowHideScreenFaderCubeBoxEvent
    {
        public readonly bool show;

        public ShowHideScreenFaderCubeBoxEvent(bool show)
        {
            this.show = show;
        }
    }
}
