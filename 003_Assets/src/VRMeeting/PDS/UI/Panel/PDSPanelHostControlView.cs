using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRMeeting.HostControl;
using VRMeeting.Users;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// View of the host control panel: the room lock buttons, the lock buttons for all users,
    /// and one row per online user with that user's own locks.
    /// </summary>
    public class PDSPanelHostControlView : PDSUiStackObjView
    {
        /// <summary>
        /// User id that ForceUpdateAllIndividualLockStatus treats as every row rather than one
        /// user.
        /// </summary>
        private const string LockAll = "all";

        [Serializable]
        public class LockBtnItem
        {
            public HostControlCommand command;
            public GameObject lockedGo;
            public GameObject unlockedGo;
            public Collider btnCollider;
        }

        [Serializable]
        public class UserLockBtnItem
        {
            public HostControlCommand command;
            public string lockedGoName;
            public string unlockedGoName;
        }

        /// <summary>
        /// Row of one user. Locks missing from the dictionary count as unlocked.
        /// </summary>
        private class UserItem
        {
            public User user;
            public GameObject go;
            public TextMeshProUGUI nameText;
            public Dictionary<HostControlCommand, bool> locks = new Dictionary<HostControlCommand, bool>();
        }

        [SerializeField]
        private TextMeshProUGUI selfNameText;
        [SerializeField]
        private TextMeshProUGUI roomCapacityText;
        [SerializeField]
        private GameObject hostCodeBtn;
        [SerializeField]
        private Collider hostCodeBtnCollider;
        [SerializeField]
        private GameObject kickAllBtn;
        [SerializeField]
        private Collider scrollCollider;
        [SerializeField]
        private LockBtnItem[] roomLockBtns = new LockBtnItem[0];
        [SerializeField]
        private LockBtnItem[] allUsersLockBtns = new LockBtnItem[0];
        [SerializeField]
        private GameObject userItemPrefab;
        [SerializeField]
        private Transform userItemRoot;
        [SerializeField]
        private UserLockBtnItem[] userLockBtns = new UserLockBtnItem[0];

        private User me;
        private bool canControl;
        private bool isInMyHome;
        private Action<HostControlCommand> onLockBtnClick;
        private Action<string, HostControlCommand, bool> onUserLockBtnClick;
        /// <summary>
        /// Keyed by user id. Rows without a prefab instance still count here, for capacity and
        /// locks.
        /// </summary>
        private readonly Dictionary<string, UserItem> userItems = new Dictionary<string, UserItem>();

        public void Initialize(User inMe, bool inCanControl, bool inIsPersonalOffice, Action<HostControlCommand> inOnLockBtnClick)
        {
            me = inMe;
            canControl = inCanControl;
            onLockBtnClick = inOnLockBtnClick;
            SetLockButtonEnable(canControl);
        }

        public void SetHostCodeBtnActive(bool inActive)
        {
            if (null != hostCodeBtn)
            {
                hostCodeBtn.SetActive(inActive);
            }
        }

        public void SetHostCodeBtnEnable(bool inEnable)
        {
            if (null != hostCodeBtnCollider)
            {
                hostCodeBtnCollider.enabled = inEnable;
            }
        }

        public void SetKickAllBtnActive(bool inActive)
        {
            if (null != kickAllBtn)
            {
                kickAllBtn.SetActive(inActive);
            }
        }

        public void SetScrollEnable(bool inEnable)
        {
            if (null != scrollCollider)
            {
                scrollCollider.enabled = inEnable;
            }
        }

        public void SetLockButtonEnable(bool inEnable)
        {
            SetBtnCollidersEnable(roomLockBtns, inEnable);
            SetBtnCollidersEnable(allUsersLockBtns, inEnable);
        }

        public void UpdateSelfNameText()
        {
            if (null != selfNameText && null != me)
            {
                selfNameText.text = me.Profile.Name;
            }
        }

        public void UpdateOthersNameText(string inUserId)
        {
            UserItem item;
            if (!string.IsNullOrEmpty(inUserId) && userItems.TryGetValue(inUserId, out item) && null != item.nameText)
            {
                item.nameText.text = item.user.Profile.Name;
            }
        }

        public void UpdateRoomCapacityInfo(int inCapacity)
        {
            if (null != roomCapacityText)
            {
                // Rows plus one. With 3 rows and capacity 10 the text reads 4/10.
                roomCapacityText.text = (userItems.Count + 1).ToString() + "/" + inCapacity.ToString();
            }
        }

        public bool HasUser(string inUserId)
        {
            return !string.IsNullOrEmpty(inUserId) && userItems.ContainsKey(inUserId);
        }

        public void CreateUserItem(User inUser, Action<string, HostControlCommand, bool> inOnUserLockBtnClick, bool inIsInMyHome)
        {
            // A null user or an id that already has a row is ignored, so calling again with the
            // same user does nothing.
            if (null == inUser || HasUser(inUser.Profile.Id))
            {
                return;
            }

            // These are shared by every row, so the latest call decides them for all rows.
            onUserLockBtnClick = inOnUserLockBtnClick;
            isInMyHome = inIsInMyHome;

            UserItem item = new UserItem();
            item.user = inUser;
            if (null != userItemPrefab)
            {
                item.go = Instantiate(userItemPrefab, userItemRoot);
                item.go.name = inUser.Profile.Id;
                // The true argument includes inactive children. The first text found becomes the
                // name text.
                item.nameText = item.go.GetComponentInChildren<TextMeshProUGUI>(true);
                item.go.SetActive(true);
            }
            userItems.Add(inUser.Profile.Id, item);
            UpdateOthersNameText(inUser.Profile.Id);
            RefreshUserItem(item);
        }

        public void RemoveUserItem(string inUserId)
        {
            UserItem item;
            if (string.IsNullOrEmpty(inUserId) || !userItems.TryGetValue(inUserId, out item))
            {
                return;
            }

            userItems.Remove(inUserId);
            if (null != item.go)
            {
                Destroy(item.go);
            }
        }

        /// <summary>
        /// Sibling order follows the enumeration order of userItems. Rows without an instance take
        /// no index.
        /// </summary>
        public void UpdateAllUserItem()
        {
            int index = 0;
            foreach (var pair in userItems)
            {
                if (null != pair.Value.go)
                {
                    pair.Value.go.transform.SetSiblingIndex(index++);
                }
                UpdateOthersNameText(pair.Key);
                RefreshUserItem(pair.Value);
            }
        }

        // State of the lock button that sets one lock for every user.
        public void UpdateLockBtnStatus(HostControlCommand inCommand, bool inIsLocked)
        {
            ShowLockBtnStatus(allUsersLockBtns, inCommand, inIsLocked);
        }

        // State of a room lock button.
        public void UpdateRoomLockBtnStatus(HostControlCommand inCommand, bool inIsLocked)
        {
            ShowLockBtnStatus(roomLockBtns, inCommand, inIsLocked);
        }

        // Sets one lock of one user (or of every user for the id "all") without asking the server.
        public void ForceUpdateAllIndividualLockStatus(string inUserId, HostControlCommand inCommand, bool inIsLocked)
        {
            // An id with no row, other than "all", changes nothing.
            foreach (var pair in userItems)
            {
                if (inUserId == LockAll || pair.Key == inUserId)
                {
                    pair.Value.locks[inCommand] = inIsLocked;
                    RefreshUserItem(pair.Value);
                }
            }
        }

        public bool CheckUserLockStatus(string inUserId, HostControlCommand inCommand)
        {
            UserItem item;
            bool isLocked;
            // A lock never set for this user reads as unlocked.
            return !string.IsNullOrEmpty(inUserId) && userItems.TryGetValue(inUserId, out item)
                && item.locks.TryGetValue(inCommand, out isLocked) && isLocked;
        }

        public void UpdateIndividualUsersView(Dictionary<string, HostControlIndividualUserData> inUsersData)
        {
            if (null == inUsersData)
            {
                return;
            }

            foreach (var pair in inUsersData)
            {
                UserItem item;
                // Entries without a row or with null data are skipped. For the others all eight
                // locks are overwritten.
                if (null == pair.Value || !userItems.TryGetValue(pair.Key, out item))
                {
                    continue;
                }
                // Mute maps to LockUseMic and snapshot to LockCamera, so the field names differ
                // from the command names.
                item.locks[HostControlCommand.LockUseMic] = pair.Value.IsMute;
                item.locks[HostControlCommand.LockTeleport] = pair.Value.IsLockTeleport;
                item.locks[HostControlCommand.LockShare] = pair.Value.IsLockShare;
                item.locks[HostControlCommand.LockToSeat] = pair.Value.IsLockToSeat;
                item.locks[HostControlCommand.LockCamera] = pair.Value.IsLockSnapshot;
                item.locks[HostControlCommand.LockDrawing] = pair.Value.IsLockDrawingPen;
                item.locks[HostControlCommand.LockEmoji] = pair.Value.IsLockEmoji;
                item.locks[HostControlCommand.LockLaser] = pair.Value.IsLockLaserPen;
                RefreshUserItem(item);
            }
        }

        // Called by a room lock button (the command's number).
        public void OnLockBtnClick(int inCommand)
        {
            if (!canControl)
            {
                return;
            }
            // The number comes from the button as is and is cast straight to HostControlCommand.
            onLockBtnClick?.Invoke((HostControlCommand)inCommand);
        }

        // Called by a lock button of a user row: toggles that user's lock.
        public void OnUserLockBtnClick(string inUserId, HostControlCommand inCommand)
        {
            // Users without host control can still toggle rows while in their own home.
            if (!canControl && !isInMyHome)
            {
                return;
            }
            // This flips the current state. An unknown lock counts as unlocked, so the first click
            // locks.
            bool setLock = !CheckUserLockStatus(inUserId, inCommand);
            // The row shows the new state before the callback runs, without waiting for a server
            // reply.
            ForceUpdateAllIndividualLockStatus(inUserId, inCommand, setLock);
            onUserLockBtnClick?.Invoke(inUserId, inCommand, setLock);
        }

        private void RefreshUserItem(UserItem inItem)
        {
            if (null == inItem.go)
            {
                return;
            }
            for (int i = 0; i < userLockBtns.Length; ++i)
            {
                bool isLocked;
                // When the command is not in locks, isLocked stays false and the unlocked object
                // is shown.
                inItem.locks.TryGetValue(userLockBtns[i].command, out isLocked);
                SetChildActive(inItem.go.transform, userLockBtns[i].lockedGoName, isLocked);
                SetChildActive(inItem.go.transform, userLockBtns[i].unlockedGoName, !isLocked);
            }
        }

        private static void SetChildActive(Transform inRoot, string inName, bool inActive)
        {
            if (string.IsNullOrEmpty(inName))
            {
                return;
            }
            // Find looks up the name as a path below the row, not through the whole hierarchy.
            Transform child = inRoot.Find(inName);
            if (null != child)
            {
                child.gameObject.SetActive(inActive);
            }
        }

        private static void ShowLockBtnStatus(LockBtnItem[] inBtns, HostControlCommand inCommand, bool inIsLocked)
        {
            if (null == inBtns)
            {
                return;
            }
            // Every button with this command is updated, not only the first one.
            for (int i = 0; i < inBtns.Length; ++i)
            {
                if (null == inBtns[i] || inBtns[i].command != inCommand)
                {
                    continue;
                }
                if (null != inBtns[i].lockedGo)
                {
                    inBtns[i].lockedGo.SetActive(inIsLocked);
                }
                if (null != inBtns[i].unlockedGo)
                {
                    inBtns[i].unlockedGo.SetActive(!inIsLocked);
                }
            }
        }

        private static void SetBtnCollidersEnable(LockBtnItem[] inBtns, bool inEnable)
        {
            for (int i = 0; i < inBtns.Length; ++i)
            {
                if (null != inBtns[i] && null != inBtns[i].btnCollider)
                {
                    inBtns[i].btnCollider.enabled = inEnable;
                }
            }
        }
    }
}
