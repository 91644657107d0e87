/*
 * Turns a JSON system event for a group chat (group created, members added or removed, group
 * renamed) into one localized sentence and hands it to the paired view, along with a 12-hour local
 * timestamp. SetMessage stores the raw text through the base class, deserializes it into the
 * nested SystemChatMessageData types and builds the sentence. The parsed data is cached, so
 * ChangeLanguage can rebuild the sentence in the current language without parsing again. The verb
 * picks the localization key and the user-list helper that fills its placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FriendGraph;
using FriendGraph.Model;
using CommonComponent;
using VRMeeting;
using VRMeeting.AddressBook;

namespace VRMeeting.PDS.UI.Panel {
	public class AddressBookChatSystemMessageItemController : AddressBookChatMessageItemController
	{
		[SerializeField]
		private AddressBookChatSystemMessageItemView chatMessageItemView;
		
		/// <summary>
		/// Shape of the JSON payload deserialized by Newtonsoft.Json; properties are matched to the
		/// JSON keys by name, and any key that is absent leaves its property null.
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
		
		/// <summary>
		/// Parsed payload of the last non-empty message; it stays null until then, and
		/// ChangeLanguage uses that to skip rebuilding.
		/// </summary>
		private SystemChatMessageData messageData = null;
		
		/// <summary>
		/// Verb of the last sentence built by GenerateMessageConclusion.
		/// </summary>
		private string messageVerb = "";
		
		public bool IsAllowToDisplay
		{
			get
			{
				return true;
			}
		}
		
		public override void ChangeLanguage()
		{
			if (null == messageData)
			{
				return;
			}
			
			// Looks up the localized template for the active language again and reformats it with
			// the cached names.
			chatMessageItemView.SetMessage(GenerateMessageConclusion());
		}
		
		
		
		public override void SetMessage(string message)
		{
			base.SetMessage(message);
			// ParsingSystemMessage reads the inherited message field, so it runs after the base
			// call; an empty message leaves the previous messageData in place.
			ParsingSystemMessage();
			chatMessageItemView.SetMessage(GenerateMessageConclusion());
		}
		
		public override void SetMessageTime(long time)
		{
			base.SetMessageTime(time);
			// Unix milliseconds are read as UTC and shifted to the device's local zone; "hh:mm tt"
			// gives 12-hour time with an AM/PM designator, so 14:05 local becomes "02:05 PM" under
			// an English culture.
			DateTime dt = DateTimeOffset.FromUnixTimeMilliseconds(time).UtcDateTime.ToLocalTime();
			chatMessageItemView.SetMessageTime(dt.ToString("hh:mm tt"));
		}
		
		public override RectTransform GetItemRect()
		{
			if (null != chatMessageItemView)
			{
				return chatMessageItemView.GetItemRect();
			}
			
			return null;
		}
		
		public void SetActionButtonVisible(bool value)
		{
			chatMessageItemView.SetActionButtonVisible(value);
		}
		
		private void ParsingSystemMessage()
		{
			// Null or empty text is logged and leaves messageData as it was, so the sentence built
			// afterwards still comes from the earlier payload.
			if (string.IsNullOrEmpty(this.message))
			{
				Debug.LogError("[AddressBookChatSystemMessageItemController][ParsingSystemMessage] unexpect message:"+this.message);
				return;
			}
			
			messageData = Newtonsoft.Json.JsonConvert.DeserializeObject<SystemChatMessageData> (this.message);
		}
		
		private string GenerateMessageConclusion()
		{
			string conclusionMessage = "";
			if (null != messageData)
			{
				this.messageVerb = messageData.verb;
				// Each recognized verb maps to one localization key, and its {n} placeholders are
				// filled in the order of the Format arguments, with the acting user's name as {0}.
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
							// A single removed user who is the actor reads as leaving the chat;
							// otherwise every removed name is listed.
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
						// Unrecognized verbs are shown as raw text rather than localized.
						conclusionMessage = "Unknown behavior " + messageData.verb;
						break;
				}
			}
			return conclusionMessage;
		}
		
		private bool IsLeaveGroupBySelf(string subjectUserIri, List<ObjectUserList> objUserList)
		{
			// True only when the list holds exactly one user and that user's IRI equals the
			// actor's; zero or several users, or a different IRI, give false.
			return (objUserList.Count == 1 && subjectUserIri == objUserList[0].userIri);
		}

		private string ParseMembersNameFromObjectUserList(List<ObjectUserList> userList)
		{
			string friendParams = "";
			// Joins names with ", " and no trailing separator: [Ann, Bo, Cy] gives "Ann, Bo, Cy",
			// and an empty list gives "".
			for (int i = 0; i < userList.Count; ++i)
			{
				friendParams += userList[i].name + (i + 1 >= userList.Count ? "" : ", ");
			}
			return friendParams;
		}

		private void ParseMembersNameFromObjectUserListNewFormat(List<ObjectUserList> userList, ref String friendparam1, ref String friendparam2)
		{
			// Element 0 is never read. With five entries [A, B, C, D, E] the loop yields
			// friendparam1 "B, C, D" and friendparam2 "E". With two entries the loop does not run,
			// so friendparam1 keeps its passed-in value and friendparam2 is the second name. The
			// list needs at least one entry for the last-index read.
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
			// Uses the same joining as ParseMembersNameFromObjectUserList, but over
			// preferredUsername values.
			string friendParams = "";
			for (int i = 0; i < userList.Count; ++i)
			{
				friendParams += userList[i].preferredUsername + (i + 1 >= userList.Count ? "" : ", ");
			}
			return friendParams;
		}
	}
}
