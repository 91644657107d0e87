using FriendGraph;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WebSocketSharp;
using VRMeeting.AddressBook;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
	/// <summary>
	/// Every serialized field is wired in the Inspector and grouped by region per sub-view. Writes
	/// routed through the helper methods tolerate unassigned references. Direct member accesses,
	/// such as profileNickNameText.text or chatMessageRoot.transform, assume the reference is set.
	/// </summary>
	public class AddressBookDetailAreaView : MonoBehaviour
    {
		#region AddressBookDetailAreaChatView
		[Header("AddressBookDetailAreaChatView" )]
		[Header(" |-Root" )]
		[SerializeField]
		GameObject rightViewRoot;
		[SerializeField]
		GameObject chatContentViewUIRoot;
		[SerializeField]
		GameObject chatEmptyUIRoot;
		[SerializeField]
		GameObject chatMessageRoot;
		[SerializeField]
		RectTransform chatMessageRootRect;
		[SerializeField]
		RectTransform chatContentViewRootRect;

		[Header(" |-Common" )]
		[SerializeField]
		GameObject joinMeetingsBar;			// 這個會在 Group Chatroom 用到，有其他 Private 的情境會隱藏同時移除欄位。

		[SerializeField]
		TextMeshProUGUI chatContentViewTitleText;
		[SerializeField]
		AddressBookUserItemController[] chatContentViewTitleUserItems;
		/// <summary>
		/// Vertical scrollbar of the chat list. The scroll code treats value 0 as the
		/// latest-message end and value 1 as the top.
		/// </summary>
		[SerializeField]
		Scrollbar chatContentViewScrollBar;
		[SerializeField]
		GameObject chatOptionsButton;
		[Header(" |-Group" )]
		[SerializeField]
		GameObject chatGroupOptionsDropdown;
		[Header(" |-People" )]
		[SerializeField]
		GameObject chatPeopleOptionsDropdown;
		/// <summary>
		/// Visibility and interactability of this button are set separately, through
		/// SetPeopleUnfriendOptionVisible and SetPeopleUnfriendOptionInteractable.
		/// </summary>
		[SerializeField]
		InteractButton chatOptionPeopleUnfriendButton;

		#region Chat History Message Item Prefab
		[Header(" |-Prefab" )]
		[SerializeField]
		GameObject timeLinePrefab;
		[SerializeField]
		GameObject meetingAnnouncementPrefab;
		/// <summary>
		/// Used for messages from other users. Its root must carry an
		/// AddressBookChatMessageItemController whose ItemType is User, or AddUserChatMeesage takes
		/// its error branch.
		/// </summary>
		[SerializeField]
		GameObject chatMessageItemPrefab;
		/// <summary>
		/// Used when the note's sender Iri equals the current user's Iri. It needs the same
		/// User-typed controller as chatMessageItemPrefab.
		/// </summary>
		[SerializeField]
		GameObject myChatMessageItemPrefab;
		/// <summary>
		/// Needs a controller whose ItemType is System for AddSystemChatMeesage to fill it.
		/// </summary>
		[SerializeField]
		GameObject systemChatMessageItemPrefab;
		/// <summary>
		/// Despite the field name, ActiveFilePicker activates this reference in place and never
		/// instantiates it, so it must point to an object in the scene.
		/// </summary>
		[SerializeField]
		GameObject filePickerPrefab;
		#endregion

		[Header(" |-Translation" )]
		[SerializeField]
		TextMeshProUGUI chatOptionGroupProfileText;
		[SerializeField]
		TextMeshProUGUI chatOptionGroupMuteText;
		[SerializeField]
		TextMeshProUGUI chatOptionGroupInviteText;
		[SerializeField]
		TextMeshProUGUI chatOptionGroupEditNameText;
		[SerializeField]
		TextMeshProUGUI chatOptionGroupDeleteHistoryText;
		[SerializeField]
		TextMeshProUGUI chatOptionGroupUnfriendText;
		[SerializeField]
		TextMeshProUGUI chatOptionPeopleProfileText;
		[SerializeField]
		TextMeshProUGUI chatOptionPeopleMuteText;
		[SerializeField]
		TextMeshProUGUI chatOptionPeopleUnfriendText;
		[SerializeField]
		TextMeshProUGUI chatOptionPeopleDeleteHistoryText;

		[Header(" |-MessageBar" )]
		[SerializeField]
		TMP_InputField chatContentViewEditBoxText;
		[SerializeField]
		TextMeshProUGUI chatContentViewEditBoxPlaceHolderText;
		/// <summary>
		/// Shown while sending is allowed. SetChatMessageInputVisible keeps it and
		/// chatMessageBlockInputObject mutually exclusive.
		/// </summary>
		[SerializeField]
		GameObject chatMessageInputObject;
		[SerializeField]
		GameObject chatMessageSendButtonObject;
		[SerializeField]
		InteractButton chatMessageSendButton;
		[SerializeField]
		GameObject chatMessageOptionButtonObject;
		/// <summary>
		/// Takes the place of the input row when SetChatMessageInputVisible(false) is called. Its
		/// text names the user stored in targetUserName.
		/// </summary>
		[SerializeField]
		GameObject chatMessageBlockInputObject;
		[SerializeField]
		TextMeshProUGUI chatMessageBlockInputText;

		#region Chat Message Options
		[SerializeField]
		GameObject chatMessageOptionsRoot;
		[SerializeField]
		GameObject chatMuteOptionsRoot;
		/// <summary>
		/// UpdateChatMessageOptionsStatus toggles the colliders of the two send-mode buttons in
		/// opposite directions and recolours their labels.
		/// </summary>
		[SerializeField]
		InteractButton chatMessageOptionClickSendButton;
		[SerializeField]
		TextMeshProUGUI chatMessageOptionClickSendText;
		[SerializeField]
		InteractButton chatMessageOptionEnterSendButton;
		[SerializeField]
		TextMeshProUGUI chatMessageOptionEnterSendText;
		/// <summary>
		/// The rsr chat view reuses both colours, so a change here affects both chat variants.
		/// </summary>
		[SerializeField]
		Color chatOptionNormalColor;
		[SerializeField]
		Color chatOptionHighlightColor;
		#endregion

		/// <summary>
		/// Min and preferred width pairs for the right view. changeRightViewLayoutWidthForNormal
		/// applies 315, changeRightViewLayoutWidthForCreateChat applies 200 and
		/// changeRightViewLayoutWidthForChat applies 400. Min and preferred are equal within each
		/// pair.
		/// </summary>
		private const float normalRightViewPredefinedMinWidth = 315.0f;
		private const float normalRightViewPredefinedPreferredWidth = 315.0f;
		private const float selectChatMembersRightViewMinWidth = 200.0f;
		private const float selectChatMembersRightViewPreferredWidth = 200.0f; // 修正Select Chat Members的右側視窗最大最小範圍
		private const float chatListRightViewMinWidth = 400.0f;
		private const float chatListRightViewPreferredWidth = 400.0f;
		/// <summary>
		/// Kept so that ChangeChatViewLanguage can rebuild the blocked-input sentence in a newly
		/// selected language. It changes only when input is hidden through
		/// SetChatMessageInputVisible(false, name).
		/// </summary>
		private string targetUserName = "";
		/// <summary>
		/// Setting ChatMute does not refresh any label. The mute labels follow it only at the next
		/// EnableChatOptionsMenu or ChangeChatViewLanguage call.
		/// </summary>
		private bool chatMute;

		public bool ChatMute
		{
			get { return chatMute; }
			set { chatMute = value; }
		}

		/// <summary>
		/// 變更聊天視窗 Mute/Unmute 的多語系字串
		/// </summary>
		private void ChangeChatViewMuteOptionLanguage()
		{
			// The label names the action the option performs: a muted chat offers Unmute and an
			// unmuted chat offers Mute. Both the people and the group dropdown labels are set so
			// they agree.
			if (ChatMute)
			{
				SetText(chatOptionPeopleMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Unmute"));
				SetText(chatOptionGroupMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Unmute"));
			}
			else
			{
				SetText(chatOptionPeopleMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Mute"));
				SetText(chatOptionGroupMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Mute"));
			}
		}
		/// <summary>
		/// 設定Chat View上的LOGO文字時，需要用當下語言做轉換
		/// </summary>
		public void ChangeChatViewLanguage()
		{
			// Each label is looked up from its LanguageManager key at the time of the call.
			// Calling this again after a language switch replaces every text.
			SetText(chatOptionPeopleProfileText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_ViewProfile"));
			SetText(chatOptionPeopleUnfriendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Unfriend_Btn"));
			SetText(chatOptionPeopleDeleteHistoryText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Delete_Chat"));

			SetText(chatOptionGroupProfileText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Detail_View_Details"));
			SetText(chatOptionGroupInviteText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invite_Btn"));
			SetText(chatOptionGroupEditNameText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Edit_GroupName"));
			SetText(chatOptionGroupUnfriendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Leave_Chat"));
			SetText(chatOptionGroupDeleteHistoryText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Delete_Chat"));

			SetText(chatMessageOptionClickSendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Option_ClickSend"));
			SetText(chatMessageOptionEnterSendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Option_PressSend"));
			SetText(chatContentViewEditBoxPlaceHolderText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_EnterMessage_Hint"));

			// The localized sentence is a format string with the user name as argument {0}. It is
			// rebuilt from the cached targetUserName, so the name survives language changes.
			string targetUserNameLanguage = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_TexttoStranger"),targetUserName);
			SetText(chatMessageBlockInputText, targetUserNameLanguage); // 聊天室使用過了, 需要改成一句說明（不能發給陌生人）。
			// Runs last so the mute labels match both the current language and the current
			// ChatMute value.
			ChangeChatViewMuteOptionLanguage();
		}

		public void CleanChatContentView()
		{
			// Unity's Destroy is deferred to the end of the frame, so iterating the transform
			// while destroying its children does not skip entries. The destroyed children still
			// count as children for the rest of this frame.
			foreach (Transform child in chatMessageRoot.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		public void SetChatContentViewTitle(string title)
		{
			if (chatContentViewTitleText != null)
			{
				chatContentViewTitleText.text = title;
			}
		}
		/// <summary>
		/// A null list leaves the icons as they were. An empty list hides every icon slot.
		/// </summary>
		public void SetChatContentViewTitleHeadIcon(List<IUserRelationship> users)
		{
			if (users == null)
			{
				return;
			}
			// Worked example with four slots: two users give targetLength 2, so slots 0 and 1 are
			// activated and told the visible count is 2, while slots 2 and 3 are hidden. Ten users
			// fill all four slots and the remaining six are not shown.
			var targetLength = Math.Min(chatContentViewTitleUserItems.Length, users.Count);
			for (var i = 0; i < chatContentViewTitleUserItems.Length; i++)
			{
				if (i < targetLength)
				{
					chatContentViewTitleUserItems[i].gameObject.SetActive(true);
					// Each visible item receives the number of visible icons so it can size
					// itself. The count must be passed before SetUser, matching the order here.
					chatContentViewTitleUserItems[i].SetPreferredWidthSmall(targetLength);
					chatContentViewTitleUserItems[i].SetUser(users[i]);
				}
				else
				{
					chatContentViewTitleUserItems[i].gameObject.SetActive(false);
				}
			}

		}
		public GameObject AddChatMessageTimeLine(string timeText)
		{
			if (timeLinePrefab != null)
			{
				// Instantiate with a parent appends the new object as the last child, so this line
				// goes under the newest message.
				var timeLine = GameObject.Instantiate(timeLinePrefab, chatMessageRoot.transform);
				if (timeLine != null)
				{
					// The GameObject name carries the time text, which makes individual lines
					// identifiable in the hierarchy.
					timeLine.name = "ChatTimeLine_" + timeText;
					var timeText2 = timeLine.GetComponentInChildren<TextMeshProUGUI>();
					if (timeText2 != null)
					{
						timeText2.text = timeText;
					}
					else
					{
						Debug.LogError("[AddressBookDetailAreaView][AddChatMessageTimeLine] can't find text component.");
					}
				}
				// A missing text component still returns the created line. The method returns null
				// only when timeLinePrefab is unassigned.
				return timeLine;
			}
			return null;
		}
		/// <summary>
		/// Formats the date as day/month/four-digit year and moves the new line to the top of the
		/// list. This fits content inserted before what is already shown.
		/// </summary>
		public void AddOlderChatContentViewTimeLine(DateTime time)
		{
			if (timeLinePrefab != null)
			{
				var timeLine = GameObject.Instantiate(timeLinePrefab, chatMessageRoot.transform);
				if (timeLine != null)
				{
					var timeText = timeLine.GetComponentInChildren<TextMeshProUGUI>();
					if (timeText != null)
					{
						timeText.text = time.ToString("dd/MM/yyyy");
					}
					else
					{
						Debug.LogError("[AddressBookDetailAreaView][AddOlderChatContentViewTimeLine] can't find text component.");
					}
					// After Instantiate has appended it, the line is moved to index 0. A batch of
					// older lines therefore ends up in the reverse order of the calls.
					timeLine.transform.SetAsFirstSibling();
				}
			}
		}

		/// <summary>
		/// Same as the older variant, but the line is pinned to the bottom. SetAsLastSibling only
		/// restates where Instantiate already put it.
		/// </summary>
		public void AddNewerChatContentViewTimeLine(DateTime time)
		{
			if (timeLinePrefab != null)
			{
				var timeLine = GameObject.Instantiate(timeLinePrefab, chatMessageRoot.transform);
				if (timeLine != null)
				{
					var timeText = timeLine.GetComponentInChildren<TextMeshProUGUI>();
					if (timeText != null)
					{
						timeText.text = time.ToString("dd/MM/yyyy");
					}
					else
					{
						Debug.LogError("[AddressBookDetailAreaView][AddNewerChatContentViewTimeLine] can't find text component.");
					}
					timeLine.transform.SetAsLastSibling();
				}
			}
		}
		public AddressBookChatMessageItemController AddSystemChatMeesage(INote theNote)
		{
			// Both the prefab and the parent are required. If either is missing, nothing is
			// created and null is returned after logging.
			if (systemChatMessageItemPrefab == null || chatMessageRoot == null)
			{
				Debug.LogError("[AddressBookDetailAreaView][AddSystemChatMeesage] Unexpect case.");
				return null;
			}
			var systemMessage = GameObject.Instantiate(systemChatMessageItemPrefab, chatMessageRoot.transform);
			AddressBookChatMessageItemController chatItem = null;
			if (systemMessage != null)
			{
				chatItem = systemMessage.GetComponent<AddressBookChatMessageItemController>();
				// The ItemType check confirms the prefab really carries a system-message
				// controller before the note is copied into it.
				if (chatItem != null && chatItem.ItemType == AddressBookChatMessageItemType.System)
				{
					// The note's Iri, its sender's Iri, its content and its creation time are
					// copied into the item in this order. theNote and theNote.Sender must be
					// non-null.
					chatItem.SetNoteIri(theNote.Iri);
					chatItem.SetSenderIri(theNote.Sender.Iri);
					chatItem.SetMessage(theNote.Content);
					chatItem.SetMessageTime(theNote.CreateTime);
				}
				else
				{
					Debug.LogError("[AddressBookDetailAreaView][AddSystemChatMeesage] Unexpect sysmte message. iri:" + theNote.Iri);
					chatItem.gameObject.SetActive(false);
				}
			}
			// Callers receive null when instantiation yields nothing. In the else branch they
			// receive the item that was hidden.
			return chatItem;
		}
		public AddressBookChatMessageItemController AddUserChatMeesage(INote theNote, AddressBookDialogManager addressBookDialogManager)
		{
			// Chooses the layout by identity: a sender Iri equal to
			// VRMeetingAddressBookDataManager.instance.Me.Iri selects myChatMessageItemPrefab, and
			// any other sender selects chatMessageItemPrefab.
			bool useMyPrefab = theNote.Sender.Iri == VRMeetingAddressBookDataManager.instance.Me.Iri;
			var userMessage = GameObject.Instantiate(useMyPrefab ? myChatMessageItemPrefab : chatMessageItemPrefab, chatMessageRoot.transform);
			AddressBookChatMessageItemController chatItem = null;
			if (userMessage != null)
			{
				chatItem = userMessage.GetComponent<AddressBookChatMessageItemController>();
				// Only a User-typed controller is filled. Any other type is logged and hidden.
				if (chatItem != null && chatItem.ItemType == AddressBookChatMessageItemType.User)
				{
					chatItem.SetNoteIri(theNote.Iri);
					chatItem.SetSenderIri(theNote.Sender.Iri);
					chatItem.SetMessage(theNote.Content);
					chatItem.SetMessageTime(theNote.CreateTime);
					// Attachments are forwarded only when the note has at least one file. The item
					// is treated as AddressBookChatUserMessageItemController, and the files array
					// is cast to the FriendGraph model file type that SetImageFiles takes,
					// together with the note's creation time and the dialog manager.
					if (theNote.Files != null && theNote.Files.Length > 0)
					{
						(chatItem as AddressBookChatUserMessageItemController).SetImageFiles(theNote.CreateTime, (FriendGraph.Model.Note.File[])theNote.Files, addressBookDialogManager);
					}
				}
				else
				{
					Debug.LogError("[AddressBookDetailAreaView][AddUserChatMeesage] Unexpect sysmte message. iri:" + theNote.Iri);
					chatItem.gameObject.SetActive(false);
				}
			}
			return chatItem;
		}
		/// <summary>
		/// Each call starts its own coroutine and none is tracked or stopped. Several quick calls
		/// all end by setting the scrollbar to the latest end.
		/// </summary>
		public void ScrollToLatestChatMessage()
		{
			StartCoroutine(ScrollToLatestChatMessageCoroutine());
		}
		private IEnumerator ScrollToLatestChatMessageCoroutine()
		{
			// The half-second wait gives the layout time to rebuild around newly added items
			// before snapping to value 0, the latest-message end.
			yield return new WaitForSeconds(0.5f);
			if (chatContentViewScrollBar != null)
			{
				chatContentViewScrollBar.value = 0f;
			}
		}
		public void ScrollToTargetPositionChatMessage(AddressBookChatMessageItemController theItem)
		{
			StartCoroutine(ScrollToTargetPositionChatMessageCoroutine(theItem));
		}
		/// <summary>
		/// Scrolls so that the given item's bottom edge lines up with the bottom of the viewport.
		/// It stops early when the list fits in the viewport or the item is already within the
		/// first screen.
		/// </summary>
		private IEnumerator ScrollToTargetPositionChatMessageCoroutine(AddressBookChatMessageItemController theItem)
		{
			// Waiting for the end of the frame lets the layout place newly created items, so their
			// anchored positions and heights are final when read.
			yield return new WaitForEndOfFrame();
			if (chatContentViewScrollBar == null || chatMessageRootRect == null || chatContentViewRootRect == null || theItem == null)
			{
				yield break;
			}
			// rootHeight is the content height. itemHeight is the distance from the content top to
			// the item's bottom edge, since items are laid out downward with negative anchored y.
			// viewHeight is the viewport height.
			float rootHeight = Mathf.Abs(chatMessageRootRect.sizeDelta.y);
			float itemHeight = Math.Abs(theItem.GetItemRect().anchoredPosition.y) + theItem.GetItemRect().rect.height;
			float viewHeight = chatContentViewRootRect.sizeDelta.y;
			// Content no taller than the viewport cannot scroll, so the scrollbar keeps its value.
			if (rootHeight <= chatContentViewRootRect.sizeDelta.y)
			{
				Debug.Log("[AddressBookDetailAreaView][ScrollToTargetPositionChatMessageCoroutine] Don't need scroll to target position.");
				yield break;
			}
			else if (itemHeight <= chatContentViewRootRect.sizeDelta.y)
			{
				Debug.Log("[AddressBookDetailAreaView][ScrollToTargetPositionChatMessageCoroutine] Move to top.");
				chatContentViewScrollBar.value = 1f;
			}
			else
			{
				Debug.Log("[AddressBookDetailAreaView][ScrollToTargetPositionChatMessageCoroutine] Move to target position.");
				// Worked example: rootHeight 1000, viewHeight 400 and itemHeight 700 give
				// (1000-700)/(1000-400) = 0.5. The scroll range of 600 is then half used and the
				// item bottom sits on the viewport bottom. An itemHeight above rootHeight clamps
				// to 0, the latest end.
				chatContentViewScrollBar.value = (itemHeight > rootHeight) ? 0f : (rootHeight - itemHeight) / (rootHeight - viewHeight);
			}
		}
		public void SetChatMessageEditBoxText(string text)
		{
			if (chatContentViewEditBoxText != null)
			{
				chatContentViewEditBoxText.text = text;
			}
		}

		public bool IsChatOptionsMenuVisible()
		{
			// Returns true only if both dropdowns are assigned and at least one of them is active.
			return chatPeopleOptionsDropdown != null && chatGroupOptionsDropdown != null && (chatPeopleOptionsDropdown.activeSelf || chatGroupOptionsDropdown.activeSelf);
		}
		public void EnableChatOptionsMenu(string chatType)
		{
			// A chatType that matches neither ChatType constant hides both dropdowns.
			SetGameObjectActive(chatPeopleOptionsDropdown, chatType == ChatType.Private_Chat);
			SetGameObjectActive(chatGroupOptionsDropdown, chatType == ChatType.Group_Chat);
			// The mute label is refreshed each time the menu opens, so a ChatMute change made
			// since the last refresh becomes visible here.
			ChangeChatViewMuteOptionLanguage();
		}
		public void DisableChatOptionsMenu()
		{
			SetGameObjectActive(chatPeopleOptionsDropdown, false);
			SetGameObjectActive(chatGroupOptionsDropdown, false);
		}
		// "Unfriend" 是隱藏選項
		public void SetPeopleUnfriendOptionInteractable(bool value)
		{
			// The InteractButton overload of SetButtonInteractable changes both the enabled state
			// and the collider, so a disabled option also stops receiving pointer hits.
			SetButtonInteractable(chatOptionPeopleUnfriendButton, value);
		}
		public void SetPeopleUnfriendOptionVisible(bool value)
		{
			SetButtonVisible(chatOptionPeopleUnfriendButton, value);
		}
		/// <summary>
		/// true shows the input row and hides the block row. false does the reverse and fills the
		/// block sentence with theUserName.
		/// </summary>
		public void SetChatMessageInputVisible(bool value, string theUserName = "")
		{
			// The two rows are always set to opposite states, so exactly one is active when both
			// are assigned.
			SetGameObjectActive(chatMessageInputObject, value);
			SetGameObjectActive(chatMessageBlockInputObject, !value);
			// The name is replaced only while input is blocked. Showing the input keeps the
			// previous name cached for the next language refresh.
			if(value == false)
			{
				// 只有在要顯示[解除封鎖對方]的時候，才需要去刷新名稱，使用一個 member 來管理文字與傳值問題。
				targetUserName = theUserName;
				// 因為是用 balde 樣版, 其中一句名子會編輯，所以在這個地方進行處理。
				string targetUserNameLanguage = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_TexttoStranger"), targetUserName);
				SetText(chatMessageBlockInputText, targetUserNameLanguage); // 聊天室使用過了, 需要改成一句說明（不能發給陌生人）。
			}
		}
		public void SetChatMessageOptionActive(bool value)
		{
			SetGameObjectActive(chatMessageOptionsRoot, value);
		}
		public void SetChatMuteOptionActive(bool value)
		{
			SetGameObjectActive(chatMuteOptionsRoot, value);
		}
		public bool IsChatMessageOptionVisible()
		{
			return chatMessageOptionsRoot != null && chatMessageOptionsRoot.activeSelf;
		}
		public bool IsChatMuteOptionVisible()
		{
            return chatMuteOptionsRoot != null && chatMuteOptionsRoot.activeSelf;
        }
		public void SetChatMessageSendButtonInteractable(bool value)
		{
			SetButtonInteractable(chatMessageSendButton, value);
		}
		/// <summary>
		/// With isSendByEnter true, the click-send option gets an active collider and normal
		/// colour, while the enter-send option loses its collider and takes the highlight colour.
		/// The active mode is therefore highlighted and not clickable, and the other mode can be
		/// clicked. false mirrors this.
		/// </summary>
		public void UpdateChatMessageOptionsStatus(bool isSendByEnter)
		{
			SetButtonColliderEnable(chatMessageOptionClickSendButton, isSendByEnter);
			// The two label texts are written directly, so both must be assigned. The button
			// references go through the null-checking collider helper.
			chatMessageOptionClickSendText.color = isSendByEnter ? chatOptionNormalColor : chatOptionHighlightColor; // 轉 true 反轉 highlight
			SetButtonColliderEnable(chatMessageOptionEnterSendButton, !isSendByEnter);
			chatMessageOptionEnterSendText.color = isSendByEnter ? chatOptionHighlightColor : chatOptionNormalColor; // 直接 true 為 highlight
		}
		private void SetButtonVisible(InteractButton theButton, bool value)
		{
			// SetActive is called only when the state actually changes.
			if (theButton != null && theButton.gameObject.activeSelf != value)
			{
				theButton.gameObject.SetActive(value);
			}
		}
		private void SetButtonColliderEnable(InteractButton theButton, bool value)
		{
			// Only the collider changes; the enabled state set by SetBtnEnable is left alone.
			if (theButton != null)
			{
				theButton.SetColliderEnable(value);
			}
		}
		/// <summary>
		/// Widens the right view to the 400-unit chat width. It has no effect if rightViewRoot
		/// carries no LayoutElement.
		/// </summary>
		public void changeRightViewLayoutWidthForChat()
		{
			LayoutElement layoutElement = rightViewRoot.GetComponent<LayoutElement>();
			if(layoutElement != null)
			{
				layoutElement.minWidth = chatListRightViewMinWidth;
				layoutElement.preferredWidth = chatListRightViewPreferredWidth;
				Debug.Log("[AddressBookDetailAreaView::changeRightViewLayoutWidthForChat]");
			}
		}
		/// <summary>
		/// Narrows the right view to the 200-unit member-selection width.
		/// </summary>
		public void changeRightViewLayoutWidthForCreateChat()
		{
			LayoutElement layoutElement = rightViewRoot.GetComponent<LayoutElement>();
			if (layoutElement != null)
			{
				layoutElement.minWidth = selectChatMembersRightViewMinWidth;
				layoutElement.preferredWidth = selectChatMembersRightViewPreferredWidth;
				Debug.Log("[AddressBookDetailAreaView::changeRightViewLayoutWidthForCreateChat]");
			}
		}
		/// <summary>
		/// Restores the 315-unit default width used by the profile and empty views.
		/// </summary>
		public void changeRightViewLayoutWidthForNormal()
		{
			LayoutElement layoutElement = rightViewRoot.GetComponent<LayoutElement>();
			if (layoutElement != null)
			{
				layoutElement.minWidth = normalRightViewPredefinedMinWidth;
				layoutElement.preferredWidth = normalRightViewPredefinedPreferredWidth;
				Debug.Log("[AddressBookDetailAreaView::changeRightViewLayoutWidthForNormal]");
			}
		}
		/// <summary>
		/// Activates the scene picker and returns its FilePickerPanelController. Repeated calls
		/// return the same component rather than a new panel.
		/// </summary>
		public FilePickerPanelController ActiveFilePicker()
		{
			SetGameObjectActive(filePickerPrefab, true);
			if(null != filePickerPrefab)
			{
				return filePickerPrefab.GetComponent<FilePickerPanelController>();
			}
			return null;
		}
		#endregion (AddressBookDetailAreaChatView)

		#region AddressBookDetailAreaConfirmView
		[Header("AddressBookDetailAreaConfirmView" )]
		[SerializeField]
		GameObject confirmUIRoot;
		/// <summary>
		/// Left empty but still called by ChangeLanguage, so the language fan-out keeps one entry
		/// per sub-view.
		/// </summary>
		public void ChangeConfirmViewLanguage()
		{
		}

		[SerializeField]
		TextMeshProUGUI profileConfirmUIText;
		/// <summary>
		/// Single slot shared by every confirm and reject banner. Starting any banner stops the one
		/// in progress, and DisableResultUI clears the slot from every Enable*UI switch.
		/// </summary>
		IEnumerator displayResultUICoroutine;
		public void EnableSentFriendRequestResultUI(Action completedCallback)
		{
			// A banner stopped here never reaches its hide step or its completedCallback, so that
			// callback is dropped.
			if (displayResultUICoroutine != null)
			{
				StopCoroutine(displayResultUICoroutine);
				displayResultUICoroutine = null;
			}

			// Each result banner stays up for two seconds before completedCallback runs.
			displayResultUICoroutine = DisplayConfirmUI(2f, LanguageManager.Instance.GetTextValue("STRING_AddressBook_AddFriend_Confirm_Title"), completedCallback);
			StartCoroutine(displayResultUICoroutine);
		}

		public void EnableAcceptFriendRequestResultUI(Action completedCallback)
		{
			if (displayResultUICoroutine != null)
			{
				StopCoroutine(displayResultUICoroutine);
				displayResultUICoroutine = null;
			}

			displayResultUICoroutine = DisplayConfirmUI(2f, LanguageManager.Instance.GetTextValue("STRING_AddressBook_ContacList_AddFriend_Request_Accepted_Confirm_Title"), completedCallback);
			StartCoroutine(displayResultUICoroutine);
		}

		public void EnableCreateGroupChatRequestResultUI(Action completedCallback)
		{
			if (displayResultUICoroutine != null)
			{
				StopCoroutine(displayResultUICoroutine);
				displayResultUICoroutine = null;
			}
			string strGroupCreated = LanguageManager.Instance.GetTextValue("STRING_AddressBook_CreatedGroup_Confirm_Title");
			displayResultUICoroutine = DisplayConfirmUI(2f, strGroupCreated, completedCallback);
			StartCoroutine(displayResultUICoroutine);
		}
		public void EnableEditGroupChatNameRequestResultUI(string senderName, string groupChatName, Action completedCallback)
		{ 
            if (displayResultUICoroutine != null)
			{
				StopCoroutine(displayResultUICoroutine);
				displayResultUICoroutine = null;
			}
			// The localized format takes the sender's name as {0} and the new group name as {1}.
			string strGroupNameUpdated = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_NameUpdated_Confirm_Title"), senderName, groupChatName);
			displayResultUICoroutine = DisplayConfirmUI(2f, strGroupNameUpdated, completedCallback);
			StartCoroutine(displayResultUICoroutine);
		}

		public void EnableIviteGroupChatMemberRequestResultUI(Action completedCallback)
		{
			if (displayResultUICoroutine != null)
			{
				StopCoroutine(displayResultUICoroutine);
				displayResultUICoroutine = null;
			}
			string strInviteComplete = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_AddMember_Confirm_Title");
			displayResultUICoroutine = DisplayConfirmUI(2f, strInviteComplete, completedCallback);
			StartCoroutine(displayResultUICoroutine);
		}

		public void EnableRemoveGroupChatMemberRequestResultUI(Action completedCallback)
		{
			if (displayResultUICoroutine != null)
			{
				StopCoroutine(displayResultUICoroutine);
				displayResultUICoroutine = null;
			}
			string strDeletMember = "";
			displayResultUICoroutine = DisplayConfirmUI(2f, strDeletMember, completedCallback);
			StartCoroutine(displayResultUICoroutine);
		}
        /// <summary>
        /// Hides the empty, profile, loading, both chat, edit-friend-list and user-list roots,
        /// writes info into the banner text and shows confirmUIRoot. It then waits and hides the
        /// banner. After that it activates no other root itself, so any following view comes from
        /// completedCallback.
        /// </summary>
        private IEnumerator DisplayConfirmUI(float second, string info, Action completedCallback = null)
		{
			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			if (profileConfirmUIText != null)
			{
				profileConfirmUIText.text = info;
			}
			SetGameObjectActive(confirmUIRoot, true);
			// WaitForSeconds runs on scaled time, so the banner stays up longer if Time.timeScale
			// is reduced.
			yield return new WaitForSeconds(second);
			SetGameObjectActive(confirmUIRoot, false);
			// The callback is optional; null is allowed and simply skipped.
			completedCallback?.Invoke();
		}
		#endregion (AddressBookDetailAreaConfirmView)

		#region AddressBookDetailAreaDebugVerticalListView
		[Header("AddressBookDetailAreaDebugVerticalListView" )]
		[SerializeField]
		GameObject debugVerticalListViewUIRoot;
		[SerializeField]
		GameObject debugVerticalListViewContentRoot;
		[SerializeField]
		GameObject debugVerticalListItemPrefab;
		/// <summary>
		/// Maps each debug item id to its created GameObject. Dictionary.Add throws
		/// ArgumentException for an id already present, so ids must stay unique until
		/// CleanDebugListContentView empties the map.
		/// </summary>
		Dictionary<string, GameObject> idAndDebugListItemDictionary = new Dictionary<string, GameObject>();

		/// <summary>
		/// Empty, but still called from ChangeLanguage.
		/// </summary>
		public void ChangeDetailAreaDebugVerticalListLanguage()
		{
		}
		/// <summary>
		/// Creates a debug row under the debug content root and fills its placeholder name, id,
		/// location and count texts from the id. The status and location icons are hidden and the
		/// avatar is shown.
		/// </summary>
		public GameObject addDebugVerticalListItem(string id)
		{
			// The prefab must carry an AddressBookDebugListItemView, because the view is used
			// without a null check.
			GameObject obj = GameObject.Instantiate(debugVerticalListItemPrefab, debugVerticalListViewContentRoot.transform);
			AddressBookDebugListItemView view = obj.GetComponent<AddressBookDebugListItemView>();
			view.ShowStatusIcon(false);
			view.ShowAvatarIcon(true);
			view.SetNameText("Name: " + id);
			view.SetIdText("Id: " + id);
			view.SetLocationText("Location: ");
			view.SetCountText("Count: ");
			view.ShowLocationIcon(false);

			idAndDebugListItemDictionary.Add(id.ToString(), obj);
			return obj;
		}
		public void ShowDebugVerticalList(bool bShow)
		{
			// Goes through AddressBookCommonUtils.SetGameObjectActive rather than the local
			// helper. Unlike the full view switches, it leaves CurrentActiveRightView unchanged.
			AddressBookCommonUtils.SetGameObjectActive(debugVerticalListViewUIRoot, bShow);
		}
		public void CleanDebugListContentView()
		{
			// Destroys only the rows tracked in the dictionary, then empties it so the same ids
			// can be added again.
			foreach (var viewItem in idAndDebugListItemDictionary.Values)
			{
				GameObject.Destroy(viewItem);
			}
			idAndDebugListItemDictionary.Clear();
		}
		public GameObject GetDebugListItemGameObject(string id)
		{
			// Returns null for an unknown id instead of throwing.
			if (idAndDebugListItemDictionary.ContainsKey(id))
			{
				return idAndDebugListItemDictionary[id];
			}
			return null;
		}

		#endregion (AddressBookDetailAreaDebugVerticalListView)

		#region AddressBookDetailAreaEditChatMemberListView
		[Header("AddressBookDetailAreaEditChatMemberListView" )]
		[SerializeField]
		GameObject memberSelectedTitle;
		[SerializeField]
		TextMeshProUGUI memberSelectedTitleText;
		[SerializeField]
		GameObject userChatItemMemberLPrefab;
		[SerializeField]
		GameObject userChatItemMemberLSpawnRoot;
		[SerializeField]
		InteractButton nextCreateButton;
		[SerializeField]
		TextMeshProUGUI nextCreateButtonText;

		/// <summary>
		/// Set by UpdateNextButtonMode. Unlike the next two fields, it is not read by the label
		/// code in this section.
		/// </summary>
		private bool isCreateNewChatGroupMode = true;
		/// <summary>
		/// Kept so that ChangeEditChatMemberListViewLanguage can rebuild the "members selected"
		/// title with the current count in the new language.
		/// </summary>
		private int selectedMembersNumber;

		public void ChangeEditChatMemberListViewLanguage()
		{
			// The localized title is a format string with the count as {0}. For example, three
			// selected members fill {0} with 3.
			string strChatMemberSelected = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Members_Selected"), selectedMembersNumber);
			SetText(memberSelectedTitleText, strChatMemberSelected);
			SetText(nextCreateButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Select_Members_Next_Btn"));  // 使用文案.
		}
		/// <summary>
		/// Fetch Current Chatroom to Create New / Add User Chat Member for New Group Chatroom.
		/// </summary>
		/// <param name="friend"></param>
		/// <returns></returns>
		public GameObject AddUserChatItemMemberL(IUser friend)
		{
			if (userChatItemMemberLPrefab != null)
			{
				// The new member item is moved to index 0, so the most recently added item appears
				// first. The caller configures the returned object.
				var obj = GameObject.Instantiate(userChatItemMemberLPrefab, userChatItemMemberLSpawnRoot.transform); 
				obj.transform.SetAsFirstSibling(); 
				return obj;
			}
			return null;
		}
		/// <summary>
		/// [Important] :  Setter for Next Button to Create a New Group. 200/L 
		/// </summary>
		/// <param name="isCreateGroupChat"></param>
		public void UpdateNextButtonMode(bool isCreateGroupChat = true)
		{
			// Only stores the flag; no label is refreshed here.
			isCreateNewChatGroupMode = isCreateGroupChat;
		}
		/// <summary>
		/// Setter for Next Button Status to Create a New Chat Group. 200/L
		/// </summary>
		/// <param name="value"></param>
		public void SetGroupNextButtonInteractable(bool value)
		{
			// SetBtnEnable is called only when IsEnable differs from the requested value.
			if (nextCreateButton != null && nextCreateButton.IsEnable != value)
			{
				nextCreateButton.SetBtnEnable(value);
			}
		}
		/// <summary>
		/// Setter for Member User Selected Number to Change the Selected Title Text.
		/// </summary>
		/// <param name="value"></param>
		public void SetEditChatMemberListSelectCount(int value)
		{
			// Stores the count first so that later language refreshes reuse it, then updates the
			// title right away.
			selectedMembersNumber = value;
			string strChatMemberSelected = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Members_Selected"), selectedMembersNumber);
			SetText(memberSelectedTitleText, strChatMemberSelected);
		}
		private string GenerateNextButtonString()
		{
			// Formats from the edit-user-list section's mode flag, its confirm strings and
			// selectedUserNumber.
			return String.Format(isCreateNewGroupMode ? confirmCreateString : confirmAddString, selectedUserNumber);
		}

		#endregion (AddressBookDetailAreaEditChatMemberListView)

		#region AddressBookDetailAreaEditNickNameView
		[Header("AddressBookDetailAreaEditNickNameView" )]
		[SerializeField]
		TextMeshProUGUI editNickNameTitleText;
		[SerializeField]
		TextMeshProUGUI enterNickNameInputFieldPlaceHolderText;		// 填字處的灰字
		[SerializeField]
		TMP_InputField enterNickNameInputFieldText;					// 可以打字會出現的字
		[SerializeField]
		TextMeshProUGUI nickNameErrorText;							// 錯誤訊息提示文案
		[SerializeField]
		TextMeshProUGUI nickNameLengthText;							// n/N 字串長度提示文案
		[SerializeField]
		InteractButton saveNickNameButton;
		[SerializeField]
		GameObject removeNickNameButton;
		/// <summary>
		/// Holds the last name written through SetNickNameToInputField. Only its length feeds the
		/// counter.
		/// </summary>
		private string nickNameCache = "";
		/// <summary>
		/// The error is stored as a LanguageManager key rather than as text, and it is resolved
		/// when set.
		/// </summary>
		private string nickNameErrorKey = "";
		/// <summary>
		/// Used only as the denominator in the "n/20" counter; nothing here truncates input to it.
		/// </summary>
		private int maxNickNameLength = 20;
		public void SetEditNickNameTitle(string name)
		{
			SetText(editNickNameTitleText, name);
		}
		/// <summary>
		/// The save button's enabled state and the remove button's visibility always follow the
		/// same flag. saveNickNameButton is used without a null check.
		/// </summary>
		public void SetChangedNickNameUiMode(bool bChangedChar)
		{
			if (!bChangedChar)
			{
				saveNickNameButton.SetBtnEnable(false);
				SetGameObjectActive(removeNickNameButton, false);
			}
			else
			{
				saveNickNameButton.SetBtnEnable(true);
				SetGameObjectActive(removeNickNameButton, true);
			}
		}
		/// <summary>
		/// The placeholder shows the current nickname as grey hint text while the field is empty.
		/// </summary>
		public void SetEditNickNameInputFieldPlaceHolder(string currentNickName)
		{
			enterNickNameInputFieldPlaceHolderText.text = currentNickName;
		}
		/// <summary>
		/// Clears the cache, the error key and the field, then rewrites the counter and the error
		/// text from the cleared state. The counter shows "0/20" afterwards.
		/// </summary>
		public void ResetNickNameInputField()
		{
			nickNameCache = string.Empty;
			nickNameErrorKey = string.Empty;
			SetText(enterNickNameInputFieldText, string.Empty);
			SetText(nickNameLengthText, $"{nickNameCache.Length}/{maxNickNameLength}");
			SetText(nickNameErrorText, string.IsNullOrEmpty(nickNameErrorKey) ? string.Empty : LanguageManager.Instance.GetTextValue(nickNameErrorKey));
		}
		public void SetNickNameToInputField(string name)
		{
			// The counter counts UTF-16 characters. For example, a five-letter name shows "5/20".
			nickNameCache = name;
			SetText(enterNickNameInputFieldText, name);
			SetText(nickNameLengthText, $"{nickNameCache.Length}/{maxNickNameLength}");
		}
		public void SetNickNameErrorHintText(string value)
		{
			nickNameErrorKey = value;
			// A null or empty key clears the message. Any other key is localized at the moment of
			// the call.
			SetText(nickNameErrorText, string.IsNullOrEmpty(nickNameErrorKey) ? string.Empty : LanguageManager.Instance.GetTextValue(nickNameErrorKey));
		}
        #endregion (AddressBookDetailAreaEditNickNameView)

        #region AddressBookDetailAreaEditUserListView
        [Header("AddressBookDetailAreaEditUserListView" )]
		[SerializeField]
		GameObject editFriendListViewUIRoot;
        [SerializeField]
        GameObject addFriendTitle;
        [SerializeField]
        GameObject optionTitle;
        [SerializeField]
        TextMeshProUGUI addFriendTitleText;
        [SerializeField]
        TextMeshProUGUI addFriendOptionText;
        [SerializeField]
        GameObject userTagItemPrefab;
        [SerializeField]
        GameObject userTagItemSpawnRoot;
        [SerializeField]
        InteractButton createButton;
        [SerializeField]
        TextMeshProUGUI cancelEditUserListButtonText;
        [SerializeField]
        TextMeshProUGUI createEditUserListButtonText;
		/// <summary>
		/// Chooses between the create and add format strings in GenerateConfirmButtonString. It is
		/// stored by UpdateConfirmButtonMode.
		/// </summary>
		private bool isCreateNewGroupMode = true;
		/// <summary>
		/// English defaults that ChangeEditUserListViewLanguage replaces with localized format
		/// strings that take the selected count.
		/// </summary>
		private string confirmAddString = "Add";
		private string confirmCreateString = "Create";
        /// <summary>
        /// Number of selected users. SetEditUserListSelectCount updates it and it is formatted into
        /// the confirm button label.
        /// </summary>
        private int selectedUserNumber;
		public void ChangeEditUserListViewLanguage()
		{
			SetText(addFriendTitleText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Create_Group_AddUser_Title"));
			SetText(addFriendOptionText, LanguageManager.Instance.GetTextValue("STRING_CallOutHint_Click"));
			SetText(cancelEditUserListButtonText, LanguageManager.Instance.GetTextValue("STRING_BtnHint_Cancel"));
			// Both localized strings are format strings with the selected count as {0}. They are
			// cached here so that later count changes can reformat them without another lookup.
			confirmAddString = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_AddMember_Number_Btn");
			confirmCreateString = LanguageManager.Instance.GetTextValue("STRING_AddressBook_CreateGroup_AddUser_Number_Btn");
			// The confirm button label is rebuilt immediately so that it switches to the new
			// language with the current mode and count.
			SetText(createEditUserListButtonText, GenerateConfirmButtonString());
		}
        public GameObject AddUserTagItem(IUser friend)
        {
            if (userTagItemPrefab != null)
            {
                // The tag item is appended under userTagItemSpawnRoot and returned for the caller
                // to configure. The root must be assigned whenever the prefab is.
                var obj = GameObject.Instantiate(userTagItemPrefab, userTagItemSpawnRoot.transform);
				return obj;
            }
            return null;
        }
		public void UpdateConfirmButtonMode(bool isCreateGroupChat = true)
		{
			// Only stores the mode. The label changes at the next SetEditUserListSelectCount or
			// ChangeEditUserListViewLanguage call.
			isCreateNewGroupMode = isCreateGroupChat;
		}
        public void SetTagCreateButtonInteractable(bool value)  //881502
        {
            // Calls SetBtnEnable only when the button's current IsEnable differs, as the
            // next-button setter does.
            if (createButton != null && createButton.IsEnable != value)
            {
				createButton.SetBtnEnable(value);
            }
        }
		public void SetEditUserListSelectCount(int value)
		{
			selectedUserNumber = value;
			// Stores the count before formatting so that the label and later language refreshes
			// agree.
			SetText(createEditUserListButtonText, GenerateConfirmButtonString());
		}
        private string GenerateConfirmButtonString()
		{
			// Worked example: before any language refresh, confirmCreateString is "Create" with no
			// placeholder, so String.Format returns "Create" for any count. After the refresh, the
			// localized string fills its {0} with selectedUserNumber.
			return String.Format(isCreateNewGroupMode ? confirmCreateString : confirmAddString, selectedUserNumber);
		}
		#endregion (AddressBookDetailAreaEditUserListView)

		#region AddressBookDetailAreaEmptyView
		[Header("AddressBookDetailAreaView" )]
		[SerializeField]
		GameObject emptyProfileUIRoot;
		/// <summary>
		/// Overlay activated only by the private EnableEmptyProfileUI when showFavoriteGrayout is
		/// true, which happens on the FavoriteList tab.
		/// </summary>
		[SerializeField]
		GameObject favoriteGrayout;
		[SerializeField]
		TextMeshProUGUI profileEmptyText;
		/// <summary>
		/// DisplayRejectUI tints this logo while a reject banner shows. The empty views reset it to
		/// the neutral colour.
		/// </summary>
		[SerializeField]
		Image profileLogo;
		[SerializeField]
		GameObject RightEmptyGroupUI;
		[SerializeField]
		GameObject RightEmptySearchUI;
		public void ChangeEmptyViewLanguage()
		{
			// Re-localizes whichever key SetEmptyTextKey stored last, so a reject banner or a
			// chat-empty key survives a language switch.
			SetText(profileEmptyText, LanguageManager.Instance.GetTextValue(emptyTextKey));
		}
		public void SetEmptyTextKey(string theKey = "STRING_AddressBook_ContacList_Detail_Empty_Title")
		{
			// Stores the key before looking it up so that ChangeEmptyViewLanguage can repeat the
			// lookup later. Without an argument, the default contact-list empty title is used.
			emptyTextKey = theKey;
			SetText(profileEmptyText, LanguageManager.Instance.GetTextValue(emptyTextKey));
		}
		#endregion (AddressBookDetailAreaEmptyView)

		#region AddressBookDetailAreaExampleVerticalListView
		[Header("AddressBookDetailAreaExampleVerticalListView" )]
		[SerializeField]
		GameObject exampleVerticalListViewUIRoot;
		[SerializeField]
		GameObject exampleVerticalListViewContentRoot;
		[SerializeField]
		GameObject exampleVerticalListItemPrefab;
		Dictionary<string, GameObject> idAndExampleListItemDictionary = new Dictionary<string, GameObject>();

		// Recycle List Example
		private PolyAndCode.UI.RecyclableScrollRect _recyclableScrollRect;
		private AddressBookExampleRecycleListDatasetHelper _recycleDatasetHelper;
		public void ChangeDetailAreaExampleVerticalListLanguage()
		{
		}
		/// <summary>
		/// Same as the debug row builder, but uses the example prefab and item view and activates
		/// the created object explicitly before returning it.
		/// </summary>
		public GameObject addExampleVerticalListItem(string id)
		{
			GameObject obj = GameObject.Instantiate(exampleVerticalListItemPrefab, exampleVerticalListViewContentRoot.transform);
			AddressBookExampleListItemView view = obj.GetComponent<AddressBookExampleListItemView>();
			view.ShowStatusIcon(false);
			view.ShowAvatarIcon(true);
			view.SetNameText("Name: " + id);
			view.SetIdText("Id: " + id);
			view.SetLocationText("Location: ");
			view.SetCountText("Count: ");
			view.ShowLocationIcon(false);

			// Dictionary.Add throws on a repeated id until CleanExampleListContentView clears the
			// map.
			idAndExampleListItemDictionary.Add(id.ToString(), obj);
			obj.SetActive(true); 
			return obj;
		}
		public void ShowExampleVerticalList(bool bShow)
		{
			AddressBookCommonUtils.SetGameObjectActive(exampleVerticalListViewUIRoot, bShow);
		}

		public void CleanExampleListContentView()
		{
			foreach (var viewItem in idAndExampleListItemDictionary.Values)
			{
				GameObject.Destroy(viewItem);
			}
			idAndExampleListItemDictionary.Clear();
		}

		public GameObject GetExampleListItemGameObject(string id)
		{
			if (idAndExampleListItemDictionary.ContainsKey(id))
			{
				return idAndExampleListItemDictionary[id];
			}
			return null;
		}

        /// <summary>
        /// The scroll rect is searched among the children, inactive ones included, so it is found
        /// while the example list is hidden. The dataset helper must sit on the root object itself.
        /// exampleVerticalListViewUIRoot must be assigned, because Start dereferences it.
        /// </summary>
        private void Start()
        {
			_recyclableScrollRect = exampleVerticalListViewUIRoot.GetComponentInChildren<PolyAndCode.UI.RecyclableScrollRect>(true);
            _recycleDatasetHelper = exampleVerticalListViewUIRoot.GetComponent<AddressBookExampleRecycleListDatasetHelper>();
            Debug.Log($"[AddressBookDetailAreaExampleVerticalListView::Awake] _recyclableScrollRect={_recyclableScrollRect}");
            Debug.Log($"[AddressBookDetailAreaExampleVerticalListView::Awake] _recycleDatasetHelper={_recycleDatasetHelper}");
        }

		/// <summary>
		/// Callers use this to decide whether the recyclable path is available. Both components
		/// must have been found.
		/// </summary>
		public bool IsRecycleScrollRect()
		{
			return _recyclableScrollRect != null &&
                _recycleDatasetHelper != null;
        }

		public PolyAndCode.UI.RecyclableScrollRect GetRecycleScrollRect()
		{
			return _recyclableScrollRect;
        }

		public AddressBookExampleRecycleListDatasetHelper GetRecycleDatasetHelper()
		{
			return _recycleDatasetHelper;
        }
        #endregion (AddressBookDetailAreaExampleVerticalListView)

        #region AddressBookDetailAreaFriendFriendsListView
        [Header("AddressBookDetailAreaFriendFriendsListView" )]
		[SerializeField]
		GameObject friendFriendsListViewUIRoot;
		[SerializeField]
		GameObject friendFriendsListViewContentRoot;
		[SerializeField]
		GameObject friendItemPrefab;
		[SerializeField]
		TextMeshProUGUI title;  // 先把名字 Bind 上去
		/// <summary>
		/// Items in insertion order. SetFriendMutualCount indexes into this list, and
		/// AddChatGroupMemberItem appends to it as well, so indexes count items from both lists
		/// until CleanFriendFriendContentView clears it.
		/// </summary>
		List<GameObject> friendGameObjectList = new List<GameObject>();
		public void ChangeDetailAreaFriendFriendsViewLanguage()
		{
		}
		public void CleanFriendFriendContentView()
		{
			// Destroys every child of the friend list content root and clears friendGameObjectList
			// entirely. That clears entries added by AddChatGroupMemberItem too, although those
			// objects live under another root and are not destroyed here.
			foreach (Transform child in friendFriendsListViewContentRoot.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
			friendGameObjectList.Clear();
		}
		public void SetFriendListTitle(string name, int count)
		{
			// A null name blanks the title. Otherwise the localized format receives the name as
			// {0} and the count as {1}.
			if (name == null) 
			{ 
				title.text = "";
				return;            
			}
			title.text = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Friend_Mutual_Friends_Title"), name, count);
		}

		public GameObject AddFriendItem(IUserRelationship friend)
		{
			// The prefab must carry AddressBookUserContactFriendItemLController, which is used
			// without a null check.
			var obj = GameObject.Instantiate(friendItemPrefab, friendFriendsListViewContentRoot.transform);
			obj.GetComponent<AddressBookUserContactFriendItemLController>().SetFriendItem(friend);
			friendGameObjectList.Add(obj);
			return obj;
		}

		/// <summary>
		/// Add 防呆: Invite Card
		/// </summary>
		/// <param name="friend"></param>
		/// <param name="mutualCount"></param>
		/// <returns></returns>
		public GameObject AddFriendItem(IUserRelationship friend, int mutualCount)
		{
			var obj = GameObject.Instantiate(friendItemPrefab, friendFriendsListViewContentRoot.transform);
			// Same as the single-argument overload, but the mutual-friend count is passed to the
			// item at creation.
			obj.GetComponent<AddressBookUserContactFriendItemLController>().SetFriendItem(friend, mutualCount);
			friendGameObjectList.Add(obj);
			return obj;
		}

		public void SetFriendMutualCount(int idx, int mutualCount)
		{
			// idx is the position in friendGameObjectList. An index outside the list throws
			// ArgumentOutOfRangeException.
			friendGameObjectList[idx].GetComponent<AddressBookUserContactFriendItemLController>().SetMutualCount(mutualCount);
		}
		#endregion (AddressBookDetailAreaFriendFriendsListView)

		#region AddressBookDetailAreaLoadingView
		[Header("AddressBookDetailAreaLoadingView" )]
		[SerializeField]
		GameObject loadingScreenUIRoot;
		/// <summary>
		/// Empty, but still called from ChangeLanguage.
		/// </summary>
		public void ChangeLoadingViewLanguage()
		{
		}
		#endregion (AddressBookDetailAreaLoadingView)

		#region AddressBookDetailAreaProfileView
		[Header("AddressBookDetailAreaProfileView" )]
		[SerializeField]
		GameObject profileUIRoot;
		[SerializeField]
		GameObject editNickNameUIRoot;
		[Header(" |-Avatar" )]
		[SerializeField]
		Sprite profileDefaultFullBodyAvatarSprite;
		[SerializeField]
		Image profileFullBodyAvatarImage;
		[Header(" |-Names" )]
		[SerializeField]
		TextMeshProUGUI profileNickNameText;
		[SerializeField]
		TextMeshProUGUI profileDisplayNameText;
		[SerializeField]
		TextMeshProUGUI profileViewPreferredNameText;
		[Header(" |-Options" )]
		[SerializeField]
		GameObject profileOptionsUIRoot;
		[SerializeField]
		GameObject profileOptionsButton;
		[SerializeField]
		GameObject profileOptionsButtonCircle;
		[SerializeField]
		GameObject profileOptionsMenu;
		[SerializeField]
		GameObject switchFavoriteRoot;
		[SerializeField]
		GameObject switchFavoriteON;
		[SerializeField]
		GameObject switchFavoriteOFF;
		
		[Header(" |-Status & Location" )]
		[SerializeField]
		GameObject profileStatusOnlineIcon;
		[SerializeField]
		GameObject profileStatusIdleIcon;
		[SerializeField]
		GameObject profileStatusAwayIcon;
		[SerializeField]
		GameObject profileStatusBusyIcon;
		[SerializeField]
		GameObject profileStatusBRBIcon;
		[SerializeField]
		GameObject profileStatusDNDIcon;
		[SerializeField]
		GameObject profileStatusOfflineIcon;
		[SerializeField]
		TextMeshProUGUI profileOnlineStatusText;
		[SerializeField]
		GameObject profileLocationRoot;
		[SerializeField]
		TextMeshProUGUI profileLocationText;
		[Header(" |-Buttons" )]
		[SerializeField]
		GameObject profileFriendButtonsUIRoot;
		[SerializeField]
		GameObject profileChatButton;
		[SerializeField]
		GameObject profileHomeButton;
		[SerializeField]
		GameObject profileTalkButton;
		[SerializeField]
		GameObject profileBackButton;

		[SerializeField]
		GameObject profileInstantInviteButton;
		[SerializeField]
		GameObject profileCancelInstantInviteButton;
		[SerializeField]
		TextMeshProUGUI profileCancelInstantInviteStatusInfo;
		[SerializeField]
		TextMeshProUGUI profileCancelInstantInviteCountDownInfo;

		[SerializeField]
		GameObject profileVisitButton;
		[SerializeField]
		TextMeshProUGUI profileVisitButtonHintVisit;
		[SerializeField]
		TextMeshProUGUI profileVisitButtonHintJoin;

		[SerializeField]
		GameObject profileAddFriendButton;
		[SerializeField]
		GameObject profileAddFriendButtonPlusIcon;
		[SerializeField]
		GameObject profileAddFriendButtonCheckIcon;
		[SerializeField]
		GameObject profileRetractButton;                 // 縮回 Sent Request 的 Button

		[SerializeField]
		GameObject profileBlockFriendButton;
		[SerializeField]
		GameObject profileRequestSentButton;
		[SerializeField]
		GameObject profileDefaultFullBodyAvatar;
		[SerializeField]
		GameObject profileViewMoreButton;
		[SerializeField]
		InteractButton profileAddNickNameButton;
		[SerializeField]
		TextMeshProUGUI profileAddFriendButtonText;
		[SerializeField]
		TextMeshProUGUI profileOptionsMenuUnfriendButtonText;
		[SerializeField]
		TextMeshProUGUI profileLoadingText;
		[SerializeField]
		GameObject profileReceiveRequestButtonsUIRoot;
		[SerializeField]
		GameObject profileAcceptButton;
		[SerializeField]
		GameObject profileDenyButton;
		[SerializeField]
		GameObject profileBlockReceivedFriendButton;
		[Header(" |-Friend's Friends" )]
		[SerializeField]
		GameObject friendFriendsRoot;
		[SerializeField]
		TextMeshProUGUI friendCountAndMutualCount;
		[SerializeField]
		GameObject[] friendHeadIcons;
		[SerializeField]
		GameObject friendHeadCounts;
		/// <summary>
		/// Set by SetTargetUser. It chooses the add-or-edit nickname label and lets SetHeadIcon
		/// discard downloads that finish after the profile has switched to someone else.
		/// </summary>
		IUserRelationship targetUser;

		/// <summary>
		/// Two users count as the same when their PreferredUsername values match. targetUser must
		/// have been set before this runs.
		/// </summary>
		private bool IsTargetUser(IUserRelationship user)
		{
			if (targetUser.PreferredUsername != user.PreferredUsername)
			{
				return false;
			}
			return true;
		}

		public void ChangeProfileViewLanguage()
		{
			if (profileOptionsMenuUnfriendButtonText != null)
			{
				profileOptionsMenuUnfriendButtonText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Unfriend_Btn");
			}
			if (profileLoadingText != null)
			{
				// The loading text is localized here together with the unfriend option label.
				profileLoadingText.text = LanguageManager.Instance.GetTextValue("STRING_WebPage_Searching_HintText Btn");
			}
		}

		/// <summary>
		/// Toggles the GameObject of the full-body avatar image. profileFullBodyAvatarImage must be
		/// assigned.
		/// </summary>
		public void EnableDefaultAvatarImage()
		{
			SetGameObjectActive(profileFullBodyAvatarImage.gameObject, true);
		}
		public void DisableDefaultAvatarImage()
		{
			SetGameObjectActive(profileFullBodyAvatarImage.gameObject, false);
		}
		public void SetProfileUserNickName(string nickName)
		{
			profileNickNameText.text = nickName;
		}
		/// <summary>
		/// An empty or null nickname hides the nickname label instead of showing blank text. The
		/// display and preferred names are written even when empty.
		/// </summary>
		public void SetProfileUser(string nickName, string displayName,string preferredName, Sprite fullBodyAvatarSprite)
		{
			if (string.IsNullOrEmpty(nickName))
			{
				SetGameObjectActive(profileNickNameText.gameObject, false);
			}
			else
			{
				SetGameObjectActive(profileNickNameText.gameObject, true);
				profileNickNameText.text = nickName;
			}

			if (profileDisplayNameText != null)
			{
				profileDisplayNameText.text = displayName;
			}
			if (profileViewPreferredNameText != null)
			{
				profileViewPreferredNameText.text = preferredName;
			}
			if (profileFullBodyAvatarImage != null)
			{
				// A null avatar falls back to the default sprite. If that is also unset, the image
				// keeps whatever sprite it showed before.
				if (fullBodyAvatarSprite != null)
				{
					profileFullBodyAvatarImage.sprite = fullBodyAvatarSprite;
				}
				else if (profileDefaultFullBodyAvatarSprite != null)
				{
					profileFullBodyAvatarImage.sprite = profileDefaultFullBodyAvatarSprite;
				}
			}
		}

		/// <summary>
		/// 設定Show Profile上的按鈕是否可以點擊 
		/// (2024/10/3 只修改這邊的Disable邏輯，雖然程式上Disable了，但是在Log上沒看到會有任何的Interaction回應，先把邏輯加上去，但是真實按下的反應再確認，也就是 host) host - 881404
		/// </summary>
		/// <param name="isEnableInstantInviteButton">是否顯示 Join 的按鈕（Host）</param>
		/// <param name="isEnableVisitButton">是否顯示 Visit 的按鈕（Guest）</param>
		/// <param name="visitButtonDisableHintText">Visit 的提醒（Guest）</param>
		/// <param name="instantInviteButtonDisableHintText">Join 的提醒（Host）</param>
		public void EnableProfileFriendButtons(bool isEnableInstantInviteButton, bool isEnableVisitButton, string visitButtonDisableHintText = "", string instantInviteButtonDisableHintText = "")
		{
			// Shows the friend button group and sets each button's enabled state and disabled
			// hint. It then hides the receive-request and add-friend groups, which leaves the
			// friend state as the only visible button set.
			SetGameObjectActive(profileFriendButtonsUIRoot, true);
			if (profileInstantInviteButton != null)
			{
				InteractButton instantInviteButton = profileInstantInviteButton.GetComponent<InteractButton>();
				if (instantInviteButton != null)
				{
					instantInviteButton.SetBtnEnable(isEnableInstantInviteButton);
					instantInviteButton.SetHintTextWhenDisabled(instantInviteButtonDisableHintText);
				}
			}
			if (profileVisitButton != null)
			{
				InteractButton button = profileVisitButton.GetComponent<InteractButton>();
				if (button != null)
				{
					button.SetBtnEnable(isEnableVisitButton);
					button.SetHintTextWhenDisabled(visitButtonDisableHintText);
				}
				// The visit hint is shown only while visit is enabled. When visit is disabled, the
				// join hint is left as it was.
				profileVisitButtonHintVisit.enabled = isEnableVisitButton;
				if (isEnableVisitButton)
				{
					profileVisitButtonHintJoin.enabled = false;
				}
			}
			SetGameObjectActive(profileReceiveRequestButtonsUIRoot, false);
			SetGameObjectActive(profileAddFriendButton, false);
		}
		/// <summary>
		/// The join state reuses the visit button object: enabling it shows the join hint and hides
		/// the visit hint.
		/// </summary>
		public void EnableJoinButton(bool enable, string btnHintText)
		{
			if (profileVisitButton != null)
			{
				InteractButton button = profileVisitButton.GetComponent<InteractButton>();
				if (button != null)
				{
					button.SetBtnEnable(enable);
					button.SetHintTextWhenDisabled(btnHintText);
				}
				profileVisitButtonHintJoin.enabled = enable;
				if (enable)
				{
					profileVisitButtonHintVisit.enabled = false;
				}
			}
		}
		/// <summary>
		/// Updates only the disabled-state hint, then forces the visit label on and the join label
		/// off without changing the enabled state.
		/// </summary>
		public void setVisitButtonHint(string btnHintText)
		{
			if (profileVisitButton != null)
			{
				InteractButton button = profileVisitButton.GetComponent<InteractButton>();
				if (button != null)
				{
					button.SetHintTextWhenDisabled(btnHintText);
				}
				profileVisitButtonHintVisit.enabled = true;
				profileVisitButtonHintJoin.enabled = false;
			}
		}

        /// <summary>
        /// Changes the enabled state and disabled hint of the profile instant-invite button, not
        /// its visibility.
        /// </summary>
        public void EnableInviteButton(bool enable, string btnHintText = "")
		{
			Debug.Log($"[AddressBookDetailAreaView::EnableInviteButton] {enable}, {btnHintText}");
			if (profileInstantInviteButton != null)
			{
				InteractButton button = profileInstantInviteButton.GetComponent<InteractButton>();
				if (button != null)
				{
					button.SetBtnEnable(enable);
					button.SetHintTextWhenDisabled(btnHintText);
				}
			}
		}

		/// <summary>
		/// Only toggles visibility. btnHintText is only written to the log.
		/// </summary>
		public void ShowInviteButton(bool show, string btnHintText = "") {
			Debug.Log($"[AddressBookDetailAreaView::ShowInviteButton] {show}, {btnHintText}");
			if (profileInstantInviteButton != null)
			{
				profileInstantInviteButton.SetActive(show);
			}
		}

		/// <summary>
		/// Showing the cancel button also enables it, and hiding it also disables it, so a hidden
		/// cancel button never stays clickable.
		/// </summary>
		public void ShowCancelInviteButton(bool show, string btnHintText = "") {
			Debug.Log($"[AddressBookDetailAreaView::ShowCancelInviteButton] {show}, {btnHintText}");
			if (profileCancelInstantInviteButton != null)
			{
				profileCancelInstantInviteButton.SetActive(show);

				// 20250306 啟用click事件
				InteractButton button = profileCancelInstantInviteButton.GetComponent<InteractButton>();
				if (button != null)
				{
					button.SetBtnEnable(show);
					button.SetHintTextWhenDisabled(btnHintText);
				}
			}
		}

		public void updateCancelInviteButtonStatusText(bool enabled, string content = "") {
			Debug.Log($"[AddressBookDetailAreaView::updateCancelInviteButtonStatusText] {enabled}, {content}");
			if (profileCancelInstantInviteStatusInfo == null) {
				return;
			}
			profileCancelInstantInviteStatusInfo.enabled = enabled;
			profileCancelInstantInviteStatusInfo.text = content;
		}

		/// <summary>
		/// The countdown shows as seconds in parentheses; for example, 15 displays "(15)".
		/// </summary>
		public void updateCancelInviteButtonCountDownInfo(bool enabled, int seconds = 0) {
			Debug.Log($"[AddressBookDetailAreaView::updateCancelInviteButtonCountDownInfo] {enabled}, {seconds}");
			if (profileCancelInstantInviteCountDownInfo == null) {
				return;
			}
			profileCancelInstantInviteCountDownInfo.enabled = enabled;
			profileCancelInstantInviteCountDownInfo.text = $"({seconds})";
		}

		public void DisableProfileAllButtons()
		{
			SetGameObjectActive(profileFriendButtonsUIRoot, false);
			SetGameObjectActive(profileAddFriendButton, false);
		}
		/// <summary>
		/// In the add-friend state the add button is enabled with the plus icon and the localized
		/// add text. The retract button is shown but disabled because there is no request to
		/// withdraw.
		/// </summary>
		public void EnableProfileAddFriendButtons()
		{
			SetGameObjectActive(profileFriendButtonsUIRoot, false);
			SetGameObjectActive(profileReceiveRequestButtonsUIRoot, false);
			SetGameObjectActive(profileAddFriendButton, true);
			InteractButton button = profileAddFriendButton.GetComponent<InteractButton>();
			if (button != null)
			{
				button.SetBtnEnable(true);
			}
			if (profileAddFriendButtonText != null)
			{
				profileAddFriendButtonText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_AddFriend");
			}
			SetGameObjectActive(profileAddFriendButtonCheckIcon, false);
			SetGameObjectActive(profileAddFriendButtonPlusIcon, true);
			SetGameObjectActive(profileRetractButton, true);
			button = profileRetractButton.GetComponent<InteractButton>();
			if (button != null)
			{
				button.SetBtnEnable(false);
			}
		}
		/// <summary>
		/// In the sent state the add button is disabled with the check icon and the request-sent
		/// text, and the retract button is enabled. profileAddFriendButton and profileRetractButton
		/// must both be assigned.
		/// </summary>
		public void EnableProfileSentRequestButtons()
		{
			SetGameObjectActive(profileFriendButtonsUIRoot, false);
			SetGameObjectActive(profileReceiveRequestButtonsUIRoot, false);
			SetGameObjectActive(profileAddFriendButton, true);
			InteractButton button = profileAddFriendButton.GetComponent<InteractButton>();
			if (button != null)
			{
				button.SetBtnEnable(false);
			}
			if (profileAddFriendButtonText != null)
			{
				profileAddFriendButtonText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_AddFriend_Requestent");
			}
			SetGameObjectActive(profileAddFriendButtonCheckIcon, true);
			SetGameObjectActive(profileAddFriendButtonPlusIcon, false);
			SetGameObjectActive(profileRetractButton, true);
			button = profileRetractButton.GetComponent<InteractButton>();
			if (button != null)
			{
				button.SetBtnEnable(true);
			}
		}
		/// <summary>
		/// Leaves the add-friend button visible and shows the accept and deny group beside it. The
		/// friend button group is hidden.
		/// </summary>
		public void EnableProfileReceiveAddFriendButtons()
		{
			SetGameObjectActive(profileFriendButtonsUIRoot, false);
			SetGameObjectActive(profileAddFriendButton, true);
			SetGameObjectActive(profileReceiveRequestButtonsUIRoot, true);
		}
		public void EnableProfilePrivateTalkButton()
		{
			SetGameObjectActive(profileTalkButton, true);
		}

		/// <summary>
		/// Shows only the options button and leaves the menu as it is.
		/// </summary>
		public void EnableUserProfileOptionsUIRoot()
		{
			SetGameObjectActive(profileOptionsButton, true);
		}
		public void DisableUserProfileOptionsUIRoot()
		{
			SetGameObjectActive(profileOptionsButton, false);
			SetGameObjectActive(profileOptionsMenu, false);
		}
		/// <summary>
		/// Despite its name, shows the button and hides the menu.
		/// </summary>
		public void EnableUserProfileOptionsButton()
		{
			SetGameObjectActive(profileOptionsMenu, false);
			SetGameObjectActive(profileOptionsButton, true);
		}
		/// <summary>
		/// Despite its name, opens the menu and hides the button.
		/// </summary>
		public void DisableUserProfileOptionsButton()
		{
			SetGameObjectActive(profileOptionsMenu, true);
			SetGameObjectActive(profileOptionsButton, false);
		}
		/// <summary>
		/// The ON and OFF children always take opposite states, so exactly one shows.
		/// </summary>
		public void EnableFavoriteSwitch(bool isFavorite)
		{
			SetGameObjectActive(switchFavoriteRoot, true);
			SetGameObjectActive(switchFavoriteON, isFavorite);
			SetGameObjectActive(switchFavoriteOFF, !isFavorite);
		}
		public void DisableFavoriteSwitch()
		{
			SetGameObjectActive(switchFavoriteRoot, false);
		}
		/// <summary>
		/// Opens the menu with its highlight circle. The nickname button reads "edit" when
		/// targetUser already has a nickname and "add" otherwise, and it keeps its old text when no
		/// target user is set.
		/// </summary>
		public void EnableUserProfileOptionsMenu()
		{
			SetGameObjectActive(profileOptionsMenu, true);
			SetGameObjectActive(profileOptionsButton, true);
			SetGameObjectActive(profileOptionsButtonCircle, true);
			if(targetUser != null) 
			{
				if (!string.IsNullOrEmpty(targetUser.NickName))
				{
					profileAddNickNameButton.SetText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Detail_Edit_NickName"));
				}
				else 
				{ 
					profileAddNickNameButton.SetText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Detail_Add_NickName"));
				}
			}
		}
		/// <summary>
		/// Closes the menu but keeps the options button visible, dropping only the highlight
		/// circle.
		/// </summary>
		public void DisableUserProfileOptionsMenu()
		{
			SetGameObjectActive(profileOptionsMenu, false);
			SetGameObjectActive(profileOptionsButton, true);
			SetGameObjectActive(profileOptionsButtonCircle, false);
		}

		public void EnableProfileBackButton()
		{
			SetGameObjectActive(profileBackButton, true);
		}
		public void DisableProfileBackButton()
		{
			SetGameObjectActive(profileBackButton, false);
		}

		// ---------------------------
		// Online Status
		// ---------------------------
		#region Status
		/// <summary>
		/// enable the game objects which matched to the parameter
		/// </summary>
		/// <param name="status"> the actual status about user. </param>
		private void UpdateStatusIcon(ProfileStatus status)
		{
			// All seven icons are switched off first so the switch can leave exactly one visible.
			// Unknown and any unlisted status fall through to the offline icon.
			SetGameObjectActive(profileStatusOnlineIcon, false);
			SetGameObjectActive(profileStatusIdleIcon, false);
			SetGameObjectActive(profileStatusAwayIcon, false);
			SetGameObjectActive(profileStatusBRBIcon, false);
			SetGameObjectActive(profileStatusBusyIcon, false);
			SetGameObjectActive(profileStatusDNDIcon, false);
			SetGameObjectActive(profileStatusOfflineIcon, false);
			switch (status)
			{
				case ProfileStatus.Online:
					SetGameObjectActive(profileStatusOnlineIcon, true);
					break;
				case ProfileStatus.Idle:
					SetGameObjectActive(profileStatusIdleIcon, true);
					break;
				case ProfileStatus.Away:
					SetGameObjectActive(profileStatusAwayIcon, true);
					break;
				case ProfileStatus.BRB:
					SetGameObjectActive(profileStatusBRBIcon, true);
					break;
				case ProfileStatus.Busy:
					SetGameObjectActive(profileStatusBusyIcon, true);
					break;
				case ProfileStatus.DND:
					SetGameObjectActive(profileStatusDNDIcon, true);
					break;
				case ProfileStatus.Offline:
					SetGameObjectActive(profileStatusOfflineIcon, true);
					break;
				default:
					SetGameObjectActive(profileStatusOfflineIcon, true);
					break;
			}
		}

		public void SetStatusOnline()
		{
			profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_Online"); // Online
			UpdateStatusIcon(ProfileStatus.Online);
		}
		public void SetStatusOffline()
		{
			profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_UserProfile_Status_Offline"); // Offline
			UpdateStatusIcon(ProfileStatus.Offline);
		}
		public void SetStatusAway()
		{
			// Away, Idle and Unknown write fixed English text, whereas the other statuses use
			// LanguageManager keys.
			profileOnlineStatusText.text = "Away"; // Away
			UpdateStatusIcon(ProfileStatus.Away);
		}
		public void SetStatusBusy()
		{
			profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_OwnerStatus_Busy"); // Busy
			UpdateStatusIcon(ProfileStatus.Busy);
		}
		public void SetStatusIdle()
		{
			profileOnlineStatusText.text = "Idle";
			UpdateStatusIcon(ProfileStatus.Idle);
		}
		public void SetStatusBeRightBack()
		{
			profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_SyncMenu_Brb"); // BRB
			UpdateStatusIcon(ProfileStatus.BRB);
		}
		public void SetStatusDoNotDistrub()
		{
			profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Privacy_DoNotDisturb"); // DND
			UpdateStatusIcon(ProfileStatus.DND);
		}

		public void SetStatusUnknown()
		{
			profileOnlineStatusText.text = "Unknown!!!";
			UpdateStatusIcon(ProfileStatus.Unknown);
		}
		#endregion

		// ---------------------------
		// Button in Right Profile
		// ---------------------------
		#region Profile Menu and Option Buttons
		/// <summary>
		/// [Private-Chat] 只有一顆 private chat 的按鈕。
		/// </summary>
		/// <param name="value"></param>
		public void SetProfileChatButtonInteractable(bool value)
		{
			// The GameObject overload looks up the InteractButton and changes both its enabled
			// state and its collider.
			SetButtonInteractable(profileChatButton, value);
		}
		public void DisableProfilePrivateTalkButton()
		{
			SetGameObjectActive(profileTalkButton, false); // 881390 : Not supported to chat with strangers.
		}
		/// <summary>
		/// Does nothing when the object is null or carries no InteractButton.
		/// </summary>
		private void SetButtonInteractable(GameObject obj, bool value)
		{
			if (obj != null)
			{
				InteractButton button = obj.GetComponent<InteractButton>();
				if (button != null)
				{
					button.SetBtnEnable(value);
					button.SetColliderEnable(value);
				}
			}
		}
		private void SetButtonInteractable(InteractButton theButton, bool value)
		{
			if (theButton != null)
			{
				theButton.SetBtnEnable(value);
				theButton.SetColliderEnable(value);
			}
		}
		public void SetLocationInfo(string locationInfo)
		{
			// locationInfo
			// location=inspace|<meeting name>
			// location=unknown|
			// location=athome_zh|
			// location=athome_en|
			// location=athome_ja|

			if (locationInfo.IsNullOrEmpty() || locationInfo.Equals("unknown|") || profileLocationText == null)
			{
				EnableLocationInfo(false);
			}
			else 
			{ 
				EnableLocationInfo(true);
				string meetingName = null;
				// Worked example: "inspace|Board Room" splits into two parts, so meetingName is
				// "Board Room". "athome_en|" splits into "athome_en" and an empty second part.
				var locationInfoda = locationInfo.Split('|');
				if (locationInfoda.Length > 1)
				{
					meetingName = locationInfoda[1];
				}

				if (locationInfo.Equals(""))
				{
					profileLocationText.text = "";
				}
				else if (locationInfo.StartsWith("inspace") && !meetingName.IsNullOrEmpty())
                {
					string locationPlaceText = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Someone_Space"), meetingName);
					profileLocationText.text = locationPlaceText;
                }
				else if (locationInfo.StartsWith("athome_"))
				{
					string locationHomeText = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Home");
					profileLocationText.text = locationHomeText;
				}
				else
                {
					// Any other format is shown verbatim, bar included.
					profileLocationText.text = locationInfo;
                }

			}
		}
		public void EnableLocationInfo(bool enable)
		{
			SetGameObjectActive(profileLocationRoot, enable);
		}
		public void EnableViewMoreFriends(bool enable)
		{
			SetGameObjectActive(profileViewMoreButton, enable);
		}
		/// <summary>
		/// Returns false instead of throwing when the menu reference is missing.
		/// </summary>
		public bool IsProfileOptionsMenuOpened()
		{
			if (profileOptionsMenu == null)
			{
				Debug.Log("[AddressBookDetailAreaView::IsProfileOptionsMenuOpened] profileOptionsMenu is null.");
				return false;
			}
			return profileOptionsMenu.gameObject.activeSelf;
		}
		#endregion

		#region Friend-Friends
		// ---------------------------
		// Friend Head
		// ---------------------------
		public void EnableFriendHeadGruoup()
		{
			// Shows the friend-head group with every head icon hidden. SetHeadIcon later reveals
			// icons one by one as their downloads finish.
			SetGameObjectActive(friendFriendsRoot, true);
			for (int i = 0; i < friendHeadIcons.Length; i++)
			{
				SetGameObjectActive(friendHeadIcons[i], false);
			}
		}
		public void DisableFriendHeadGroup()
		{
			SetGameObjectActive(friendFriendsRoot, false);
		}
		public void SetFriendCountAndMutualCount(int count, int mutual)
		{
			var content = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_N_Friends_M_Mutual_Friends"), count, mutual);
			friendCountAndMutualCount.text = content;
			// Worked example with eight icon slots: twelve friends show "+12" on the overflow
			// counter, and five friends hide it. The counter shows the full count, not the number
			// beyond the slots.
			if (count > friendHeadIcons.Length)
			{
				SetGameObjectActive(friendHeadCounts, true);
				// This writes to the TextMeshProUGUI on friendHeadCounts itself, while
				// SetFriendCountOnIcon writes to the text on its second child.
				friendHeadCounts.GetComponent<TextMeshProUGUI>().text = "+" + count.ToString();
			}
			else
			{
				SetGameObjectActive(friendHeadCounts, false);
			}
		}
		public void ClearAllHeadIcons()
		{
			// Each icon is expected to have a first child holding an avatar Image at child 0 and a
			// fallback object at child 1. Both are hidden and the sprite is cleared, so the next
			// profile starts without stale faces.
			int iCount = 0;
			foreach (var og in friendHeadIcons)
			{
				SetGameObjectActive(friendHeadIcons[iCount], false);
				friendHeadIcons[iCount].transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = null;
				SetGameObjectActive(friendHeadIcons[iCount].transform.GetChild(0).gameObject.transform.GetChild(0).gameObject, false);
				SetGameObjectActive(friendHeadIcons[iCount].transform.GetChild(0).gameObject.transform.GetChild(1).gameObject, false);
				SetGameObjectActive(friendHeadCounts, false);
				iCount++;
			}
		}
		public void SetTargetUser(IUserRelationship user)
		{
			this.targetUser = user;
		}
		/// <summary>
		/// An index at or beyond the icon count is logged and ignored. An empty url shows the icon
		/// with its fallback child. Otherwise the image is downloaded at width 256 and the slot is
		/// filled when the download completes.
		/// </summary>
		public void SetHeadIcon(IUserRelationship user, int gameObjIdx, string url)
		{
			if (gameObjIdx >= friendHeadIcons.Length)
			{ 
				Debug.Log($"[AddressBookDetailAreaProfileView][SetHeadIcon] gameObjIdx = {url}  over UI capacity friendHeadIcons.Length={friendHeadIcons.Length}, so not show");
				return;
			}
			if(String.IsNullOrEmpty(url))
            {
                Debug.LogWarning("[AddressBookDetailAreaProfileView][SetHeadIcon] incorrect url = " + url);
                SetGameObjectActive(friendHeadIcons[gameObjIdx], true);
                SetGameObjectActive(friendHeadIcons[gameObjIdx].transform.GetChild(0).gameObject.transform.GetChild(1).gameObject, true);
                gameObjIdx++;
                return;
            }
			Debug.LogWarning($"[AddressBookDetailAreaProfileView][SetHeadIcon] DownloadImage gameObjIdx={gameObjIdx} url = {url}");
			// The download runs asynchronously. Both callbacks capture user and gameObjIdx from
			// this call, so each result lands in the slot it was requested for.
			VRMeetingImageDownloadManager.instance.DownloadImage(url, VRMeetingImageDownloadManager.ResizeLevel.Width_256, (string downloadedUrl, Texture2D texture2D) =>
			{
				Debug.Log($"[AddressBookDetailAreaProfileView][SetHeadIcon][OnDownloadHeadIconCompleted] Download head icon at gameObjIdx={gameObjIdx}  url={downloadedUrl}  texture2D={texture2D}");
				// Results that arrive after the profile switched to another user are dropped,
				// judged by PreferredUsername, so they cannot overwrite the new user's icons.
				if (!IsTargetUser(user))
                {
                    return;
                }
				SetGameObjectActive(friendHeadIcons[gameObjIdx], true);
				if (texture2D != null && downloadedUrl != null)
				{
					if (friendHeadIcons != null && gameObjIdx < friendHeadIcons.Length)
					{
						SetGameObjectActive(friendHeadIcons[gameObjIdx].transform.GetChild(0).gameObject.transform.GetChild(0).gameObject, true);
						// Builds a sprite covering the whole texture with its pivot at the
						// bottom-left corner. A new Sprite is created for every download.
						friendHeadIcons[gameObjIdx].transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = Sprite.Create(texture2D, new Rect(0.0f, 0.0f, texture2D.width, texture2D.height), Vector2.zero);
            			gameObjIdx++;
					}
				}
				else
				{
					Debug.LogWarning($"[AddressBookDetailAreaProfileView][SetHeadIcon][OnDownloadHeadIconCompleted] abnormal texture2D={texture2D}  url={downloadedUrl}");
					// A completed download without a texture or url shows the fallback child
					// instead of the avatar.
					SetGameObjectActive(friendHeadIcons[gameObjIdx].transform.GetChild(0).gameObject.transform.GetChild(1).gameObject, true);
                	gameObjIdx++;
				}
			}, (string failedUrl) =>
			{
				Debug.LogError($"[AddressBookDetailAreaProfileView][SetHeadIcon][OnDownloadHeadIconFailed] Download head icon failed at gameObjIdx={gameObjIdx}  url={failedUrl}");
                SetGameObjectActive(friendHeadIcons[gameObjIdx].transform.GetChild(0).gameObject.transform.GetChild(1).gameObject, true);
                gameObjIdx++;
			});
		}
		public void SetFriendCountOnIcon(int count)
		{
			SetGameObjectActive(friendHeadCounts, true);
			// Writes "+count" to the second child of friendHeadCounts and shows the counter.
			friendHeadCounts.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "+" + count.ToString();
		}
        #endregion (Friend-Friends)
        #endregion (AddressBookDetailAreaProfileView)

        #region AddressBookDetailAreaRejectView
        [Header("AddressBookDetailAreaRejectView" )]
        [SerializeField]
        TextMeshProUGUI profileRejectUIText;
        public void ChangeRejectViewLanguage()
		{
		}
		/// <summary>
		/// Reject banners use DisplayRejectUI but share displayResultUICoroutine with the confirm
		/// banners, so either kind cancels the other.
		/// </summary>
		public void EnableRejectFriendRequestResultUI(Action completedCallback)
		{
			if (displayResultUICoroutine != null)
			{
				StopCoroutine(displayResultUICoroutine);
				displayResultUICoroutine = null;
			}
			displayResultUICoroutine = DisplayRejectUI(2f, LanguageManager.Instance.GetTextValue("STRING_AddressBook_ContacList_AddFriend_Request_Rejected_Confirm_Title"), completedCallback);
			StartCoroutine(displayResultUICoroutine);
		}
		public void EnableRetractFriendRequestResultUI(Action completedCallback)
		{
			if (displayResultUICoroutine != null)
			{
				StopCoroutine(displayResultUICoroutine);
				displayResultUICoroutine = null;
			}
			displayResultUICoroutine = DisplayRejectUI(2f, LanguageManager.Instance.GetTextValue("STRING_AddressBook_ContacList_AddFriend_RetractedRequest_Confirm_Title"), completedCallback);
			StartCoroutine(displayResultUICoroutine);
		}
		public void EnableUnfriendResultUI(string friendName, Action completedCallback)
		{
			if (displayResultUICoroutine != null)
			{
				StopCoroutine(displayResultUICoroutine);
				displayResultUICoroutine = null;
			}
			// The localized format receives the unfriended user's name as {0}.
			displayResultUICoroutine = DisplayRejectUI(2f, string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Unfriend_Confirm_Title"), friendName), completedCallback);
			StartCoroutine(displayResultUICoroutine);
		}
		/// <summary>
		/// Uses the empty profile view as the banner surface: it writes info into the reject text,
		/// tints the logo and shows emptyProfileUIRoot. After the delay it restores the default
		/// empty title and the neutral logo colour but leaves the empty view visible.
		/// </summary>
		private IEnumerator DisplayRejectUI(float second, string info, Action completedCallback = null)
		{
			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			if (profileRejectUIText != null)
			{
				profileRejectUIText.text = info;
			}
			if (profileLogo != null)
			{
				profileLogo.color = new Color32(196, 233, 242, 255);//changing color 
			}
			SetGameObjectActive(emptyProfileUIRoot, true);
			yield return new WaitForSeconds(second);
			// Restores the default contact-list empty title, which also makes it the key that the
			// next language change re-localizes.
			SetEmptyTextKey("STRING_AddressBook_ContacList_Detail_Empty_Title");
			if (profileLogo != null)
			{
				profileLogo.color = new Color32(234, 237, 238, 255);//changing color                                                               
			}  
			completedCallback?.Invoke();
		}
		#endregion (AddressBookDetailAreaRejectView)

		#region AddressBookDetailAreaRsrChatView
		[Header("AddressBookDetailAreaRsrChatView" )]
		[Header(" |-Root RSR" )]
		[SerializeField]
		GameObject rsrVerticalListViewUIRoot;
		[SerializeField]
		GameObject rsrVerticalListViewContentRoot;
		[SerializeField]
		GameObject rsrVerticalListItemPrefab;
		[SerializeField]
		GameObject rsrChatContentViewUIRoot;

		[Header(" |-Root" )]
		[SerializeField]
		GameObject rsrChatEmptyUIRoot;
		[SerializeField]
		GameObject rsrChatMessageRoot;
		[SerializeField]
		RectTransform rsrChatMessageRootRect;
		[SerializeField]
		RectTransform rsrChatContentViewRootRect;

		[Header(" |-Common" )]
		[SerializeField]
		GameObject rsrJoinMeetingsBar;          // 這個會在 Group Chatroom 用到，有其他 Private 的情境會隱藏同時移除欄位。
		[SerializeField]
		TextMeshProUGUI rsrChatContentViewTitleText;
		[SerializeField]
		AddressBookUserItemController[] rsrChatContentViewTitleUserItems;
		[SerializeField]
		Scrollbar rsrChatContentViewScrollBar;
		[SerializeField]
		GameObject rsrChatOptionsButton;
		[Header(" |-Group" )]
		[SerializeField]
		GameObject rsrChatGroupOptionsDropdown;
		[Header(" |-People" )]
		[SerializeField]
		GameObject rsrChatPeopleOptionsDropdown;
		[SerializeField]
		InteractButton rsrChatOptionPeopleUnfriendButton;

		[Header(" |-Translation" )]
		[SerializeField]
		TextMeshProUGUI rsrChatOptionGroupProfileText;
		[SerializeField]
		TextMeshProUGUI rsrChatOptionGroupMuteText;
		[SerializeField]
		TextMeshProUGUI rsrChatOptionGroupInviteText;
		[SerializeField]
		TextMeshProUGUI rsrChatOptionGroupEditNameText;
		[SerializeField]
		TextMeshProUGUI rsrChatOptionGroupDeleteHistoryText;
		[SerializeField]
		TextMeshProUGUI rsrChatOptionGroupUnfriendText;
		[SerializeField]
		TextMeshProUGUI rsrChatOptionPeopleProfileText;
		[SerializeField]
		TextMeshProUGUI rsrChatOptionPeopleMuteText;
		[SerializeField]
		TextMeshProUGUI rsrChatOptionPeopleUnfriendText;
		[SerializeField]
		TextMeshProUGUI rsrChatOptionPeopleDeleteHistoryText;

		[Header(" |-MessageBar" )]
		[SerializeField]
		TMP_InputField rsrChatContentViewEditBoxText;
		[SerializeField]
		TextMeshProUGUI rsrChatContentViewEditBoxPlaceHolderText;
		[SerializeField]
		GameObject rsrChatMessageInputObject;
		[SerializeField]
		GameObject rsrChatMessageAutoTestSendButtonObject;
		[SerializeField]
		GameObject rsrChatMessageSendButtonObject;
		[SerializeField]
		InteractButton rsrChatMessageSendButton;
		[SerializeField]
		GameObject rsrChatMessageOptionButtonObject;
		[SerializeField]
		GameObject rsrChatMessageBlockInputObject;
		[SerializeField]
		TextMeshProUGUI rsrChatMessageBlockInputText;

		[SerializeField]
		GameObject rsrChatMessageOptionsRoot;
		[SerializeField]
		GameObject rsrChatMuteOptionsRoot;
		[SerializeField]
		InteractButton rsrChatMessageOptionClickSendButton;
		[SerializeField]
		TextMeshProUGUI rsrChatMessageOptionClickSendText;
		[SerializeField]
		InteractButton rsrChatMessageOptionEnterSendButton;
		[SerializeField]
		TextMeshProUGUI rsrChatMessageOptionEnterSendText;
		/// <summary>
		/// Cached for ChangeRsrChatViewLanguage, mirroring targetUserName in the plain chat view.
		/// </summary>
		private string rsrTargetUserName = "";
		/// <summary>
		/// Read only when the rsr mute labels are rebuilt; setting it refreshes nothing by itself.
		/// </summary>
		private bool rsrChatMute;

		public bool RsrChatMute
		{
			get { return rsrChatMute; }
			set { rsrChatMute = value; }
		}

		private void ChangeRsrChatViewMuteOptionLanguage()
		{
			// Same label rule as the plain chat view: a muted chat offers Unmute and an unmuted
			// one offers Mute.
			if (RsrChatMute)
			{
				SetText(rsrChatOptionPeopleMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Unmute"));
				SetText(rsrChatOptionGroupMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Unmute"));
			}
			else
			{
				SetText(rsrChatOptionPeopleMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Mute"));
				SetText(rsrChatOptionGroupMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Mute"));
			}
		}
		/// <summary>
		/// Id-to-row map for the rsr list. Add throws on a repeated id until
		/// CleanRsrListContentView clears it.
		/// </summary>
		private Dictionary<string, GameObject> idAndRsristItemDictionary = new Dictionary<string, GameObject>();

		public void ChangeDetailAreaRsrVerticalListLanguage()
		{
		}
		/// <summary>
		/// Builds an rsr row with the example item view and placeholder texts derived from the id,
		/// then activates it.
		/// </summary>
		public GameObject addRsrVerticalListItem(string id)
		{
			GameObject obj = GameObject.Instantiate(rsrVerticalListItemPrefab, rsrVerticalListViewContentRoot.transform);
			AddressBookExampleListItemView view = obj.GetComponent<AddressBookExampleListItemView>();
			view.ShowStatusIcon(false);
			view.ShowAvatarIcon(true);
			view.SetNameText("Name: " + id);
			view.SetIdText("Id: " + id);
			view.SetLocationText("Location: ");
			view.SetCountText("Count: ");
			view.ShowLocationIcon(false);
			idAndRsristItemDictionary.Add(id.ToString(), obj);
			obj.SetActive(true);
			return obj;
		}
		public void ShowRsrVerticalList(bool bShow)
		{
			AddressBookCommonUtils.SetGameObjectActive(rsrVerticalListViewUIRoot, bShow);
		}
		public GameObject GetRsrListItemGameObject(string id)
		{
			if (idAndRsristItemDictionary.ContainsKey(id))
			{
				return idAndRsristItemDictionary[id];
			}
			return null;
		}

		/// <summary>
		/// Found in Awake from rsrVerticalListViewUIRoot. The recyclable rsr methods expect these
		/// two components to be present.
		/// </summary>
		PolyAndCode.UI.RecyclableScrollRect _rsrScrollRect;
		AddressBookRsrRecycleListDatasetHelper _rsrDatasetHelper;

		private void Awake()
		{
			// The inactive-inclusive search finds the scroll rect while the rsr list is hidden.
			// rsrVerticalListViewUIRoot must be assigned, because Awake dereferences it.
			_rsrScrollRect = rsrVerticalListViewUIRoot.GetComponentInChildren<PolyAndCode.UI.RecyclableScrollRect>(true);
			_rsrDatasetHelper = rsrVerticalListViewUIRoot.GetComponent<AddressBookRsrRecycleListDatasetHelper>();
			Debug.Log($"[AddressBookDetailAreaRsrChatView::Awake] _rsrScrollRect={_rsrScrollRect}");
			Debug.Log($"[AddressBookDetailAreaRsrChatView::Awake] _rsrDatasetHelper={_rsrDatasetHelper}");
        }

		public bool IsRsrRecycleScrollRect()
		{
			return _rsrScrollRect != null &&
				_rsrDatasetHelper != null;
		}

		public PolyAndCode.UI.RecyclableScrollRect GetRsrRecycleScrollRect()
		{
			return _rsrScrollRect;
		}

		public AddressBookRsrRecycleListDatasetHelper GetRsrRecycleDatasetHelper()
		{
			return _rsrDatasetHelper;
		}

		/// <summary>
		/// Forwards straight to the recyclable scroll rect, which applies appendMode and invokes
		/// the callback when its refresh finishes. _rsrScrollRect must have been found in Awake.
		/// </summary>
		public void RefreshRsrChatData(PolyAndCode.UI.RecyclingSystem.AppendMode appendMode, Action OnRefreshCompletedCallback)
		{
			_rsrScrollRect.RefreshData(appendMode, OnRefreshCompletedCallback);
		}
		/// <summary>
		/// 設定Chat View上的LOGO文字時，需要用當下語言做轉換
		/// </summary>
		public void ChangeRsrChatViewLanguage()
		{
			SetText(rsrChatOptionPeopleProfileText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_ViewProfile"));
			SetText(rsrChatOptionPeopleUnfriendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Unfriend_Btn"));
			SetText(rsrChatOptionPeopleDeleteHistoryText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Delete_Chat"));

			SetText(rsrChatOptionGroupProfileText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Detail_View_Details"));
			SetText(rsrChatOptionGroupInviteText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invite_Btn"));
			SetText(rsrChatOptionGroupEditNameText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Edit_GroupName"));
			SetText(rsrChatOptionGroupUnfriendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Leave_Chat"));
			SetText(rsrChatOptionGroupDeleteHistoryText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Delete_Chat"));

			SetText(rsrChatMessageOptionClickSendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Option_ClickSend"));
			SetText(rsrChatMessageOptionEnterSendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Option_PressSend"));
			SetText(rsrChatContentViewEditBoxPlaceHolderText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_EnterMessage_Hint"));

			// Rebuilds the blocked-input sentence from the cached rsrTargetUserName, so the name
			// persists across language changes.
			string rsrTargetUserNameLanguage = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_TexttoStranger"), rsrTargetUserName);
			SetText(rsrChatMessageBlockInputText, rsrTargetUserNameLanguage); // 聊天室使用過了, 需要改成一句說明（不能發給陌生人）。
			ChangeRsrChatViewMuteOptionLanguage();
		}
		public void CleanRsrListContentView()
		{
			foreach (var viewItem in idAndRsristItemDictionary.Values)
			{
				GameObject.Destroy(viewItem);
			}
			idAndRsristItemDictionary.Clear();
		}
		public void SetRsrChatContentViewTitle(string title)
		{
			if (rsrChatContentViewTitleText != null)
			{
				rsrChatContentViewTitleText.text = title;
			}
		}
		public void SetRsrChatContentViewTitleHeadIcon(List<IUserRelationship> users)
		{
			if (users == null)
			{
				return;
			}
			// Same slot logic as the plain chat title: min(slots, users) icons are shown, each
			// told the visible count, and the rest are hidden.
			var targetLength = Math.Min(rsrChatContentViewTitleUserItems.Length, users.Count);
			for (var i = 0; i < rsrChatContentViewTitleUserItems.Length; i++)
			{
				if (i < targetLength)
				{
					rsrChatContentViewTitleUserItems[i].gameObject.SetActive(true);
					rsrChatContentViewTitleUserItems[i].SetPreferredWidthSmall(targetLength);
					rsrChatContentViewTitleUserItems[i].SetUser(users[i]);
				}
				else
				{
					rsrChatContentViewTitleUserItems[i].gameObject.SetActive(false);
				}
			}

		}
		public void ScrollToLatestRsrChatMessage()
		{
		}
		private IEnumerator ScrollToLatestRsrChatMessageCoroutine()
		{
			yield return new WaitForSeconds(0.5f);
			if (rsrChatContentViewScrollBar != null)
			{
				rsrChatContentViewScrollBar.value = 0f;
			}
		}
		public void ScrollToTargetPositionRsrChatMessage(AddressBookChatMessageItemController theItem)
		{
			StartCoroutine(ScrollToTargetPositionRsrChatMessageCoroutine(theItem));
		}
		private IEnumerator ScrollToTargetPositionRsrChatMessageCoroutine(AddressBookChatMessageItemController theItem)
		{
			yield return new WaitForSeconds(0.5f);
		}
		public void SetRsrChatMessageEditBoxText(string text)
		{
			if (rsrChatContentViewEditBoxText != null)
			{
				rsrChatContentViewEditBoxText.text = text;
			}
		}

		public bool IsRsrChatOptionsMenuVisible()
		{
			// True only when both rsr dropdowns are assigned and at least one is active.
			return rsrChatPeopleOptionsDropdown != null && rsrChatGroupOptionsDropdown != null && (rsrChatPeopleOptionsDropdown.activeSelf || rsrChatGroupOptionsDropdown.activeSelf);
		}
		public void EnableRsrChatOptionsMenu(string chatType)
		{
			// A chatType that is neither private nor group hides both rsr dropdowns.
			SetGameObjectActive(rsrChatPeopleOptionsDropdown, chatType == ChatType.Private_Chat);
			SetGameObjectActive(rsrChatGroupOptionsDropdown, chatType == ChatType.Group_Chat);
			ChangeRsrChatViewMuteOptionLanguage();
		}
		public void DisableRsrChatOptionsMenu()
		{
			SetGameObjectActive(rsrChatPeopleOptionsDropdown, false);
			SetGameObjectActive(rsrChatGroupOptionsDropdown, false);
		}

		public void SetRsrPeopleUnfriendOptionInteractable(bool value)
		{
			// Disables both the button and its collider, as in the plain chat view.
			SetButtonInteractable(rsrChatOptionPeopleUnfriendButton, value);
		}

		public void SetRsrPeopleUnfriendOptionVisible(bool value)
		{
			SetButtonVisible(rsrChatOptionPeopleUnfriendButton, value);
		}
		public void SetRsrChatMessageInputVisible(bool value, string theUserName = "")
		{
			// The input and block rows always take opposite states. The name is replaced only when
			// input is blocked.
			SetGameObjectActive(rsrChatMessageInputObject, value);
			SetGameObjectActive(rsrChatMessageBlockInputObject, !value);
			if (value == false)
			{
				// 只有在要顯示[解除封鎖對方]的時候，才需要去刷新名稱，使用一個 member 來管理文字與傳值問題。
				rsrTargetUserName = theUserName;
				string rsrTargetUserNameLanguage = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_TexttoStranger"), rsrTargetUserName);
				SetText(rsrChatMessageBlockInputText, rsrTargetUserNameLanguage); // 聊天室使用過了, 需要改成一句說明（不能發給陌生人）。
			}
		}
		public void SetAutoTestSendMsgActive(bool value)
        {
			// Shows or hides the auto-test send button of the rsr message bar.
			SetGameObjectActive(rsrChatMessageAutoTestSendButtonObject, value);
        }
		public void SetRsrChatMessageOptionActive(bool value)
		{
			SetGameObjectActive(rsrChatMessageOptionsRoot, value);
		}
		public void SetRsrChatMuteOptionActive(bool value)
        {
            SetGameObjectActive(rsrChatMuteOptionsRoot, value);
        }
		public bool IsRsrChatMessageOptionVisible()
		{
			return rsrChatMessageOptionsRoot != null && rsrChatMessageOptionsRoot.activeSelf;
		}
		public bool IsRsrChatMuteOptionVisible()
        {
            return rsrChatMuteOptionsRoot != null && rsrChatMuteOptionsRoot.activeSelf;
        }

		public void SetRsrChatMessageSendButtonInteractable(bool value)
		{
			SetButtonInteractable(rsrChatMessageSendButton, value);
		}

		/// <summary>
		/// Same send-mode rule as the plain chat view, and it uses the same shared normal and
		/// highlight colours.
		/// </summary>
		public void UpdateRsrChatMessageOptionsStatus(bool isSendByEnter)
		{
			SetButtonColliderEnable(rsrChatMessageOptionClickSendButton, isSendByEnter);
			rsrChatMessageOptionClickSendText.color = isSendByEnter ? chatOptionNormalColor : chatOptionHighlightColor; // 轉 true 反轉 highlight
			SetButtonColliderEnable(rsrChatMessageOptionEnterSendButton, !isSendByEnter);
			rsrChatMessageOptionEnterSendText.color = isSendByEnter ? chatOptionHighlightColor : chatOptionNormalColor; // 直接 true 為 highlight
		}
		#endregion (AddressBookDetailAreaRsrChatView)

		#region AddressBookDetailAreaUsersListView
		[Header("AddressBookDetailAreaUsersListView" )]
		[SerializeField]
		GameObject userListViewUIRoot;
		[SerializeField]
		GameObject topBackButton;
		[SerializeField]
		TextMeshProUGUI userListViewTitleText;
		[SerializeField]
		AddressBookUserItemController[] userListViewTitleUserItems;
		[SerializeField]
		GameObject userListItemSpawnRoot;
		[SerializeField]
		GameObject userLabelItemPrefab;
		[SerializeField]
		TextMeshProUGUI addUserItemText;
		[SerializeField]
		InteractButton userListBackButton;
		[SerializeField]
		TextMeshProUGUI userListBackButtonText;
		[SerializeField]
		TextMeshProUGUI groupMemberNumberText;
		[SerializeField]
		TextMeshProUGUI groupMemberText;

		[SerializeField]
		GameObject controlButtonsUIRoot;
		[SerializeField]
		GameObject inviteButton;
		[SerializeField]
		GameObject cancelInviteButton;

		[SerializeField]
		GameObject messageButton;
		[SerializeField]
		GameObject privateTalkButton;

		[SerializeField]
		GameObject chatRoomDetailOptionsButton;
		[SerializeField]
		GameObject chatRoomDetailOptionsMenu;
		[SerializeField]
		TextMeshProUGUI chatRoomDetailOptionsMenuEditButtonText;
		[SerializeField]
		TextMeshProUGUI chatRoomDetailOptionsMenuLeaveButtonText;
		[SerializeField]
		TextMeshProUGUI optionsMenuDeleteButtonText;
		[SerializeField]
		GameObject optionsMenuEditButton;
		[SerializeField]
		GameObject optionsMenuLeaveButton;
		[SerializeField]
		GameObject optionsMenuDeleteButton;

		/// <summary>
		/// Change all UI texts language
		/// </summary>
		public void ChangeDetailAreaViewLanguage()
		{
			SetText(userListBackButtonText, LanguageManager.Instance.GetTextValue("STRING_BtnHint_Back"));
			SetText(addUserItemText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Add_Users_Btn"));
			SetText(chatRoomDetailOptionsMenuEditButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Option_Menu_Edit"));
			SetText(chatRoomDetailOptionsMenuLeaveButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Leave_Chat"));
			SetText(optionsMenuDeleteButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_Option_Menu_Delete"));
		}
		public void SetUserListViewTitleHeadIcon(List<IUserRelationship> users)
		{
			if (users == null)
			{
				return;
			}
			// Same slot logic as the chat titles, applied to the user list header icons.
			var targetLength = Math.Min(userListViewTitleUserItems.Length, users.Count);
			for (var i = 0; i < userListViewTitleUserItems.Length; i++)
			{
				if (i < targetLength)
				{
					userListViewTitleUserItems[i].gameObject.SetActive(true);
					userListViewTitleUserItems[i].SetPreferredWidthSmall(targetLength);
					userListViewTitleUserItems[i].SetUser(users[i]);
				}
				else
				{
					userListViewTitleUserItems[i].gameObject.SetActive(false);
				}
			}

		}
		/// <summary>
		/// The title with member count is for group chatroom only.
		/// </summary>
		/// <param name="title"></param>
		/// <param name="groupNumber"></param>
		public void SetUserListViewTitle(string title, int groupNumber)
		{
			// Worked example: "Team" with 5 becomes "Team(5)", and any count below 1 leaves the
			// title unchanged. The title becomes part of the format string, so braces in it would
			// be read as format items.
			string info = (groupNumber >= 1) ? String.Format(title + "({0})", groupNumber.ToString()) : title;
			if (userListViewTitleText != null)
			{
				userListViewTitleText.text = info;
			}
		}

		public GameObject AddChatGroupMemberItem(IUserRelationship friend)
		{
			if (userLabelItemPrefab != null)
			{
				// Member items are appended under userListItemSpawnRoot and also to
				// friendGameObjectList, which the friend's-friends list indexes too.
				var obj = GameObject.Instantiate(userLabelItemPrefab, userListItemSpawnRoot.transform);
				var view = obj.GetComponent<AddressBookUserContactFriendItemLController>();
				view.SetFriendItem(friend);
				friendGameObjectList.Add(obj);
				return obj;
			}
			return null;
		}

		/// <summary>
		/// Returns false when the menu reference is missing instead of throwing.
		/// </summary>
		public bool IsChatRoomDetailOptionsMenuOpened()
		{
			if (chatRoomDetailOptionsMenu == null)
			{
				Debug.Log("[AddressBookDetailAreaUsersListView::IsChatRoomDetailOptionsMenuOpened] OptionsMenu is null.");
				return false;
			}
			return chatRoomDetailOptionsMenu.gameObject.activeSelf;
		}
		public void EnableChatRoomDetailOptionsMenu()
		{
			SetGameObjectActive(chatRoomDetailOptionsMenu, true);
		}
		public void DisableChatRoomDetailOptionsMenu()
		{
			SetGameObjectActive(chatRoomDetailOptionsMenu, false);
		}
		public void EnableOptionsMenuLeaveButton(bool enable)
		{
			// Calls SetActive directly, so both option button references must be assigned.
			optionsMenuLeaveButton.SetActive(enable);
		}
		public void EnableOptionsMenuDeleteButton(bool enable)
		{
			optionsMenuDeleteButton.SetActive(enable);
		}
		public void EnableTopBackButton(bool enable)
		{
			SetGameObjectActive(topBackButton, enable);
		}
		public void EnableControlButtonsRoot(bool enable)
		{
			SetGameObjectActive(controlButtonsUIRoot, enable);
		}
		public void EnableMessageButton(bool enable)
		{
			SetGameObjectActive(messageButton, enable);
		}

		public void EnableInviteButton(bool enable) {
			SetGameObjectActive(inviteButton, enable);
		}
			
		public void EnableCancelInviteButton(bool enable) {
			SetGameObjectActive(cancelInviteButton, enable);
		}

		/// <summary>
		/// False when inviteButton is unassigned or inactive.
		/// </summary>
		public bool GetInviteButtonActiveSelf() {
			return GetGameObjectActiveSelf(inviteButton);
		}
			
		public void EnablePrivateTalkButton(bool enable)
		{
			SetGameObjectActive(privateTalkButton, enable);
		}
		#endregion (AddressBookDetailAreaUsersListView)

		#region AddressBookDetailAreaUsersListView . AddressBookDetailAreaCreateTagView
		[Header("AddressBookDetailAreaUsersListView . AddressBookDetailAreaCreateTagView" )]
		[SerializeField]
		GameObject groupNameText;
		[SerializeField]
		TextMeshProUGUI enterTagNameFieldPlaceHolderText;		//填字處灰字
		[SerializeField]
		TMP_InputField enterTagNameFieldNameText;				//可以打字會出現的字
		[SerializeField]
		TextMeshProUGUI tagNameErrorText;                       //錯誤訊息提示文案
		[SerializeField]
		TextMeshProUGUI tagNameLengthText;                      //n/N 字串長度提示文案
		[SerializeField]
		GameObject editGroupNameButton;
		[SerializeField]
		GameObject enterGroupNameButton;
		[SerializeField]
		GameObject editGroupNameInputRoot;
		/// <summary>
		/// Only its length feeds the group-name counter.
		/// </summary>
		private string tagNameCache = "";
		private string tagNameErrorKey = "";
		/// <summary>
		/// Denominator of the "n/N" counter. SetMaxTagNameLength can change it.
		/// </summary>
		private int maxCreateTagNameLength = 20;
		/// <summary>
		/// Stored by UpdateCreateTagButtonText.
		/// </summary>
		private bool isEditGroupChatName;

		public void ChangeCreateTagViewLanguage()
		{
			SetText(enterTagNameFieldPlaceHolderText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_SetUp_GroupName_Hint"));
			// The stored error key is re-localized so an error shown before a language switch
			// appears in the new language.
			SetText(tagNameErrorText, string.IsNullOrEmpty(tagNameErrorKey) ? string.Empty : LanguageManager.Instance.GetTextValue(tagNameErrorKey));
			SetText(groupMemberText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Members_Unit"));
		}

		public void UpdateCreateTagButtonText(bool isEditGroupChatName)
		{
			this.isEditGroupChatName = isEditGroupChatName;
		}

		/// <summary>
		/// Not editing shows the static group name with its edit button. Editing swaps both for the
		/// input field and its enter button, so only one pair is visible at a time.
		/// </summary>
		public void SetEditChatGroupNameUiMode(bool bEdit)
		{
			if (!bEdit)
			{
				SetGameObjectActive(editGroupNameButton, true);
				SetGameObjectActive(enterGroupNameButton, false);
				SetGameObjectActive(editGroupNameInputRoot, false);
				SetGameObjectActive(groupNameText, true);
			}
			else
			{
				SetGameObjectActive(editGroupNameButton, false);
				SetGameObjectActive(enterGroupNameButton, true);
				SetGameObjectActive(editGroupNameInputRoot, true);
				SetGameObjectActive(groupNameText, false);
			}
		}
		/// <summary>
		/// enterTagNameFieldPlaceHolderText is written directly and must be assigned.
		/// </summary>
		public void SetEditChatGroupNameInputFieldPlaceHolder(string currentGroupName)
		{
			enterTagNameFieldPlaceHolderText.text = currentGroupName;
		}

		/// <summary>
		/// Clears the cached name and error, empties the field, and resets the counter to "0/" plus
		/// the current maximum.
		/// </summary>
		public void ResetTagNameInputField()
		{
			tagNameCache = string.Empty;
			tagNameErrorKey = string.Empty;
			SetText(enterTagNameFieldNameText, string.Empty);
			SetText(tagNameLengthText, $"{tagNameCache.Length}/{maxCreateTagNameLength}");
			SetText(tagNameErrorText, string.IsNullOrEmpty(tagNameErrorKey) ? string.Empty : LanguageManager.Instance.GetTextValue(tagNameErrorKey));
		}

		public void SetTagNameToInputField(string name)
		{
			tagNameCache = name;
			SetText(enterTagNameFieldNameText, name);
			// For example, a six-character name with the default maximum shows "6/20".
			SetText(tagNameLengthText, $"{tagNameCache.Length}/{maxCreateTagNameLength}");
		}
		public void SetTagNameErrorHintText(string value)
		{
			tagNameErrorKey = value;
			SetText(tagNameErrorText, string.IsNullOrEmpty(tagNameErrorKey) ? string.Empty : LanguageManager.Instance.GetTextValue(tagNameErrorKey));
		}
		/// <summary>
		/// Only affects the counter text written by later calls; the current counter is not
		/// redrawn.
		/// </summary>
		public void SetMaxTagNameLength(int value)
		{
			maxCreateTagNameLength = value;
		}
		public void SetGroupMemberNumber(int value)
		{
			groupMemberNumberText.text = value.ToString();
		}
		#endregion (AddressBookDetailAreaUsersListView . AddressBookDetailAreaCreateTagView)
		#region Utility
		/// <summary>
		/// Do nothing if targetText == null
		/// </summary>
		/// <param name="targetText"></param>
		/// <param name="value"></param>
		private void SetText(TextMeshProUGUI targetText, string value)
		{
			if (targetText != null)
			{
				targetText.SetText(value, true);
			}
		}
		/// <summary>
		/// Input-field overload, so clearing an input field goes through the same null check.
		/// </summary>
		private void SetText(TMP_InputField targetInputField, string value)
		{
			if (targetInputField != null)
			{
				targetInputField.text = value;
			}
		}
		#endregion
		[Header("AddressBookDetailAreaView")]
		int iconNumberInGroup = 8;

        /// <summary>
        /// Read by ChangeEmptyViewLanguage and overwritten by SetEmptyTextKey.
        /// </summary>
        private string emptyTextKey = "STRING_AddressBook_ContacList_Detail_Empty_Title"; // 避免 inspector 設定的場景優先於 script 初始化。
		readonly object rightViewLock = new object();

		private void OnEnable()
		{

		}
		/// <summary>
		/// Refreshes the plain chat, confirm, empty, loading, profile, reject, group-name,
		/// user-selection, member-selection, friend's-friends and debug sections.
		/// ChangeRsrChatViewLanguage, ChangeDetailAreaViewLanguage and
		/// ChangeDetailAreaExampleVerticalListLanguage are not called here.
		/// </summary>
		public void ChangeLanguage()
		{
			ChangeChatViewLanguage();
			ChangeConfirmViewLanguage();
			ChangeEmptyViewLanguage();
			ChangeLoadingViewLanguage();
			ChangeProfileViewLanguage();
			ChangeRejectViewLanguage();
			ChangeCreateTagViewLanguage();
			ChangeEditUserListViewLanguage();
			ChangeEditChatMemberListViewLanguage();
			ChangeDetailAreaFriendFriendsViewLanguage();
			ChangeDetailAreaDebugVerticalListLanguage();
		}
		public void EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab tab)
        {
            // D-0623 先檢查 tab 切換
            if (!PDSPanelAddressBookController.isTab(tab))
            {
                Debug.LogWarning($"[AddressBookDetailAreaView][EnableEmptyProfileUI] tab={tab} has been switched, so cancel UI update for this tab.");
                return;
            }
            switch (tab)
            {
                // Search and ContactList show the empty view without the favourite overlay.
                case PDSPanelAddressBookController.ActiveTab.Search:
                    EnableEmptyProfileUI(false);
                    break;
                case PDSPanelAddressBookController.ActiveTab.ContactList:
                    EnableEmptyProfileUI(false);
                    break;
                case PDSPanelAddressBookController.ActiveTab.FavoriteList:
                    // Favorite List 模式下，右側的視窗要一直維持是沒有內容的 "Empty" ，而不是回到 "Profile"。
                    EnableEmptyProfileUI(true);
                    break;
                // These tabs leave the pane untouched; their own empty views come from
                // EnableEmptyChatUI and EnableEmptyGroupUI.
                case PDSPanelAddressBookController.ActiveTab.GroupList:
                case PDSPanelAddressBookController.ActiveTab.Chat:
                case PDSPanelAddressBookController.ActiveTab.PendingRequest:
                    break;
                default:
                    Debug.LogWarning($"[AddressBookDetailAreaView][EnableEmptyProfileUI] Not support this tab={tab}");
                    break;
            }
        }
        /// <summary>
        /// Records Profile as the active right view, shows the empty root and hides every other
        /// root. It then applies the favourite overlay, stops any banner, restores the default
        /// empty title and resets the logo to the neutral colour.
        /// </summary>
        private void EnableEmptyProfileUI(bool showFavoriteGrayout = false)
		{
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.Profile;
			SetGameObjectActive(emptyProfileUIRoot, true);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			// The overlay follows the flag both ways, so leaving the favourite tab removes it.
			SetGameObjectActive(favoriteGrayout, showFavoriteGrayout);
			// Stopping the banner here prevents a pending banner from hiding its root or firing
			// its callback after this view has taken over.
			DisableResultUI();
			SetEmptyTextKey("STRING_AddressBook_ContacList_Detail_Empty_Title");
			if (profileLogo != null)
			{
				profileLogo.color = new Color32(234, 237, 238, 255);//changing color                                                               
			}
		}

		/// <summary>
		/// Runs only while the Chat tab is active. It records ChatEmpty, shows chatEmptyUIRoot and
		/// sets the empty text from emptyKey.
		/// </summary>
		public void EnableEmptyChatUI(string emptyKey = "STRING_AddressBook_Chat_DetailEmpty_Title")
		{
            // D-0623 先檢查 tab 切換
            if (!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat))
            {
                return;
            }
			SetGameObjectActive(emptyProfileUIRoot, false);
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.ChatEmpty;
			SetGameObjectActive(chatEmptyUIRoot, true);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			DisableResultUI();
			// The key is stored as well as shown, so a later language change keeps this
			// chat-specific text.
			SetEmptyTextKey(emptyKey);
			if (profileLogo != null)
			{
				profileLogo.color = new Color32(234, 237, 238, 255);//changing color                                                               
			}
		}

		/// <summary>
		/// Runs only while the GroupList tab is active. It shows the group placeholder and records
		/// GroupEmpty.
		/// </summary>
		public void EnableEmptyGroupUI()
		{
            // D-0623 先檢查 tab 切換
            if (!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.GroupList))
            {
                return;
            }
			SetGameObjectActive(emptyProfileUIRoot, false);
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.GroupEmpty;
			SetGameObjectActive(RightEmptyGroupUI, true);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			DisableResultUI();
		}

		/// <summary>
		/// Shows the search placeholder while recording GroupEmpty, so CurrentActiveRightView
		/// cannot tell this state apart from the empty group view.
		/// </summary>
		public void EnableEmptyGroupSearchResultsUI()
		{
			if (!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.GroupList))
			{
				return;
			}
			SetGameObjectActive(emptyProfileUIRoot, false);
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.GroupEmpty; // 暫時轉換為 group empty , 變數 RightEmptyGroupUI 也需要額外增加。
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, true);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			DisableResultUI();
		}

		public void EnableUserProfileUI(PDSPanelAddressBookController.ActiveTab tab)
		{
            // D-0623 先檢查 tab 切換
            if (!PDSPanelAddressBookController.isTab(tab))
            {
                Debug.LogWarning($"[AddressBookDetailAreaView][EnableUserProfileUI] tab={tab} has been switched, so cancel UI update for this tab.");
                return;
            }

            // Search hides the "view more friends" button. ContactList, FavoriteList, Chat and
            // GroupList show it. PendingRequest changes nothing.
            switch (tab)
            {
                case PDSPanelAddressBookController.ActiveTab.Search:
                    EnableUserProfileUI(false);
                    break;
                case PDSPanelAddressBookController.ActiveTab.ContactList:
                case PDSPanelAddressBookController.ActiveTab.FavoriteList:
                case PDSPanelAddressBookController.ActiveTab.Chat:
                case PDSPanelAddressBookController.ActiveTab.GroupList:
                    EnableUserProfileUI(true);
                    break;
                case PDSPanelAddressBookController.ActiveTab.PendingRequest:
                    break;
                default:
					Debug.LogWarning($"[AddressBookDetailAreaView][EnableUserProfileUI] Not support this tab={tab}");
					break;
            }
        }

		/// <summary>
		/// Records Profile, shows only the profile root, hides the others, sets the view-more
		/// button from the flag and stops any banner.
		/// </summary>
		private void EnableUserProfileUI(bool showViewMoreBtn)
		{
			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.Profile;
			SetGameObjectActive(profileUIRoot, true);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			EnableViewMoreFriends(showViewMoreBtn);
			DisableResultUI();
		}
		public void EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab tab)
		{
            // D-0623 先檢查 tab 切換
            if (!PDSPanelAddressBookController.isTab(tab))
            {
                Debug.LogWarning($"[AddressBookDetailAreaView][EnableLoadingScreen] tab={tab} has been switched, so cancel UI update for this tab.");
                return;
            }

			// Unlike the profile and empty switches, the Debug and Example tabs also accept the
			// loading screen.
			switch (tab)
            {
                case PDSPanelAddressBookController.ActiveTab.Search:
                case PDSPanelAddressBookController.ActiveTab.ContactList:
                case PDSPanelAddressBookController.ActiveTab.FavoriteList:
                case PDSPanelAddressBookController.ActiveTab.GroupList:
                case PDSPanelAddressBookController.ActiveTab.Chat:
				case PDSPanelAddressBookController.ActiveTab.Debug:
				case PDSPanelAddressBookController.ActiveTab.Example:
					EnableLoadingScreen();
					break;
				case PDSPanelAddressBookController.ActiveTab.PendingRequest:
					break;
                default:
					Debug.LogWarning($"[AddressBookDetailAreaView][EnableLoadingScreen] Not support this tab={tab}");
					break;
            }
        }

		/// <summary>
		/// Records LoadingScreen and shows only the loading root. IsLoadingUiVisible reads the same
		/// root.
		/// </summary>
		private void EnableLoadingScreen()
		{
			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.LoadingScreen;
			SetGameObjectActive(loadingScreenUIRoot, true);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			DisableResultUI();
		}
		/// <summary>
		/// Has no tab check, so it switches to the nickname editor from any tab.
		/// </summary>
		public void EnableEditNickNameUI()
		{
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.EditChatNickName;
			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, true);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			DisableResultUI();
		}

		public void EnableChatViewUI(PDSPanelAddressBookController.ActiveTab tab)
		{
            // D-0623 先檢查 tab 切換
            if (!PDSPanelAddressBookController.isTab(tab))
            {
                Debug.LogWarning($"[AddressBookDetailAreaView][EnableChatViewUI] tab={tab} has been switched, so cancel UI update for this tab.");
                return;
            }

			// PendingRequest and the debug and example tabs are not accepted here and only log a
			// warning.
			switch (tab)
            {
                case PDSPanelAddressBookController.ActiveTab.Search:
                case PDSPanelAddressBookController.ActiveTab.ContactList:
                case PDSPanelAddressBookController.ActiveTab.FavoriteList:
                case PDSPanelAddressBookController.ActiveTab.Chat:
                case PDSPanelAddressBookController.ActiveTab.GroupList:
					EnableChatViewUI();
                    break;
                default:
					Debug.LogWarning($"[AddressBookDetailAreaView][EnableChatViewUI] Not support this tab={tab}");
					break;
            }
        }

        /// <summary>
        /// Accepts ContactList, FavoriteList, Chat and GroupList. Search and the other tabs only
        /// log a warning.
        /// </summary>
        public void EnableFriendFriendsListViewUI(PDSPanelAddressBookController.ActiveTab tab)
        {
            // D-0623 先檢查 tab 切換
            if (!PDSPanelAddressBookController.isTab(tab))
            {
                Debug.LogWarning($"[AddressBookDetailAreaView][EnableFriendFriendsListViewUI] tab={tab} has been switched, so cancel UI update for this tab.");
                return;
            }

            switch (tab)
            {
                case PDSPanelAddressBookController.ActiveTab.ContactList:
                case PDSPanelAddressBookController.ActiveTab.FavoriteList:
                case PDSPanelAddressBookController.ActiveTab.Chat:
                case PDSPanelAddressBookController.ActiveTab.GroupList:
                    EnableFriendFriendsListViewUI();
                    break;
                default:
					Debug.LogWarning($"[AddressBookDetailAreaView][EnableFriendFriendsListViewUI] Not support this tab={tab}");
					break;
            }
        }

        /// <summary>
        /// Records Chat but shows the rsr chat root and keeps chatContentViewUIRoot hidden, so this
        /// switch always uses the recyclable chat view.
        /// </summary>
        private void EnableChatViewUI()
		{
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.Chat;
			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, true);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			DisableResultUI();
		}
		/// <summary>
		/// Records FriendsList and shows only the friend's-friends list root.
		/// </summary>
		private void EnableFriendFriendsListViewUI()
		{
			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.FriendsList;
			SetGameObjectActive(friendFriendsListViewUIRoot, true);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			DisableResultUI();
		}
		/// <summary>
		/// Runs only on the Chat tab. It records EditChatMemberList and shows the member-selection
		/// root, editFriendListViewUIRoot.
		/// </summary>
		public void EnableSelectUserViewUI()
		{
            // D-0623 先檢查 tab 切換
            if (!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat))
            {
                return;
            }

			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.EditChatMemberList;
			SetGameObjectActive(editFriendListViewUIRoot, true);
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			DisableResultUI();
		}
		public void EnableUserListViewUI()
		{
            // D-0623 先檢查 tab 切換
            if (!(PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat) || PDSPanelAddressBookController.isChatSubTab(AddressBookChatListController.ChatListActiveTab.ChatList)))
            {
                return;
            }

			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.UserList;
			SetGameObjectActive(userListViewUIRoot, true);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			DisableResultUI();
		}

		/// <summary>
		/// Has no tab check. It records DebugList and shows the debug list root.
		/// </summary>
		public void EnableDebugListViewUI()
		{
			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.DebugList;
			SetGameObjectActive(debugVerticalListViewUIRoot, true);
			SetGameObjectActive(exampleVerticalListViewUIRoot, false);
			DisableResultUI();
		}

		/// <summary>
		/// Has no tab check. It records ExampleList and shows the example list root.
		/// </summary>
		public void EnableExampleListViewUI()
		{
			SetGameObjectActive(emptyProfileUIRoot, false);
			SetGameObjectActive(chatEmptyUIRoot, false);
			SetGameObjectActive(RightEmptyGroupUI, false);
			SetGameObjectActive(RightEmptySearchUI, false);
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(editNickNameUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
			SetGameObjectActive(confirmUIRoot, false);
			SetGameObjectActive(chatContentViewUIRoot, false);
			SetGameObjectActive(rsrChatContentViewUIRoot, false);
			SetGameObjectActive(friendFriendsListViewUIRoot, false);
			SetGameObjectActive(editFriendListViewUIRoot, false);
			SetGameObjectActive(userListViewUIRoot, false);
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.ExampleList;
			SetGameObjectActive(debugVerticalListViewUIRoot, false);
			SetGameObjectActive(exampleVerticalListViewUIRoot, true);
			DisableResultUI();
		}

		/// <summary>
		/// Records None but hides only the user list and loading roots, leaving the other roots as
		/// they were.
		/// </summary>
		public void DisableUserListViewUI()
		{
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.None;
			SetGameObjectActive(userListViewUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
		}
		/// <summary>
		/// Records None and hides only the profile and loading roots.
		/// </summary>
		public void DisableContactDetailsViewUI()
		{
			PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.None;
			SetGameObjectActive(profileUIRoot, false);
			SetGameObjectActive(loadingScreenUIRoot, false);
		}

		// ---------------------------
		// Disable RejectUI and ConfirmUI 
		// ---------------------------
		#region Disable Friend ResultUI
		public void DisableResultUI()
		{
			// Stopping the coroutine cancels its pending hide step and callback. Any banner root
			// that is still visible stays up until a view switch hides it.
			if (displayResultUICoroutine != null)
			{
				StopCoroutine(displayResultUICoroutine);
				displayResultUICoroutine = null;
			}
		}
		#endregion
        #region public fuctinons
        /// <summary>
        /// False when the loading root is unassigned or inactive.
        /// </summary>
        public bool IsLoadingUiVisible()
        {
			return loadingScreenUIRoot != null && loadingScreenUIRoot.activeSelf;
        }
        #endregion

        /// <summary>
        /// Do nothing if (obj == null) || (obj.activeSelf == value)
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        private void SetGameObjectActive(GameObject obj, bool value)
		{
			// SetActive is called only on a real change. Null objects are ignored, which lets the
			// view switches list roots that a given prefab leaves unassigned.
			if (obj != null && obj.activeSelf != value)
			{
				obj.SetActive(value);
			}
		}
		/// <summary>
		/// Reports activeSelf, the object's own flag, so a child of an inactive parent still
		/// reports true.
		/// </summary>
		public bool GetGameObjectActiveSelf(GameObject obj) 
		{ 
			return obj != null && obj.activeSelf;
		}
	}
}
