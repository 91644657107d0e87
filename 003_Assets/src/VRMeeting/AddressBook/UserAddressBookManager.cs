using UnityEngine;

namespace VRMeeting.AddressBook
{
    /// <summary>
    /// Settings of the address book of the signed-in user: how many entries each community request asks for.
    /// </summary>
    public class UserAddressBookManager : MonoBehaviour
    {
        private static UserAddressBookManager userAddressBookManager;

        [SerializeField]
        public int friendListCacheSize = 50;
        [SerializeField]
        public int friendListSearchPageSize = 20;
        [SerializeField]
        public int friendReceiveNotificationPageSize = 20;
        [SerializeField]
        public int friendSendNotificationPageSize = 20;
        [SerializeField]
        public int groupChatMemberPageSize = 50;

        /// <summary>
        /// Finds the scene instance on first use and creates a new GameObject with this component
        /// if there is none, so callers always get an instance. Unity's bool check also treats a
        /// destroyed instance as missing and searches again.
        /// </summary>
        public static UserAddressBookManager instance
        {
            get
            {
                if (!userAddressBookManager)
                {
                    userAddressBookManager = FindObjectOfType(typeof(UserAddressBookManager)) as UserAddressBookManager;
                    if (!userAddressBookManager)
                    {
                        Debug.LogWarning("[UserAddressBookManager] No UserAddressBookManager in the scene, create one.");
                        GameObject go = new GameObject(typeof(UserAddressBookManager).Name);
                        userAddressBookManager = go.AddComponent<UserAddressBookManager>();
                    }
                }
                return userAddressBookManager;
            }
        }

        private void Awake()
        {
            // Only the first instance registers. A later one is not destroyed, but instance does
            // not return it.
            if (userAddressBookManager == null)
            {
                userAddressBookManager = this;
            }
        }
    }
}
