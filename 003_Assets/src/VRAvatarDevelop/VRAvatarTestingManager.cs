/*
 * Keeps the avatar controllers and settings for an avatar test scene, reached through a static
 * instance found on first use. Calibrate measures the player from the headset and controllers,
 * then matches player and avatar by scaling either the camera rig or the first avatar. It resets
 * both scales first. CalibrateSitPose records the current head height as every avatar's sit
 * height. When the microphone option is on, recording starts in Start and stops in OnDestroy.
 */
using CommonComponent;
using CommonComponent.MicrophoneRecording;
using UnityEngine;
using VRAvatar;
using VRAvatarDevelop.Events;
using VRAvatarDevelop.Wolf3D;

namespace VRAvatarDevelop
{
    public class VRAvatarTestingManager : MonoBehaviour
    {
        private static VRAvatarTestingManager avatarManager;
        public static VRAvatarTestingManager instance
        {
            get
            {
                // Searches the scene when nothing is cached or the cached object was destroyed; if
                // none is found, the error is logged and null is returned.
                if (!avatarManager)
                {
                    avatarManager = FindObjectOfType(typeof(VRAvatarTestingManager)) as VRAvatarTestingManager;

                    if (!avatarManager)
                        Debug.LogError("There need to be one active VRAvatarTestingManager script on a GameObject in your scene.");
                }

                return avatarManager;
            }
        }

        [SerializeField] private VRAvatarController[] avatarControllers;
        public VRAvatarController[] AvatarControllers { get { return avatarControllers; } }

        [SerializeField] private VRAvatarCalibrationType calibrationType;
        [SerializeField] private bool isEnableMicrophone = false;
        [SerializeField] private HandMode handMode;
        public HandMode HandMode { get { return handMode; } }

        private float playerHeight; // The height of the player.
        public float PlayerHeight { get { return playerHeight; } }

        private float playerArmLength; // The arm length of the player. To get the full length, multiply this value by two.
        public float PlayerArmLength { get { return playerArmLength; } }

        /// <summary>
        /// At 1 the head camera's height is used as the player height unchanged.
        /// </summary>
        private static float PlayerHeightScaleFactor = 1f;

        public void Calibrate()
        {
            if (avatarControllers == null || avatarControllers.Length == 0)
            {
                Debug.LogError("There's no avatar specified.");
                return;
            }

            // Resetting first keeps repeated calibrations from compounding, since both branches
            // multiply the current scale: two runs at factor 1.2 would otherwise give 1.44.
            ResetCalibration();

            // Calculate the vertical length between the HMD to the ground.
            playerHeight = VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y * PlayerHeightScaleFactor;

            // Calculate the arm length.
            playerArmLength = (VRSystem.instance.LeftControllerManager.ControllerObj.transform.position - VRSystem.instance.RightControllerManager.ControllerObj.transform.position).magnitude / 2f;

            float avatarHeight = avatarControllers[0].AvatarData.Height; // Assume all the avatars have the same height.

            switch (calibrationType)
            {
                case VRAvatarCalibrationType.CameraRigScale:
                    // Avatar height 1.8 and player height 1.6 scale the rig by 1.125.
                    VRSystem.instance.CameraRigRoot.transform.localScale *= avatarHeight / playerHeight;
                    break;

                case VRAvatarCalibrationType.AvatarScale:
                    // Only the first avatar is scaled: with the same heights it gets 1.6 / 1.8,
                    // about 0.889.
                    avatarControllers[0].transform.localScale *= playerHeight / avatarHeight;
                    break;
            }
        }

        public void CalibrateSitPose()
        {
            if (avatarControllers == null || avatarControllers.Length == 0)
            {
                Debug.LogError("There's no avatar specified.");
                return;
            }

            foreach (VRAvatarController avatarController in avatarControllers)
            {
                // Uses the raw head height, without PlayerHeightScaleFactor.
                avatarController.AvatarData.SitHeight = VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y;
            }
        }

        public void ResetCalibration()
        {
            // Expects avatarControllers to be non-null, which Calibrate checks before calling
            // this.
            VRSystem.instance.CameraRigRoot.transform.localScale = Vector3.one;

            foreach (VRAvatarController avatarController in avatarControllers)
            {
                avatarController.transform.localScale = avatarController.AvatarData.OriginScale;
            }
        }

        private void SetupMicrophone()
        {
            Microphone.GetDeviceCaps(null, out int minFrequency, out int maxFrequency);
            // Zero for both caps is treated as no limit and 48000 is used; otherwise 48000 is
            // clamped into range, so a device limited to 8000 to 44100 records at 44100.
            int frequency = minFrequency == 0 && maxFrequency == 0 ? 48000 : Mathf.Clamp(48000, minFrequency, maxFrequency);
            MicrophoneRecordingManager.Setup(null, 10, frequency);
        }

        private void Start()
        {
            if (isEnableMicrophone)
            {
                SetupMicrophone();
                MicrophoneRecordingManager.StartRecording("VRAvatarTestingManager");
            }
        }

        private void OnDestroy()
        {
            // Mirrors the condition in Start, so recording is only stopped if it was started
            // there.
            if (isEnableMicrophone) MicrophoneRecordingManager.StopRecording();
        }
    }
}
