using UnityEngine;

namespace CommonComponent
{
    /// <summary> The base of the headset (HMD) managers of each platform: the head camera and the eyes of the camera rig. </summary>
    public abstract class IHMDManager : MonoBehaviour
    {
        protected GameObject cameraHeadObj;
        /// <summary>
        /// Starts as an empty array so CameraEyeObjs is never null.
        /// </summary>
        protected GameObject[] cameraEyeObjs = new GameObject[0];
        protected VRHeadSetDevice headsetDevice = VRHeadSetDevice.None;

        public GameObject CameraHeadObj => cameraHeadObj;

        /// <summary>
        /// Uses the first eye and falls back to the head when there are no eyes.
        /// </summary>
        public GameObject CameraEyeObj => cameraEyeObjs != null && cameraEyeObjs.Length > 0 ? cameraEyeObjs[0] : cameraHeadObj;

        public GameObject[] CameraEyeObjs => cameraEyeObjs;

        /// <summary> Whether a spectator camera shows the desktop view. </summary>
        public bool IsSpectatorViewActive { get; set; }

        /// <summary> Whether the desktop menu is turned off. </summary>
        public bool IsDesktopMenuDeactive { get; set; }

        public abstract bool IsWearingHeadset();
        public abstract void EnableFrontCamera();
        public abstract void DisableFrontCamera();
        public abstract void FadeoutFrontCameraRenderer(CallbackDefs.VoidDelegate inCb = null);
        public abstract Texture GetFrontCamRenderTexture();
        protected abstract void UpdateHmdData(GameObject cameraHeadObj);
        protected abstract void UpdateHmdIndex();
        public abstract VRHeadSetDevice HeadsetDeviceType();

        /// <summary> Binds this manager to the head and eye objects of the camera rig. </summary>
        public void SetCameraObjects(GameObject inCameraHeadObj, GameObject[] inCameraEyeObjs)
        {
            cameraHeadObj = inCameraHeadObj;
            // A null eye array is stored as empty, keeping CameraEyeObjs non-null.
            cameraEyeObjs = inCameraEyeObjs ?? new GameObject[0];
            // Both fields are set before the platform overrides run, so they can read them.
            UpdateHmdIndex();
            UpdateHmdData(cameraHeadObj);
        }
    }
}
