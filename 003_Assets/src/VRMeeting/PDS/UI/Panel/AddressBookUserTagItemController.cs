using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FriendGraph;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// One friend of the "add users" list: a toggle to pick the friend, and an overlay for friends that are already members.
    /// </summary>
    public class AddressBookUserTagItemController : MonoBehaviour
    {
        [SerializeField] private AddressBookUserItemView addressBookUserItemView = null;
        [SerializeField] private TextMeshProUGUI displayNameText = null;
        [SerializeField] private TextMeshProUGUI preferredNameText = null;
        [SerializeField] private Toggle itemToggle = null;
        [SerializeField] private GameObject toggleOnIcon = null;
        [SerializeField] private GameObject itemOverlay = null;
        [SerializeField] private Collider buttonCollider = null;

        /// <summary>
        /// Called on every selection change made by the user, with the user and the new toggle
        /// state. SetToggleOnOff alone never calls it.
        /// </summary>
        public Action<IUserRelationship, bool> selectedCallback;

        private IUserRelationship userRelationship;
        /// <summary>
        /// Mirrors the toggle and is kept even when no Toggle is assigned.
        /// </summary>
        private bool isToggleOn = false;

        public IUserRelationship UserRelationship { get { return userRelationship; } }
        public bool IsToggleOn { get { return isToggleOn; } }

        private void Awake()
        {
            if (itemToggle != null)
            {
                // Registered once in Awake. Pressing the item and clicking the toggle both end in
                // SetToggleOnOff.
                itemToggle.onValueChanged.AddListener(OnToggleValueChanged);
            }
        }

        public void SetUser(IUserRelationship user)
        {
            userRelationship = user;
            // A null user only clears the relationship. The texts, the icon and the selection keep
            // what was shown before.
            if (user == null)
            {
                return;
            }
            // The nickname comes first; the name is used when the nickname is empty.
            string displayName = string.IsNullOrEmpty(user.NickName) ? user.Name : user.NickName;
            AddressBookCommonUtils.SetText(displayNameText, displayName);
            AddressBookCommonUtils.SetText(preferredNameText, user.PreferredUsername);
            if (addressBookUserItemView != null)
            {
                if (string.IsNullOrEmpty(user.HeadIconDataUrl))
                {
                    addressBookUserItemView.SetHeadIconToDefault();
                }
                else
                {
                    addressBookUserItemView.SetHeadIcon(user.HeadIconDataUrl);
                }
            }
            // Resets the item for reuse: no overlay, not selected, pressable. The caller turns the
            // overlay on afterwards for friends that are already members.
            SetItemOverlayActive(false);
            SetToggleOnOff(false);
            SetButtonColliderActive(true);
        }

        public void SetToggleOnOff(bool isOn)
        {
            isToggleOn = isOn;
            if (itemToggle != null && itemToggle.isOn != isOn)
            {
                // Set without notify, so that setting the state from code never reaches
                // OnToggleValueChanged and the callback.
                itemToggle.SetIsOnWithoutNotify(isOn);
            }
            if (toggleOnIcon != null)
            {
                toggleOnIcon.SetActive(isOn);
            }
        }

        public void SetItemOverlayActive(bool active)
        {
            AddressBookCommonUtils.SetGameObjectActive(itemOverlay, active);
        }

        public bool IsItemOverlayVisible()
        {
            return itemOverlay != null && itemOverlay.activeSelf;
        }

        /// <summary>
        /// Both the collider and the toggle are switched, so neither input path reaches the item
        /// while it is off.
        /// </summary>
        public void SetButtonColliderActive(bool active)
        {
            if (buttonCollider != null)
            {
                buttonCollider.enabled = active;
            }
            if (itemToggle != null)
            {
                itemToggle.interactable = active;
            }
        }

        // Called by the item button: flips the selection.
        public void OnItemPress()
        {
            // Friends behind the overlay can't be picked.
            if (IsItemOverlayVisible())
            {
                return;
            }
            SetToggleOnOff(!isToggleOn);
            selectedCallback?.Invoke(userRelationship, isToggleOn);
        }

        private void OnToggleValueChanged(bool isOn)
        {
            if (IsItemOverlayVisible())
            {
                return;
            }
            // Keeps isToggleOn and the icon in step with the toggle before telling the listener.
            SetToggleOnOff(isOn);
            selectedCallback?.Invoke(userRelationship, isToggleOn);
        }
    }
}
