using CommonComponent;
using SmartLocalization;
using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Model;
using PolyAndCode.UI;
using PolyAndCode.UI.Example;
using static PolyAndCode.UI.RecyclingSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.FriendGraph.Business;
using VRMeeting.Events.PDS;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.PDS.UI.Panel.VFB;
using VRMeeting.PrivateTalk;
using VRMeeting.SyncUiObj;
using VRMeeting.Tutorial.Event;
using VRMeeting.Users;
using VRMeeting.Altatro.BusinessCommunity;
using VRMeeting.Altatro.DynamicSession;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    /// <summary>
    /// MonoBehaviour for the chat pane. The timing fields and isRetrievingNotes at the end of the
    /// class are static, so every instance of this controller shares them, and a history fetch
    /// running in one instance blocks fetches in all the others.
    /// </summary>
    public class AddressBookDetailAreaRsrChatController : MonoBehaviour
    {
        [SerializeField] AddressBookDetailAreaProfileController addressBookDetailAreaProfileController;
        /// <summary>
        /// Every visual change made by this class goes through this view, which also hands out the
        /// recycling scroll rect and its dataset helper used to build the message list.
        /// </summary>
        [SerializeField] AddressBookDetailAreaView addressBookDetailAreaRsrChatView;
        [SerializeField] AddressBookDialogManager addressBookDialogManager;
        [SerializeField] BaseKeyBoardSpawner keyboardSpawner;
        [SerializeField] PDSUGUIViewportHelper pDSUGUIViewportHelper;

        /// <summary>
        /// Hooks for the options-menu buttons. Each On...Press handler first closes the options
        /// menu and then, if the hook is set, passes currentChat to it, which may be null.
        /// ClearCallback resets all eight hooks.
        /// </summary>
        public Action<IBusinessChat> pressProfileCallback;
        public Action<IBusinessChat> pressMuteOrUnmuteCallback;
        public Action<IBusinessChat> pressDeleteCallback;

        public Action<IBusinessChat> pressGroupProfileCallback;
        public Action<IBusinessChat> pressGroupMuteOrUnmuteCallback;
        public Action<IBusinessChat> pressEditGroupNameCallback;
        public Action<IBusinessChat> pressLeaveGroupCallback;
        /// <summary>
        /// Besides the chat, this hook receives currentSessionChatId, which stays -1 until a
        /// session list reply contains a session for the open chat.
        /// </summary>
        public Action<IBusinessChat, long> pressEditGroupMembersCallback;

        // chat
        private long lastGetNoteRequestTime = 0;
        /// <summary>
        /// Target Iri of the chat last opened by SetChat. Async note callbacks compare the chat
        /// they were started for against this field and discard their reply when the user has moved
        /// to another chat.
        /// </summary>
        private string currentChatIri;
        /// <summary>
        /// Assigned at the very start of SetChat, even when the argument is null, and replaced
        /// later by UpdateChat and UpdateChatData.
        /// </summary>
        private IBusinessChat currentChat;
        /// <summary>
        /// Set only when a session list reply contains a session whose group Iri matches the open
        /// chat; otherwise it keeps its earlier value.
        /// </summary>
        private DynamicSessionData currentDynamicSessionData;
        /// <summary>
        /// Format for the timeline marker text and for the keys of timeLineDict. In a .NET custom
        /// format the '/' is the current culture's date separator, so the keys follow the culture
        /// in use.
        /// </summary>
        const string TIMELINE_FORMAT = "MM/dd/yyyy";
        /// <summary>
        /// Loaded from settings on every OnEnable and changed by the two send-option handlers. Only
        /// the non-VR keyboard path reads it, in order to send on Enter.
        /// </summary>
        private bool isMessageSendByEnter = true;
        int retrieveFirstTimeNoteNumberPerPage = 50;
        /// <summary>
        /// Page size for GetNotesBeforeLatestNote. AddOlderChatMessages treats a batch of exactly
        /// this size as possibly incomplete history and then adds no closing date marker for its
        /// oldest day.
        /// </summary>
        int retrieveHistoryNoteNumberPerPage = 50;
        /// <summary>
        /// Draft text being typed, kept apart from the edit box, which shows a localized hint when
        /// nothing is typed. An empty string means there is no draft.
        /// </summary>
        private string editingChatMessage = "";
        /// <summary>
        /// Id of the dynamic session that matches the open session chat. It starts at -1 and is not
        /// reset when another chat is opened.
        /// </summary>
        private long currentSessionChatId = -1;
        public string CurrentChatIri
        {
            get
            {
                return currentChatIri;
            }
        }
        public IBusinessChat CurrentChat
        {
            get
            {
                return currentChat;
            }
        }
        public DynamicSessionData CurrentDynamicSessionData
        {
            get
            {
                return currentDynamicSessionData;
            }
        }
        /// <summary>
        /// Time.time of the last SetChat call made with a non-null chat.
        /// </summary>
        float lastSetChatTime = 0;

        /// <summary>
        /// Delegate kept in a field so that the same instance can be registered again after
        /// GetNotesBeforeLatestNote pauses listening during a fetch.
        /// </summary>
        Action<RecyclingState> OnScrollToTopCallback;

        /// <summary>
        /// Message item controllers walked by the language and member refresh handlers. A handler
        /// does nothing when the list is empty.
        /// </summary>
        private List<AddressBookChatMessageItemController> messagesItemList = new List<AddressBookChatMessageItemController>();
        /// <summary>
        /// Records which chat the latest note request was for, when it was issued, and when its
        /// reply came back.
        /// </summary>
        private NoteRequestInfo notesRequestInfo = new NoteRequestInfo();
        /// <summary>
        /// Note cache keyed by the chat's TargetIri. An entry is created on the first note for a
        /// chat and removed when the chat appears in a removed-chats event.
        /// </summary>
        private Dictionary<string, ChatNotes> chatNotesDict = new Dictionary<string, ChatNotes>();
        /// <summary>
        /// Dates that already have a marker in the current list. The key and the value are the same
        /// date text. SetChat clears it. Callers check it before each AddChatTimeLine call, because
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private Dictionary<string, string> timeLineDict = new Dictionary<string, string>();

        /// <summary>
        /// Passed to every list Initialize or ReloadData call, and used by ScrollToItem as the item
        /// count that must be exceeded before it scrolls.
        /// </summary>
        private int SCROLL_COUNT_MIN = 5;

        /// <summary>
        /// Backed by bMuted. SetChat sets it from its bMuteChat argument, and OnOptionsButtonPress
        /// copies it to the view when the menu opens.
        /// </summary>
        public bool ChatMute
        {
            get
            {
                return bMuted;
            }
            set
            {
                bMuted = value;
            }
        }


        //RSR
        private class ChatNotes
        {
            /// <summary>
            /// Unix milliseconds of the last AddNewNote call. It is stamped before the duplicate
            /// check, so adding a note already held still updates it.
            /// </summary>
            public long lastUpdateTime = 0;
            /// <summary>
            /// Held in descending CreateTime order, newest first. Through AddNewNote each Iri
            /// appears at most once.
            /// </summary>
            public List<IBusinessNote> notes = new List<IBusinessNote>();

            public ChatNotes()
            {

            }
            /// <summary>
            /// Adds a note while keeping newest-first order, and ignores it when a note with the
            /// same Iri is already held. A note with the same CreateTime as an existing one goes in
            /// front of it.
            /// </summary>
            public void AddNewNote(IBusinessNote theNote)
            {
                lastUpdateTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                foreach (IBusinessNote it in notes)
                {
                    if (it.Iri == theNote.Iri)
                    {
                        return;
                    }
                }

                if (notes.Count == 0)
                {
                    notes.Add(theNote);
                }
                else
                {
                    // Inserts before the first note that is not newer than the new one. Example:
                    // times [300, 100] plus 200 fails at i=0 (200 < 300) and inserts at i=1,
                    // giving [300, 200, 100].
                    for (int i = 0; i < notes.Count; i++)
                    {
                        if (theNote.CreateTime >= notes[i].CreateTime)
                        {
                            notes.Insert(i, theNote);
                            return;
                        }
                        else
                        {
                            // Reached the last note without finding one that is older or equal, so
                            // the new note is the oldest and goes at the end. Example: [300, 100]
                            // plus 50 gives [300, 100, 50].
                            if (i + 1 >= notes.Count)
                            {
                                notes.Add(theNote);
                                return;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Copies only ReadNum onto held notes with the same Iri. A note that is not in the
            /// cache is ignored.
            /// </summary>
            public void UpdateNote(IBusinessNote theNote)
            {
                foreach (IBusinessNote it in notes)
                {
                    if (it.Iri == theNote.Iri)
                    {
                        it.ReadNum = theNote.ReadNum;
                    }
                }
            }

            /// <summary>
            /// Because the list is newest-first, this is the newest note's CreateTime, or 0 when
            /// the list is empty.
            /// </summary>
            private long firstNoteTime
            {
                get
                {
                    if (notes.Count > 0)
                    {
                        return notes[0].CreateTime;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// Because the list is newest-first, this is the oldest note's CreateTime, or 0 when
            /// the list is empty.
            /// </summary>
            private long lastNoteTime
            {
                get
                {
                    if (notes.Count > 0)
                    {
                        return notes[notes.Count - 1].CreateTime;
                    }
                    return 0;
                }
            }
        }

        /// <summary>
        /// Tracks one note request: the chat it was for, when it was issued (startTime), and when
        /// its reply arrived (endTime). Times are Unix milliseconds, and 0 means not set.
        /// </summary>
        private class NoteRequestInfo
        {
            public string chatIri = "";
            public long startTime = 0;
            public long endTime = 0;

            /// <summary>
            /// Clears all three fields. After a reset, SetEndTime refuses every value until
            /// SetStartTime is called again.
            /// </summary>
            public void Reset()
            {
                chatIri = "";
                startTime = 0;
                endTime = 0;
            }

            /// <summary>
            /// Unconditionally overwrites the chat and the start time and always returns true. It
            /// does not clear an endTime left over from an earlier request.
            /// </summary>
            public bool SetStartTime(string chatIri, long startTime)
            {
                this.chatIri = chatIri;
                this.startTime = startTime;
                return true;
            }

            /// <summary>
            /// Accepts an end time only for the same chat, after a start time has been set, and
            /// never earlier than the start. Example: with start 1000, the value 1200 is stored and
            /// true is returned; 900, another chat Iri, or a start of 0 returns false and changes
            /// nothing.
            /// </summary>
            public bool SetEndTime(string chatIri, long value)
            {
                if (this.chatIri == chatIri && startTime != 0 && value >= startTime)
                {
                    endTime = value;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Drops all eight options-menu hooks. hoverInCallback is not cleared here.
        /// </summary>
        public void ClearCallback()
        {
            this.pressProfileCallback = null;
            this.pressMuteOrUnmuteCallback = null;
            this.pressDeleteCallback = null;

            this.pressGroupProfileCallback = null;
            this.pressGroupMuteOrUnmuteCallback = null;
            this.pressEditGroupNameCallback = null;
            this.pressLeaveGroupCallback = null;
            this.pressEditGroupMembersCallback = null;
        }

        public void ChangeChatViewLanguage()
        {
            addressBookDetailAreaRsrChatView.ChangeRsrChatViewLanguage();
        }

#region unity
        private void OnEnable()
        {
            ChangeChatViewLanguage();

            // Read again on each enable, so a send-mode change saved while the pane was hidden
            // takes effect.
            isMessageSendByEnter = PDSSettingsUtils.IsChatMessageSendByEnter();

            // Announces the open note list again only when the chat content is visible and a chat
            // is set. This pairs with the close event raised in OnDisable.
            if (addressBookDetailAreaRsrChatView.IsRsrChatContentViewActive() && currentChat != null)
            {
                EventBus.TriggerEvent(new BusinessCommunityOpenNoteListViewEvent(currentChat));
            }

            // VRSystem.instance is checked for null first. In non-VR mode the edit box cursor
            // starts hidden until the box is clicked.
            if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode)
            {
                addressBookDetailAreaRsrChatView.SetRsrChatMessageEditBoxCursorActive(false);
            }

            // Seven subscriptions, each removed in OnDisable with the same handler, so the
            // handlers never run while the pane is disabled.
            EventBus.StartListeningEvent<BusinessFriendGraphChatsChanged>(this.OnFriendGraphChatsChanged);
            EventBus.StartListeningEvent<BusinessFriendGraphNoteChanged>(this.OnFriendGraphNoteChanged);
            EventBus.StartListeningEvent<FriendGraphFriendListChanged>(this.OnFriendGraphFriendListChanged);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(this.OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<SettingPanelOpenCloseEvent>(this.OnSettingPanelOpenCloseEvent);
            EventBus.StartListeningEvent<BusinessFriendGraphOtherUserOnlineStatusChanged>(this.OnBusinessFriendGraphOtherUserOnlineStatusChanged);
            EventBus.StartListeningEvent<BusinessFriendGraphNoteReadNumberChanged>(this.OnBusinessFriendGraphNoteReadNumberChanged);

        }

        private void OnDisable()
        {
            // Tells listeners that the note list is no longer shown, mirroring the open event
            // raised by OnEnable and SetChat.
            EventBus.TriggerEvent(new BusinessCommunityCloseNoteListViewEvent());

            EventBus.StopListeningEvent<BusinessFriendGraphChatsChanged>(this.OnFriendGraphChatsChanged);
            EventBus.StopListeningEvent<BusinessFriendGraphNoteChanged>(this.OnFriendGraphNoteChanged);
            EventBus.StopListeningEvent<FriendGraphFriendListChanged>(this.OnFriendGraphFriendListChanged);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(this.OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<SettingPanelOpenCloseEvent>(this.OnSettingPanelOpenCloseEvent);
            EventBus.StopListeningEvent<BusinessFriendGraphOtherUserOnlineStatusChanged>(this.OnBusinessFriendGraphOtherUserOnlineStatusChanged);
            EventBus.StopListeningEvent<BusinessFriendGraphNoteReadNumberChanged>(this.OnBusinessFriendGraphNoteReadNumberChanged);

            // With these cleared, the hover handlers ignore input and the talk button sends
            // nothing, because OnTalkButtonPress checks userId, until SetChat opens a private chat
            // again.
            userId = null;
            privateChatMember = null;
            
        }

        #endregion

        #region event handler

        /// <summary>
        /// Applies server read counts to the notes in the open chat and then rebuilds the list so
        /// that the counts are redrawn.
        /// </summary>
        private void OnBusinessFriendGraphNoteReadNumberChanged(BusinessFriendGraphNoteReadNumberChanged theEvent)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnBusinessFriendGraphNoteReadNumberChanged] theEvent: " + theEvent);

            AddressBookRsrRecycleListDatasetHelper datasetHelper = addressBookDetailAreaRsrChatView.GetRsrRecycleDatasetHelper();
            RecyclableScrollRect scrollRect = addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect();

            // Events for other chats are ignored. The chat is matched by TargetIri against the
            // event's actor Iri.
            if (currentChat != null && currentChat.TargetIri == theEvent.targetActorIri)
            {
                // For each read entry, the first note in insertedData with the same Iri gets the
                // new ReadNum, and the cached copy is updated too. Entries with no matching note
                // change nothing.
                foreach (INoteReadNotification.INoteRead item in theEvent.notes)
                {
                    foreach (IBusinessNote data in insertedData)
                    {
                        if (data.Iri == item.NoteIri)
                        {
                            Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][OnBusinessFriendGraphNoteReadNumberChanged] chatIri={0} ReadNum={1}", theEvent.targetActorIri, item.ReadNum));
                            data.ReadNum = item.ReadNum;
                            UpdateNotesInCache(theEvent.targetActorIri, data);
                            break;
                        }
                    }
                }

                // Rebuilds from insertedData, date markers included. It calls Initialize on first
                // use and ReloadData afterwards, like RSRInitOrReload but with its own completion
                // log.
                datasetHelper.UpdateList(currentChat, insertedData);
                datasetHelper.selectedCallback = OnChatHistoryItemSelected;
                startRefreshToRsrTime = Time.realtimeSinceStartup;
                if (scrollRect.IsInitialized)
                {
                    scrollRect.ReloadData(datasetHelper, OnUpdateRsrMessageCompleted, SCROLL_COUNT_MIN);
                }
                else
                {
                    scrollRect.Initialize(datasetHelper, OnUpdateRsrMessageCompleted, SCROLL_COUNT_MIN);
                }
            }
        }

        private void OnBusinessFriendGraphOtherUserOnlineStatusChanged(BusinessFriendGraphOtherUserOnlineStatusChanged arg1)
        {
            // Only while the Chat tab is active and a private chat is open. The user in the event
            // must be the chat member who is not the local user.
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat) 
                && currentChat != null && currentChat.Type == ChatType.Private_Chat)
            {
                for (int i = 0; i < currentChat.Member.Data.Count; i++)
                {
                    if (currentChat.Member.Data[i].Iri != VRMeetingVFBCommunityManager.instance.Me.Iri)
                    {
                        IBusinessUser otherUser = currentChat.Member.Data[i];

                        if (arg1 != null && otherUser != null && arg1.userIri == otherUser.Iri)
                        {
                            UpdateCurrentOnlineStautsAndLocationUI(otherUser);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the service for the presence of this single user, stamped with the current Unix
        /// time. A reply with exactly one entry is cast to UserOnLineInfoStatus and shown. A null
        /// reply, any other total, or a failure passes empty strings, which end as the unknown
        /// status.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(IBusinessUser user)
        {
            VRMeetingVFBCommunityManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[] { user }, "vfb", DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (session, requestTime, response) =>
                {
                    if (response != null && response.Total == 1)
                    {
                        UserOnLineInfoStatus info = (UserOnLineInfoStatus)response.Data[0];
                        UpdateCurrentOnlineStautsAndLocationUI(info.OnlineStatus, info.OnlineLocation);
                    }
                    else
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][RefreshUserOnlineAndLocationCoroutine][OnSuccess] info is null");
                        UpdateCurrentOnlineStautsAndLocationUI("", "");
                    }
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][RefreshUserOnlineAndLocationCoroutine][OnFailed] " + errorResponse.Msg);
                    UpdateCurrentOnlineStautsAndLocationUI("", "");
                }
                );
        }

        /// <summary>
        /// Maps the status text to one header icon. string.Equals compares ordinally, so the match
        /// is exact and case-sensitive. Null shows offline. An empty or unrecognized value logs a
        /// warning and shows unknown.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(string OnlineStatus, string OnlineLocation)
        {
            if (OnlineStatus != null)
            {
                if (OnlineStatus.Equals("offline"))
                {
                    addressBookDetailAreaRsrChatView.SetRsrStatusOffline();
                }
                else if (OnlineStatus.Equals("online"))
                {
                    addressBookDetailAreaRsrChatView.SetRsrStatusOnline();
                }
                else if (OnlineStatus.Equals("busy"))
                {
                    addressBookDetailAreaRsrChatView.SetRsrStatusBusy();
                }
                else if (OnlineStatus.Equals("idle"))
                {
                    addressBookDetailAreaRsrChatView.SetRsrStatusIdle();
                }
                else if (OnlineStatus.Equals("be-right-back"))
                {
                    addressBookDetailAreaRsrChatView.SetRsrStatusBeRightBack();
                }
                else if (OnlineStatus.Equals("do-not-disturb"))
                {
                    addressBookDetailAreaRsrChatView.SetRsrStatusDoNotDistrub();
                }
                else
                {
                    Debug.LogWarning("[AddressBookDetailAreaRsrChatController][UpdateCurrentOnlineStautsAndLocationUI] unknown OnlineStatus == " + OnlineStatus);
                    addressBookDetailAreaRsrChatView.SetRsrStatusUnknown();
                }
            }
            else
            {
                Debug.LogWarning("[AddressBookDetailAreaRsrChatController][UpdateCurrentOnlineStautsAndLocationUI] user.OnlineStatus == null  from BE");
                addressBookDetailAreaRsrChatView.SetRsrStatusOffline();
            }

        }

        private void OnUpdateRsrMessageCompleted()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnUpdateRsrMessageCompleted] OK!");
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only a Language setting change matters, and only System-type items are re-localized,
            // because user messages are shown as typed.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                foreach (AddressBookChatMessageItemController item in messagesItemList)
                {
                    if (item.ItemType == AddressBookChatMessageItemType.System)
                    {
                        item.ChangeLanguage();
                    }
                }
            }
        }

        private void OnFriendGraphChatsChanged(BusinessFriendGraphChatsChanged theEvent)
        {
            // Drops the cached notes of chats that were removed. ContainsKey guards Remove for
            // chats that never had a cache entry.
            foreach (IBusinessChat item in theEvent.removedChats)
            {
                if (chatNotesDict.ContainsKey(item.TargetIri))
                {
                    chatNotesDict.Remove(item.TargetIri);
                }
            }
        }

        private void OnFriendGraphNoteChanged(BusinessFriendGraphNoteChanged theEvent)
        {
            // The note is cached whatever chat it belongs to. The list is touched only when that
            // chat is the one shown.
            AddNoteToCache(theEvent.chatIri, theEvent.note);


            if (currentChat != null && theEvent.chatIri == currentChat.TargetIri)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnFriendGraphNoteChanged] Note changed. chat:" + SyncStringUtils.GetHideString(currentChat.Name, 3));
                //Insert time line if needed
                string timeLineMessage;
                // Computes the note's local calendar day. When that day has no marker yet, a
                // marker is pushed to the list first (bUpdate true), so it comes ahead of the note
                // that AddNewMessage adds next.
                DateTimeOffset timeLineMessageDTO = DateTimeOffset.FromUnixTimeMilliseconds(theEvent.note.CreateTime);
                DateTime timeLineMessageDT = timeLineMessageDTO.UtcDateTime.ToLocalTime();
                timeLineMessage = timeLineMessageDT.ToString(TIMELINE_FORMAT);
                if (!timeLineDict.ContainsKey(timeLineMessage))
                {
                    AddChatTimeLine(timeLineMessage, theEvent.note.CreateTime, true);
                }

                AddNewMessage(theEvent.note);

                // Only notes from other users are marked read. The local user's own notes are
                // skipped.
                if (!IsSendByMe(theEvent.note))
                {
                    ReadNotes(theEvent.chatIri, theEvent.note);
                }
            }
        }

        private void OnSettingPanelOpenCloseEvent(SettingPanelOpenCloseEvent theEvent)
        {
            // Opening or closing the settings panel closes both the message-send option popup and
            // the chat options menu. A missing view reference makes this a no-op.
            if (this.addressBookDetailAreaRsrChatView == null)
            {
                return;
            }
            this.addressBookDetailAreaRsrChatView.SetRsrChatMessageOptionActive(false);
            this.addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();
        }

        #endregion

        #region recycle list


        /// <summary>
        /// Builds the list on first use with Initialize and afterwards refreshes it with
        /// ReloadData, using the dataset helper's current contents. The optional callback runs from
        /// the list's completion. The closing "--" log runs as soon as the call is issued.
        /// </summary>
        private void RSRInitOrReload(System.Action InitOrReloadCompleted = null)
        {

            Debug.Log("[AddressBookDetailAreaRsrChatController][RSRInitOrReload] ++");

            AddressBookRsrRecycleListDatasetHelper datasetHelper = addressBookDetailAreaRsrChatView.GetRsrRecycleDatasetHelper();
            RecyclableScrollRect scrollRect = addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect();

            if (scrollRect.IsInitialized)
            {
                scrollRect.ReloadData(datasetHelper,
                    () =>
                    {
                        InitOrReloadCompleted?.Invoke();
                        Debug.Log("[AddressBookDetailAreaRsrChatController][RSRInitOrReload] -- OnRSRInitOrReloadCompleted");
                    }, SCROLL_COUNT_MIN);
            }
            else
            {
                scrollRect.Initialize(datasetHelper,
                    () =>
                    {
                        InitOrReloadCompleted?.Invoke();
                        Debug.Log("[AddressBookDetailAreaRsrChatController][RSRInitOrReload] -- OnRSRInitOrReloadCompleted");
                    }, SCROLL_COUNT_MIN);

                
            }
           

            Debug.Log("[AddressBookDetailAreaRsrChatController][RSRInitOrReload] --");




        }

        /// <summary>
        /// Sends a read receipt for one note. On success it raises AddressbookReadNoteCompleteEvent
        /// with the chat, the note and the request time. An empty chat Iri, a null note or a note
        /// without an Iri only logs an error, and no request is made.
        /// </summary>
        private void ReadNotes(string chatIri, IBusinessNote theNote)
        {
            if (!string.IsNullOrEmpty(chatIri) && theNote != null && !string.IsNullOrEmpty(theNote.Iri))
            {
                VRMeetingVFBCommunityManager.instance.ReadNote(chatIri, theNote, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                                                                (session, requestTime) =>
                                                                {
                                                                    Debug.Log("[AddressBookDetailAreaRsrChatController][ReadNotes][OnReadNotesCompleted] chatIri:" + chatIri);
                                                                    EventBus.TriggerEvent(new AddressbookReadNoteCompleteEvent(chatIri, theNote, requestTime));
                                                                }
                                                                , OnReadNotesFailed);

            }
            else
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][ReadNotes] Unexpect case.");
            }

            void OnReadNotesFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][ReadNotes][OnReadNotesFailed]");
            }
        }
        
        #endregion

        private void OnFriendGraphFriendListChanged(FriendGraphFriendListChanged theEvent)
        {
            if (currentChat != null && currentChat.Type == ChatType.Private_Chat)
            {
                currentChat.Member.Data.Find(x => x.Iri != VRMeetingVFBCommunityManager.instance.Me.Iri);
            }
        }

        /// <summary>
        /// True only when the note has a sender and that sender's Iri equals the local user's Iri.
        /// A note with no sender counts as someone else's.
        /// </summary>
        private bool IsSendByMe(IBusinessNote theNote)
        {
            if (theNote.Sender != null
                && theNote.Sender.Iri == VRMeetingVFBCommunityManager.instance.Me.Iri)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the chat's cache entry on first use and then merges the note, keeping
        /// newest-first order and skipping duplicates by Iri.
        /// </summary>
        private void AddNoteToCache(string chatIri, IBusinessNote theNote)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][AddNoteToCache]");
            if (!chatNotesDict.ContainsKey(chatIri))
            {
                chatNotesDict.Add(chatIri, new ChatNotes());
            }
            chatNotesDict[chatIri].AddNewNote(theNote);
        }

        /// <summary>
        /// Opens a chat in the pane. targetNoteIri, when not empty, makes the list jump to that
        /// note and highlight it. clearReadCount makes every loaded note get a read receipt instead
        /// of only the chat's latest note.
        /// </summary>
        public void SetChat(PDSPanelAddressBookController.ActiveTab tab, IBusinessChat theChat, bool bMuteChat = false, string targetNoteIri = "", bool clearReadCount = false)
        {
            // The chat and the tab view are applied before the null check, so passing null clears
            // currentChat but leaves the rest of the pane as it was.
            this.currentChat = theChat;
            addressBookDetailAreaRsrChatView.EnableChatViewUI(tab);
            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat]");
            if (theChat == null)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat] Detect null, ignore this action.");
                return;
            }

            lastSetChatTime = Time.time;
            // Forgets the request bookkeeping of the previous chat. It is filled again further
            // down.
            notesRequestInfo.Reset();

            // Closes both menus and starts a fresh draft: the draft is emptied, the box shows the
            // localized hint, the cursor is off and Send is disabled until text is typed.
            addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();
            addressBookDetailAreaRsrChatView.SetRsrChatMessageOptionActive(false);

            //Clear editbox before open keyboard
            addressBookDetailAreaRsrChatView.SetRsrChatMessageInputVisible(true, "");
            editingChatMessage = "";
            addressBookDetailAreaRsrChatView.SetRsrChatMessageEditBoxText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_EnterMessage_Hint"));
            addressBookDetailAreaRsrChatView.DisableRsrChatMessageEditBoxCursor();
            addressBookDetailAreaRsrChatView.SetRsrChatMessageSendButtonInteractable(false);

            // Session chats also fetch the dynamic session list, from midnight today to about
            // three months on, so that the edit-members and delete buttons can be set from the
            // matching session.
            if (this.currentChat.Type == ChatType.Session_Chat)
            {
                DateTime currentStartDate = DateTime.Now;
                DateTime currentEndDate = DateTime.Now;
                GetStartDateAndEndDateMonthsLater(3, ref currentStartDate, ref currentEndDate);
                RetriveDynamicSession(currentStartDate, currentEndDate);
            }

            addressBookDetailAreaRsrChatView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);
            // The old list is hidden and emptied before listening is set up again, so notes of the
            // previous chat never show under the new header.
            CleanRsrChatContentView();
            EnableRsrChatList();

            currentChat = theChat;

            // From here on, callbacks started for the previous chat see a different currentChatIri
            // and discard their replies.
            currentChatIri = this.currentChat.TargetIri;

            EventBus.TriggerEvent(new TelemetryReadChatMessageEvent());

            EventBus.TriggerEvent(new BusinessCommunityOpenNoteListViewEvent(this.currentChat));

            // Stops the availability polling of the previous private chat. A new poll starts below
            // only for a private chat whose account id is found.
            if (checkPrivateTalkStateRoutine != null)
            {
                StopCoroutine(checkPrivateTalkStateRoutine);
                checkPrivateTalkStateRoutine = null;
            }

            bMuted = bMuteChat;

            // In a private chat the header shows the first member who is not the local user. Their
            // Name is used, or PreferredUsername when Name is empty, and the count of 1 adds
            // nothing, because counts appear only for group and session chats.
            if (currentChat.Type == ChatType.Private_Chat)
            {
                for (int i = 0; i < currentChat.Member.Data.Count; i++)
                {
                    if (currentChat.Member.Data[i].Iri != VRMeetingVFBCommunityManager.instance.Me.Iri)
                    {
                        privateChatMember = currentChat.Member.Data[i];
                        SetRsrChatContentViewTitle(
                            currentChat.Type,
                            currentChat.Member.Data[i].Name == "" ? currentChat.Member.Data[i].PreferredUsername : currentChat.Member.Data[i].Name,
                            1);
                        
                        UpdateCurrentOnlineStautsAndLocationUI(privateChatMember);




                        // Looks up the other member's account id for the talk feature. When found,
                        // the talk button stays disabled until the first poll, about two seconds
                        // later, reports availability. When not found, the button is left as it
                        // was.
                        userId = VRMeetingVFBCommunityManager.instance.GetBRARIBEXAccountByIri(privateChatMember.Iri);
                        if (string.IsNullOrEmpty(userId))
                        {
                            Debug.LogError("[AddressBookDetailAreaRsrChatController][OnTalkButtonPress] userId is null or empty");
                        }
                        else
                        {
                            addressBookDetailAreaRsrChatView.SetTitleTalkBtnEnable(false);
                            checkPrivateTalkStateRoutine = StartCoroutine(CoroutineCheckPrivateTalkState());
                        }
                        SetRsrChatContentViewTitleHeadIcon(currentChat.Type, new List<IBusinessUser>() { currentChat.Member.Data[i] });
                        // The message input is shown only when the other member is in the friend
                        // list. The member's name is passed along with the visibility flag.
                        addressBookDetailAreaRsrChatView.SetRsrChatMessageInputVisible(
                            VRMeetingVFBCommunityManager.instance.IsUserMyFriend(currentChat.Member.Data[i].PreferredUsername),
                            currentChat.Member.Data[i].Name);
                        break;
                    }
                }
            }
            else
            {
                // Group and session chats have no single partner. Clearing privateChatMember makes
                // the hover handlers ignore input. The title carries the member total, and the
                // status icons and the talk button are hidden.
                privateChatMember = null;

                SetRsrChatContentViewTitle(currentChat.Type, currentChat.Name, currentChat.Member.Total);
                addressBookDetailAreaRsrChatView.HideRsrAllStatusIcons();
                SetRsrChatContentViewTitleHeadIcon(currentChat.Type, currentChat.Member.Data);
                addressBookDetailAreaRsrChatView.SetTitleTalkBtnVisible(false);
            }

            // Stamps the request start for this chat. SetEndTime in the callbacks stores the reply
            // time only if it is still the same chat and not earlier than this.
            lastGetNoteRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            notesRequestInfo.SetStartTime(currentChat.TargetIri, lastGetNoteRequestTime);
            // An empty targetNoteIri loads the chat normally. Any other value takes the search
            // path below, which scrolls to the note with that Iri.
            if (targetNoteIri == "")
            {
                VRMeetingVFBCommunityManager.instance.GetChatNotes(currentChat.TargetIri, (requestTime, theNotesList) =>
                {
                    Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted]");

                    notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);

                    // If the user has moved on to one of the new-chat pages, the reply is dropped
                    // without touching the view.
                    if (PDSPanelAddressBookController.isChatPage(PDSPanelAddressBookController.ActiveChatPage.ChatNewChat) ||
                        PDSPanelAddressBookController.isChatPage(PDSPanelAddressBookController.ActiveChatPage.ChatNewChatGroup))
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted] Now in create a new chat page. Do not proceed.");
                        return;
                    }

                    // theChat is captured by the lambda and currentChatIri is the live field, so a
                    // reply for a chat that was replaced in the meantime is ignored here.
                    if (theChat.TargetIri != currentChatIri)
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted] Not current chat, ignore this callback.");
                        return;
                    }


                    // A null list is treated as an empty chat and shows the empty-state UI. An
                    // empty but non-null list is handled by ClearChatMessages below.
                    if (theNotesList == null)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted] List is empty");
                        addressBookDetailAreaRsrChatView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");

                        return;
                    }
                    Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnClearRsrMessageCompleted] Count=" + theNotesList.Count);

                    // Caches the notes and draws them with date markers. The read receipt logic
                    // runs only when the chat reports unread notes.
                    if (theNotesList.Count >0)
                    {
                        AddNotesToCache(currentChatIri, theNotesList);
                        AddOlderChatMessages(theNotesList, () =>
                        {
                            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnAddRsrMessageCompleted] OK!");
                        });


                        Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted] UnReadCount:" + theChat.ReadStatus.UnreadCount);
                        if (theChat.ReadStatus.UnreadCount != 0)
                        {
                            // With clearReadCount, every loaded note gets its own receipt.
                            // Otherwise only the chat's latest note, theChat.Note, is marked read.
                            if (clearReadCount)
                            {
                                foreach (IBusinessNote theNote in theNotesList)
                                {
                                    ReadNotes(theChat.TargetIri, theNote);
                                }
                            }
                            else
                            {
                                ReadNotes(theChat.TargetIri, theChat.Note);
                            }
                        }
                    }
                    else
                    {
                        // The server returned no notes, so the list data is cleared and nothing
                        // old is shown for this chat.
                        ClearChatMessages(() =>
                        {
                            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnClearRsrMessageCompleted] OK!");
                        });
                    }

                    
                    // Whatever was drawn, the list scrolls to the newest message and the loading
                    // view is replaced by the chat view.
                    addressBookDetailAreaRsrChatView.ScrollToLatestRsrChatMessage();
                    addressBookDetailAreaRsrChatView.EnableChatViewUI(tab);
                }
                , (session, requestTime, errorResponse) =>
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesFailed]");
                    // The end time is recorded even on failure, and only a reply for the chat
                    // still shown restores the chat view.
                    notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);

                    if (theChat.TargetIri != currentChatIri)
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesFailed] Not current chat, ignore this callback.");
                        return;
                    }
                    addressBookDetailAreaRsrChatView.EnableChatViewUI(tab);
                });


            }
            else
            {
                // with iri
                addressBookDetailAreaRsrChatView.EnableSearchingChatViewUI(true);

                // Search path: loads the notes, finds the note with targetNoteIri, scrolls to it
                // and highlights it. EnableSearchingChatViewUI(false) is called once the scroll
                // finishes or when there is nothing to show.
                VRMeetingVFBCommunityManager.instance.GetChatNotes(currentChat.TargetIri, (requestTime, theNotesList) =>
                {
                   
                    Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted]");
                    notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);
                    if (theChat.TargetIri != currentChatIri)
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted] Not current chat, ignore this callback.");
                        return;
                    }

                    if (theNotesList == null)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted] List is empty");
                        addressBookDetailAreaRsrChatView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
                        return;
                    }

                    if (theNotesList.Count > 0)
                    {
                        AddNotesToCache(currentChatIri, theNotesList);

                        // The completion lambda below captures this local by reference, so it sees
                        // the index set by the loop that follows AddOlderChatMessages whenever it
                        // runs after that loop. It stays -1 when the note is not in the loaded
                        // page.
                        int targetNoteIndex = -1;
                        AddOlderChatMessages(theNotesList, () =>
                        {
                            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnAddRsrMessageCOmpleted] OK! targetNoteIndex=" + targetNoteIndex);
                            if (targetNoteIndex >= 0)
                            {
                                RecyclableScrollRect scrollRect = this.addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect();
                                AddressBookRsrRecycleListDatasetHelper datasetHelper = this.addressBookDetailAreaRsrChatView.GetRsrRecycleDatasetHelper();
                                StartCoroutine(scrollRect.ScrollToDataCoroutine(targetNoteIndex, 0, () =>
                                {
                                    datasetHelper.SetHighLightedItem(targetNoteIndex, false);
                                    this.addressBookDetailAreaRsrChatView.EnableSearchingChatViewUI(false);
                                }));
                            }
                        });

                        // Searches insertedData rather than theNotesList, because insertedData
                        // includes the date markers, so the index found matches the row position
                        // in the list.
                        for (int i = 0; i < insertedData.Count; i++)
                        {
                            if (insertedData[i].Iri == targetNoteIri)
                            {
                                AddressBookRsrRecycleListDatasetHelper datasetHelper = this.addressBookDetailAreaRsrChatView.GetRsrRecycleDatasetHelper();
                                targetNoteIndex = i;
                                datasetHelper.SetHighLightedItem(i, false);
                                break;
                            }
                        }

                        Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted] UnReadCount:" + theChat.ReadStatus.UnreadCount);
                        // The search path marks only the chat's latest note read, whatever
                        // clearReadCount says.
                        if (theChat.ReadStatus.UnreadCount != 0)
                        {
                            ReadNotes(theChat.TargetIri, theChat.Note);
                        }
                    }
                    else
                    {
                        // No notes to search: the searching overlay is removed straight away.
                        addressBookDetailAreaRsrChatView.EnableSearchingChatViewUI(false);
                    }

                    addressBookDetailAreaRsrChatView.EnableChatViewUI(tab);                   
                }
                , (session, requestTime, errorResponse) =>
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesFailed]");
                    notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);

                    if (theChat.TargetIri != currentChatIri)
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesFailed] Not current chat, ignore this callback.");
                        return;
                    }
                    addressBookDetailAreaRsrChatView.EnableChatViewUI(tab);
                });
            }

            // Runs right after the note request is issued. The chat's cached notes and all date
            // markers are cleared so that the reply rebuilds both from scratch.
            if (chatNotesDict.Count > 0)
            {
                if (chatNotesDict.ContainsKey(currentChatIri))
                {
                    chatNotesDict[currentChatIri].notes.Clear();
                }
            }

            timeLineDict.Clear();

            // if has cache 
            if (chatNotesDict.ContainsKey(currentChatIri) && chatNotesDict[currentChatIri].notes.Count > 0)
            {
                // When the cache for this chat still holds notes at this point, they are drawn at
                // once and the list scrolls to the newest one.
                Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat] Set chat cache to UI");
                AddOlderChatMessages(chatNotesDict[currentChatIri].notes, () =>
                {
                    Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnAddRsrMessageCOmpleted] OK!");
                });
                addressBookDetailAreaRsrChatView.EnableChatViewUI(tab);
                addressBookDetailAreaRsrChatView.ScrollToLatestRsrChatMessage();
                
            }

        }

        #region RSR
        /// <summary>
        /// Shows the list and registers the scroll state listener. Stopping first makes sure a
        /// repeated call never leaves two listeners. 0 is passed as the listen argument on every
        /// registration in this class.
        /// </summary>
        public void EnableRsrChatList()
        {
            addressBookDetailAreaRsrChatView.ShowRsrVerticalList(true);
            addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect().StopListenRecyclingStateChange();

            OnScrollToTopCallback = new Action<RecyclingState>(OnScrollToTop);
            addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect().StartListenRecyclingStateChange(OnScrollToTopCallback, 0);
        }


        private void OnScrollToTop(RecyclingState state)
        {
            if (currentChat == null)
            {
                return;
            }

            Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][OnScrollToTop] state = {0}", state));
            switch (state)
            {
                case RecyclingState.NO_RECYCLE:
                    break;
                case RecyclingState.RECYCLE_HEAD:
                    break;
                case RecyclingState.RECYCLE_TAIL:
                    break;
                case RecyclingState.RECYCLE_MIDDLE:
                    break;
            }

        }

       
        /// <summary>
        /// Hides the list and empties its content. SetChat calls this before showing the list again
        /// for the new chat.
        /// </summary>
        public void CleanRsrChatContentView()
        {
            addressBookDetailAreaRsrChatView.ShowRsrVerticalList(false);
            addressBookDetailAreaRsrChatView.CleanRsrListContentView();
        }
         
        /// <summary>
        /// Fetches one page of older history for the open chat. Only one fetch can run at a time,
        /// because the static isRetrievingNotes flag gates it.
        /// </summary>
        private void GetNotesBeforeLatestNote()
        {
            if (currentChat == null || isRetrievingNotes)
            {
                return;
            }

            // The anchor is the last cached note, which is the oldest one because the cache is
            // newest-first. It is an empty string when the chat has no cache.
            string targetNote = GetCurrentLatestNoteIri(currentChat.TargetIri);
            string requestChatIri = currentChat.TargetIri;
            Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote] targetNote:" + targetNote);

            Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote] StopListenRecyclingStateChange ++ STOP");
            // Scroll state listening is paused while the fetch runs and is resumed in both the
            // success and the failure callbacks.
            addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect().StopListenRecyclingStateChange();
            isRetrievingNotes = true;
            startGetNotesTime = Time.realtimeSinceStartup;
            // This local shadows the field of the same name and is captured by the callback to
            // match the reply to this request.
            long lastGetNoteRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            // Asks for up to retrieveHistoryNoteNumberPerPage notes before the anchor, starting at
            // offset 0.
            VRMeetingVFBCommunityManager.instance.GetNotesBeforeNote(currentChat.TargetIri, targetNote, 0, retrieveHistoryNoteNumberPerPage, lastGetNoteRequestTime,
                (session, requestTime, response) =>
                {
                    Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted]");

                    Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted]  StartListenRecyclingStateChange -- START");
                    // The listener and the flag are restored before any validation, so every early
                    // return below still leaves the pane able to fetch again.
                    addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect().StartListenRecyclingStateChange(OnScrollToTopCallback, 0);
                    isRetrievingNotes = false;

                    notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);

                    // A reply whose request time differs from the one sent is ignored.
                    if (lastGetNoteRequestTime != requestTime)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] Request Time mismatch.");
                        return;
                    }
                    if (response == null)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] Null response.");
                        return;
                    }

                    if (response.Data == null)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] No chat data.");
                        return;
                    }

                    if (response.Data.Count > 0)
                    {
                        Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] response count:{0}", response.Data.Count));

                        // New notes are cached for the chat that asked, even if the user has
                        // switched chats, but they are drawn only while that chat is still shown.
                        AddNotesToCache(requestChatIri, response.Data);
                        if (requestChatIri != currentChatIri)
                        {
                            return;
                        }
                        // Redraws from the whole cache for the chat rather than only the new page,
                        // so the list again holds every cached note in order, with date markers.
                        AddOlderChatMessages(chatNotesDict[currentChatIri].notes, () =>
                        {                            
                            Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote] GetNotesTime={0}sec", Time.realtimeSinceStartup - startGetNotesTime));
                        }, true);
                    }
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesFailed]");

                    Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted]  StartListenRecyclingStateChange -- START");
                    addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect().StartListenRecyclingStateChange(OnScrollToTopCallback, 0);
                    isRetrievingNotes = false;
                    notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);
                });

            // Runs right after the request is issued, before its reply arrives. It starts fresh
            // bookkeeping for this fetch.
            notesRequestInfo.Reset();
            notesRequestInfo.SetStartTime(currentChat.TargetIri, lastGetNoteRequestTime);
        }

        /// <summary>
        /// Creates the cache entry on first use and merges each note in turn. Duplicates are
        /// skipped and newest-first order is kept.
        /// </summary>
        private void AddNotesToCache(string chatIri, List<IBusinessNote> theNotes)
        {
            if (!chatNotesDict.ContainsKey(chatIri))
            {
                chatNotesDict.Add(chatIri, new ChatNotes());
            }

            for (int i = 0; i < theNotes.Count; i++)
            {              
                chatNotesDict[chatIri].AddNewNote(theNotes[i]);
            }
        }

        /// <summary>
        /// Updates the read count of a cached note. A chat without a cache entry is only logged.
        /// </summary>
        private void UpdateNotesInCache(string chatIri, IBusinessNote theNote)
        {
            if (!chatNotesDict.ContainsKey(chatIri))
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][UpdateNotesInCache] chatIri=" + chatIri + " has no cache yet.");
                return;
            }
            chatNotesDict[chatIri].UpdateNote(theNote);
        }

        /// <summary>
        /// Linear search of the message items by note Iri. It returns the matching item, or null
        /// when the note has no item.
        /// </summary>
        private AddressBookChatMessageItemController IsNoteCreatedMessageItem(IBusinessNote theNote)
        {
            for (int i = 0; i < messagesItemList.Count; i++)
            {
                if (messagesItemList[i].Iri == theNote.Iri)
                {
                    return messagesItemList[i];
                }

            }
            return null;
        }

        /// <summary>
        /// True when any message item has a null or empty Iri. An empty item list gives false.
        /// </summary>
        private bool IsAnyMessageNotVerify()
        {
            foreach (AddressBookChatMessageItemController item in messagesItemList)
            {
                if (string.IsNullOrEmpty(item.Iri))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the Iri of the last note in the chat's cache, which is the oldest, because
        /// AddNewNote keeps the list newest-first. It returns an empty string when the chat has no
        /// cache or no notes.
        /// </summary>
        private string GetCurrentLatestNoteIri(string chatIri)
        {
            string result = "";

            if (chatNotesDict.ContainsKey(chatIri))
            {
                if (chatNotesDict[chatIri].notes.Count > 0)
                {
                    result = chatNotesDict[chatIri].notes[chatNotesDict[chatIri].notes.Count - 1].Iri;
                }
            }

            return result;
        }

        /// <summary>
        /// A note counts as a system message when both its sender and its receiver are the chat
        /// itself. The result is false when no chat is open.
        /// </summary>
        private bool IsSystemMessage(IBusinessNote note)
        {
            if (currentChat == null)
            {
                return false;
            }

            return note.Sender.Iri == currentChat.TargetIri && note.Receiver.Iri == currentChat.TargetIri;
        }

        /// <summary>
        /// Turns a newest-first batch of notes into insertedData, with a date marker where the
        /// calendar day changes, and then hands it to the dataset helper and reloads the list.
        /// </summary>
        private void AddOlderChatMessages(List<IBusinessNote> sourceData, System.Action completedCallback, bool append = false)
        {

            // Works only when the view reports a recycling scroll rect. Otherwise it logs an error
            // and leaves the list unchanged.
            if (addressBookDetailAreaRsrChatView.IsRsrRecycleScrollRect())
            {
                startAddChatMsgTime = Time.realtimeSinceStartup;
                AddressBookRsrRecycleListDatasetHelper datasetHelper = addressBookDetailAreaRsrChatView.GetRsrRecycleDatasetHelper();
                RecyclableScrollRect scrollRect = addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect();

                // Copies the batch so that markers can be inserted without changing the caller's
                // list, which may be the cache itself.
                insertedData = new List<IBusinessNote>(sourceData);
                DateTime timeLineMessageDT = DateTimeOffset.FromUnixTimeMilliseconds(sourceData[0].CreateTime).UtcDateTime.ToLocalTime();
                DateTime compareTimeLineMessageDT = new DateTime();
                string timeLineMessage;
                int addCount = 0;
                // Tracks the running local day. When note i falls on a different day, a marker for
                // the previous day is inserted before it, shifted by the markers already added.
                // Example: days [D2, D2, D1] give [n0, n1, D2 marker, n2]. A marker's text is the
                // earlier day, but its time is note i's time.
                for (int i = 0; i < sourceData.Count; i++)
                {
                    compareTimeLineMessageDT = DateTimeOffset.FromUnixTimeMilliseconds(sourceData[i].CreateTime).UtcDateTime.ToLocalTime();
                    if (timeLineMessageDT.Date != compareTimeLineMessageDT.Date)
                    {
                        //check message 
                        timeLineMessage = timeLineMessageDT.ToString(TIMELINE_FORMAT);
                        if (!IsAddedTimeLine(timeLineMessage))
                        {
                            IBusinessNote note = AddChatTimeLine(timeLineMessage, sourceData[i].CreateTime, false);
                            insertedData.Insert((i + addCount), note);
                            addCount++;
                        }
                        timeLineMessageDT = compareTimeLineMessageDT;
                    }
                }

                // A batch shorter than a full page is taken to reach the start of history, so the
                // oldest day gets a closing marker at the end. Example: the list above becomes
                // [n0, n1, D2 marker, n2, D1 marker].
                if (sourceData.Count != retrieveHistoryNoteNumberPerPage)
                {
                    if (sourceData.Count == 0)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][AddOlderChatMessages] AddChatTimeLine sourceData.Count == 0");
                    }
                    else
                    {
                        timeLineMessageDT = DateTimeOffset.FromUnixTimeMilliseconds(sourceData[sourceData.Count - 1].CreateTime).UtcDateTime.ToLocalTime();
                        timeLineMessage = timeLineMessageDT.ToString(TIMELINE_FORMAT);
                        if (!IsAddedTimeLine(timeLineMessage))
                        {
                            IBusinessNote note = AddChatTimeLine(timeLineMessage, sourceData[sourceData.Count - 1].CreateTime, false);
                            insertedData.Insert(insertedData.Count, note);
                        }
                    }
                    
                   
                }

                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][AddOlderChatMessages] AddChatTimeLine AddChatMsgTime={0} sec", Time.realtimeSinceStartup - startAddChatMsgTime));
                // The dataset helper gets the chat and the built list, and row selection is wired
                // to OnChatHistoryItemSelected before the reload.
                datasetHelper.UpdateList(currentChat, insertedData);
                datasetHelper.selectedCallback = OnChatHistoryItemSelected;

                RSRInitOrReload(completedCallback);
                startRefreshToRsrTime = Time.realtimeSinceStartup;
                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][AddOlderChatMessages] RefreshRsrChatData RefreshToRsrTime={0} sec", Time.realtimeSinceStartup - startRefreshToRsrTime));
                
            }
            else
            {
                Debug.LogError("IsRsrRecycleScrollRect() == false");
            }
          
        }

        private void ClearChatMessages(System.Action completedCallback, bool append = false)
        {
            // Empties both the scroll rect data and the dataset for the open chat. No reload is
            // started here.
            if (addressBookDetailAreaRsrChatView.IsRsrRecycleScrollRect())
            {
                startAddChatMsgTime = Time.realtimeSinceStartup;
                AddressBookRsrRecycleListDatasetHelper datasetHelper = addressBookDetailAreaRsrChatView.GetRsrRecycleDatasetHelper();
                RecyclableScrollRect scrollRect = addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect();

                Debug.Log("[AddressBookDetailAreaRsrChatController][ClearChatMessages] ClearList+");
                scrollRect.ClearData();
                datasetHelper.ClearList(currentChat);
                datasetHelper.selectedCallback = OnChatHistoryItemSelected;
                Debug.Log("[AddressBookDetailAreaRsrChatController][ClearChatMessages] ClearList-");
            }
            else
            {
                Debug.LogError("IsRsrRecycleScrollRect() == false");
            }

        }

        private void OnChatHistoryItemSelected(IBusinessNote note)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnExampleListItemSelected] Select note= " + note.Content);
        }

        /// <summary>
        /// Group and session titles get the member count in brackets when it is at least 1; for
        /// example "Team" with 4 becomes "Team(4)". Private chat titles are shown unchanged.
        /// </summary>
        public void SetRsrChatContentViewTitle(string chatType, string title, int groupNumber)
        {
            string titleText = title;
            if (chatType == ChatType.Group_Chat || chatType == ChatType.Session_Chat)
            {
                if (groupNumber >= 1)
                {
                    titleText = title + string.Format("({0})", groupNumber.ToString());
                }
                else
                {
                    titleText = title;
                }
            }

            addressBookDetailAreaRsrChatView.SetRsrChatContentViewTitle(titleText);

            // The title is trimmed a frame later, when layout has sized the text and its
            // preferredWidth can be measured.
            StartCoroutine(TrimChatTitleToFit(chatType));
        }

        /// <summary>
        /// Waits one frame before trimming. Only group and session titles are trimmed.
        /// </summary>
        private IEnumerator TrimChatTitleToFit(string chatType)
        {
            yield return null;

            if (chatType == ChatType.Group_Chat || chatType == ChatType.Session_Chat)
            {
                TrimGroupSessionChatTitleToFit(chatType);
            }
        }

        /// <summary>
        /// Splits off the trailing "(n)" found between the last '(' and the last ')'. Session names
        /// longer than 29 characters are cut to 29 plus "...". Example: a 35-character session name
        /// with "(6)" becomes its first 29 characters followed by "...(6)".
        /// </summary>
        private void TrimGroupSessionChatTitleToFit(string chatType)
        {
            int sessionTrimCount = 29;
            string trimString = "...";
            string currentTitleText = addressBookDetailAreaRsrChatView.RsrChatContentViewTitleText.text;
            float currentTitleWidth = addressBookDetailAreaRsrChatView.RsrChatContentViewTitleText.GetComponent<RectTransform>().sizeDelta.x;
            Debug.Log("TrimGroupSessionChatTitleToFit width: " + currentTitleWidth.ToString());
            int firstBracketIndex = currentTitleText.LastIndexOf('(');
            int secondBracketIndex = currentTitleText.LastIndexOf(')');
            string numberText = "";
            if (firstBracketIndex != -1 && secondBracketIndex != -1 && firstBracketIndex < secondBracketIndex)
            {
                numberText = currentTitleText.Substring(firstBracketIndex);
                currentTitleText = currentTitleText.Substring(0, firstBracketIndex);
            }

            if (chatType == ChatType.Session_Chat)
            {
                if (currentTitleText.Length > sessionTrimCount)
                {
                    currentTitleText = currentTitleText.Substring(0, sessionTrimCount);
                    addressBookDetailAreaRsrChatView.RsrChatContentViewTitleText.text = currentTitleText + trimString + numberText;
                }
            }

            if (addressBookDetailAreaRsrChatView.RsrChatContentViewTitleText.preferredWidth > currentTitleWidth)
            {
                // Drops one character per pass and redraws with "..." and the count until the text
                // fits the rect width, or until no name is left.
                while (addressBookDetailAreaRsrChatView.RsrChatContentViewTitleText.preferredWidth>currentTitleWidth && currentTitleText.Length>0)
                {
                    currentTitleText = currentTitleText.Substring(0, currentTitleText.Length - 1);
                    addressBookDetailAreaRsrChatView.RsrChatContentViewTitleText.text = currentTitleText + trimString + numberText;
                }
            }
        }

        /// <summary>
        /// Session chats show a calendar icon instead of avatars. Other chats show avatars built
        /// from the given users.
        /// </summary>
        public void SetRsrChatContentViewTitleHeadIcon(string chatType, List<IBusinessUser> users)
        {
            if (chatType == ChatType.Session_Chat)
            {
                addressBookDetailAreaRsrChatView.SetGroupAvatarCalendarIconVisible(true);
                addressBookDetailAreaRsrChatView.SetGroupAvatarImgVisible(false);
            }
            else
            {
                addressBookDetailAreaRsrChatView.SetGroupAvatarCalendarIconVisible(false);
                addressBookDetailAreaRsrChatView.SetGroupAvatarImgVisible(true);
                addressBookDetailAreaRsrChatView.SetRsrChatContentViewTitleHeadIcon(users);
            }
        }

        public void OnChatMessageEmojiMenuPress()
        {
            addressBookDetailAreaRsrChatView.ToggleRsrChatEmojiMenuActive();
        }

        /// <summary>
        /// Only supported emoji codes do anything. The emoji text is typed as a character key, the
        /// emoji menu is toggled closed, and the edit box is reopened with the keyboard.
        /// </summary>
        public void OnSendChatEmojiPress(string emojiCode)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnSendChatEmojiPress] emojiCode=" + emojiCode);
            if (GetEmojiText(emojiCode) != null)
            {
                // With no draft, the box still shows the hint, so it is emptied first and the
                // emoji is not appended to the hint text.
                if (editingChatMessage.Equals(""))
                {
                    addressBookDetailAreaRsrChatView.SetRsrChatMessageEditBoxText("");
                    addressBookDetailAreaRsrChatView.DisableRsrChatMessageEditBoxCursor();
                }
                OnKeyPress(MultiLanguageKeyboardBaseController.KeyType.CHAR, GetEmojiText(emojiCode));
                addressBookDetailAreaRsrChatView.ToggleRsrChatEmojiMenuActive();
                OnChatMessageEditBoxClick();
            }

        }

        /// <summary>
        /// Returns the emoji text for a supported emojiCode, or null if it is not supported
        /// </summary>
        private string GetEmojiText(string emojiCode)
        {
            // Exact string match. Several aliases share one return value, and any other code gives
            // null.
            switch (emojiCode)
            {
                case ":‑)":
                case ":)":
                case ":grinning:":
                case "U+1F60A":
                    return "😊";
                case ":‑D":
                case ":D":
                case ":smile:":
                case "U+1F604":
                    return "😄";
                case ":‑o":
                case ":o":
                case "U+1F632":
                    return "😲";
                case ":-1:":
                case "U+1F44E":
                    return "👎";
                case "<3":
                case ":heart:":
                case "U+2764":
                    return "❤";
                case ":confused:":
                case "U+1F615":
                    return "😕";
                case ":sunglasses:":
                case "U+1F60E":
                    return "😎";
                case ":cry:":
                case ":sob:":
                case "U+1F600":
                    return "😀";
                case ":clap:":
                case "U+1F44F":
                    return "👏";
                case ":+1:":
                case "U+1F44D":
                    return "👍";
                default:
                    return null;
            }
        }

        /// <summary>
        /// True when the text contains either escape-style code fragment. The check is a
        /// case-sensitive substring match.
        /// </summary>
        private bool IsEmojiText(string text)
        {
            if (text.Contains("U0001F") || text.Contains("U00002764"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the current draft and then empties it. Sending is skipped when the draft is empty
        /// or no chat is open.
        /// </summary>
        public void OnSendChatMessagePress()
        {
            SendChatMessagePress(editingChatMessage);
            editingChatMessage = "";
        }

        /// <summary>
        /// Creates a note in the open chat stamped with the current Unix milliseconds. The sent
        /// note is not added to the list here; only the date marker for today is, when one is
        /// missing.
        /// </summary>
        public void SendChatMessagePress(string msg)
        {
            if (currentChat == null)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress]Chat is null.");
                return;
            }

            if (string.IsNullOrEmpty(msg))
            {
                Debug.LogWarning("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress] No message.");
                return;
            }

            EventBus.TriggerEvent(new TelemetrySentChatMessageEvent());

            DateTimeOffset now = DateTimeOffset.Now;
            long sendTime = now.ToUnixTimeMilliseconds();

            // Captures the chat Iri at send time, so the success callback can tell whether the
            // user has switched chats. It only logs in that case.
            string tempChatIri = currentChatIri;
            VRMeetingVFBCommunityManager.instance.CreateNote(currentChat.TargetIri, msg, sendTime,
                (session, requestTime) =>
                {
                    Debug.Log("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress][OnCreateNoteCompleted]");
                    // After a successful send, the edit box is reopened with the current draft and
                    // the keyboard is shown again.
                    OnChatMessageEditBoxClick();

                    if (tempChatIri != currentChat.TargetIri)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress][OnCreateNoteCompleted] User has changed chat.");
                        return;
                    }
                },
                OnCreateNoteFailed);

            void OnCreateNoteFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress][OnCreateNoteFailed]");
            }


            //Insert time line if needed
            string timeLineMessage;
            // Adds a marker for the send's local day when the list has none yet, pushing it to the
            // list straight away.
            DateTimeOffset timeLineMessageDTO = DateTimeOffset.FromUnixTimeMilliseconds(sendTime);
            DateTime timeLineMessageDT = timeLineMessageDTO.UtcDateTime.ToLocalTime();
            timeLineMessage = timeLineMessageDT.ToString(TIMELINE_FORMAT);
            if (!timeLineDict.ContainsKey(timeLineMessage))
            {
                AddChatTimeLine(timeLineMessage, sendTime, true);
            }

            // Assigning to the parameter does not change the caller's string. editingChatMessage
            // is emptied by the callers; here only the box text is cleared and Send is disabled.
            msg = "";
            addressBookDetailAreaRsrChatView.SetRsrChatMessageEditBoxText(msg);
            addressBookDetailAreaRsrChatView.SetRsrChatMessageSendButtonInteractable(false);
        }

        /// <summary>
        /// Toggles a test run: the first press starts sending, and a second press stops it and
        /// clears the handle so a new run can start.
        /// </summary>
        public void OnAutoTestSendChatMessagePress()
        {
            if (autoTestSendChatMessageCoroutine == null)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][StartCoroutine]");
                autoTestSendChatMessageCoroutine = AutoTestSendChatMessageCoroutine();
                StartCoroutine(autoTestSendChatMessageCoroutine);
            }
            else
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][StopCoroutine]");
                StopCoroutine(autoTestSendChatMessageCoroutine);
                autoTestSendChatMessageCoroutine = null;
            }


        }

        private IEnumerator autoTestSendChatMessageCoroutine = null;
        /// <summary>
        /// Sends up to 100 notes named "S_0", "S_1", and so on, one per second, into the open chat.
        /// The run ends early when no chat is open, when the user changes chat, or when a send
        /// fails.
        /// </summary>
        public IEnumerator AutoTestSendChatMessageCoroutine()
        {
            for (int i = 0; i < 100; i++)
            {
                yield return new WaitForSeconds(1.0f);

                if (currentChat == null)
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress]Chat is null.");
                    yield break;
                }

                EventBus.TriggerEvent(new TelemetrySentChatMessageEvent());

                DateTimeOffset now = DateTimeOffset.Now;
                long sendTime = now.ToUnixTimeMilliseconds();

                string tempChatIri = currentChatIri;
                VRMeetingVFBCommunityManager.instance.CreateNote(currentChat.TargetIri, "S_"+i.ToString(), sendTime,
                    (session, requestTime) =>
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][OnCreateNoteCompleted]");

                        // Both callbacks stop the run through the stored handle and clear it, so
                        // the toggle starts fresh next time.
                        if (tempChatIri != currentChat.TargetIri)
                        {
                            Debug.LogError("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][OnCreateNoteCompleted] User has changed chat.");

                            StopCoroutine(autoTestSendChatMessageCoroutine);
                            autoTestSendChatMessageCoroutine = null;
                            return;
                        }
                    },
                    (session, requestTime, errorResponse) =>
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][OnCreateNoteFailed]");

                        StopCoroutine(autoTestSendChatMessageCoroutine);
                        autoTestSendChatMessageCoroutine = null;
                        return;
                    });
                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][CreateNote]   i={0}", i));
            }
        }

        /// <summary>
        /// Reloads the list, adds the note to the dataset, and refreshes with head append. Once the
        /// refresh completes, the list scrolls to index 0, where the newest note is.
        /// </summary>
        private void AddNewMessage(IBusinessNote note)
        {
            RSRInitOrReload();
            addressBookDetailAreaRsrChatView.GetRsrRecycleDatasetHelper().UpdateList(currentChat, note);
            addressBookDetailAreaRsrChatView.RefreshRsrChatData(AppendMode.HEAD, () =>
            {
                StartCoroutine(ScrollToItem(0));
            });
        }

        /// <summary>
        /// Waits until the end of the frame, so that the refreshed rows exist. It scrolls only when
        /// there are more than SCROLL_COUNT_MIN items, so short lists stay where they are.
        /// </summary>
        IEnumerator ScrollToItem(int index)
        {
            yield return new WaitForEndOfFrame();
            if (addressBookDetailAreaRsrChatView.GetRsrRecycleDatasetHelper().GetItemCount() > SCROLL_COUNT_MIN)
            {
                addressBookDetailAreaRsrChatView.GetRsrRecycleScrollRect().ScrollToData(index);
            }
        }

        /// <summary>
        /// True when the date text already has a marker in the current list.
        /// </summary>
        private bool IsAddedTimeLine(string timeText)
        {
            if (!timeLineDict.ContainsKey(timeText))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Builds a synthetic note whose content and time come from the date text and timestamp;
        /// the local user and the "DateLine" tag are passed to the Note constructor. The date is
        /// recorded in timeLineDict, and when bUpdate is set the marker is pushed to the list right
        /// away. Callers must check the date first, because Add throws on a repeat.
        /// </summary>
        private IBusinessNote AddChatTimeLine(string timeText, long timelineMessageLongTime, bool bUpdate)
        {
            IBusinessNote note = new FriendGraph.Model.Note(timeText, timelineMessageLongTime, null , VRMeetingVFBCommunityManager.instance.Me,"DateLine");
            timeLineDict.Add(timeText, timeText);
            if (bUpdate)
            {
                addressBookDetailAreaRsrChatView.GetRsrRecycleDatasetHelper().UpdateList(currentChat, note);
            }

            return note;
        }

        #endregion

        /// <summary>
        /// Refreshes the header and the mute state only when the given chat is the one shown,
        /// matched by TargetIri. A null argument, or no open chat, is ignored.
        /// </summary>
        public void UpdateChat(IBusinessChat theChat, bool bMute)
        {
            if (theChat == null || currentChat == null)
            {
                return;
            }

            if (theChat.TargetIri == currentChat.TargetIri)
            {
                currentChat = theChat;
                if (theChat.Type == ChatType.Private_Chat)
                {
                    // For a private chat the title uses the first member who is not the local
                    // user, with that member's Name and no username fallback.
                    for (int i = 0; i < theChat.Member.Data.Count; i++)
                    {
                        if (theChat.Member.Data[i].Iri != VRMeetingVFBCommunityManager.instance.Me.Iri)
                        {
                            SetRsrChatContentViewTitle(theChat.Type, theChat.Member.Data[i].Name, 1);
                            SetRsrChatContentViewTitleHeadIcon(theChat.Type, new List<IBusinessUser>() { theChat.Member.Data[i] });
                            addressBookDetailAreaRsrChatView.RsrChatMute = bMute;
                            break;
                        }
                    }
                }
                else
                {
                    SetRsrChatContentViewTitle(theChat.Type, theChat.Name, theChat.Member.Total);
                    SetRsrChatContentViewTitleHeadIcon(theChat.Type, theChat.Member.Data);
                    addressBookDetailAreaRsrChatView.RsrChatMute = bMute;
                }
            }
        }

        /// <summary>
        /// Closes the message-send option popup and toggles the chat options menu. When the menu
        /// opens, it shows the current mute state and the buttons for this chat type.
        /// </summary>
        public void OnOptionsButtonPress()
        {
            if (currentChat == null)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][OnOptionsButtonPress] Unexpect case.");
                return;
            }

            addressBookDetailAreaRsrChatView.SetRsrChatMessageOptionActive(false);
            if (addressBookDetailAreaRsrChatView.IsRsrChatOptionsMenuVisible())
            {
                addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();
            }
            else
            {
                addressBookDetailAreaRsrChatView.RsrChatMute = bMuted;
                addressBookDetailAreaRsrChatView.EnableRsrChatOptionsMenu(currentChat.Type);

                if (currentChat.Type == ChatType.Private_Chat)
                {
                    currentChat.Member.Data.Find(x => x.Iri != VRMeetingVFBCommunityManager.instance.Me.Iri);
                }
            }


        }

        public void OnPeopleProfilePress()
        {
            addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();

            Debug.Log("[AddressBookDetailAreaRsrChatController][OnPeopleProfilePress]");
            if (pressProfileCallback != null)
            {
                pressProfileCallback(currentChat);
            }
        }

        public void OnPeopleMuteOrUnmutePress()
        {
            addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();

            Debug.Log("[AddressBookDetailAreaRsrChatController][OnPeopleMuteOrUnmutePress]");
            if (pressMuteOrUnmuteCallback != null)
            {
                pressMuteOrUnmuteCallback(currentChat);
            }
        }

        public void OnDeleteChatPress()
        {
            addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();
            if (pressDeleteCallback != null)
            {
                pressDeleteCallback(currentChat);
            }
        }

        public void OnGroupProfilePress()
        {
            addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();
            if (pressGroupProfileCallback != null)
            {
                pressGroupProfileCallback(currentChat);
            }
        }

        public void OnGroupMuteOrUnmutePress()
        {
            addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();
            if (pressGroupMuteOrUnmuteCallback != null)
            {
                pressGroupMuteOrUnmuteCallback(currentChat);
            }
        }

        public void OnGroupEditGroupNamePress()
        {
            addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();
            if (pressEditGroupNameCallback != null)
            {
                pressEditGroupNameCallback(currentChat);
            }
        }

        public void OnGroupEditGroupMembersPress()
        {
            addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();
            if (pressEditGroupMembersCallback != null)
            {
                pressEditGroupMembersCallback(currentChat, currentSessionChatId);
            }
        }

        /// <summary>
        /// Toggles the message-send option popup and always closes the chat options menu, so only
        /// one of the two is open at a time.
        /// </summary>
        public void OnChatMessageOptionPress()
        {
            bool isVisible = addressBookDetailAreaRsrChatView.IsRsrChatMessageOptionVisible();
            addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();
            addressBookDetailAreaRsrChatView.SetRsrChatMessageOptionActive(!isVisible);
        }

        /// <summary>
        /// Switches to sending with the Send button and saves the choice, so OnEnable reads it back
        /// later.
        /// </summary>
        public void OnChatMessageClickSendOptionPress()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnChatMessageClickSendOptionPress]");
            isMessageSendByEnter = false;
            PDSSettingsUtils.SaveChatMessageSendByEnter(isMessageSendByEnter, true);
            addressBookDetailAreaRsrChatView.SetRsrChatMessageOptionActive(false);
        }

        /// <summary>
        /// Switches to sending on Enter and saves the choice. Only the non-VR keyboard path uses
        /// it.
        /// </summary>
        public void OnChatMessageEnterSendOptionPress()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnChatMessageEnterSendOptionPress]");
            isMessageSendByEnter = true;
            PDSSettingsUtils.SaveChatMessageSendByEnter(isMessageSendByEnter, true);
            addressBookDetailAreaRsrChatView.SetRsrChatMessageOptionActive(false);
        }

        public void OnGroupLeaveGroupPress()
        {
            addressBookDetailAreaRsrChatView.DisableRsrChatOptionsMenu();
            if (pressLeaveGroupCallback != null)
            {
                pressLeaveGroupCallback(currentChat);
            }
        }

        /// <summary>
        /// Replaces the chat and re-binds the sender on user message items whose bound member is
        /// missing or differs from the sender Iri. Items whose sender is not a member are left
        /// unchanged.
        /// </summary>
        public void UpdateChatData(IBusinessChat theChat)
        {
            currentChat = theChat;
            foreach (AddressBookChatMessageItemController item in messagesItemList)
            {
                if (item.ItemType == AddressBookChatMessageItemType.User)
                {
                    if (item.Member == null || item.Member.Iri != item.SenderIri)
                    {
                        IBusinessUser user = currentChat.Member.Data.Find(x => x.Iri == item.SenderIri);

                        if (user != null)
                        {
                            item.SetUser(user);
                        }
                    }
                }
            }
        }

        #region Talk

        /// <summary>
        /// Starts a private talk with the other member of the open private chat. The participant
        /// name comes from the online user list and is empty when that user is not online.
        /// </summary>
        public void OnTalkButtonPress()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnTalkButtonPress]   userId=" + userId);

            User onlineUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            string participantName = onlineUser == null ? string.Empty : onlineUser.Profile.Name;

            // PlayerPrefs.GetInt returns 0 for a missing key, so the confirmation dialog is shown
            // until the preference is saved as non-zero. After that the talk request is sent
            // directly.
            if (PlayerPrefs.GetInt("Toggle_AddressBook2_Chat_Dialog_Prompt") != 0)
            {
                if (userId != null)
                {
                    EventBus.TriggerEvent(new PrivateTalkMenuEvent(userId, trigerByFromRCHub: true));
                }
            }
            else
            {
                this.addressBookDialogManager.OpenPrivateTalkConfirmOrcancelDialog(
                    "STRING_AddressBook2_Chat_Start_PrivateTalk_Dialog_Title",
                             "",
                             "STRING_AddressBook2_Chat_Dialog_Prompt",
                             "",
                             "STRING_AddressBook_Tour_Start_Btn",
                             "",

                             "STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Cancel_Btn",
                             "",
                             () =>
                             {
                                 Debug.Log("[AddressBookDetailAreaRsrChatController][OnMessageBtnPress][OnCreateChatConfirm]  userId=" + userId);
                                 if (userId != null)
                                 {
                                     EventBus.TriggerEvent(new PrivateTalkMenuEvent(userId, trigerByFromRCHub: true));
                                 }

                             },
                             OnCancel,
                             participantName
                         );
            }
            void OnCancel()
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnMessageBtnPress][OnCreateChatCancel]");
            }
        }

        /// <summary>
        /// Polls every two seconds whether the partner can take a private talk and enables or
        /// disables the talk button to match. It loops until SetChat stops it for the next chat.
        /// </summary>
        IEnumerator CoroutineCheckPrivateTalkState()
        {
            while (true)
            {


                yield return new WaitForSeconds(2f);
                bool isUserAllowPrivateTalk = VRMeetingPrivateTalkManager.IsUserAvailablePrivateTalk(userId);
                addressBookDetailAreaRsrChatView.SetTitleTalkBtnEnable(isUserAllowPrivateTalk);
                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][CoroutineCheckPrivateTalkState] userId={0}  isUserAllowPrivateTalk={1}", userId, isUserAllowPrivateTalk));
            }
        }

        #endregion

        #region Session
        /// <summary>
        /// Ignores the incoming values. The start is midnight today. The end is now plus nAddMonth
        /// months, minus one day, plus 23:59:59, which is one second short of a full day; so at
        /// 14:00 the end is 13:59:59 on the same day-of-month nAddMonth months on.
        /// </summary>
        private void GetStartDateAndEndDateMonthsLater(int nAddMonth, ref DateTime nowStartDate, ref DateTime nowEndDate)
        {
            DateTime now = System.DateTime.Now;

            nowStartDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            nowEndDate = now.AddMonths(nAddMonth).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59);
        }

        /// <summary>
        /// Converts a local DateTime to whole seconds since the Unix epoch (taken as local time).
        /// Dropping the last four digits of the tick count divides by 10,000 for positive values,
        /// giving milliseconds, and dividing by 1000 then gives seconds.
        /// </summary>
        private long ConvertDataTimeToLong(DateTime dt)
        {
            DateTime dateTimeStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime startTimeStamp = dateTimeStart.ToLocalTime();
            TimeSpan toNow = dt.Subtract(startTimeStamp);
            long timeStamp = toNow.Ticks;
            timeStamp = long.Parse(timeStamp.ToString().Substring(0, timeStamp.ToString().Length - 4)) / 1000;
            return timeStamp;
        }

        /// <summary>
        /// Does the reverse: appending seven zeros multiplies the seconds by 10,000,000 to get
        /// ticks, which are added to the UTC epoch and converted to local time.
        /// </summary>
        private DateTime ConvertLongToDateTime(long d)
        {
            DateTime dateTimeStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long lTime = long.Parse(d + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow).ToLocalTime();
        }

        /// <summary>
        /// Sends the period as Unix seconds to the dynamic session service. Both callbacks end in
        /// updateCurrentSessionChatOptions.
        /// </summary>
        private void RetriveDynamicSession(DateTime startTime, DateTime endTime)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][RetriveDynamicSession] Start time: " + startTime.ToString("yyyy/MM/dd/HH/mm/ss"));
            Debug.Log("[AddressBookDetailAreaRsrChatController][RetriveDynamicSession] End time: " + endTime.ToString("yyyy/MM/dd/HH/mm/ss"));
            RetrieveDynamicSessionTimePreiodWithouTokenInputModel d = new RetrieveDynamicSessionTimePreiodWithouTokenInputModel();
            d.startTimestamp = ConvertDataTimeToLong(startTime);
            d.endTimestamp = ConvertDataTimeToLong(endTime);

            VrMeetingWebServiceHelperForVfbDynamicSession webServiceHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();

            webServiceHelper.RetrieveDynamicSessionTimePeriodWithoutTokenRequest(d, OnRetrieveDynamicSessionComplete, OnRetrieveDynamicSessionError);
        }

        private void OnRetrieveDynamicSessionComplete(string msg)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnRetrieveDynamicSessionComplete]");

            List<DynamicSessionData> allDynamicSessions = new List<DynamicSessionData>();
            // Parses the reply with JsonUtility into DynamicSessionDataArray and copies its
            // sessions into a list before updating the option buttons.
            DynamicSessionDataArray list = JsonUtility.FromJson<DynamicSessionDataArray>(msg);
            foreach (var data in list.sessions)
            {
                allDynamicSessions.Add(data);
            }
            updateCurrentSessionChatOptions(true, allDynamicSessions);
        }

        private void OnRetrieveDynamicSessionError(string msg)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnRetrieveDynamicSessionError]: " + msg);
            updateCurrentSessionChatOptions(false, null);
        }

        /// <summary>
        /// Finds the session whose group Iri is the open chat. Edit-members is enabled only for the
        /// session's creator while the session is still running and not removed. Delete is enabled
        /// only once it is no longer available. With no match, a failure, or an empty list, edit is
        /// off and delete is on.
        /// </summary>
        private void updateCurrentSessionChatOptions(bool bGetsSessionData, List<DynamicSessionData> listSessionData)
        {
            if (bGetsSessionData && listSessionData != null && listSessionData.Count > 0)
            {
                bool hasCreated = false;
                foreach (DynamicSessionData sessionData in listSessionData)
                {
                    if (sessionData.communityServiceTargetGroupIri == currentChat.TargetIri)
                    {
                        hasCreated = true;
                        currentDynamicSessionData = sessionData;
                        currentSessionChatId = sessionData.id;

                        // EDIT SESSION OPTION BUTTON
                        bool isCreator = sessionData.creatorAccountId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                        // A session counts as available while the current time is before its end
                        // time (converted from seconds) and it has not been removed.
                        bool isSessionAvailable = DateTime.Now < ConvertLongToDateTime(sessionData.sessionEndTime) && !sessionData.removed;
                        addressBookDetailAreaRsrChatView.EnableRsrSessionOptionsEditMemberButton(isCreator && isSessionAvailable);

                        // DELETE SESSION OPTION BUTTON
                        addressBookDetailAreaRsrChatView.EnableRsrSessionOptionsDeleteChatButton(!isSessionAvailable);

                        Debug.Log("[AddressBookDetailAreaRsrChatController][updateCurrentSessionChatOptions] isCreator: " + isCreator);
                        Debug.Log("[AddressBookDetailAreaRsrChatController][updateCurrentSessionChatOptions] DateTime.Now: " + DateTime.Now.ToString("yyyy/MM/dd/HH/mm/ss"));
                        Debug.Log("[AddressBookDetailAreaRsrChatController][updateCurrentSessionChatOptions] sessionEndTime: " + ConvertLongToDateTime(sessionData.sessionEndTime).ToString("yyyy/MM/dd/HH/mm/ss"));
                        Debug.Log("[AddressBookDetailAreaRsrChatController][updateCurrentSessionChatOptions] sessionRemoved: " + sessionData.removed.ToString());
                        break;
                    }
                }

                if (!hasCreated)
                {
                    addressBookDetailAreaRsrChatView.EnableRsrSessionOptionsEditMemberButton(false);
                    addressBookDetailAreaRsrChatView.EnableRsrSessionOptionsDeleteChatButton(true);
                }
            }
            else
            {
                addressBookDetailAreaRsrChatView.EnableRsrSessionOptionsEditMemberButton(false);
                addressBookDetailAreaRsrChatView.EnableRsrSessionOptionsDeleteChatButton(true);
            }
        }

        /// <summary>
        /// Handle of the availability poll for the open private chat, kept so that SetChat can stop
        /// it before starting another.
        /// </summary>
        Coroutine checkPrivateTalkStateRoutine;

        #endregion

        #region chat input field

        /// <summary>
        /// Puts the draft back in the box, shows the cursor and opens the keyboard. When the
        /// keyboard is already visible, its text is just set to the draft.
        /// </summary>
        public void OnChatMessageEditBoxClick()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnChatMessageEditBoxClick]");

            addressBookDetailAreaRsrChatView.SetRsrChatMessageEditBoxText(editingChatMessage);
            addressBookDetailAreaRsrChatView.EnableRsrChatMessageEditBoxCursor();
            OpenKeyboard();
        }

        private void OpenKeyboard()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OpenKeyboard]+++");

            // An already open keyboard is not moved; only its text is synced to the draft.
            if (ManagerComponent<MultiLanguageKeyboardManager>.Instance.IsCurrentKeyboardVisible())
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OpenKeyboard]--- already opened");

                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(editingChatMessage);
                return;
            }
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);

            var cameraTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            // Places the keyboard 0.65 units ahead of the head camera and 0.55 units below it,
            // pitched 50 degrees further down. The instance id is used as the key, and the close
            // calls use the same id.
            Vector3 pos = cameraTransform.position + (cameraTransform.forward * 0.65f) + new Vector3(0, -0.55f, 0);
            Vector3 rot = new Vector3(cameraTransform.rotation.eulerAngles.x + 50, cameraTransform.rotation.eulerAngles.y, cameraTransform.rotation.z);

            // Non-VR mode binds the keyboard to the edit box input field, follows that field's
            // language, keeps editing after the edit ends, and tracks the draft through
            // OnViewerKeyboardInputChange. VR mode uses the Enter and dirty handlers, and its
            // text-change callback mirrors text into the box.
            if (VRSystem.instance.IsNonVRMode)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                    gameObject.GetInstanceID(),
                    pos, Vector3.one * 0.0005f, rot,
                    CurrentKeyboardPlace.Room, false, OnKeyboardCloseBtnClicked, OnViewerCanvasEnterKeyPressed);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.RegisterInputField(addressBookDetailAreaRsrChatView.RsrChatMessageEditBoxInputField);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.TARGET_INPUTFIELD);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(OnViewerKeyboardInputChange);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetContinueEditAfterEndEdit(true);
            }
            else
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                    gameObject.GetInstanceID(),
                    pos, Vector3.one * 0.0005f, rot,
                    CurrentKeyboardPlace.Room, false, OnKeyboardCloseBtnClicked, OnEnterKeyPressed, OnInputDirty);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(OnKeyboardInputChange);
            }

            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(editingChatMessage);

            Debug.Log("[AddressBookDetailAreaRsrChatController][OpenKeyboard]---");
        }

        /// <summary>
        /// Closes this instance's keyboard and hides the edit box cursor. The input field stays
        /// registered.
        /// </summary>
        private void CloseKeyboard()
        {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
            addressBookDetailAreaRsrChatView.DisableRsrChatMessageEditBoxCursor();
        }

        /// <summary>
        /// Closes the keyboard and unregisters the edit box. An empty draft puts the localized hint
        /// back in the box.
        /// </summary>
        void OnKeyboardCloseBtnClicked()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnKeyboardCloseBtnClicked]+++");

            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.UnRegisterInputField(addressBookDetailAreaRsrChatView.RsrChatMessageEditBoxInputField);

            if (editingChatMessage.Equals(""))
            {
                addressBookDetailAreaRsrChatView.SetRsrChatMessageEditBoxText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_EnterMessage_Hint"));
            }

            addressBookDetailAreaRsrChatView.DisableRsrChatMessageEditBoxCursor();
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnKeyboardCloseBtnClicked]---");
        }

        /// <summary>
        /// In VR mode only the OUTPUT key acts: it closes the keyboard and hides the cursor. Other
        /// key types are ignored here.
        /// </summary>
        void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnEnterKeyPressed] User press enter, close keyboard");
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
                addressBookDetailAreaRsrChatView.DisableRsrChatMessageEditBoxCursor();
            }
        }

        /// <summary>
        /// Non-VR key handling. A character key appends to the box's current text and makes it the
        /// draft; for example "Hi" plus "!" gives "Hi!". Enter sends the box text only in
        /// send-on-Enter mode and then empties both the draft and the box.
        /// </summary>
        void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.CHAR)
            {
                string appendNewString = addressBookDetailAreaRsrChatView.GetRsrChatMessageEditBoxText() + enterString;
                editingChatMessage = appendNewString;
                addressBookDetailAreaRsrChatView.SetRsrChatMessageEditBoxText(appendNewString);
                addressBookDetailAreaRsrChatView.EnableRsrChatMessageEditBoxCursor();
                addressBookDetailAreaRsrChatView.SetRsrChatMessageSendButtonInteractable(true);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER && isMessageSendByEnter)
            {
                editingChatMessage = addressBookDetailAreaRsrChatView.GetRsrChatMessageEditBoxText();
                SendChatMessagePress(editingChatMessage);
                editingChatMessage = "";
                addressBookDetailAreaRsrChatView.SetRsrChatMessageEditBoxText(editingChatMessage);
            }
        }

        /// <summary>
        /// Keeps the draft in step with the non-VR input field and enables Send on every change,
        /// even when the text becomes empty.
        /// </summary>
        private void OnViewerKeyboardInputChange(string inStr)
        {
            editingChatMessage = inStr;
            addressBookDetailAreaRsrChatView.EnableRsrChatMessageEditBoxCursor();

            addressBookDetailAreaRsrChatView.SetRsrChatMessageSendButtonInteractable(true);
        }

        /// <summary>
        /// VR keyboard text is mirrored into the edit box and the cursor is kept visible.
        /// </summary>
        private void OnKeyboardInputChange(string inStr)
        {
            addressBookDetailAreaRsrChatView.SetRsrChatMessageEditBoxText(inStr);
            addressBookDetailAreaRsrChatView.EnableRsrChatMessageEditBoxCursor();
        }

        private void OnInputDirty(bool isDirty)
        {
        }

        void OnKeyboardClosed(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Routes a synthetic key press, as emoji input does, to the handler for the current mode.
        /// </summary>
        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            if (VRSystem.instance.IsNonVRMode)
            {
                OnViewerCanvasEnterKeyPressed(type, text);
            }
            else
            {
                OnEnterKeyPressed(type, text);
            }
        }

        #endregion

        /// <summary>
        /// Hovering the header avatar of a private chat cancels any pending hide, shows the profile
        /// dialog and reports the partner through hoverInCallback. Nothing happens outside the Chat
        /// tab or without a partner.
        /// </summary>
        public void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {

            if (privateChatMember != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.Chat)
            {
                isHoverOnUserItem = true;
                CancelInvoke(nameof(HideUserProfileDialog));
                ShowUserProfileDialog();

                if (hoverInCallback != null)
                {
                    hoverInCallback(privateChatMember);
                }
            }
        }

        /// <summary>
        /// Leaving schedules a hide in 0.5 s. The hide happens only if, by then, no avatar, dialog
        /// or button hover flag is set.
        /// </summary>
        public void OnLastHandHoverExit(Hand hand, InputInfo info)
        {

            if (privateChatMember != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.Chat)
            {
                isHoverOnUserItem = false;
                Invoke(nameof(HideUserProfileDialog), 0.5f);
            }
        }

        /// <summary>
        /// Entering the dialog within the 0.5 s delay cancels the pending hide, so moving from the
        /// avatar onto the dialog keeps it open.
        /// </summary>
        public void OnFirstHandHoverEnterDialog(Hand hand, InputInfo info)
        {
            if (privateChatMember != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.Chat)
            {
                isHoverOnDialog = true;
                CancelInvoke(nameof(HideUserProfileDialog));

                if (hoverInCallback != null)
                {
                    hoverInCallback(privateChatMember);
                }
            }
        }

        public void OnLastHandHoverExitDialog(Hand hand, InputInfo info)
        {
            if (privateChatMember != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.Chat)
            {
                isHoverOnDialog = false;
                Invoke(nameof(HideUserProfileDialog), 0.5f);
            }
        }

        /// <summary>
        /// Hovering the button keeps the dialog open in the same way as the dialog itself.
        /// </summary>
        public void OnFirstHandHoverEnterButton(Hand hand, InputInfo info)
        {
            if (privateChatMember != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.Chat)
            {
                isHoverOnButton = true;
                CancelInvoke(nameof(HideUserProfileDialog));

                if (hoverInCallback != null)
                {
                    hoverInCallback(privateChatMember);
                }
            }
        }

        public void OnLastHandHoverExitButton(Hand hand, InputInfo info)
        {
            if (privateChatMember != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.Chat)
            {
                isHoverOnButton = false;
                Invoke(nameof(HideUserProfileDialog), 0.5f);
            }
        }

        /// <summary>
        /// Three hover flags, one per region. The dialog stays up while any of them is set.
        /// </summary>
        private bool isHoverOnDialog = false;
        private bool isHoverOnUserItem = false;
        private bool isHoverOnButton = false;
        public Action<IBusinessUser> hoverInCallback;
        private IBusinessUser privateChatMember = null;
        private string userId;
        /// <summary>
        /// The last list built for the view, date markers included. AddOlderChatMessages replaces
        /// it, and the read-count handler and the search path index into it.
        /// </summary>
        private List<IBusinessNote> insertedData = new List<IBusinessNote>();


        /// <summary>
        /// Shows the dialog only while one of the regions is hovered, so a late call after every
        /// region was left does nothing.
        /// </summary>
        void ShowUserProfileDialog()
        {
            if (isHoverOnButton || isHoverOnDialog || isHoverOnUserItem)
            {
                addressBookDetailAreaRsrChatView.ShowRsrTitleHeadIconUserProfileDialog(privateChatMember);
            }
        }

        /// <summary>
        /// Hides only when no region is hovered. This is the delayed target of Invoke, so a hover
        /// that begins during the delay keeps the dialog up.
        /// </summary>
        void HideUserProfileDialog()
        {
            if (!isHoverOnButton
                && !isHoverOnDialog
                && !isHoverOnUserItem)
            {
                addressBookDetailAreaRsrChatView.HideRsrTitleHeadIconUserProfileDialog();
            }
        }

        #region  SCROLL_HELPER
        /// <summary>
        /// Static, so shared by every instance. The three times only feed timing logs;
        /// isRetrievingNotes gates GetNotesBeforeLatestNote.
        /// </summary>
        private static float startGetNotesTime = 0;
        private static bool isRetrievingNotes = false;
        private static float startAddChatMsgTime = 0;
        private static float startRefreshToRsrTime = 0;
        private bool bMuted;


        #endregion
    }
}
