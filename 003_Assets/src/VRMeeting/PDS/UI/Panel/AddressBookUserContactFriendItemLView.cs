/*
 * The view for [AddressBookUserContactFriendItemL.prefab]
 */

using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.AddressBook;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// View of a contact friend item: name, preferred name, mutual friend count and an add button.
    /// Every setter skips a field left unassigned in the prefab.
    /// </summary>
    public class AddressBookUserContactFriendItemLView : AddressBookUserItemView
    {
        [SerializeField] private TextMeshProUGUI nameTextMeshPro;
        [SerializeField] private TextMeshProUGUI preferredNameTextMeshPro;
        [SerializeField] private GameObject mutualCountRoot;
        [SerializeField] private TextMeshProUGUI mutualCountTextMeshPro;
        [SerializeField] private GameObject addButtonRoot;
        [SerializeField] private Button addButton;

        public void SetName(string name)
        {
            if (nameTextMeshPro != null)
            {
                nameTextMeshPro.text = name;
            }
        }

        public void SetPreferredName(string preferredName)
        {
            if (preferredNameTextMeshPro != null)
            {
                preferredNameTextMeshPro.text = preferredName;
            }
        }

        public void ShowMutualCount(bool show)
        {
            SetGameObjectActive(mutualCountRoot, show);
        }

        public void SetMutualCount(int mutualCount)
        {
            if (mutualCountTextMeshPro != null)
            {
                // The localized text is a format string, and the count fills its first
                // placeholder.
                mutualCountTextMeshPro.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_N_Mutual_Friends"), mutualCount);
            }
            // The count line shows only for one or more mutual friends. Zero or a negative count
            // hides it, but its text is still set.
            ShowMutualCount(mutualCount > 0);
        }

        public void ShowAddButton(bool show)
        {
            SetGameObjectActive(addButtonRoot, show);
        }

        // The add button is never shown on my own item.
        public void ShowAddFriendButton(bool show, string iri)
        {
            // Without the data manager or my own user, nobody counts as me, so the button follows
            // show alone.
            bool isMe = VRMeetingAddressBookDataManager.instance != null && VRMeetingAddressBookDataManager.instance.Me != null
                && VRMeetingAddressBookDataManager.instance.Me.Iri == iri;
            ShowAddButton(show && !isMe);
        }

        public void SetAddButtonInteractable(bool interactable)
        {
            if (addButton != null)
            {
                addButton.interactable = interactable;
            }
        }
    }
}
