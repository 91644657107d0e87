/*
 * Shows every friend as a toggleable row for choosing users, and reports the toggled users with
 * the current chat through confirmButtonCallback. SpawnFriendUserItems rebuilds the rows from the
 * address-book data manager's friend list, sorts them by name, and wires each toggle to
 * OnUserItemToggleOnOff, which keeps the create button and the selected count in step.
 * SetTargetUsersGrayedOut marks the given users as toggled on, overlaid and not clickable. It only
 * touches rows that already exist, so it has to run after spawning. Rows whose overlay is visible
 * are left out of the count but still sent by the create button.
 */
using Assets.Scripts.VRMeeting.Common;
using Assets.Themes.VRMeeting.Scripts.Menus.AddressBook;
using FriendGraph;
using SmartLocalization;
using VRMeeting.AddressBook;
using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookDetailAreaEditUserListController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;
        [SerializeField]
        private AddressBookDialogManager addressBookDialogManager;
        /// <summary>
        /// Buffer reused by each create press: cleared, then refilled with the toggled-on users.
        /// </summary>
        List<IUserRelationship> createTagUsers = new List<IUserRelationship>();
        List<AddressBookUserTagItemController> userItemList = new List<AddressBookUserTagItemController>();
        IChat currentChat = null;
        public Action<IChat, List<IUserRelationship>> confirmButtonCallback = null;
        public Action cancelButtonCallback = null;

        public void OnEnable()
        {
            ChangeCreateTagViewLanguage();
        }

        /// <summary>
        /// Destroys the rows and empties both lists. The button state and count are reset by
        /// SpawnFriendUserItems, not here.
        /// </summary>
        public void ClearItems()
        {
            foreach (AddressBookUserTagItemController item in userItemList)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
            userItemList.Clear();
            createTagUsers.Clear();
        }

        public void ChangeCreateTagViewLanguage()
        {
            addressBookDetailAreaView.ChangeEditUserListViewLanguage();
        }

        public void ClearCallbacks()
        {
            confirmButtonCallback = null;
            cancelButtonCallback = null;
        }

        public void ResetData()
        {
            currentChat = null;
        }

        public void SetChat(IChat theChat)
        {
            currentChat = theChat;
        }
        /// <summary>
        /// Collects every toggled-on row in sorted order, including grayed-out rows, because they
        /// were switched on by SetTargetUsersGrayedOut.
        /// </summary>
        public void OnCreateButtonPress()
        {
            createTagUsers.Clear();
            foreach (AddressBookUserTagItemController userController in userItemList)
            {
                if (userController.IsToggleOn)
                {
                    createTagUsers.Add(userController.UserRelationship);
                }
            }
            confirmButtonCallback?.Invoke(currentChat, createTagUsers);
        }

        public void OnCancelButtonPress()
        {
            cancelButtonCallback?.Invoke();
        }

        /// <summary>
        /// Starts from scratch, with the create button disabled and the count at 0. The
        /// confirm-button mode depends on whether currentChat is null, so SetChat or ResetData
        /// should run before this.
        /// </summary>
        public void SpawnFriendUserItems()
        {
            ClearItems();
            addressBookDetailAreaView.SetTagCreateButtonInteractable(false);
            addressBookDetailAreaView.UpdateConfirmButtonMode(currentChat == null);
            addressBookDetailAreaView.SetEditUserListSelectCount(0);

            foreach (IUserRelationship userData in VRMeetingAddressBookDataManager.instance.FriendList)
            {
                GameObject newUser = addressBookDetailAreaView.AddUserTagItem(userData);
                if (newUser != null)
                {
                    AddressBookUserTagItemController userController = newUser.GetComponent<AddressBookUserTagItemController>();
                    if (userController != null)
                    {
                        userController.SetUser(userData);
                        userController.selectedCallback = OnUserItemToggleOnOff;
                        userItemList.Add(userController);
                    }
                }
            }

            UpdateItemsOrderByName();
        }

        /// <summary>
        /// Matches rows by Iri, checking every row for each user. Users who are not among the
        /// spawned friends are ignored.
        /// </summary>
        public void SetTargetUsersGrayedOut(List<IUserRelationship> users)
        {
            foreach (IUserRelationship user in users)
            {
                foreach (AddressBookUserTagItemController userController in userItemList)
                {
                    if (userController.UserRelationship.Iri == user.Iri)
                    {
                        userController.SetItemOverlayActive(true);
                        userController.SetToggleOnOff(true);
                        userController.SetButtonColliderActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Called by each row when it is toggled. It recomputes the button state and the count from
        /// all rows rather than adjusting them step by step.
        /// </summary>
        void OnUserItemToggleOnOff(IUserRelationship f, bool isToggleOnOff)
        {
            Debug.Log(string.Format("[AddressBookUserTagItemController][OnTogglePress] User:{0}, value:{1}",
                SyncStringUtils.GetHideString(f.Name, 3), isToggleOnOff));

            addressBookDetailAreaView.SetTagCreateButtonInteractable(IsAnyUserSelected());
            addressBookDetailAreaView.SetEditUserListSelectCount(GetUserSelectedCount());
        }

        private bool IsAnyUserSelected()
        {
            if (GetUserSelectedCount() <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts rows that are toggled on and have no visible overlay. For example, three rows
        /// toggled on with one of them grayed out give 2.
        /// </summary>
        private int GetUserSelectedCount()
        {
            int resultCount = 0;
            foreach (AddressBookUserTagItemController item in userItemList)
            {
                if (item.IsToggleOn && !item.IsItemOverlayVisible())
                {
                    resultCount++;
                }
            }
            return resultCount;
        }

        /// <summary>
        /// Sorts by Name and then moves each row's transform to the end in order, so the on-screen
        /// order matches the list. Lists of zero or one row are skipped.
        /// </summary>
        private void UpdateItemsOrderByName()
        {
            if (userItemList == null || userItemList.Count <= 1)
            {
                return;
            }

            userItemList.Sort((x, y) => string.Compare(x.UserRelationship.Name, y.UserRelationship.Name));

            foreach (AddressBookUserTagItemController item in userItemList)
            {
                if (item != null)
                {
                    item.transform.SetAsLastSibling();
                }
            }
        }
    }
}
