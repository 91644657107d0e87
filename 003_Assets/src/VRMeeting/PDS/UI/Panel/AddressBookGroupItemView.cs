/*
 * Renders one group row: name, member line and one head icon per slot in use. It exposes the row's
 * RectTransform and Collider for the list's scrolling logic. AddressBookGroupItemController
 * decides what text goes in; this class writes it, skipping any label that is not assigned.
 */
using VRMeeting.PDS.UI.Panel.VFB;
namespace VRMeeting.PDS.UI.Panel
{
    using FriendGraph;
    using SmartLocalization;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// Group item list Refers to groups, View
    /// </summary>
    public class AddressBookGroupItemView : MonoBehaviour
    {
        // new message number
        [SerializeField]
        private TextMeshProUGUI newMessageNumberText;

        // Group Name
        [SerializeField]
        private TextMeshProUGUI groupNameText;

        // Group Members
        [SerializeField]
        private TextMeshProUGUI groupMembersText;
        
        // message in last
        [SerializeField]
        private TextMeshProUGUI messageText;

        // message in last
        [SerializeField]
        private TextMeshProUGUI messageTimeText;
        // to store group member
        [SerializeField]
        private AddressBookUserItemController[] groupContactItemSlots;
        // Unread messages are displayed here (red dot)
        [SerializeField]
        private GameObject newMessageNotificationUIRoot;

        // item rect component in unity's editor
        [SerializeField]
        private RectTransform itemRect;

        // item collider component in unity's editor
        [SerializeField]
        private Collider itemCollider;

        public void ChangeLanguage()
        {
        }

        public void SetGroupName(string name)
        {
            if (groupNameText != null)
            {
                groupNameText.text = name;
            }
        }

        public void SetGroupMembersText(int number)
        {
            if(groupMembersText != null)
            {
                // Fills the localized members template with the count through string.Format, so
                // the template's placeholder decides where the number appears.
                groupMembersText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Groups_Members"), number);
            }
        }

        /// <summary>
        /// Used instead of SetGroupMembersText when a search matched a member; the text may carry
        /// highlight markup from GenerateHighlightText.
        /// </summary>
        public void SetGroupMembersTextToMatchSearchKeywordFriendName( string friendName)
        {
            if (groupMembersText != null)
            {
                groupMembersText.text = friendName;
            }
        }

        /// <summary>
        /// Shows one slot per user up to the number of slots and hides the remaining slots. Null or
        /// empty users, or an empty slot array, log an error and return, leaving the slots as they
        /// were.
        /// </summary>
        public void SetHeadIcons(List<IUserRelationship> users)
        {
            if (users == null)
            {
                Debug.LogError("[AddressBookGroupItemView][SetHeadIcons] Null users.");
                return;
            }

            if (users.Count <= 0)
            {
                Debug.LogError("[AddressBookGroupItemView][SetHeadIcons] Empty users.");
                return;
            }

            if (groupContactItemSlots.Length == 0)
            {
                Debug.LogError("[AddressBookGroupItemView][SetHeadIcons] UI not ready.");
                return;
            }
            // go through head icon slots
            // max is groupContactItemSlots.Length
            int length = System.Math.Min(groupContactItemSlots.Length, users.Count);

            // Example: 5 slots and 3 users give a length of 3, so slots 0 to 2 are shown and slots
            // 3 and 4 are hidden. A null slot is skipped but still uses up its index, so that user
            // is not shown in another slot.
            for (int i = 0; i < groupContactItemSlots.Length; i++)
            {
                if(groupContactItemSlots[i]== null)
                {
                    continue;
                }
                if (i < length)
                {
                    groupContactItemSlots[i].gameObject.SetActive(true);
                    // Each shown slot receives the count of shown slots, not its own index.
                    groupContactItemSlots[i].SetPreferredWidth(length);
                    groupContactItemSlots[i].SetUser(users[i]);
                }
                else
                {
                    groupContactItemSlots[i].gameObject.SetActive(false);
                }
               
            }
        }

        //　当列表要Slider的时候，设置Collider enbale,来点击碰到不到碰撞器
        public void SetColliderEnable(bool value)
        {
            if (itemCollider != null)
            {
                itemCollider.enabled = value;
            }
        }

        /// <summary>
        /// Can return null when not assigned in the editor; IsItemInsideViewport checks for that.
        /// </summary>
        public RectTransform GetItemRect()
        {
            return itemRect;
        }
    }
}
