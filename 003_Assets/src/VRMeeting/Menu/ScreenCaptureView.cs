/*
 * Runs a screen capture panel: camera placement data, a display material fed by a render texture,
 * and a cover mesh that appears on open and slides away on close. OpenCaptureScreen and
 * CloseCaptureScreen set enableView. The close animation checks it after each fixed step, so
 * reopening cuts the animation short. Awake keeps the PC mesh and destroys the mobile one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Menu
{
    public class ScreenCaptureView : MenuView
    {
        [SerializeField]
        private GameObject meshForPc = default;
        [SerializeField]
        private GameObject meshForMobile = default;
        [SerializeField]
        private Material displayMaterial = default;

        [SerializeField]
        private GameObject cameraParent = default;
        [SerializeField]
        private Vector3 cameraLocalPosition = default;
        [SerializeField]
        private Quaternion cameraLocalQuaternion = default;

        [SerializeField]
        private GameObject capEnableMesh = default;
        /// <summary>
        /// Amount added to the cover mesh's local position on each fixed step of the close
        /// animation.
        /// </summary>
        [SerializeField]
        private Vector3 closeForShiftSpeed = new Vector3(0, -0.01f, 0);
        [SerializeField]
        private float closeForShiftDuration = 0.5f;

        [SerializeField]
        private GameObject displayMesh = default;

        /// <summary>
        /// The close coroutine stops as soon as it finds this true after a step.
        /// </summary>
        private bool enableView = false;
        private Coroutine disableCoroutine = null;

        #region Properties
        public RenderTexture DisplayRenderTexture
        {
            set
            {
                // Changes the referenced material itself, not a copy. OnDisable clears the texture
                // again.
                displayMaterial.mainTexture = value;
            }
        }

        /// <summary>
        /// Read-only camera placement values, exposed for whatever positions the capture camera
        /// under this parent.
        /// </summary>
        public Transform CameraParentTransform => cameraParent.transform;
        public Vector3 CameraLocalPosition => cameraLocalPosition;
        public Quaternion CameraLocalQuaternion => cameraLocalQuaternion;
        #endregion

        private void Awake()
        {
            meshForPc.SetActive(true);
            meshForMobile.SetActive(false);
            // Destroy takes effect at the end of the frame, so the mesh is turned off first to
            // hide it at once.
            Destroy(meshForMobile);
        }

        public void OpenCaptureScreen()
        {
            enableView = true;

            // The position is reset because a close animation cut short by a reopen leaves the
            // mesh partly shifted.
            capEnableMesh.transform.localPosition = Vector3.zero;
            capEnableMesh.SetActive(true);
            displayMesh.SetActive(true);
        }

        public void CloseCaptureScreen(bool isEnableCloseAnim)
        {
            enableView = false;
            displayMesh.SetActive(false);

            // Any earlier close animation is stopped first, so two coroutines never move the mesh
            // at the same time.
            if (disableCoroutine != null)
            {
                StopCoroutine(disableCoroutine);
                disableCoroutine = null;
            }

            // When the component is disabled, the animation is skipped and the mesh is hidden at
            // once.
            if (enabled)
            {
                if (isEnableCloseAnim)
                {
                    disableCoroutine = StartCoroutine(DisableAnimationCorutine());
                }
                else
                {
                    capEnableMesh.SetActive(false);
                }
            }
            else
            {
                capEnableMesh.SetActive(false);
            }
        }

        private void OnDisable()
        {
            if (disableCoroutine != null)
            {
                StopCoroutine(disableCoroutine);
            }

            // Clears the texture written through DisplayRenderTexture so the material does not
            // keep referencing it while the view is off.
            if (displayMaterial != null && displayMaterial.mainTexture != null)
            {
                displayMaterial.mainTexture = null;
            }
        }

        /// <summary>
        /// With the defaults and a 0.02 s fixed step, the loop runs about 25 times and lowers the
        /// mesh by about 0.25 units. The first step moves the mesh before any wait.
        /// </summary>
        private IEnumerator DisableAnimationCorutine()
        {
            var time = closeForShiftDuration;
            var waitForFixedUpdate = new WaitForFixedUpdate();

            while (time > 0)
            {
                capEnableMesh.transform.localPosition += closeForShiftSpeed;
                time -= Time.fixedDeltaTime;
                yield return waitForFixedUpdate;

                // A reopen during the animation exits without hiding or resetting the mesh,
                // leaving that to OpenCaptureScreen.
                if (enableView)
                {
                    yield break;
                }
            }

            if (enableView)
            {
                yield return null;
            }

            // Hides the mesh and returns it to the origin, ready for the next open.
            capEnableMesh.SetActive(false);
            capEnableMesh.transform.localPosition = Vector3.zero;
        }
    }
}
