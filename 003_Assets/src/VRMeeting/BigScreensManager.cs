using CommonComponent;
using UnityEngine;
using VRMeeting.Events;

namespace VRMeeting
{
    // Keeps whether the main big screen (monitor) of the room is up, from its open / close events.
    public class BigScreensManager : MonoBehaviour
    {
        private static BigScreensManager _instance;

        public static BigScreensManager instance
        {
            get
            {
                // Looked up on first use, and created on a new GameObject if the scene has none.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<BigScreensManager>();
                    if (_instance == null)
                    {
                        _instance = new GameObject("BigScreensManager").AddComponent<BigScreensManager>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Follows the start of an open or close, not its end; a forced close also clears it.
        /// </summary>
        private bool isMainScreenOn = false;

        private void Awake()
        {
            // A second manager removes only its own component, leaving its GameObject, and never
            // subscribes.
            if (_instance != null && _instance != this)
            {
                Destroy(this);
                return;
            }
            _instance = this;
            EventBus.StartListeningEvent<MonitorOpenStartEvent>(OnMonitorOpenStart);
            EventBus.StartListeningEvent<MonitorCloseStartEvent>(OnMonitorCloseStart);
            EventBus.StartListeningEvent<ForceClosedScreenEvent>(OnForceClosedScreen);
        }

        private void OnDestroy()
        {
            // Only the registered instance unsubscribes; a duplicate never subscribed.
            if (_instance != this)
            {
                return;
            }
            EventBus.StopListeningEvent<MonitorOpenStartEvent>(OnMonitorOpenStart);
            EventBus.StopListeningEvent<MonitorCloseStartEvent>(OnMonitorCloseStart);
            EventBus.StopListeningEvent<ForceClosedScreenEvent>(OnForceClosedScreen);
            _instance = null;
        }

        public bool IsMainScreenOn()
        {
            return isMainScreenOn;
        }

        // The object that the room's web view screen is drawn on (null when the room has none).
        public GameObject GetWebViewScreenRoot()
        {
            // Searched in the scene on every call, not cached.
            WebViewMonitorController monitorController = FindObjectOfType<WebViewMonitorController>();
            return monitorController != null ? monitorController.GetWebViewScreenRoot() : null;
        }

        private void OnMonitorOpenStart(MonitorOpenStartEvent theEvent)
        {
            isMainScreenOn = true;
        }

        private void OnMonitorCloseStart(MonitorCloseStartEvent theEvent)
        {
            isMainScreenOn = false;
        }

        private void OnForceClosedScreen(ForceClosedScreenEvent theEvent)
        {
            isMainScreenOn = false;
        }
    }
}
