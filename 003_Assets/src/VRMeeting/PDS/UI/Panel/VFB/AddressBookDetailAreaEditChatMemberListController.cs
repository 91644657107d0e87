/*
 * Drives a Unity list of selectable member items in the address book detail area, used to pick the
 * members of a new or existing chat or group. Items are spawned into the view in bulk from the
 * community manager's friend list, or one at a time through addChatMember and addGroupMember.
 * userItemList is the shared state that the count display, sorting, removal and Next press all
 * read. A Next press copies the item users into a reused list and hands it, together with
 * currentChat, to NextButtonCallback. Adds stop at CHAT_MEMBERS_LIMITATION and raise a localized
 * notification event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using SmartLocalization;
using VRMeeting.Altatro.BusinessCommunity;
using FriendGraph.Business;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookDetailAreaEditChatMemberListController : MonoBehaviour
	{
        [SerializeField] private AddressBookDetailAreaView addressBookDetailAreaView;
		[SerializeField] private AddressBookDialogManager addressBookDialogManager;
		[SerializeField] private AddressBookChatListController addressBookChatListController;
		[SerializeField] private AddressBookGroupListController addressBookGroupListController;
		[SerializeField] private AddressBookNewGroupChatController addressBookNewGroupChatController;
		/// <summary>
		/// Tracked item controllers in display order; its Count is the member count shown in the
		/// view and checked against the limit.
		/// </summary>
		private List<AddressBookUserChatItemMemberLController> userItemList = new List<AddressBookUserChatItemMemberLController>();
		
		/// <summary>
		/// A null value marks creating a new chat: SpawnFriendUserItems passes currentChat == null
		/// to UpdateNextButtonMode, and Next hands this value back to the callback.
		/// </summary>
		private IBusinessChat currentChat;
		public System.Action<IBusinessChat,List<IBusinessUser>> NextButtonCallback;
        public System.Action cancelButtonCallback;

        /// <summary>
        /// One list instance is reused: NextButtonCallback and getSelectdChatMembers receive this
        /// same object, so a caller holding it sees it cleared and refilled on the next call or on
        /// ClearItems.
        /// </summary>
        private List<IBusinessUser> createChatMembersList = new List<IBusinessUser>();
		/// <summary>
		/// Adds are refused once the count reaches this value: with 50 items, 50 &gt;= 50 rejects
		/// the next add.
		/// </summary>
		private const int CHAT_MEMBERS_LIMITATION = 50;
	
		/// <summary>
		/// Refreshes the localized labels each time the panel becomes enabled.
		/// </summary>
		public void OnEnable() {
			ChangeCreateTagViewLanguage();
		}

		//--++ Clear player item list
		public void ClearItems()
		{
			Debug.Log("[AddressBookDetailAreaEditChatMemberListController][ClearItems]");
			// Item game objects are destroyed before the list is cleared, so no tracked item stays
			// in the view.
			foreach(AddressBookUserChatItemMemberLController userItem in userItemList) {
				Destroy(userItem.gameObject);
			}
			userItemList.Clear();
			createChatMembersList.Clear();

			addressBookDetailAreaView.SetEditChatMemberListSelectCount(0);
		}

		private void ChangeCreateTagViewLanguage()
		{
			addressBookDetailAreaView.ChangeEditChatMemberListViewLanguage();
		}

		public void ChangeNextButtonText(string nextButtonTextKey)
		{
			addressBookDetailAreaView.ChangeEditChatMemberNextButtonText(nextButtonTextKey);
		}

        public void ClearCallbacks()
		{
            NextButtonCallback = null;
            cancelButtonCallback = null;
		}
	
		public void ResetData()
		{
			currentChat = null;
		}

		public void SetChat(IBusinessChat theChat)
		{
			currentChat = theChat;
		}


		public void OnNextButtonPress()
		{
			createChatMembersList.Clear();
			// Collects the users in the current userItemList order, so the callback gets them
			// sorted or in add order.
			foreach(AddressBookUserChatItemMemberLController userItem in userItemList) {
				createChatMembersList.Add(userItem.BusinessUser);
			}
            NextButtonCallback?.Invoke(currentChat, createChatMembersList);
		}
	
		public void OnCancelButtonPress()
		{
            cancelButtonCallback?.Invoke();
		}

		public void SpawnFriendUserItems()
		{
			ClearItems();
			// The Next button stays disabled after respawning, and its mode depends on whether a
			// chat was set.
			addressBookDetailAreaView.SetGroupNextButtonInteractable(false);
			addressBookDetailAreaView.UpdateNextButtonMode(currentChat == null);
			addressBookDetailAreaView.SetEditChatMemberListSelectCount(0);
			
			foreach(IBusinessUser businessUser in VRMeetingVFBCommunityManager.instance.FriendList) {
				GameObject userItemObj = addressBookDetailAreaView.AddUserChatItemMemberL(businessUser);
				if(userItemObj != null) {
					AddressBookUserChatItemMemberLController playerItem = userItemObj.GetComponent<AddressBookUserChatItemMemberLController>();
					// Only spawned objects that carry the item controller are set up and tracked.
					if(playerItem != null) {
						playerItem.SetUser(businessUser);
						userItemList.Add(playerItem);
					}
				}
			}

			// Sorts once after all friend items are created.
			UpdateItemsOrderByName();
		}
	
		private void OnUserItemToggleOnOff(IBusinessUser f,bool isToggleOnOff)
		{
			Debug.Log(String.Format("[AddressBookDetailAreaEditChatMemberListController][OnTogglePress]  User:{0}, value:{1}",SyncStringUtils.GetHideString(f.Name,3),isToggleOnOff));			
			addressBookDetailAreaView.SetGroupNextButtonInteractable(IsAnyUserSelected());
			addressBookDetailAreaView.SetEditChatMemberListSelectCount(GetUserSelectedCount());
		}
	
		private bool IsAnyUserSelected()
		{
			if(GetUserSelectedCount() <= 0) {
				return false;
			}
			return true;
		}
	
		private int GetUserSelectedCount()
		{
			int selectUser = 0;
			foreach(AddressBookUserChatItemMemberLController userItem in userItemList) {
			}
			return selectUser;
		}
	
		/// Sort Items
		private void UpdateItemsOrderByName()
		{
			Debug.Log("[AddressBookDetailAreaEditChatMemberListController][UpdateItemsOrderByName]");
			// An empty or single-item list needs no sorting.
			if(userItemList == null || userItemList.Count <= 1) {
				return;
			}
			//Sort
			userItemList.Sort(
				(AddressBookUserChatItemMemberLController x, AddressBookUserChatItemMemberLController y) => {
					// String.Compare is culture-sensitive, and a null name sorts before any
					// non-null name.
					return String.Compare(x.BusinessUser.Name,y.BusinessUser.Name);
				}
			);
			//Reset order
			foreach(AddressBookUserChatItemMemberLController userItem in userItemList) {
				if(userItem != null) {
					// Moving each item to the end in sorted order leaves the transform siblings in
					// the same order as the list, so the layout shows the sorted order.
					userItem.transform.SetAsLastSibling();
				}
			}
		}

		/// <summary>
		/// Returns false at the limit or when the view yields no usable item; on success, the
		/// item's remove icon is wired to OnRemoveMemberIconCallback.
		/// </summary>
		public bool addChatMember(IBusinessUser user)
		{
			if(getChatMemberCount() >= CHAT_MEMBERS_LIMITATION) {
				Debug.Log(String.Format("[AddressBookDetailAreaEditChatMemberListController][addChatMember] select chat members reach limitation {0}.",CHAT_MEMBERS_LIMITATION));
				CommonComponent.EventBus.TriggerEvent(new SelectChatRoomMemberFullEvent(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Notification_Group_Members_Limitation")));
				return false;
			}
			GameObject memberItemObj = addressBookDetailAreaView.AddUserChatItemMemberL(user);
			if(memberItemObj != null) {
				AddressBookUserChatItemMemberLController memberItem = memberItemObj.GetComponent<AddressBookUserChatItemMemberLController>();
				if(memberItem != null) {
					memberItem.SetUser(user);
					memberItem.removeMemberIconCallback  = OnRemoveMemberIconCallback;
					userItemList.Add(memberItem);
					addressBookDetailAreaView.SetEditChatMemberListSelectCount(userItemList.Count);
					return true;
				}
			}

			return false;

		}

		public void removeChatMember(IBusinessUser user)
		{
			for(int i=0; i< userItemList.Count; i++) {
				// Matches by Iri and removes only the first match; the break stops iteration right
				// after RemoveAt shifts the indices.
				if(userItemList[i].BusinessUser.Iri.Equals(user.Iri)) {
					Destroy(userItemList[i].gameObject);
					userItemList.RemoveAt(i);
					addressBookDetailAreaView.SetEditChatMemberListSelectCount(userItemList.Count);
					break;
				}
			}
		}

		/// <summary>
		/// Reached from a member's remove icon; unlike removeChatMember, it also unselects the user
		/// in the new group chat controller so both views agree.
		/// </summary>
		private void OnRemoveMemberIconCallback(IBusinessUser f)
		{
			for(int i=0; i< userItemList.Count; i++) {
				if(userItemList[i].BusinessUser.Iri.Equals(f.Iri)) {
					Destroy(userItemList[i].gameObject);
					userItemList.RemoveAt(i);
					addressBookNewGroupChatController.setUserUnSelected(f);
					addressBookDetailAreaView.SetEditChatMemberListSelectCount(userItemList.Count);
					break;
				}
			}

			// With one member left, the create-group Next button is disabled.
			if(getChatMemberCount() == 1) {
				addressBookNewGroupChatController.SetCreateChatGroupNextButtonInteractable(false);
			}
		}

		/// <summary>
		/// Same flow as addChatMember, but uses the group-specific limit message and the group
		/// removal callback.
		/// </summary>
		public bool addGroupMember(IBusinessUser user)
		{
			if(getChatMemberCount() >= CHAT_MEMBERS_LIMITATION) {
				Debug.Log(String.Format("[AddressBookDetailAreaEditChatMemberListController][addGroupMember] select chat members reach limitation {0}.",CHAT_MEMBERS_LIMITATION));
				CommonComponent.EventBus.TriggerEvent(new SelectChatRoomMemberFullEvent(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_Notification_Group_Members_Limitation")));
				return false;
			}
			GameObject memberItemObj = addressBookDetailAreaView.AddUserChatItemMemberL(user);
			if(memberItemObj != null) {
				AddressBookUserChatItemMemberLController memberItem = memberItemObj.GetComponent<AddressBookUserChatItemMemberLController>();
				if(memberItem != null) {
					memberItem.SetUser(user);
					memberItem.removeMemberIconCallback  = OnRemoveGroupMemberIconCallback;
					userItemList.Add(memberItem);
					addressBookDetailAreaView.SetEditChatMemberListSelectCount(userItemList.Count);
					return true;
				}
			}

			return false;
		}

		private void OnRemoveGroupMemberIconCallback(IBusinessUser f)
		{
			for(int i=0; i< userItemList.Count; i++) {
				// Group members are matched by PreferredUsername, not Iri.
				if(userItemList[i].BusinessUser.PreferredUsername.Equals(f.PreferredUsername)) {
					// The item is hidden at once but destroyed after one second; it leaves the
					// list immediately, so the count updates right away.
					userItemList[i].gameObject.SetActive(false);
					Destroy(userItemList[i].gameObject,1.0f);
					userItemList.RemoveAt(i);
					addressBookDetailAreaView.SetEditChatMemberListSelectCount(userItemList.Count);
					break;
				}
			}
		}

		public int getChatMemberCount()
		{
			return userItemList.Count;
		}

		public IBusinessUser getTheOnlyUser()
		{
			// Returns null unless exactly one member is listed.
			if(userItemList.Count == 1) {
				return userItemList[0].BusinessUser;
			}
			return null;
		}

		public List<IBusinessUser> getSelectdChatMembers()
		{
			// Rebuilds and returns the shared buffer, overwriting any list handed out earlier.
			createChatMembersList.Clear();
			foreach(AddressBookUserChatItemMemberLController userItem in userItemList) {
				createChatMembersList.Add(userItem.BusinessUser);
			}
			return createChatMembersList;
		}
	}
}
