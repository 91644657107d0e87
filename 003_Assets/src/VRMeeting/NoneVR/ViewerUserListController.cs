using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.NoneVR
{
    // Panel listing every user of the room when there are more than the profile bar can show.
    public class ViewerUserListController : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot = null;
        [SerializeField] private Transform itemRoot = null;
        [SerializeField] private ViewerPrivateTalkUserItemController itemPrefab = null;
        [SerializeField] private Button closeButton = null;

        public Action closeCallback = null;
        public Action<string> talkButtonClickCb = null;

        private readonly List<ViewerPrivateTalkUserItemController> items = new List<ViewerPrivateTalkUserItemController>();
        private bool isUiVisible = false;

        public bool IsUiVisible => isUiVisible;

        /// <summary>
        /// Falls back to this component's own GameObject when uiRoot is unset. Hiding then
        /// deactivates this object too.
        /// </summary>
        private GameObject Root => uiRoot != null ? uiRoot : gameObject;

        private void Awake()
        {
            if (closeButton != null)
            {
                // The close listener is added once, in Awake.
                closeButton.onClick.AddListener(OnCloseButtonClick);
            }
        }

        public void SetUiVisible(bool visible)
        {
            // The flag follows the request even when the root was already in that state.
            isUiVisible = visible;
            if (Root.activeSelf != visible)
            {
                Root.SetActive(visible);
            }
            if (!visible)
            {
                // Hiding destroys all items, so SetUserList must run again after showing.
                ClearItems();
            }
        }

        public void SetUserList(List<UserProfile2DController> userProfileList)
        {
            // Old items are always removed, even when the new list is null.
            ClearItems();
            if (userProfileList == null || itemPrefab == null)
            {
                return;
            }

            // Items go under this transform when itemRoot is unset.
            Transform parent = itemRoot != null ? itemRoot : transform;
            foreach (UserProfile2DController profile in userProfileList)
            {
                if (profile == null)
                {
                    continue;
                }

                ViewerPrivateTalkUserItemController item = Instantiate(itemPrefab, parent);
                // The instance is activated before Open, in case the prefab is stored inactive.
                item.gameObject.SetActive(true);
                item.Open();
                item.SetUserInfo(profile.UserId, profile.UserName, profile.BaseUpdateTime, profile.LastPinnedTime,
                    profile.SpawnIndex, profile.IsPresenter, profile.IsModelOwner, profile.GetProfileSnapshotMaterial());
                // Item talk clicks are forwarded through this list's talkButtonClickCb.
                item.talkButtonClickCb = OnItemTalkButtonClick;
                items.Add(item);
            }
        }

        public void UpdatePresenters(string userId, bool isPresenter)
        {
            ViewerPrivateTalkUserItemController item = FindItem(userId);
            if (item != null)
            {
                item.SetPresenter(isPresenter);
            }
        }

        public void UpdateModelOwners(string userId, bool isModelOwner)
        {
            ViewerPrivateTalkUserItemController item = FindItem(userId);
            if (item != null)
            {
                item.SetModelOwner(isModelOwner);
            }
        }

        /// <summary>
        /// Returns the first item with that id, or null, so updates for a user not listed are
        /// ignored.
        /// </summary>
        private ViewerPrivateTalkUserItemController FindItem(string userId)
        {
            foreach (ViewerPrivateTalkUserItemController item in items)
            {
                if (item != null && item.UserId == userId)
                {
                    return item;
                }
            }
            return null;
        }

        private void ClearItems()
        {
            foreach (ViewerPrivateTalkUserItemController item in items)
            {
                if (item != null)
                {
                    // Destroy takes effect at frame end, but the list is emptied right away so no
                    // stale item is found.
                    Destroy(item.gameObject);
                }
            }
            items.Clear();
        }

        private void OnItemTalkButtonClick(string userId)
        {
            talkButtonClickCb?.Invoke(userId);
        }

        private void OnCloseButtonClick()
        {
            // Hides and clears items before notifying the listener.
            SetUiVisible(false);
            closeCallback?.Invoke();
        }
    }
}
