/*
 * Manages the members chosen for a chat or a group in the address-book detail area, keeping row
 * controllers in userItemList in step with the rows the view creates. addChatMember and
 * addGroupMember add members one at a time, cap the list at CHAT_MEMBERS_LIMITATION, and wire each
 * row's remove icon back to the chat or group list controller. SpawnFriendUserItems instead fills
 * the list with every friend from the address-book data manager, sorted by name. The Next button
 * copies the members into createChatMembersList and passes them, with the current chat, to
 * NextButtonCallback. That list is a reused buffer, so every receiver gets the same instance,
 * which later calls clear and refill.
 */
using Assets.Scripts.VRMeeting.Common;
using Assets.Themes.VRMeeting.Scripts.Menus.AddressBook;
using FriendGraph;
using SmartLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.AddressBook;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.UI;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookDetailAreaEditChatMemberListController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;
        [SerializeField]
        private AddressBookDialogManager addressBookDialogManager;
        [SerializeField]
        private AddressBookChatListController addressBookChatListController;
        [SerializeField]
        private AddressBookGroupListController addressBookGroupListController;
        /// <summary>
        /// Row controllers in display order. Its Count serves as the member count for the limit
        /// check, the on-screen counter and getTheOnlyUser.
        /// </summary>
        private List<AddressBookUserChatItemMemberLController> userItemList = new List<AddressBookUserChatItemMemberLController>();
        /// <summary>
        /// Chat being edited. Null is passed to UpdateNextButtonMode as true when rows are spawned.
        /// </summary>
        private IChat currentChat = null;
        /// <summary>
        /// The add methods refuse a new member once Count reaches this value, so at most 50 rows
        /// come from them.
        /// </summary>
        private const int CHAT_MEMBERS_LIMITATION = 50;
        public Action<IChat, List<IUserRelationship>> NextButtonCallback = null;
        public Action cancelButtonCallback = null;
        /// <summary>
        /// Buffer reused by OnNextButtonPress and getSelectdChatMembers; each call clears it and
        /// refills it from userItemList.
        /// </summary>
        List<IUserRelationship> createChatMembersList = new List<IUserRelationship>();

        public void OnEnable()
        {
            ChangeCreateTagViewLanguage();
        }

        /// <summary>
        /// Destroys every row object, empties both lists and resets the displayed count to 0.
        /// </summary>
        public void ClearItems()
        {
            Debug.Log("[AddressBookDetailAreaEditChatMemberListController][ClearItems]");
            foreach (AddressBookUserChatItemMemberLController item in userItemList)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
            userItemList.Clear();
            createChatMembersList.Clear();
            addressBookDetailAreaView.SetEditChatMemberListSelectCount(0);
        }

        public void ChangeCreateTagViewLanguage()
        {
            addressBookDetailAreaView.ChangeEditChatMemberListViewLanguage();
        }

        public void ClearCallbacks()
        {
            NextButtonCallback = null;
            cancelButtonCallback = null;
        }

        /// <summary>
        /// Only forgets the chat; rows and callbacks stay as they are.
        /// </summary>
        public void ResetData()
        {
            currentChat = null;
        }

        public void SetChat(IChat theChat)
        {
            currentChat = theChat;
        }
        /// <summary>
        /// Rebuilds the buffer from every row in list order and passes it on. currentChat may be
        /// null here.
        /// </summary>
        public void OnNextButtonPress()
        {
            createChatMembersList.Clear();
            foreach (AddressBookUserChatItemMemberLController item in userItemList)
            {
                createChatMembersList.Add(item.UserRelationship);
            }
            NextButtonCallback?.Invoke(currentChat, createChatMembersList);
        }

        public void OnCancelButtonPress()
        {
            cancelButtonCallback?.Invoke();
        }

        /// <summary>
        /// Starts from scratch so friends are not listed twice, and leaves the Next button
        /// disabled. Rows created here get no remove-icon callback, unlike rows from addChatMember
        /// or addGroupMember.
        /// </summary>
        public void SpawnFriendUserItems()
        {
            ClearItems();
            addressBookDetailAreaView.SetGroupNextButtonInteractable(false);
            addressBookDetailAreaView.UpdateNextButtonMode(currentChat == null);
            addressBookDetailAreaView.SetEditChatMemberListSelectCount(0);

            foreach (IUserRelationship userData in VRMeetingAddressBookDataManager.instance.FriendList)
            {
                GameObject newUser = addressBookDetailAreaView.AddUserChatItemMemberL(userData);
                if (newUser != null)
                {
                    AddressBookUserChatItemMemberLController userController = newUser.GetComponent<AddressBookUserChatItemMemberLController>();
                    if (userController != null)
                    {
                        userController.SetUser(userData);
                        userItemList.Add(userController);
                    }
                }
            }
            UpdateItemsOrderByName();
        }

        void OnUserItemToggleOnOff(IUserRelationship f, bool isToggleOnOff)
        {
            Debug.Log(string.Format("[AddressBookDetailAreaEditChatMemberListController][OnTogglePress]  User:{0}, value:{1}", SyncStringUtils.GetHideString(f.Name, 3), isToggleOnOff));

            addressBookDetailAreaView.SetGroupNextButtonInteractable(IsAnyUserSelected());
            addressBookDetailAreaView.SetEditChatMemberListSelectCount(GetUserSelectedCount());
        }

        private bool IsAnyUserSelected()
        {
            if (GetUserSelectedCount() <= 0)
            {
                return false;
            }
            return true;
        }

        private int GetUserSelectedCount()
        {
            int resultCount = 0;
            foreach (AddressBookUserChatItemMemberLController item in userItemList)
            {
            }
            return resultCount;
        }

        /// <summary>
        /// Sorts by Name using string.Compare. It then moves each row's transform to the end in
        /// sorted order, so the hierarchy order ends up matching the list. A list of zero or one
        /// row is left as it is.
        /// </summary>
        private void UpdateItemsOrderByName()
        {
            Debug.Log("[AddressBookDetailAreaEditChatMemberListController][UpdateItemsOrderByName]");
            if (userItemList == null || userItemList.Count <= 1)
            {
                return;
            }

            // Example: names Cara, Ben, Ann become Ann, Ben, Cara. string.Compare places a null
            // name before any other name.
            userItemList.Sort((x, y) => string.Compare(x.UserRelationship.Name, y.UserRelationship.Name));

            foreach (AddressBookUserChatItemMemberLController item in userItemList)
            {
                if (item != null)
                {
                    item.transform.SetAsLastSibling();
                }
            }
        }

        /// <summary>
        /// Limit check. With 50 rows, the next add is refused, a full-members event carrying the
        /// localized chat notice is raised, and false is returned. The method returns true only
        /// when the view gives back a row with the controller; otherwise nothing is added.
        /// </summary>
        public bool addChatMember(IUserRelationship user)
        {
            if (getChatMemberCount() >= CHAT_MEMBERS_LIMITATION)
            {
                Debug.Log(string.Format("[AddressBookDetailAreaEditChatMemberListController][addChatMember] select chat members reach limitation {0}.", CHAT_MEMBERS_LIMITATION));
                CommonComponent.EventBus.TriggerEvent<SelectChatRoomMemberFullEvent>(new SelectChatRoomMemberFullEvent(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Notification_Group_Members_Limitation")));
                return false;
            }

            GameObject newUser = addressBookDetailAreaView.AddUserChatItemMemberL(user);
            if (newUser != null)
            {
                AddressBookUserChatItemMemberLController userController = newUser.GetComponent<AddressBookUserChatItemMemberLController>();
                if (userController != null)
                {
                    userController.SetUser(user);
                    // The remove icon routes to OnRemoveMemberIconCallback, so the chat list
                    // controller learns of the deselection.
                    userController.removeMemberIconCallback = OnRemoveMemberIconCallback;
                    userItemList.Add(userController);
                    addressBookDetailAreaView.SetEditChatMemberListSelectCount(userItemList.Count);
                    return true;
                }
            }
            return false;
        } 

        /// <summary>
        /// Finds the first row whose PreferredUsername equals the user's, hides it, takes it out of
        /// the list, tells the chat list controller and updates the count. The break stops after
        /// one match, and no match leaves everything unchanged.
        /// </summary>
        private void OnRemoveMemberIconCallback(IUserRelationship f)
        {
            for (int i = 0; i < userItemList.Count; ++i)
            {
                if (userItemList[i].UserRelationship.PreferredUsername.Equals(f.PreferredUsername))
                {
                    userItemList[i].gameObject.SetActive(false);
                    UnityEngine.Object.Destroy(userItemList[i], 1.0f);
                    userItemList.RemoveAt(i);
                    addressBookChatListController.OnUserUnSelected(f);
                    addressBookDetailAreaView.SetEditChatMemberListSelectCount(userItemList.Count);
                    break;
                }
            }
        }

        /// <summary>
        /// Same flow as addChatMember, but it uses the group notice text and wires the remove icon
        /// to OnRemoveGroupMemberIconCallback.
        /// </summary>
        public bool addGroupMember(IUserRelationship user)
        {
            if (getChatMemberCount() >= CHAT_MEMBERS_LIMITATION)
            {
                Debug.Log(string.Format("[AddressBookDetailAreaEditChatMemberListController][addGroupMember] select chat members reach limitation {0}.", CHAT_MEMBERS_LIMITATION));
                CommonComponent.EventBus.TriggerEvent<SelectChatRoomMemberFullEvent>(new SelectChatRoomMemberFullEvent(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_Notification_Group_Members_Limitation")));
                return false;
            }

            GameObject newUser = addressBookDetailAreaView.AddUserChatItemMemberL(user);
            if (newUser != null)
            {
                AddressBookUserChatItemMemberLController userController = newUser.GetComponent<AddressBookUserChatItemMemberLController>();
                if (userController != null)
                {
                    userController.SetUser(user);
                    userController.removeMemberIconCallback = OnRemoveGroupMemberIconCallback;
                    userItemList.Add(userController);
                    addressBookDetailAreaView.SetEditChatMemberListSelectCount(userItemList.Count);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same as OnRemoveMemberIconCallback, except that the group list controller is told of the
        /// deselection.
        /// </summary>
        private void OnRemoveGroupMemberIconCallback(IUserRelationship f)
        {
            for (int i = 0; i < userItemList.Count; ++i)
            {
                if (userItemList[i].UserRelationship.PreferredUsername.Equals(f.PreferredUsername))
                {
                    userItemList[i].gameObject.SetActive(false);
                    UnityEngine.Object.Destroy(userItemList[i], 1.0f);
                    userItemList.RemoveAt(i);
                    addressBookGroupListController.OnUserUnSelected(f);
                    addressBookDetailAreaView.SetEditChatMemberListSelectCount(userItemList.Count);
                    break;
                }
            }
        }

        public int getChatMemberCount()
        {
            return userItemList.Count;
        }

        /// <summary>
        /// Returns the member only when exactly one row exists. With zero or two or more rows it
        /// returns null.
        /// </summary>
        public IUserRelationship getTheOnlyUser()
        {
            if(userItemList.Count == 1)
            {
                return userItemList[0].UserRelationship;
            }
            else { return null; }
        }

        /// <summary>
        /// Returns the shared buffer, the same instance handed to NextButtonCallback, refilled from
        /// the current rows.
        /// </summary>
        public List<IUserRelationship> getSelectdChatMembers()
        {
            createChatMembersList.Clear();
            foreach (AddressBookUserChatItemMemberLController item in userItemList)
            {
                createChatMembersList.Add(item.UserRelationship);
            }
            return createChatMembersList;
        }
    }
}
