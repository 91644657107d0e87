/*
 * Finds the single scene instance of this component, reports the SRanipal eye and lip framework
 * status, and adds both framework components to its own GameObject once a supported headset is
 * known. The coroutine checks the detected headset once per frame until it is neither Unknown nor
 * PurePc. Only for VivePro or VivePro2 does it then add and configure the eye and lip components,
 * logging how long each step took. StopSRanipal stops the two components held in the fields, so
 * the coroutine must already have created them.
 */
using BRARIBEX.UnityPlugin.Vive;
using System.Collections;
using CommonComponent;
using UnityEngine;
using CommonComponent.Notification;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;

namespace VRMeeting
{
    public class VRMeetingSRanipalInitializer : MonoBehaviour
    {
        /// <summary>
        /// Set only by the coroutine for VivePro or VivePro2 headsets, and null until then;
        /// StopSRanipal calls methods on both fields without checking them.
        /// </summary>
        private SRanipal_Eye_Framework eyeFramework;
        private SRanipal_Lip_Framework lipFramework;

        private static VRMeetingSRanipalInitializer srAnipalInitializer;
        /// <summary>
        /// Searches the scene on first use, or again if the cached object was destroyed, since the
        /// Unity bool check treats a destroyed object as false. If no instance exists it logs an
        /// error and returns null.
        /// </summary>
        public static VRMeetingSRanipalInitializer instance
        {
            get
            {
                if (!srAnipalInitializer)
                {
                    srAnipalInitializer = FindObjectOfType(typeof(VRMeetingSRanipalInitializer)) as VRMeetingSRanipalInitializer;
                    if (!srAnipalInitializer)
                    {
                        Debug.LogError("There need to be one active VRMeetingSRanipalInitializer script on a GameObject in your scene.");
                    }
                }
                return srAnipalInitializer;
            }
        }

        /// <summary>
        /// Reads the framework's static Status, which does not depend on the components this
        /// instance adds.
        /// </summary>
        public SRanipal_Eye_Framework.FrameworkStatus GetEyeTrackingStatus()
        {
            return SRanipal_Eye_Framework.Status;
        }
        
        public SRanipal_Lip_Framework.FrameworkStatus GetLipTrackingStatus()
        {
            return SRanipal_Lip_Framework.Status;
        }
        
        public void StartSRanipal()
        {
            Debug.Log("[VRMeetingSRanipalInitializer::StartSRanipal]");
        }
        
        IEnumerator WaitToInitializeCoroutine()
        {
            Debug.Log("[VRMeetingSRanipalInitializer::WaitToInitializeCoroutine] Wait for headset device ready.");
            // Yields one frame per check. If the headset stays Unknown or PurePc, the coroutine
            // never finishes and no components are added.
            while (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Unknown || VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.PurePc)
            {
                yield return null;
            }

            Debug.Log("[VRMeetingSRanipalInitializer::WaitToInitializeCoroutine] Final detected headset device: " + VRSystem.instance.CurrentHeadSetDevice);
            
            // For any other headset the coroutine ends here, and both fields stay null.
            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.VivePro || VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.VivePro2)
            {
                Debug.Log("[VRMeetingSRanipalInitializer::WaitToInitializeCoroutine] The current headset is VivePro/VivePro2, enable SRanipal.");
                // Each duration is a difference between two readings. For example, readings of
                // 1.20 s and 1.25 s log 0.05 s as the eye framework's setup time.
                float eyeStartTime = Time.realtimeSinceStartup;
                // AddComponent runs Awake at once, but Start runs later. The flags set on the next
                // lines are therefore in place before the component's Start.
                eyeFramework = gameObject.AddComponent<SRanipal_Eye_Framework>();
                eyeFramework.EnableEye = true;
                eyeFramework.EnableEyeDataCallback = false;
                eyeFramework.EnableEyeVersion = SRanipal_Eye_Framework.SupportedEyeVersion.version2;
                float lipStartTime = Time.realtimeSinceStartup;
                lipFramework = gameObject.AddComponent<SRanipal_Lip_Framework>();
                lipFramework.EnableLip = true;
                lipFramework.EnableLipVersion = SRanipal_Lip_Framework.SupportedLipVersion.version2;
                float doneTime = Time.realtimeSinceStartup;
                
                Debug.Log("[VRMeetingSRanipalInitializer::WaitToInitializeCoroutine] Time starting eye framework: " + (lipStartTime - eyeStartTime));
                Debug.Log("[VRMeetingSRanipalInitializer::WaitToInitializeCoroutine] Time starting lip framework: " + (doneTime - lipStartTime));
            }
        }

        void StopSRanipal()
        {
            // This entry is logged at error level, while the timing lines below use the normal
            // level.
            Debug.LogError("[VRMeetingSRanipalInitializer::StopSRanipal]");
            float eyeStopTime = Time.realtimeSinceStartup;
            eyeFramework.StopFramework();
            float lipStopTime = Time.realtimeSinceStartup;
            lipFramework.StopFramework();
            float doneTime = Time.realtimeSinceStartup;
            Debug.Log("[VRMeetingSRanipalInitializer::StopSRanipal] Time stopping eye framework: " + (lipStopTime - eyeStopTime));
            Debug.Log("[VRMeetingSRanipalInitializer::StopSRanipal] Time stopping lip framework: " + (doneTime - lipStopTime));
        }
    }
}
