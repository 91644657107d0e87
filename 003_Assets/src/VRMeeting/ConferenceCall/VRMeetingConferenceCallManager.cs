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
        /// <summary>
        /// Finds a scene instance lazily, or creates one. Only an instance created here is kept
        /// across scene loads by DontDestroyOnLoad.
        /// </summary>
        public static VRMeetingConferenceCallManager instance
        {
            get
            {
                // Unity's bool check treats a destroyed component as missing, so a destroyed
                // instance is looked up or created again.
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

        /// <summary>
        /// None until a launch goes through. A failed launch keeps the last value.
        /// </summary>
        public ConferenceType CurrentConCall { get; private set; } = ConferenceType.None;

        public bool IsVirtualWebcamEnable => isVirtualWebcamEnable;

        /// <summary> Where the conference call app window is placed on the desktop (top left corner of its monitor). </summary>
        public Vector2 LaunchPosition { get; private set; } = Vector2.zero;

        /// <summary>
        /// Starts the conference call app of the type on the monitor whose top left corner is given; tells whether it started.
        /// </summary>
        public void InitialConferenceCall(Vector2 monitorTopLeftPos, ConferenceType type, System.Action<bool> onLaunchDone)
        {
            string appUrl = null;
            switch (type)
            {
                case ConferenceType.Teams:
                    appUrl = "msteams:";
                    break;
                case ConferenceType.Zoom:
                    appUrl = "zoommtg:";
                    break;
            }
            // Any type other than Teams or Zoom, None included, reports failure and leaves
            // CurrentConCall and LaunchPosition unchanged.
            if (string.IsNullOrEmpty(appUrl))
            {
                Debug.LogError("[VRMeetingConferenceCallManager::InitialConferenceCall] No conference call type");
                onLaunchDone?.Invoke(false);
                return;
            }
            Debug.Log("[VRMeetingConferenceCallManager::InitialConferenceCall] " + type + " at " + monitorTopLeftPos);
            CurrentConCall = type;
            LaunchPosition = monitorTopLeftPos;
            // OpenURL returns nothing. The true reported below means the URL was handed to the OS,
            // not that the app started.
            Application.OpenURL(appUrl);
            onLaunchDone?.Invoke(true);
        }

        public void SetVirtualWebcamEnable(bool enable)
        {
            // Setting the same state again raises no event.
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
