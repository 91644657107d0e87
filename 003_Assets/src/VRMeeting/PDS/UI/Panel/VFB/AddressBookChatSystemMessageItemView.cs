/*
 * View for a system announcement row. It writes the sentence and the time into TextMeshPro labels,
 * toggles an action button and exposes the rectangle the list uses for layout. Labels are set
 * through TextMeshPro's SetText and skipped when unassigned. The button is toggled only when its
 * active state would change.
 */
using CommonComponent;
using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Model;
using static FriendGraph.Model.Note;
using TMPro;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookChatSystemMessageItemView : MonoBehaviour
    {
        [SerializeField] private RectTransform itemRect;

        [SerializeField] private TextMeshProUGUI messageText;
        [SerializeField] private TextMeshProUGUI messageTimeText;
        [SerializeField] private GameObject actionButtonObject;

        public void ChangeLanguage()
        {
        
        }

        /// <summary>
        /// Returns the Inspector-assigned rectangle, which is null if it was never set.
        /// </summary>
        public RectTransform GetItemRect()
        {
            return itemRect;
        }

        public void SetMessage(string message)
        {
            SetText(messageText, message);
        }

        public void SetMessageTime(string time)
        {
            SetText(messageTimeText, time);
        }

        public void SetActionButtonVisible(bool value)
        {
            if (actionButtonObject != null && actionButtonObject.activeSelf != value)
            {
                actionButtonObject.SetActive(value);
            }
        }

        private void SetText(TextMeshProUGUI theText, string value)
        {
            if (theText != null)
            {
                theText.SetText(value);
            }
        }

    }

}
