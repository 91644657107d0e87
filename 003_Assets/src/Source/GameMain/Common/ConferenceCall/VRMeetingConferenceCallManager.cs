using UnityEngine;
using CommonComponent;
using VRMeeting.Events.ConferenceCall;

namespace VRMeeting.ConferenceCall
{
    /// <summary>
    /// The conference call (Teams, Zoom) joined from the room, and the virtual webcam that sends the app's view to it
    /// </summary>
    public class VRMeetingConferenceCallManager : MonoBehaviour
    {
        private static VRMeetingConferenceCallManager conferenceCallMgr;
        public static VRMeetingConferenceCallManager instance
        {
            get
            {
                if (!conferenceCallMgr)
                {
                    conferenceCallMgr = FindObjectOfType(typeof(VRMeetingConferenceCallManager)) as VRMeetingConferenceCallManager;
                    if (!conferenceCallMgr)
                    {
                        GameObject obj = new GameObject("VRMeetingConferenceCallManager");
                        conferenceCallMgr = obj.AddComponent<VRMeetingConferenceCallManager>();
                        DontDestroyOnLoad(obj);
                    }
                }
                return conferenceCallMgr;
            }
        }

        private bool isVirtualWebcamEnable = false;

        public ConferenceType CurrentConCall { get; private set; } = ConferenceType.None;

        public bool IsVirtualWebcamEnable => isVirtualWebcamEnable;

        public void SetVirtualWebcamEnable(bool enable)
        {
            if (isVirtualWebcamEnable == enable)
            {
                return;
            }
            isVirtualWebcamEnable = enable;
            Debug.Log("[VRMeetingConferenceCallManager::SetVirtualWebcamEnable] " + enable);
            EventBus.TriggerEvent(new VirtualWebcamEnableEvent(enable));
        }
    }
}
