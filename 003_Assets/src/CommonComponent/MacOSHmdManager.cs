/*
 * Provides the macOS headset behaviour behind the base IHMDManager hooks. The headset always
 * counts as worn, and no front-camera texture is returned. Enabling or disabling the front camera
 * checks the inherited cameraHeadObj and logs an error if it is absent. The device type is
 * resolved on first request and cached in inherited state.
 */
using UnityEngine;

namespace CommonComponent
{
    public class MacOSHmdManager : IHMDManager
    {
        [SerializeField] Texture extFrontCamRenderTexture;

        public override bool IsWearingHeadset()
        {
            return true;
        }

        public override void EnableFrontCamera()
        {
            if (null == cameraHeadObj)
            {
                Debug.LogError("Unable to find the head object");
                return;
            }
        }

        public override void DisableFrontCamera()
        {
            if (null == cameraHeadObj)
            {
                Debug.LogError("Unable to find the head object");
                return;
            }
        }

        private System.Collections.IEnumerator DelayDisableFrontCamCoroutine(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            DisableFrontCamera();
        }

        public override void FadeoutFrontCameraRenderer(CallbackDefs.VoidDelegate inCb = null)
        {
        }

        public override Texture GetFrontCamRenderTexture()
        {
            return null;
        }

        protected override void UpdateHmdData(GameObject cameraHeadObj)
        {
        }

        protected override void UpdateHmdIndex()
        {
        }

        /// <summary>
        /// On the first call, a None value in the inherited headsetDevice becomes PureMacOS. Any
        /// value other than None is returned as it stands.
        /// </summary>
        public override VRHeadSetDevice HeadsetDeviceType()
        {
            if (headsetDevice == VRHeadSetDevice.None)
            {
                headsetDevice = VRHeadSetDevice.PureMacOS;                
            }
            return headsetDevice;
        }

    }  // class MacOSHmdManager
} // namespace CommonComponent
