using UnityEngine;

namespace VRMeeting.Events.FriendGraph
{
    // The address book panel was closed.
    public class FriendGraphAddressBookClosed
    {
        /// <summary>
        /// The panel object that closed, as passed by the raiser.
        /// </summary>
        public GameObject uiObject;

        public FriendGraphAddressBookClosed(GameObject uiObject)
        {
            this.uiObject = uiObject;
        }
    }
}
