using UnityEngine;

namespace VRMeeting.Events.FriendGraph
{
    // The address book panel was opened.
    public class FriendGraphAddressBookOpened
    {
        /// <summary>
        /// The panel object that opened, as passed by the raiser.
        /// </summary>
        public GameObject uiObject;

        public FriendGraphAddressBookOpened(GameObject uiObject)
        {
            this.uiObject = uiObject;
        }
    }
}
