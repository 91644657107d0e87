/*
 * Connects the avatars held by VRAvatarTestingManager to tracked input. Awake hides every avatar
 * and decides between the inspector-assigned head and hand transforms and the VR system's own
 * objects. InitAvatarInput points each avatar at the chosen source and gives it a looping
 * AudioSource fed by the microphone recording for lip sync. It then shows the avatar again and
 * finally adds a VRAvatarInputShifter, which takes over the origins it just assigned.
 * SetupFullbodyAvatarRendering separately adds a full-body rendering component to every eye camera
 * for each avatar it covers.
 */
using CommonComponent;
using CommonComponent.MicrophoneRecording;
using UnityEngine;
using VRAvatar;

namespace VRAvatarDevelop
{
    public class VRAvatarInput : MonoBehaviour
    {
        [SerializeField] private bool isUsingVR = true;
        [SerializeField] private bool isRenderFullbodyAvatar = false;

        /// <summary>
        /// Use assigned transform if VR is not used.
        /// </summary>
        [SerializeField] private Transform hmd;
        [SerializeField] private Transform leftController;
        [SerializeField] private Transform rightController;

        private bool isUsingAssignedTransform = false;

        private void Awake()
        {
            VRAvatarController[] avatarControllers = VRAvatarTestingManager.instance.AvatarControllers;
            if (avatarControllers != null)
            {
                foreach (VRAvatarController avatarController in avatarControllers)
                {
                    avatarController.gameObject.SetActive(false);
                }
            }

            // True only when VR is off and all three transforms are assigned; in every other case
            // InitAvatarInput falls back to the VRSystem objects, even with VR turned off.
            isUsingAssignedTransform = !isUsingVR && hmd != null && leftController != null && rightController;
        }

        public void InitAvatarInput()
        {
            VRAvatarController[] avatarControllers = VRAvatarTestingManager.instance.AvatarControllers;
            if (avatarControllers != null)
            {
                for (int i = 0; i < avatarControllers.Length; i++)
                {
                    // Every avatar gets the same three origin transforms here, which
                    // VRAvatarInputShifter later reads back as the shared tracking source.
                    avatarControllers[i].OriginHmd = isUsingAssignedTransform ? hmd : VRSystem.instance.HmdManager.CameraHeadObj.transform;
                    avatarControllers[i].OriginLeftController = isUsingAssignedTransform ? leftController : VRSystem.instance.LeftControllerManager.ControllerObj.transform;
                    avatarControllers[i].OriginRightController = isUsingAssignedTransform ? rightController : VRSystem.instance.RightControllerManager.ControllerObj.transform;
                    avatarControllers[i].EstimateElbows = true;
                    avatarControllers[i].IsLocal = true;
                    avatarControllers[i].HandMode = VRAvatarTestingManager.instance.HandMode;

                    // Reactivated only after its origins and hand mode are set, since Awake
                    // deactivated it.
                    avatarControllers[i].gameObject.SetActive(true);

                    AudioSource audioSource = avatarControllers[i].gameObject.AddComponent<AudioSource>();
                    audioSource.clip = MicrophoneRecordingManager.GetRecordedClip();
                    // Starting playback at the recorder's current write position keeps the looping
                    // clip close to the live microphone input instead of starting from the clip's
                    // beginning.
                    audioSource.timeSamples = MicrophoneRecordingManager.GetWritingPositionInSamples();
                    audioSource.loop = true;

                    avatarControllers[i].gameObject.AddComponent<AvatarSelfVoiceMuter>();

                    avatarControllers[i].LipSyncAudioSource = audioSource;
                }
            }

            // Added after the loop on purpose: AddComponent on this active object runs the
            // shifter's Awake at once, building proxies, and ReplaceInputTransforms then captures
            // the origins assigned above.
            gameObject.AddComponent<VRAvatarInputShifter>().ReplaceInputTransforms();
        }

        public void SetupFullbodyAvatarRendering()
        {
            VRAvatarController[] avatarControllers = VRAvatarTestingManager.instance.AvatarControllers;
            if (avatarControllers != null)
            {
                // With full-body rendering off, the avatar at index 0 is skipped; for three
                // avatars only indices 1 and 2 are set up.
                int skipCounter = isRenderFullbodyAvatar ? 0 : 1;

                for (int i = skipCounter; i < avatarControllers.Length; i++)
                {
                    for (int j = 0; j < VRSystem.instance.HmdManager.CameraEyeObjs.Length; j++)
                    {
                        // One component per eye camera per avatar: two eye cameras and two covered
                        // avatars add four components.
                        VRSystem.instance.HmdManager.CameraEyeObjs[j].AddComponent<VRAvatarRenderingFullBodyObject>().AvatarController = avatarControllers[i];
                    }
                }
            }
        }
    }
}
