/*
 * Writes one chat message's parts into its UI: the text, an already formatted time string, the
 * sender's avatar through a contact item, and the display name. Each setter skips a serialized
 * reference that is not assigned, so a layout without one of these parts still works.
 */
using UnityEngine;
using TMPro;
using FriendGraph;
using FriendGraph.Model;
using ReadyPlayerMe.Core;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookChatMessageItemView : MonoBehaviour
    {
        [SerializeField] private AddressBookContactItemController contactItem;
        [SerializeField] private TextMeshProUGUI messageText;
        [SerializeField] private TextMeshProUGUI messageTimeText;
        [SerializeField] private TextMeshProUGUI userDisplayNameText;

        public void ChangeLanguage()
        {
        }

        public void SetMessage(string message)
        {
            if (messageText != null)
            {
                messageText.text = message;
            }
        }

        /// <summary>
        /// The time arrives as a ready string, so any formatting is done by the caller.
        /// </summary>
        public void SetMessageTime(string time)
        {
            if (messageTimeText != null)
            {
                messageTimeText.text = time;
            }
        }

        public void SetUser(IUserRelationship user)
        {
            if (contactItem != null)
            {
                // The avatar rendering is delegated to the contact item, with the flags and null
                // arguments passed exactly as shown.
                contactItem.SetUser(user, false, true, null, null);
            }

            if (userDisplayNameText != null)
            {
                // Reads user.Name without a null check, so callers must pass a non-null user
                // whenever this label is assigned.
                userDisplayNameText.text = user.Name;
            }
        }

        public void EnableUserHeadIcon(bool enable)
        {
            if (contactItem != null)
            {
                // Toggles the whole contact item GameObject, which hides the avatar together with
                // everything under that object.
                contactItem.gameObject.SetActive(enable);
            }
        }

        public void EnableUserDisplayName(bool enable)
        {
            if (userDisplayNameText != null && userDisplayNameText.gameObject != null)
            {
                userDisplayNameText.gameObject.SetActive(enable);
            }
        }
    }
}
