/*
 * Renders one note of a chat list as one of five layouts, tested in this order: time separator,
 * date separator, message sent by the signed-in user, group system announcement, or friend's
 * message. Separator notes carry the marker Iri "TimeLine" or "DateLine". An announcement is a
 * note whose sender and receiver both carry the chat's target IRI; its JSON content becomes a
 * localized sentence using the same verbs and placeholder rules as
 * AddressBookChatSystemMessageItemController. For a friend's message, the sender's relationship is
 * looked up in the friends list first and then among the chat's members.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VRMeeting.AddressBook;
using FriendGraph;
using FriendGraph.Model;
using FriendGraph.Model.RichNote;
using CommonComponent;
using VRMeeting;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel {
	class AddressBookRsrListItemController : AddressBookChatMessageItemController {

		/// <summary>
		/// Cached from the same GameObject in OnEnable; SetItemInfo draws through the serialized
		/// itemView instead.
		/// </summary>
		private AddressBookRsrListItemView addressBookRsrListItemView = null;
		[SerializeField]
		private Collider exampleVerticalListItemCollider;

		public System.Action<RsrListItem> selectedCallback;
		public System.Action<RsrListItem> hoverInCallback;
		
		private INote note;
		
		/// <summary>
		/// Chat of the last SetItemInfo call, read by IsSystemMessage.
		/// </summary>
		private IChat currentChat = null;
		
		[SerializeField]
		private AddressBookRsrListItemView itemView;
		
		/// <summary>
		/// Same JSON shape as the payload parsed by AddressBookChatSystemMessageItemController.
		/// </summary>
		private class SystemChatMessageData
		{
			public MessageSubject subject { get; set; }
			public string verb { get; set; }
			public List<ObjectUserList> objectUserList { get; set; }
			public ObjectGroup objectGroup { get; set; }
		}

		private class MessageSubject
		{
			public string userIri { get; set; }
			public string preferredUsername { get; set; }
			public string name { get; set; }
		}

		private class ObjectGroup
		{
			public string groupIri { get; set; }
			public string name { get; set; }
		}

		private class ObjectUserList
		{
			public string userIri { get; set; }
			public string preferredUsername { get; set; }
			public string name { get; set; }
		}

		private const string MESSAGE_VERB_CREATEGROUP = "CREATE-GROUP";
		private const string MESSAGE_VERB_REMOVEMEMBER = "DELETE-MEMBER";
		private const string MESSAGE_VERB_CREATEMEMBER = "CREATE-MEMBER";
		private const string MESSAGE_VERB_CHANGEGROUPNAME = "CHANGE-GROUP-NAME";
		void Awake () {
		}

		void Start () {
		}

		void OnEnable() {
			// GetComponent runs only while the cache is null, so enabling the item again does not
			// repeat the lookup.
			if (null == addressBookRsrListItemView)
			{
				addressBookRsrListItemView = gameObject.GetComponent<AddressBookRsrListItemView>();
			}
		}
		
		void OnDisable() {
		}

		void OnDestroy () {
		}
		
		public void SetItemInfo(IChat chat, INote theNote)
		{
			// currentChat is assigned before the branch tests, because IsSystemMessage returns
			// false while it is null.
			currentChat = chat;
			note = theNote;
			// All layouts are hidden first, so a reused item shows only the branch chosen below.
			itemView.HideAll();
			
			// Order matters: the marker checks come first, and a note sent by the user is drawn as
			// their own message before the system test runs.
			if (IsTimeLine(theNote))
			{
				itemView.ShowTimeTitle(true);
				itemView.SetTimeTimeText(theNote.CreateTime);
			}
			else if (IsDateLine(theNote))
			{
				itemView.ShowTimeTitle(true);
				itemView.SetTimeDateText(theNote.CreateTime);
			}
			else if (IsSendByMe(theNote))
			{
				itemView.ShowMyChatMessageItem(true);
				itemView.SetMyMessageText(theNote.Content);
				itemView.SetMyTimeText(theNote.CreateTime);
			}
			else if (IsSystemMessage(theNote))
			{
				itemView.ShowAnnouncement(true);
				// Empty content yields null data, which produces an empty announcement text.
				SystemChatMessageData messageData = ParsingSystemMessage(theNote.Content);
				itemView.SetAnnouncementText(GenerateMessageConclusion(messageData));
				itemView.SetAnnouncementTimeText(theNote.CreateTime);
			}
			else
			{
				itemView.ShowFriendChatMessageItem(true);
				// fromUser is null when the sender is neither a friend nor a matching chat member;
				// it is passed on as is.
				IUserRelationship fromUser = GetChatUserRelationship(chat, theNote.Sender.Name, theNote.Sender.PreferredUsername);
				itemView.SetUser(fromUser);
				itemView.SetFriendMessageTimeText(theNote.CreateTime);
				itemView.SetFriendMessageText(theNote.Content);
				itemView.SetFriendNameText(theNote.Sender.Name);
				// Shows the nickname when it is set, otherwise the preferred username.
				itemView.SetFriendIdText(null != theNote.Sender.NickName ? theNote.Sender.NickName : theNote.Sender.PreferredUsername);
			}
		}
		
		private IUserRelationship GetChatUserRelationship(IChat chat, string userName, string preferredUsername)
		{
			Debug.Log("[AddressBookRsrListItemController][GetChatUserRelationship] chat.Name:" + chat.Name + "   userName:" + userName + "   preferredUsername:" + preferredUsername);
			// Friends are matched by preferred username first; chat members are searched only when
			// that lookup finds nothing.
			IUserRelationship user = VRMeetingAddressBookDataManager.instance.GetFriendByPreferredName(preferredUsername);
			if (null != user)
			{
				return user;
			}
			
			if (null != chat)
			{
				user = chat.Member.Data.Find (x => x.PreferredUsername == preferredUsername);
				if (null != user)
				{
					return user;
				}
			}

			// The name is logged through SyncStringUtils.GetHideString rather than in full.
			Debug.Log("[AddressBookRsrListItemController][GetChatUserRelationship] Can't get target user relation ship. name:" + SyncStringUtils.GetHideString(userName, 3));
			return null;
		}
		
		private SystemChatMessageData ParsingSystemMessage(string message)
		{
			if (string.IsNullOrEmpty(message))
			{
				Debug.LogError("[AddressBookRsrListItemController][ParsingSystemMessage] unexpect message:"+message);
				return null;
			}
			
			// The result is returned instead of cached, so each SetItemInfo call parses the
			// content again.
			return Newtonsoft.Json.JsonConvert.DeserializeObject<SystemChatMessageData> (message);
		}
		
		private string GenerateMessageConclusion(SystemChatMessageData messageData)
		{
			string conclusionMessage = "";
			if (null != messageData)
			{
				// Each recognized verb picks one localization key with the actor's name as {0};
				// unknown verbs are shown as raw text.
				switch (messageData.verb)
				{
					case MESSAGE_VERB_CREATEMEMBER:
						{
							String friendparam1 = "";
							String friendparam2 = "";
							ParseMembersNameFromObjectUserListNewFormat(messageData.objectUserList, ref friendparam1, ref friendparam2);
							conclusionMessage = String.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Announce_Chat_Add_Members"), messageData.subject.name, friendparam1, friendparam2);
						}
						break;
					case MESSAGE_VERB_REMOVEMEMBER:
						{
							// A single removed user who is the actor reads as leaving; otherwise
							// all removed names are listed.
							if (IsLeaveGroupBySelf(messageData.subject.userIri, messageData.objectUserList))
							{
								conclusionMessage = String.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Announce_Left_Chat"), messageData.subject.name);
							}
							else
							{
								string friendParams = ParseMembersNameFromObjectUserList(messageData.objectUserList);
								conclusionMessage = String.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Announce_Remove_Members"), messageData.subject.name, friendParams);
							}
						}
						break;
					case MESSAGE_VERB_CREATEGROUP:
						{
							conclusionMessage = String.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Announce_Create_Chat"), messageData.subject.name);
						}
						break;
					case MESSAGE_VERB_CHANGEGROUPNAME:
						{
							conclusionMessage = String.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Announce_Name_Changed"), messageData.subject.name, messageData.objectGroup.name);
						}
						break;
					default:
						conclusionMessage = "Unknown behavior " + messageData.verb;
						break;
				}
			}
			return conclusionMessage;
		}
		
		private bool IsLeaveGroupBySelf(string subjectUserIri, List<ObjectUserList> objUserList)
		{
			// True only for exactly one listed user whose IRI equals the actor's.
			return (objUserList.Count == 1 && subjectUserIri == objUserList[0].userIri);
		}

		private string ParseMembersNameFromObjectUserList(List<ObjectUserList> userList)
		{
			string friendParams = "";
			// Joins names with ", " and no trailing separator: [Ann, Bo] gives "Ann, Bo".
			for (int i = 0; i < userList.Count; ++i)
			{
				friendParams += userList[i].name + (i + 1 >= userList.Count ? "" : ", ");
			}
			return friendParams;
		}

		private void ParseMembersNameFromObjectUserListNewFormat(List<ObjectUserList> userList, ref String friendparam1, ref String friendparam2)
		{
			// Element 0 is skipped. With four entries [A, B, C, D], friendparam1 becomes "B, C"
			// and friendparam2 "D"; with three entries they are "B" and "C".
			if (3 == userList.Count)
			{
				friendparam1 = userList[1].name;
				friendparam2 = userList[2].name;
				return;
			}

			for (int i = 1; i < userList.Count - 1; ++i)
			{
				friendparam1 += userList[i].name + (i + 1 >= userList.Count-1 ? "" : ", ");
			}
			friendparam2 = userList[userList.Count - 1].name;
		}

		private string ParseMembersPreferredNameFromObjectUserList(List<ObjectUserList> userList)
		{
			string friendParams = "";
			for (int i = 0; i < userList.Count; ++i)
			{
				// Same joining as above, over preferredUsername values.
				friendParams += userList[i].preferredUsername + (i + 1 >= userList.Count ? "" : ", ");
			}
			return friendParams;
		}

		private void OnItemSelected(RsrListItem item)
		{

		}

		public RsrListItem GetItemInfo()
		{
			return null;
		}

		public void HighlightSelected(bool show)
		{

		}

		
		private bool IsTimeLine(INote theNote)
		{
			// The Iri serves as the marker for separator notes, and the comparison is ordinal and
			// case-sensitive.
			if (theNote.Iri.Equals("TimeLine"))
			{
				return true;
			}

			return false;
		}

		private bool IsDateLine(INote theNote)
		{
			if (theNote.Iri.Equals("DateLine"))
			{
				return true;
			}

			return false;
		}
		
		private bool IsSendByMe(INote theNote)
		{
			// A note without a sender is never treated as the user's own.
			if (null != theNote.Sender && (theNote.Sender.Iri == VRMeetingAddressBookDataManager.instance.Me.Iri))
			{
				return true;
			}

			return false;
		}
		
		private bool IsSystemMessage(INote note)
		{
			if (null == currentChat)
			{
				return false;
			}
			
			// Both the sender and the receiver must carry the chat's target IRI.
			return note.Sender.Iri == currentChat.TargetIri && note.Receiver.Iri == currentChat.TargetIri;
		}
	}
}
