using UnityEngine;

namespace VRMeeting
{
    // Tells the world scripts of the demo whether the local user hosts the demo room; only the host drives the shared world state.
    public class DORVIMEXDemoHostHelper : MonoBehaviour
    {
        public static DORVIMEXDemoHostHelper Instance { get; private set; }

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Debug.LogWarning("[DORVIMEXDemoHostHelper][Awake] another instance exists, destroy this one");
                // Destroy(this) removes only this component, not its GameObject.
                Destroy(this);
                return;
            }
            Instance = this;
        }

        private void OnDestroy()
        {
            // A duplicate destroyed in Awake must not clear the live instance.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// False until the data manager, its user data and the local user all exist.
        /// </summary>
        public bool IsHost()
        {
            if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.UsersData == null || VRMeetingDataManager.instance.UsersData.Me == null)
            {
                return false;
            }
            return VRMeetingDataManager.instance.UsersData.Me.IsHost;
        }
    }
}
