/*
 * Drives the chat pane of the address book detail area. It loads a chat's notes from
 * VRMeetingAddressBookDataManager, caches them per chat Iri, and turns them into message items and
 * date separators in AddressBookDetailAreaView. SetChat must run first: it resets the view and the
 * request tracking, paints any cached notes at once, then merges the server reply. OnScrollToTop
 * pages in older notes, and OnFriendGraphNoteChanged appends live ones. Sent text and images
 * appear as local items before the server copy exists, and AddChatMessageItem later binds the
 * arriving note to the waiting item. Option-menu presses are forwarded through public callbacks
 * that an owner assigns and ClearCallback resets.
 */
using CommonComponent;
using FriendGraph;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VRMeeting;
using VRMeeting.AddressBook;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.PDS;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.SyncUiObj;
using VRMeeting.Tutorial.Event;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookDetailAreaChatController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookDetailAreaProfileController addressBookDetailAreaProfileController;
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;
        [SerializeField]
        private AddressBookDialogManager addressBookDialogManager;
        /// <summary>
        /// When left unassigned, pressing the edit box does nothing, because
        /// OnChatMessageEditBoxPress checks for null before spawning a keyboard.
        /// </summary>
        [SerializeField]
        private BaseKeyBoardSpawner keyboardSpawner;
        /// <summary>
        /// When null, OnScrollValueChanged returns early, so image visibility in message items is
        /// never recomputed.
        /// </summary>
        [SerializeField]
        private PDSUGUIViewportHelper pDSUGUIViewportHelper;

        /// <summary>
        /// Only SetChat assigns this value. UpdateChat and UpdateChatData replace CurrentChat
        /// without touching it. The SetChat and paging callbacks compare against it to drop replies
        /// for a chat the user has already left.
        /// </summary>
        public String CurrentChatIri {
            get { return currentChatIri; }
        }
        public FriendGraph.IChat CurrentChat {
            get { return currentChat; }
        }
        /// <summary>
        /// This is a plain accessor for bMuted. The view sees the value only when
        /// OnOptionsButtonPress copies it in while opening the options menu.
        /// </summary>
        public bool ChatMute {
            get { return bMuted; }
            set { bMuted = value; }
        }

        /// <summary>
        /// These are owner-supplied handlers for the option-menu buttons. Each is called with the
        /// current chat, which may be null, through ?.Invoke. An unassigned handler leaves its
        /// button doing nothing beyond closing the menu.
        /// </summary>
        public Action<FriendGraph.IChat> pressProfileCallback;
        public Action<FriendGraph.IChat> pressMuteOrUnmuteCallback;
        public Action<FriendGraph.IChat> pressUnfriendCallback;
        public Action<FriendGraph.IChat> pressDeleteCallback;
        public Action<FriendGraph.IChat> pressGroupProfileCallback;
        public Action<FriendGraph.IChat> pressGroupMuteOrUnmuteCallback;
        public Action<FriendGraph.IChat> pressGroupInviteCallback;
        public Action<FriendGraph.IChat> pressEditGroupNameCallback;
        public Action<FriendGraph.IChat> pressLeaveGroupCallback;

        /// <summary>
        /// Per-chat note cache. AddNewNote keeps the list ordered newest first by CreateTime and
        /// rejects a second note with an Iri already present.
        /// </summary>
        private class ChatNotes
        {
            /// <summary>
            /// Set to the wall-clock milliseconds of every AddNewNote call, including calls that
            /// return early on a duplicate Iri.
            /// </summary>
            public long lastUpdateTime = 0;
            public List<FriendGraph.INote> notes = new List<FriendGraph.INote>();

            /// <summary>
            /// The note is inserted before the first entry whose CreateTime is not greater than its
            /// own, which keeps the list descending. With times [300,100], adding 200 fails at
            /// index 0, matches at index 1 and gives [300,200,100]. Adding 50 matches nowhere, and
            /// the i + 1 &gt;= Count branch appends it. A note whose time equals an existing one
            /// lands in front of it.
            /// </summary>
            public void AddNewNote(FriendGraph.INote theNote)
            {
                lastUpdateTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                foreach (var note in notes)
                {
                    if (note.Iri == theNote.Iri)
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
                    for (int i = 0; i < notes.Count; i++)
                    {
                        if (theNote.CreateTime >= notes[i].CreateTime)
                        {
                            notes.Insert(i, theNote);
                            break;
                        }
                        else
                        {
                            if (i + 1 >= notes.Count) { notes.Add(theNote); break; }
                        }
                    }
                }
            }

            /// <summary>
            /// Index 0 holds the newest note under AddNewNote's descending order. An empty list
            /// yields 0 rather than throwing.
            /// </summary>
            private long firstNoteTime
            {
                get
                {
                    if (notes.Count <= 0)
                        return 0;
                    return notes[0].CreateTime;
                }
            }

            /// <summary>
            /// The last index holds the oldest note under the descending order. An empty list again
            /// yields 0.
            /// </summary>
            private long lastNoteTime
            {
                get
                {
                    if (notes.Count <= 0)
                        return 0;
                    return notes[notes.Count - 1].CreateTime;
                }
            }
        }
        /// <summary>
        /// Tracks one outstanding note request. startTime is stamped when the request is issued,
        /// and endTime when its reply or failure is recorded. OnScrollToTop treats the request as
        /// finished once startTime is nonzero and endTime &gt;= startTime.
        /// </summary>
        private class NoteRequestInfo
        {
            public string chatIri = "";
            public long startTime = 0;
            public long endTime = 0;

            /// <summary>
            /// An empty chatIri never matches a real chat's Iri, so after a reset OnScrollToTop
            /// sees no request in flight for the current chat.
            /// </summary>
            public void Reset()
            {
                chatIri = "";
                startTime = 0;
                endTime = 0;
            }

            /// <summary>
            /// Always overwrites chatIri and startTime and returns true. endTime keeps whatever
            /// value it had.
            /// </summary>
            public bool SetStartTime(String chatIri, long startTime)
            {
                this.chatIri = chatIri;
                this.startTime = startTime;
                return true;
            }

            /// <summary>
            /// Accepts an end stamp only for the same chat, after a start was recorded, and not
            /// earlier than that start. With chat A started at 1000: ("B",1200) is refused,
            /// ("A",900) is refused, and ("A",1000) sets endTime to 1000 and returns true.
            /// </summary>
            public bool SetEndTime(String chatIri, long value)
            {
                if (this.chatIri != chatIri) { return false; }
                if (startTime == 0) { return false; }
                if (value < startTime) { return false; }
                endTime = value;
                return true;
            }
        }
        private string currentChatIri;
        private FriendGraph.IChat currentChat;
        /// <summary>
        /// Loaded from PDSSettingsUtils on each OnEnable and saved by the two send-option handlers.
        /// When true, a keyboard OUTPUT key sends the message at once.
        /// </summary>
        private bool isMessageSendByEnter = true;
        private int retrieveFirstTimeNoteNumberPerPage = 50;
        /// <summary>
        /// Page size passed to GetNotesBeforeNote each time the user scrolls to the top.
        /// </summary>
        private int retrieveHistoryNoteNumberPerPage = 5;
        private long lastGetNoteRequestTime;
        /// <summary>
        /// Draft text of the message being composed. It is seeded into the keyboard, filled by
        /// OnKeyPress, and reset after each send and by SetChat.
        /// </summary>
        private string editingChatMessage = "";
        /// <summary>
        /// Mirrors the message items currently in the chat view. Lookups by Iri, the
        /// unconfirmed-message matching and the image visibility pass all scan this list.
        /// </summary>
        private List<AddressBookChatMessageItemController> messagesItemList = new List<AddressBookChatMessageItemController>();
        /// <summary>
        /// Separator text for each day, and also the key into timeLineDict, so two notes share a
        /// separator exactly when their local dates format alike.
        /// </summary>
        private const string TIMELINE_FORMAT = "MM/dd/yyyy";
        private NoteRequestInfo notesRequestInfo = new NoteRequestInfo();
        /// <summary>
        /// Keyed by chat TargetIri. It outlives chat switches, so SetChat can repaint a chat
        /// instantly. Entries are dropped only when FriendGraphChatsChanged reports the chat
        /// removed.
        /// </summary>
        private Dictionary<string, ChatNotes> chatNotesDict = new Dictionary<string, ChatNotes>();
        /// <summary>
        /// Maps separator text to the separator object already in the view. It is cleared together
        /// with the view so no entry refers to a destroyed object.
        /// </summary>
        private Dictionary<string, GameObject> timeLineDict = new Dictionary<string, GameObject>();
        /// <summary>
        /// The Time.time of the last SetChat, used by OnScrollToTop to ignore paging for one second
        /// after a chat opens.
        /// </summary>
        private float lastSetChatTime = 0;
        private bool bMuted = false;
        /// <summary>
        /// The image picked in OnMyCloudFileSelectResult. The later preview and upload callbacks
        /// read its name, so a newer pick replaces what those callbacks see.
        /// </summary>
        private FileOpUiEvents.SingleFileData imageFileToBeSent;
        /// <summary>
        /// Handle of the pending visibility coroutine, kept so that a new scroll event can stop the
        /// previous one.
        /// </summary>
        private IEnumerator determineVisibleItemCoroutine;
        /// <summary>
        /// Set by OnPhotoPickerPress before either the picker or the consent view is shown.
        /// OnMyCloudClosed and OnMyCloudFileSelectResult rely on it already being assigned.
        /// </summary>
        private FilePickerPanelController filePicker;

        /// <summary>
        /// Language text and the send-by-enter flag are refreshed on every enable, because settings
        /// may have changed while the panel was hidden.
        /// </summary>
        private void OnEnable()
        {
            ChangeChatViewLanguage();
            isMessageSendByEnter = PDSSettingsUtils.IsChatMessageSendByEnter();

            // Subscriptions last only while the component is enabled, so notes arriving while it
            // is disabled are neither cached nor shown.
            EventBus.StartListeningEvent<FriendGraphChatsChanged>(OnFriendGraphChatsChanged);
            EventBus.StartListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            EventBus.StartListeningEvent<FriendGraphFriendListChanged>(OnFriendGraphFriendListChanged);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);
        }

        /// <summary>
        /// Unsubscribes exactly the five handlers registered in OnEnable, so repeated enable and
        /// disable cycles never stack duplicate listeners.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<FriendGraphChatsChanged>(OnFriendGraphChatsChanged);
            EventBus.StopListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            EventBus.StopListeningEvent<FriendGraphFriendListChanged>(OnFriendGraphFriendListChanged);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);
        }
        /// <summary>
        /// Reacts only to the language setting, and re-localises only system items; user messages
        /// keep their text.
        /// </summary>
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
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

        /// <summary>
        /// Both opening and closing the settings panel close the send-option popup and the chat
        /// options menu.
        /// </summary>
        private void OnSettingPanelOpenCloseEvent(SettingPanelOpenCloseEvent theEvent)
        {
            if (addressBookDetailAreaView == null)
            {
                return;
            }
            addressBookDetailAreaView.SetChatMessageOptionActive(false);
            addressBookDetailAreaView.DisableChatOptionsMenu();
        }

        /// <summary>
        /// Resets all nine press callbacks, so later option presses only close the menu until an
        /// owner assigns new handlers.
        /// </summary>
        public void ClearCallback()
        {
            pressProfileCallback = null;
            pressMuteOrUnmuteCallback = null;
            pressUnfriendCallback = null;
            pressDeleteCallback = null;
            pressGroupProfileCallback = null;
            pressGroupMuteOrUnmuteCallback = null;
            pressGroupInviteCallback = null;
            pressEditGroupNameCallback = null;
            pressLeaveGroupCallback = null;
        }
        public void ChangeChatViewLanguage()
        {
            addressBookDetailAreaView.ChangeChatViewLanguage();
        }

        /// <summary>
        /// Paging entry point. It asks for older notes only when a chat is open, at least one
        /// second has passed since SetChat, and no request for this chat is still open.
        /// </summary>
        public void OnScrollToTop()
        {
            if (currentChat == null) { return; }
            // With SetChat at 10.0, a scroll at 10.6 gives 10.0 > 9.6 and is ignored. A scroll at
            // 11.2 gives 10.0 > 10.2, which is false, so paging proceeds.
            if (lastSetChatTime > Time.time - 1f)
            {
                Debug.Log("[AddressBookDetailAreaChatController][OnScrollToTop] Ignore this action, prevent get old notes too early.");
                return;
            }
            // Paging proceeds when the tracked request belongs to another chat, including the
            // empty Iri left by Reset, or when it belongs to this chat and has an end stamp at or
            // after its start. A start of 1000 with end 0 is still in flight and is refused.
            if (notesRequestInfo.chatIri != currentChat.TargetIri || (notesRequestInfo.chatIri == currentChat.TargetIri && notesRequestInfo.startTime != 0 && notesRequestInfo.endTime >= notesRequestInfo.startTime))
            {
                GetNotesBeforeLatestNote();
            }
            else
            {
                Debug.Log("[AddressBookDetailAreaChatController][OnScrollToTop] Ignore this action, previous request haven't complete.");
            }
        }

        #region Note Utility
        /// <summary>
        /// Returns the Iri at the end of the cached list. Under ChatNotes' descending order this is
        /// the note with the smallest CreateTime. It returns an empty string when the chat has no
        /// cache entry or the entry is empty.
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
        /// Requests up to retrieveHistoryNoteNumberPerPage notes before the oldest cached note of
        /// the current chat. It records the request in notesRequestInfo so OnScrollToTop can refuse
        /// overlapping pages.
        /// </summary>
        private void GetNotesBeforeLatestNote()
        {
            if (currentChat == null) { return; }
            // The chat Iri is captured now, so the reply is cached under the chat that asked even
            // if the user has switched since.
            string requestChatIri = currentChat.TargetIri;
            string targetNote = GetCurrentLatestNoteIri(currentChat.TargetIri);
            Debug.Log("[AddressBookDetailAreaChatController][GetNotesBeforeLatestNote] targetNote:" + targetNote);
            // This millisecond stamp is both passed to the data manager and kept locally. The
            // reply echoes it back, so a stale reply can be recognised.
            long noteRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            VRMeetingAddressBookDataManager.instance.GetNotesBeforeNote(currentChat.TargetIri, targetNote, 0, retrieveHistoryNoteNumberPerPage, noteRequestTime, OnGetNotesCompleted, OnGetNotesFailed);
            // The tracking is reset and then stamped with the same time the request carries, which
            // marks a page request as in flight for this chat.
            notesRequestInfo.Reset();
            notesRequestInfo.SetStartTime(currentChat.TargetIri, noteRequestTime);

            // Handles the page reply. The end stamp is recorded first, so even a rejected or empty
            // reply unblocks further paging. The reply is dropped when its time differs from this
            // request's. Data is cached for the requesting chat and drawn only when that chat is
            // still open.
            void OnGetNotesCompleted(FriendGraphSession session, long requestTime, INotes response)
            {
                Debug.Log("[AddressBookDetailAreaChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted]");
                // Stamped against the chat open at reply time. If SetChat has since moved the
                // tracking to another chat, SetEndTime refuses and the newer request's state is
                // left intact.
                notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);
                if (noteRequestTime != requestTime)
                {
                    Debug.LogError("[AddressBookDetailAreaChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] Request Time mismatch.");
                    return;
                }
                if (response == null)
                {
                    Debug.LogError("[AddressBookDetailAreaChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] Null response.");
                    return;
                }
                if (response.Data == null)
                {
                    Debug.LogError("[AddressBookDetailAreaChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] No chat data.");
                    return;
                }
                if (response.Data.Count > 0)
                {
                    Debug.Log(string.Format("[AddressBookDetailAreaChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] response count:{0}", response.Data.Count));
                    // The cache is updated even when the user has moved to another chat, so the
                    // page is ready the next time that chat opens.
                    AddNotesToCache(requestChatIri, response.Data);
                    if (requestChatIri == currentChatIri)
                    {
                        AddOlderChatMessages(response.Data);
                    }
                }
            }

            // A failed page still records its end time, so the user can retry by scrolling to the
            // top again.
            void OnGetNotesFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookDetailAreaChatController][GetNotesBeforeLatestNote][OnGetNotesFailed]");
                notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);
            }
        }
        /// <summary>
        /// Creates the chat's cache entry on first use. Duplicate Iris are ignored by AddNewNote.
        /// </summary>
        private void AddNoteToCache(String chatIri, FriendGraph.INote theNote)
        {
            Debug.Log("[AddressBookDetailAreaChatController][AddNoteToCache]");
            if (!chatNotesDict.ContainsKey(chatIri))
            {
                chatNotesDict.Add(chatIri, new ChatNotes());
            }
            chatNotesDict[chatIri].AddNewNote(theNote);
        }

        /// <summary>
        /// Same as AddNoteToCache for a whole list. Each note is inserted separately, so the input
        /// order does not matter for the cache's ordering.
        /// </summary>
        private void AddNotesToCache(String chatIri, List<FriendGraph.INote> theNotes)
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
        #endregion

        #region Friend Graph Event
        /// <summary>
        /// Only evicts cached notes of removed chats. The view and the current chat are left
        /// untouched.
        /// </summary>
        void OnFriendGraphChatsChanged(FriendGraphChatsChanged theEvent)
        {
            foreach (var theChat in theEvent.removedChats)
            {
                if (chatNotesDict.ContainsKey(theChat.TargetIri))
                {
                    chatNotesDict.Remove(theChat.TargetIri);
                }
            }
        }
        /// <summary>
        /// Live note handler. The note is cached for whatever chat it belongs to. Only when it
        /// belongs to the open chat is it drawn, scrolled into view and, unless sent by this user,
        /// marked read.
        /// </summary>
        void OnFriendGraphNoteChanged(FriendGraphNoteChanged theEvent)
        {
            AddNoteToCache(theEvent.chatIri, theEvent.note);
            if (currentChat != null && theEvent.chatIri == currentChat.TargetIri)
            {
                Debug.Log("[AddressBookDetailAreaChatController][OnFriendGraphNoteChanged] Note changed. chat:" + SyncStringUtils.GetHideString(currentChat.Name, 3));
                // The separator text comes from the note's CreateTime in local time, so a note
                // arriving just after midnight opens a new day block.
                string timeLineText = DateTimeOffset.FromUnixTimeMilliseconds(theEvent.note.CreateTime).UtcDateTime.ToLocalTime().ToString(TIMELINE_FORMAT);
                // Passing true returns null when that day's separator already exists, so an
                // existing separator is not moved to the bottom. Only a newly created one is
                // placed last.
                GameObject timeLineObj = AddChatTimeLine(timeLineText, true);
                if (timeLineObj != null)
                {
                    timeLineObj.transform.SetAsLastSibling();
                }
                // When the server's copy of a note this user just sent arrives, AddChatMessageItem
                // may bind it to the waiting local item instead of adding a second one.
                AddressBookChatMessageItemController theMessageItem = AddChatMessageItem(theEvent.note);
                if (theMessageItem != null)
                {
                    theMessageItem.transform.SetAsLastSibling();
                    addressBookDetailAreaView.ScrollToLatestChatMessage();
                }
                if (!IsSendByMe(theEvent.note))
                {
                    ReadNotes(theEvent.chatIri, theEvent.note);
                }
            }
        }

        /// <summary>
        /// For a private chat, the input box is shown or hidden again when the friend list changes,
        /// so unfriending or re-friending takes effect while the chat stays open.
        /// </summary>
        void OnFriendGraphFriendListChanged(FriendGraphFriendListChanged theEvent)
        {
            if (currentChat != null && currentChat.Type == ChatType.Private_Chat)
            {
                // The other participant is the first member whose Iri differs from the local
                // user's. With no such member, nothing changes.
                FriendGraph.IUserRelationship targetUser = currentChat.Member.Data.Find(x => x.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri);
                if (targetUser != null)
                {
                    bool isFriend = VRMeetingAddressBookDataManager.instance.IsUserMyFriend(targetUser.PreferredUsername);
                    Debug.Log(string.Format("[AddressBookDetailAreaChatController][OnFriendGraphFriendListChanged] name:{0}, isFriend:{1}", SyncStringUtils.GetHideString(targetUser.Name, 3), isFriend));
                    addressBookDetailAreaView.SetChatMessageInputVisible(isFriend, targetUser.Name);
                }
            }
        }
        #endregion

        #region UI Events
        /// <summary>
        /// Opens a chat. It clears the view and the draft, fills in the title and input state,
        /// starts a server fetch stamped in notesRequestInfo, and meanwhile paints cached notes so
        /// the pane is not blank. With targetNoteIri set, the fetch centres on that note and the
        /// reply scrolls to it. clearReadCount decides whether every fetched note or only the
        /// chat's Note is marked read.
        /// </summary>
        public void SetChat(PDSPanelAddressBookController.ActiveTab tab, FriendGraph.IChat theChat, bool bMuteChat, string targetNoteIri = "", bool clearReadCount = false)
        {
            Debug.Log("[AddressBookDetailAreaChatController][SetChat]");
            if (theChat == null)
            {
                Debug.Log("[AddressBookDetailAreaChatController][SetChat] Detect null, ignore this action.");
                return;
            }
            // This stamp starts the one-second window in which OnScrollToTop ignores paging.
            lastSetChatTime = Time.time;
            notesRequestInfo.Reset();
            addressBookDetailAreaView.DisableChatOptionsMenu();
            addressBookDetailAreaView.SetChatMessageOptionActive(false);
            addressBookDetailAreaView.SetChatMessageInputVisible(true);
            editingChatMessage = "";
            addressBookDetailAreaView.SetChatMessageEditBoxText(editingChatMessage);
            addressBookDetailAreaView.SetChatMessageSendButtonInteractable(false);
            // The loading screen is always opened with the ContactList tab, whatever tab was
            // passed in. The chosen tab is applied later by EnableChatViewUI.
            addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.ContactList);
            // Clears messagesItemList and timeLineDict along with the view, so items and
            // separators from the previous chat are neither matched nor reused.
            CleanChatContentView();
       
            currentChat = theChat;
            currentChatIri = theChat.TargetIri;
            EventBus.TriggerEvent(new TelemetryReadChatMessageEvent());
            bMuted = bMuteChat;

            if (theChat.Type == ChatType.Private_Chat)
            {
                for (int i = 0; i < theChat.Member.Data.Count; i++)
                {
                    // The first member that is not the local user gives the title, head icon and
                    // input visibility. A non-empty NickName wins over Name. The input box shows
                    // only while that member is a friend.
                    if (theChat.Member.Data[i].Iri != VRMeetingAddressBookDataManager.instance.Me.Iri)
                    {
                        SetChatContentViewTitle(theChat.Type, theChat.Member.Data[i].NickName == "" ? theChat.Member.Data[i].Name : theChat.Member.Data[i].NickName, 1);
                        SetChatContentViewTitleHeadIcon(new List<FriendGraph.IUserRelationship>() { theChat.Member.Data[i] });
                        addressBookDetailAreaView.SetChatMessageInputVisible(VRMeetingAddressBookDataManager.instance.IsUserMyFriend(theChat.Member.Data[i].PreferredUsername), theChat.Member.Data[i].Name);
                        break;
                    }
                }
            }
            else
            {
                // Group titles get the member total appended by SetChatContentViewTitle.
                SetChatContentViewTitle(theChat.Type, theChat.Name, theChat.Member.Total);
                SetChatContentViewTitleHeadIcon(theChat.Member.Data);
            }
            // The start stamp is recorded before the request is sent. Scrolling to the top is
            // therefore refused until one of the callbacks below records the end stamp.
            long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            lastGetNoteRequestTime = requestTime;
            notesRequestInfo.SetStartTime(theChat.TargetIri, requestTime);
            if (targetNoteIri == "")
            {
                VRMeetingAddressBookDataManager.instance.GetChatNotes(theChat.TargetIri, OnGetNotesCompleted, OnGetNotesFailed);
            }
            else
            {
                VRMeetingAddressBookDataManager.instance.GetChatNotesWithIri(theChat.TargetIri, targetNoteIri, OnGetNotesWithIriCompleted, OnGetNotesFailed);
            }
            // Cached notes are drawn straight away. The server reply later passes through
            // AddOlderChatMessages, which skips notes already on screen by Iri.
            if (chatNotesDict.ContainsKey(currentChatIri))
            {
                if (chatNotesDict[currentChatIri].notes.Count > 0)
                {
                    Debug.Log("[AddressBookDetailAreaChatController][SetChat] Set chat cache to UI");
                    AddOlderChatMessages(chatNotesDict[currentChatIri].notes);
                    addressBookDetailAreaView.EnableChatViewUI(tab);
                    addressBookDetailAreaView.ScrollToLatestChatMessage();
                }
            }

            // Reply for a plain open. The end stamp is recorded first and the reply is ignored if
            // the chat changed. A null list shows the empty-chat screen. A non-empty list is
            // cached, drawn, scrolled and marked read. An empty list just shows the chat view.
            void OnGetNotesCompleted(long requestTime, List<FriendGraph.INote> theNotesList)
            {
                Debug.Log("[AddressBookDetailAreaChatController][SetChat][OnGetNotesCompleted]");
                notesRequestInfo.SetEndTime(theChat.TargetIri, requestTime);
                if (theChat.TargetIri != currentChatIri)
                {
                    Debug.Log("[AddressBookDetailAreaChatController][SetChat][OnGetNotesCompleted] Not current chat, ignore this callback.");
                    return;
                }
                // Only null is treated as empty here. A zero-length list falls through to the
                // scroll and the chat view with no messages added.
                if (theNotesList == null)
                {
                    Debug.LogError("[AddressBookDetailAreaChatController][SetChat][OnGetNotesCompleted] List is empty");
                    addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
                    return;
                }
                if (theNotesList.Count > 0)
                {
                    //add cache
                    AddNotesToCache(currentChatIri, theNotesList);

                    AddOlderChatMessages(theNotesList);
                    ScrollToTargetNote(targetNoteIri);
                    Debug.Log(string.Format("[AddressBookDetailAreaChatController][SetChat][OnGetNotesCompleted] UnReadCount:{0}", theChat.ReadStatus.UnreadCount));
                    // Read receipts are sent only when the chat's unread count is nonzero. With
                    // clearReadCount, one ReadNotes request goes out per fetched note. Otherwise
                    // only the chat's Note is reported.
                    if (theChat.ReadStatus.UnreadCount != 0)
                    {
                        if (clearReadCount)
                        {
                            foreach (var note in theNotesList)
                            {
                                ReadNotes(theChat.TargetIri, note);
                            }
                        }
                        else
                        {
                            ReadNotes(theChat.TargetIri, theChat.Note);
                        }
                    }
                }
                // Runs after ScrollToTargetNote, so in this callback the view always ends at the
                // latest message.
                addressBookDetailAreaView.ScrollToLatestChatMessage();
                addressBookDetailAreaView.EnableChatViewUI(tab);
            }
            // Reply for an open that targets a specific note. Unlike the plain callback, it marks
            // only the chat's Note as read and does not scroll to the latest message afterwards,
            // so the position set by ScrollToTargetNote stays.
            void OnGetNotesWithIriCompleted(long requestTime, List<FriendGraph.INote> theNotesList)
            {
                Debug.Log("[AddressBookDetailAreaChatController][SetChat][OnGetNotesWithIriCompleted]");
                notesRequestInfo.SetEndTime(theChat.TargetIri, requestTime);
                if (theChat.TargetIri != currentChatIri)
                {
                    Debug.Log("[AddressBookDetailAreaChatController][SetChat][OnGetNotesWithIriCompleted] Not current chat, ignore this callback.");
                    return;
                }
                if (theNotesList == null)
                {
                    Debug.LogError("[AddressBookDetailAreaChatController][SetChat][OnGetNotesWithIriCompleted] List is empty");
                    addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
                    return;
                }
                if (theNotesList.Count > 0)
                {
                    //add cache
                    AddNotesToCache(currentChatIri, theNotesList);

                    AddOlderChatMessages(theNotesList);
                    ScrollToTargetNote(targetNoteIri);
                    Debug.Log(string.Format("[AddressBookDetailAreaChatController][SetChat][OnGetNotesWithIriCompleted] UnReadCount:{0}", theChat.ReadStatus.UnreadCount));
                    if (theChat.ReadStatus.UnreadCount != 0)
                    {
                        ReadNotes(theChat.TargetIri, theChat.Note);
                    }
                }
                addressBookDetailAreaView.EnableChatViewUI(tab);
            }

            // On failure the end stamp still unblocks paging, and the chat view replaces the
            // loading screen for the chat still open, leaving any cached notes visible.
            void OnGetNotesFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookDetailAreaChatController][SetChat][OnGetNotesFailed]");
                notesRequestInfo.SetEndTime(theChat.TargetIri, requestTime);
                if (theChat.TargetIri != currentChatIri)
                {
                    Debug.Log("[AddressBookDetailAreaChatController][SetChat][OnGetNotesFailed] Not current chat, ignore this callback.");
                    return;
                }
                addressBookDetailAreaView.EnableChatViewUI(tab);
            }
        }

        /// <summary>
        /// Refreshes the title, head icon and the view's mute state when the updated chat is the
        /// one on screen. Nothing happens if either chat is null or the Iris differ. The bMuted
        /// field is not changed here.
        /// </summary>
        public void UpdateChat(FriendGraph.IChat theChat, bool bMute)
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
                    for (int i = 0; i < theChat.Member.Data.Count; i++)
                    {
                        if (theChat.Member.Data[i].Iri != VRMeetingAddressBookDataManager.instance.Me.Iri)
                        {
                            // Unlike SetChat, this uses Name and ignores NickName. If every member
                            // is the local user, the mute state is not pushed to the view.
                            SetChatContentViewTitle(theChat.Type, theChat.Member.Data[i].Name, 1);
                            SetChatContentViewTitleHeadIcon(new List<FriendGraph.IUserRelationship>() { theChat.Member.Data[i] });
                            addressBookDetailAreaView.ChatMute = bMute;
                            return;
                        }
                    }
                }
                else
                {
                    SetChatContentViewTitle(theChat.Type, theChat.Name, theChat.Member.Total);
                    SetChatContentViewTitleHeadIcon(theChat.Member.Data);
                    addressBookDetailAreaView.ChatMute = bMute;
                }
            }
        }
        /// <summary>
        /// Clears the controller's lists first so nothing keeps pointing at items the view is about
        /// to remove.
        /// </summary>
        public void CleanChatContentView()
        {
            messagesItemList.Clear();
            timeLineDict.Clear();
            addressBookDetailAreaView.CleanChatContentView();
        }

        /// <summary>
        /// Only group chats get a member count, and only when it is at least 1. "Team" with 4
        /// becomes "Team(4)", while "Team" with 0 stays "Team". Other chat types show the title
        /// unchanged.
        /// </summary>
        public void SetChatContentViewTitle(string chatType, string title, int groupNumber)
        {
            string result = title;
            if (chatType == ChatType.Group_Chat)
            {
                result = (groupNumber >= 1) ? title + string.Format("({0})", groupNumber.ToString()) : title;
            }
            addressBookDetailAreaView.SetChatContentViewTitle(result);
        }

        public void SetChatContentViewTitleHeadIcon(List<FriendGraph.IUserRelationship> users)
        {
            addressBookDetailAreaView.SetChatContentViewTitleHeadIcon(users);
        }

        /// <summary>
        /// Opens the in-room keyboard in non-private mode. Only when that keyboard is in use does
        /// it receive the current draft and route keys to OnKeyPress.
        /// </summary>
        public void OnChatMessageEditBoxPress()
        {
            if (keyboardSpawner != null)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
                if (keyboardSpawner.IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(editingChatMessage);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                }
            }
        }

        /// <summary>
        /// Every key plays a click. Only OUTPUT keys reach the body: ENTER passes the outer test
        /// but not the inner one. An OUTPUT stores the text as the draft, enables the send button
        /// and, in send-by-enter mode, sends immediately.
        /// </summary>
        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent(new ClickEvent());
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
                if (type != MultiLanguageKeyboardBaseController.KeyType.ENTER)
                {
                    editingChatMessage = text;
                    addressBookDetailAreaView.SetChatMessageEditBoxText(text);
                    addressBookDetailAreaView.SetChatMessageSendButtonInteractable(true);
                    if (isMessageSendByEnter)
                    {
                        OnSendChatMessagePress();
                    }
                    
                }
        }

        /// <summary>
        /// Checks the upload setting before picking. If uploads are accepted, the picker opens
        /// straight away. Otherwise, including a null response, the consent view is shown and
        /// OnMyCloudClosed continues after it closes. A failed check only logs.
        /// </summary>
        public void OnPhotoPickerPress()
        {
            VRMeetingAddressBookDataManager.instance.GetUploadSetting(DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, response) =>
            {
                if (response != null && response.UploadAccept == true)
                {
                    filePicker = addressBookDetailAreaView.ActiveFilePicker();
                    filePicker.SetOnMyCloudFileSelectResult(OnMyCloudFileSelectResult);
                    filePicker.OpenFilePicker();
                }
                else
                {
                    filePicker = addressBookDetailAreaView.ActiveFilePicker();
                    filePicker.ShowUserConsent(OnMyCloudClosed);
                }
            }
            , (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[AddressBookDetailAreaChatController][OnPhotoPickerPress] set user settings failed: " + errorResponse.Msg);
            });
        }

        /// <summary>
        /// Turns uploads on and opens the picker when the response confirms acceptance. It reuses
        /// filePicker, which OnPhotoPickerPress assigned before showing the consent view.
        /// </summary>
        private void OnMyCloudClosed()
        {
            VRMeetingAddressBookDataManager.instance.SetUploadSetting(true, DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, response) =>
            {
                if (response != null && response.UploadAccept == true)
                {
                    filePicker.SetOnMyCloudFileSelectResult(OnMyCloudFileSelectResult);
                    filePicker.OpenFilePicker();
                }
                else
                {
                    Debug.LogError("[AddressBookDetailAreaChatController][OnPhotoPickerPress] set user settings: this case shall not happen");
                }
            }
            , (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[AddressBookDetailAreaChatController][OnPhotoPickerPress] get user settings failed: " + errorResponse.Msg);
            });
        }

        /// <summary>
        /// Two flows start from the first selected file. A local preview note is built from a
        /// direct image URL, or from a URL fetched by key when no direct URL exists. Independently,
        /// the file is downloaded and re-uploaded, and the returned key becomes a file note in the
        /// current chat. Files after the first are ignored.
        /// </summary>
        private void OnMyCloudFileSelectResult(List<FileOpUiEvents.SingleFileData> selectedFiles)
        {
            imageFileToBeSent = selectedFiles[0];

            // An empty result means neither a CDN URL nor a blob URL for the fastest area was
            // available. In that case the URL is fetched by key below.
            string imageUrl = GetImageUrl(imageFileToBeSent);
            if (!string.IsNullOrEmpty(imageUrl)) {
                CreateImageChatNoteInLocal(imageUrl);
            } else
            {
                string fileKeyOrNullIfNot = "";
                // The key is s3Key when set. Otherwise it is the url of a blob whose location
                // equals "us01"; if several match, the last one wins. With neither, an empty key
                // is sent.
                if (!string.IsNullOrEmpty(imageFileToBeSent.s3Key))
                {
                    fileKeyOrNullIfNot = imageFileToBeSent.s3Key;
                } else
                {
                    if (imageFileToBeSent.blobData != null && imageFileToBeSent.blobData.blobServiceURL != null && imageFileToBeSent.blobData.blobServiceURL.Length != 0)
                    {
                        foreach (FileOpUiEvents.BlobInfo blob in imageFileToBeSent.blobData.blobServiceURL)
                        {
                            if (blob.location.Equals("us01")) {
                                fileKeyOrNullIfNot = blob.url;
                            };
                        }
                    }
                }
                RetrieveUrlByS3KeyInputData dataIn = new RetrieveUrlByS3KeyInputData
                {
                    //first use s3Key
                    s3Key = fileKeyOrNullIfNot
                };
                VrMeetingWebServiceHelperForCustomScene vrMeetingWebServiceHelperForCustomScene = new VrMeetingWebServiceHelperForCustomScene();
                vrMeetingWebServiceHelperForCustomScene.RetrieveUrlByS3KeyRequest(dataIn, OnRetrieveUrlByS3KeyRequestComplete, OnRetrieveUrlByS3KeyRequestFailed);

                // Parses the service reply as UrlsData and previews the first entry's Url. An
                // empty string, a parse exception or a null result is only logged, and no preview
                // appears.
                void OnRetrieveUrlByS3KeyRequestComplete(string strJson)
                {
                    UrlsData data = null;
                    if (!string.IsNullOrEmpty(strJson))
                    {
                        try
                        {
                            data = UnityEngine.JsonUtility.FromJson<UrlsData>(strJson);
                        }
                        catch (System.Exception e)
                        {
                            UnityEngine.Debug.LogError("[AddressBookDetailAreaChatController][OnPhotoPickerPress] parse json exception : " + e.Message);
                        }
                    }
                    if (data != null)
                    {
                        CreateImageChatNoteInLocal(data.Urls[0].Url);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("[AddressBookDetailAreaChatController][OnPhotoPickerPress] error: return data is invalid, raw string : " + strJson);
                    }
                }

                void OnRetrieveUrlByS3KeyRequestFailed(string strErr)
                {
                    UnityEngine.Debug.LogError("[AddressBookDetailAreaChatController][OnPhotoPickerPress] OnRetrieveUrlByS3KeyRequestFailed err: " + strErr);
                }
            }

            // The download runs whether or not the preview path succeeded. The two paths do not
            // wait for each other.
            filePicker.ImageDownloadHelper(selectedFiles[0], OnImageDownloadSucceed, OnImageDownloadFailed);

            // The upload key is chosen the same way as in the preview path, but starts as null.
            // Without a key the upload is skipped and only an error is logged.
            void OnImageDownloadSucceed(FileOpUiEvents.SingleFileData selectedFile, byte[] data, string path)
            {
                string fileKeyOrNullIfNot = null;
                if (!string.IsNullOrEmpty(selectedFile.s3Key))
                {
                    fileKeyOrNullIfNot = selectedFile.s3Key;
                }
                else
                {
                    if (selectedFile.blobData != null && selectedFile.blobData.blobServiceURL != null && selectedFile.blobData.blobServiceURL.Length != 0)
                    {
                        foreach (FileOpUiEvents.BlobInfo blob in selectedFile.blobData.blobServiceURL)
                        {
                            if (blob.location.Equals("us01"))
                            {
                                fileKeyOrNullIfNot = blob.url;
                            };
                        }
                    }
                }
                if (!string.IsNullOrEmpty(fileKeyOrNullIfNot))
                {
                    Debug.Log("[AddressBookDetailAreaChatController][OnPhotoPickerPress] VRMeetingAddressBookDataManager.instance.UploadImage");
                    VRMeetingAddressBookDataManager.instance.UploadImage(
                        fileKeyOrNullIfNot, data, DateTimeOffset.Now.ToUnixTimeMilliseconds(), OnUploadImageCompleted, OnUploadImageFailed, OnUploadImageProgress
                    );
                }
                else {
                    UnityEngine.Debug.LogError("[AddressBookDetailAreaChatController][OnPhotoPickerPress] fileKey not found.");
                }
            }

            void OnImageDownloadFailed(string errMsg)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaChatController][OnPhotoPickerPress] download image error: " + errMsg);
            }

            void OnUploadImageFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaChatController][OnPhotoPickerPress] upload image error: " + errorResponse.Msg);
            }

            // Upload progress is accepted but not shown.
            void OnUploadImageProgress(FriendGraphSession session, long requestTime, float progress) { }

            // The upload response is taken as the file key. The file note's name and type come
            // from imageFileToBeSent, so a pick made meanwhile would change them. For a name of
            // "a.png", the type is "png".
            void OnUploadImageCompleted(FriendGraphSession session, long requestTime, String response)
            {
                string fileKey = response;
                FriendGraph.Model.FileNodeData fileNode = new FriendGraph.Model.FileNodeData()
                {
                    fileKey = fileKey,
                    name = imageFileToBeSent.name,
                    type = Path.GetExtension(imageFileToBeSent.name).Replace(".", "")
                };
                FriendGraph.Model.FileNodeData[] fileNodeArray = new FriendGraph.Model.FileNodeData[] { fileNode };
                // The note goes to whatever chat is current when the upload finishes, which may
                // differ from the chat open at pick time.
                VRMeetingAddressBookDataManager.instance.CreateFileNote(currentChat.TargetIri, fileNodeArray, DateTimeOffset.Now.ToUnixTimeMilliseconds(),OnCreatecChatCompleted,OnCreateChatFailed);
            }

            void OnCreatecChatCompleted(FriendGraphSession session, long requestTime)
            {
                Debug.Log("[AddressBookDetailAreaChatController][OnPhotoPickerPress] creaet chat complete");
            }

            void OnCreateChatFailed(FriendGraphSession session, long requestTime,ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookDetailAreaChatController][OnPhotoPickerPress] creaet chat failed: " + errorResponse);
            }
        }

        /// <summary>
        /// Prefers the CDN URL. Otherwise it uses the blob URL for the fastest area, which requires
        /// a VRMeetingWebRequestManager to supply a non-empty area key. It returns an empty string
        /// when blobData is null or neither source applies.
        /// </summary>
        private string GetImageUrl(FileOpUiEvents.SingleFileData singleFileData)
        {
            VRMeetingWebRequestManager vrmWebRequestManager = ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
            string closestAreaKey = string.Empty;
            string imageUrl = string.Empty;

            if (null != vrmWebRequestManager)
            {
                closestAreaKey = vrmWebRequestManager.GetFastAreaKey();
            }

            if (singleFileData.blobData != null)
            {
                if (!string.IsNullOrEmpty(singleFileData.blobData.cdnServiceURL))
                {
                    Debug.Log("[FilePickerPanelController][ImageDownloadHelper] CDN URL existed, use it");
                    imageUrl = singleFileData.blobData.cdnServiceURL;
                } else if (singleFileData.blobData.blobServiceURL != null && singleFileData.blobData.blobServiceURL.Length != 0
                    && !string.IsNullOrEmpty(closestAreaKey))
                {
                    imageUrl = singleFileData.blobData.GetBlobUrl(closestAreaKey);
                };
            }
            return imageUrl;
        }

        /// <summary>
        /// Builds a local note for the picked image and shows it at the bottom. The day's separator
        /// is added only if it is new. The note reuses editingChatMessage as its text and carries
        /// the image URL as its one file.
        /// </summary>
        private void CreateImageChatNoteInLocal(string imageUrl)
        {
            EventBus.TriggerEvent(new TelemetrySentChatMessageEvent());
            long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            string timeLineText = DateTimeOffset.FromUnixTimeMilliseconds(requestTime).UtcDateTime.ToLocalTime().ToString(TIMELINE_FORMAT);
            GameObject timeLineObj = AddChatTimeLine(timeLineText, true);
            if (timeLineObj != null)
            {
                timeLineObj.transform.SetAsLastSibling();
            }
            FriendGraph.Model.Note theNote = new FriendGraph.Model.Note(editingChatMessage, requestTime, null, VRMeetingAddressBookDataManager.instance.Me, "");
            FriendGraph.Model.Note.File image = new FriendGraph.Model.Note.File(){
                Url = imageUrl,
                Name = imageFileToBeSent.name,
                Type = Path.GetExtension(imageFileToBeSent.name).Replace(".", "")
            };
            FriendGraph.Model.Note.File[] files = new FriendGraph.Model.Note.File[] { image } ;
            theNote.SetFiles(files);
            AddressBookChatMessageItemController theMessageItem = AddChatMessageItem(theNote);
            if (theMessageItem != null)
            {
                theMessageItem.transform.SetAsLastSibling();
            }
            addressBookDetailAreaView.ScrollToLatestChatMessage();
        }

        /// <summary>
        /// Shows the draft as a local item at once and then sends it with CreateNote. Nothing
        /// happens with no chat open or an empty draft. The draft and send button are reset right
        /// after the request is issued, without waiting for the result. A failure only logs, and
        /// the local item stays.
        /// </summary>
        public void OnSendChatMessagePress()
        {
            if (currentChat == null)
            {
                Debug.LogError("[AddressBookDetailAreaChatController][OnSendChatMessagePress]Chat is null.");
                return;
            }
            if (string.IsNullOrEmpty(editingChatMessage))
            {
                Debug.LogWarning("[AddressBookDetailAreaChatController][OnSendChatMessagePress] No message.");
                return;
            }
            EventBus.TriggerEvent(new TelemetrySentChatMessageEvent());
            long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            string timeLineText = DateTimeOffset.FromUnixTimeMilliseconds(requestTime).UtcDateTime.ToLocalTime().ToString(TIMELINE_FORMAT);
            // Same rule as live notes: the separator for today is added and placed last only when
            // this is the day's first message on screen.
            GameObject timeLineObj = AddChatTimeLine(timeLineText, true);
            if (timeLineObj != null)
            {
                timeLineObj.transform.SetAsLastSibling();
            }
            FriendGraph.Model.Note theNote = new FriendGraph.Model.Note(editingChatMessage, requestTime, null, VRMeetingAddressBookDataManager.instance.Me, "");
            AddressBookChatMessageItemController theMessageItem = AddChatMessageItem(theNote);
            if (theMessageItem != null)
            {
                theMessageItem.transform.SetAsLastSibling();
            }
            // The chat Iri at send time is captured so the completion can notice, and log, that
            // the user has switched chats. Nothing else depends on that check.
            string tempChatIri = currentChatIri;
            VRMeetingAddressBookDataManager.instance.CreateNote(currentChat.TargetIri, editingChatMessage, requestTime, OnCreateNoteCompleted, OnCreateNoteFailed);

            // These local functions run only when CreateNote calls back. The code below them runs
            // immediately after the request is issued.
            void OnCreateNoteCompleted(FriendGraphSession session, long requestTime)
            {
                Debug.Log("[AddressBookDetailAreaChatController][OnSendChatMessagePress][OnCreateNoteCompleted]");
                if (tempChatIri != currentChat.TargetIri)
                {
                    Debug.LogError("[AddressBookDetailAreaChatController][OnSendChatMessagePress][OnCreateNoteCompleted] User has changed chat.");
                }
            }

            void OnCreateNoteFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookDetailAreaChatController][OnSendChatMessagePress][OnCreateNoteFailed]");
            }
            editingChatMessage = "";
            addressBookDetailAreaView.SetChatMessageEditBoxText("");
            addressBookDetailAreaView.SetChatMessageSendButtonInteractable(false);
            addressBookDetailAreaView.ScrollToLatestChatMessage();
        }
        /// <summary>
        /// Prepends notes to the top of the view. data must be non-empty, because data[0] is read
        /// first, and is drawn as given newest first. Each item and each finished day's separator
        /// is moved to the top as it is reached, so the oldest note ends up highest. Notes already
        /// on screen by Iri are not added again.
        /// </summary>
        public void AddOlderChatMessages(List<FriendGraph.INote> data)
        {
            DateTime lastDateTime = DateTimeOffset.FromUnixTimeMilliseconds(data[0].CreateTime).UtcDateTime.ToLocalTime();
            DateTime selfDateTime;
            for (int i = 0; i < data.Count; i++)
            {
                selfDateTime = DateTimeOffset.FromUnixTimeMilliseconds(data[i].CreateTime).UtcDateTime.ToLocalTime();
                // For days 03/02, 03/02, 03/01, the 03/02 separator is pushed up when 03/01 first
                // appears, and the 03/01 separator after the loop. From the top, the result is:
                // 03/01 separator, third note, 03/02 separator, second note, first note.
                if (lastDateTime.Date != selfDateTime.Date)
                {
                    GameObject lastTimeLineObj = AddChatTimeLine(lastDateTime.ToString(TIMELINE_FORMAT));
                    if (lastTimeLineObj != null)
                    {
                        lastTimeLineObj.transform.SetAsFirstSibling();
                    }
                    lastDateTime = selfDateTime;
                }
                if (IsNoteCreatedMessageItem(data[i]) == null)
                {
                    AddressBookChatMessageItemController theMessageItem = AddChatMessageItem(data[i]);
                    if (theMessageItem != null)
                    {
                        theMessageItem.transform.SetAsFirstSibling();
                    }
                }
            }
            // Closes the oldest day. Without the isNeedCheckNewCreated flag, an existing separator
            // is returned and moved to the top as well, so it stays above that day's notes.
            GameObject theTimeLineObj = AddChatTimeLine(lastDateTime.ToString(TIMELINE_FORMAT));
            if (theTimeLineObj != null)
            {
                theTimeLineObj.transform.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Returns the separator for a date, creating it in the view and timeLineDict on first use.
        /// For an existing date, the default mode returns the existing object, while
        /// isNeedCheckNewCreated returns null so callers leave it where it is.
        /// </summary>
        private GameObject AddChatTimeLine(string timeLineText, bool isNeedCheckNewCreated = false)
        {
            if (!timeLineDict.ContainsKey(timeLineText))
            {
                GameObject newTimeLineObj = addressBookDetailAreaView.AddChatMessageTimeLine(timeLineText);
                timeLineDict.Add(timeLineText, newTimeLineObj);
                return newTimeLineObj;
            }
            else
            {
                if (isNeedCheckNewCreated == false)
                {
                    return timeLineDict[timeLineText];
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the item for a note in one of three ways. An item with the same Iri is returned
        /// as is. Otherwise, if some item has an empty Iri, a matching unconfirmed item of this
        /// user is confirmed and returned. Failing both, a new system or user item is created and
        /// recorded in messagesItemList.
        /// </summary>
        private AddressBookChatMessageItemController AddChatMessageItem(FriendGraph.INote note)
        {
            bool isSendByMe = IsSendByMe(note);
            if (IsNoteCreatedMessageItem(note) != null)
            {
                return IsNoteCreatedMessageItem(note);
            }
            else if (IsAnyMessageNotVerify())
            {
                // Matching is by sender and exact text, so the server copy of a just-sent message
                // replaces its optimistic item's Iri rather than adding a duplicate.
                AddressBookChatMessageItemController theMessageItem = FindAndUpdateNotVerifyMessage(note);
                if (theMessageItem != null)
                {
                    return theMessageItem;
                }
            }
            AddressBookChatMessageItemController messageItem = null;
            if (IsSystemMessage(note))
            {
                messageItem = addressBookDetailAreaView.AddSystemChatMeesage(note);
                // The object name ends with at most the last five characters of the message:
                // "hello world" gives "ChatMessage_<type>_world", and "hi" keeps "hi".
                string lastMessage = messageItem.Message.Length > 5 ? messageItem.Message.Substring(messageItem.Message.Length - 5) : messageItem.Message;
                messageItem.gameObject.name = "ChatMessage_" + messageItem.ItemType +"_" + lastMessage;

                // System items are always created and listed but may be hidden. Their visibility
                // comes from the item's IsAllowToDisplay.
                bool isAllowToDisplay = ((AddressBookChatSystemMessageItemController)messageItem).IsAllowToDisplay;
                messageItem.SetVisible(isAllowToDisplay);
            }
            else
            {
                messageItem = addressBookDetailAreaView.AddUserChatMeesage(note, addressBookDialogManager);
                // The sender's relationship is looked up first in the friend list, then among the
                // chat members. If neither has it, the item keeps its default user data.
                IUserRelationship chatUserRelationship = GetChatUserRelationship(note.Sender.Name, note.Sender.PreferredUsername);
                if (chatUserRelationship != null)
                {
                    messageItem.SetUser(chatUserRelationship);
                }
                string lastMessage = messageItem.Message.Length > 5 ? messageItem.Message.Substring(messageItem.Message.Length - 5) : messageItem.Message;
                messageItem.gameObject.name = "ChatMessage_" + messageItem.ItemType + "_" + lastMessage;
                ((AddressBookChatUserMessageItemController)messageItem).EnableUserHeadIcon(true);
                // Display names are hidden only in private chats. A group chat, or no open chat,
                // shows them.
                if (currentChat != null && currentChat.Type == ChatType.Private_Chat)
                {
                    ((AddressBookChatUserMessageItemController)messageItem).EnableUserDisplayName(false);
                }
                else
                {
                    ((AddressBookChatUserMessageItemController)messageItem).EnableUserDisplayName(true);
                }
            }
            if (messageItem != null)
            {
                messagesItemList.Add(messageItem);
            }
            return messageItem;
        }

        /// <summary>
        /// Ignores values outside 0..1, as produced by elastic overscroll, and does nothing without
        /// a viewport helper.
        /// </summary>
        public void OnScrollValueChanged(float value)
        {
            if (value > 1 || value < 0 || null == pDSUGUIViewportHelper)
            {
                return;
            }
            DetermineItemsShouldShowIcon();
        }

        private void StopDetermineShouldShowIconCoroutine()
        {
            if (determineVisibleItemCoroutine != null)
            {
                StopCoroutine(determineVisibleItemCoroutine);
                determineVisibleItemCoroutine = null;
            }
        }

        /// <summary>
        /// Restarts the delayed visibility pass, so a burst of scroll events results in a single
        /// pass 0.8 seconds after the last one.
        /// </summary>
        public void DetermineItemsShouldShowIcon()
        {
            StopDetermineShouldShowIconCoroutine();
            determineVisibleItemCoroutine = DetermineRowsShouldShowIconCoroutine();
            StartCoroutine(determineVisibleItemCoroutine);
        }

        /// <summary>
        /// After the delay, each item that has image files is told whether it is inside the
        /// viewport, so its images can be shown or hidden. Items without a RectTransform or without
        /// images are skipped.
        /// </summary>
        IEnumerator DetermineRowsShouldShowIconCoroutine()
        {
            yield return new WaitForSeconds(0.8f);
            foreach (AddressBookChatMessageItemController item in messagesItemList)
            {
                RectTransform tf;
                bool isImageVisible = false;
                if (item.TryGetComponent<RectTransform>(out tf))
                {
                    isImageVisible = pDSUGUIViewportHelper.IsItemVisible(tf);
                    // An item carrying image files is cast to the user message controller to
                    // toggle them.
                    if (item.ImagesFiles != null && item.ImagesFiles.Length != 0)
                    {
                        ((AddressBookChatUserMessageItemController)item).ShowImageFiles(isImageVisible);
                    }
                }
            }
        }
        #endregion

        #region Utility
        /// <summary>
        /// A note counts as a system message when both its sender and receiver Iri are the open
        /// chat's TargetIri. With no chat open, nothing is treated as system.
        /// </summary>
        private bool IsSystemMessage(FriendGraph.INote note)
        {
            if (currentChat == null) { return false; }
            return note.Sender.Iri == currentChat.TargetIri && note.Receiver.Iri == currentChat.TargetIri;
        }
        /// <summary>
        /// Sends a read receipt only when the chat Iri and the note's Iri are both non-empty;
        /// otherwise it only logs. A successful receipt is broadcast as
        /// AddressbookReadNoteCompleteEvent with the chat, note and request time, and a failure
        /// only logs.
        /// </summary>
        private void ReadNotes(string chatIri, FriendGraph.INote theNote)
        {
            if (!string.IsNullOrEmpty(chatIri) && theNote != null && !string.IsNullOrEmpty(theNote.Iri))
            {
                VRMeetingAddressBookDataManager.instance.ReadNotes(chatIri, theNote, DateTimeOffset.Now.ToUnixTimeMilliseconds(), OnReadNotesCompleted, OnReadNotesFailed);
            }
            else
            {
                Debug.LogError("[AddressBookDetailAreaChatController][ReadNotes] Unexpect case.");
            }

            void OnReadNotesCompleted(FriendGraphSession session, long requestTime)
            {
                Debug.Log("[AddressBookDetailAreaChatController][ReadNotes][OnReadNotesCompleted] chatIri:" + chatIri);
                EventBus.TriggerEvent(new AddressbookReadNoteCompleteEvent(chatIri, theNote, requestTime));
            }

            void OnReadNotesFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookDetailAreaChatController][ReadNotes][OnReadNotesFailed]");
            }
        }

        /// <summary>
        /// Toggles the chat options menu and always closes the send-option popup first. On opening,
        /// the view receives the mute state. In a private chat, unfriend is offered only while the
        /// other member is still a friend.
        /// </summary>
        public void OnOptionsButtonPress()
        {
            if (currentChat == null)
            {
                Debug.LogError("[AddressBookDetailAreaChatController][OnOptionsButtonPress] Unexpect case.");
                return;
            }
            addressBookDetailAreaView.SetChatMessageOptionActive(false);
            if (addressBookDetailAreaView.IsChatOptionsMenuVisible())
            {
                addressBookDetailAreaView.DisableChatOptionsMenu();
            }
            else
            {
                addressBookDetailAreaView.ChatMute = bMuted;
                addressBookDetailAreaView.EnableChatOptionsMenu(currentChat.Type);
                if (currentChat.Type == ChatType.Private_Chat)
                {
                    FriendGraph.IUserRelationship targetUser = currentChat.Member.Data.Find(x => x.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri);
                    if (targetUser != null)
                    {
                        bool isFriend = VRMeetingAddressBookDataManager.instance.IsUserMyFriend(targetUser.PreferredUsername);
                        addressBookDetailAreaView.SetPeopleUnfriendOptionVisible(isFriend);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the menu, restores the normal right-view width and hands the chat to the owner's
        /// profile handler.
        /// </summary>
        public void OnPeopleProfilePress()
        {
            addressBookDetailAreaView.DisableChatOptionsMenu();
            Debug.Log("[AddressBookDetailAreaChatController][OnPeopleProfilePress]");
            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
            pressProfileCallback?.Invoke(currentChat);
        }

        public void OnPeopleMuteOrUnmutePress()
        {
            addressBookDetailAreaView.DisableChatOptionsMenu();
            Debug.Log("[AddressBookDetailAreaChatController][OnPeopleMuteOrUnmutePress]");
            pressMuteOrUnmuteCallback?.Invoke(currentChat);
        }

        /// <summary>
        /// Only for private chats. It asks for confirmation in a dialog built from localised
        /// strings that include the other member's name. Only on confirmation does it call
        /// RemoveFriend, show the loading screen and, on success, switch to that user's profile
        /// with the add-friend buttons.
        /// </summary>
        public void OnPeopleUnfriendPress()
        {
            addressBookDetailAreaView.DisableChatOptionsMenu();
            Debug.Log("[AddressBookDetailAreaChatController][OnPeopleUnfriendPress]");
            if (currentChat == null || currentChat.Type != ChatType.Private_Chat)
            {
                Debug.LogError("[AddressBookDetailAreaChatController][OnPeopleUnfriendPress] Unexpect case.");
                return;
            }
            // The other member is the first one whose Iri is not the local user's.
            FriendGraph.IUserRelationship targetUser = currentChat.Member.Data.Find(x => x.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri);
            string title = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Dialog_Unfriend_Title"), targetUser.Name);
            string message = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Dialog_Unfriend_Message"), targetUser.Name);
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog("", title, "", message, "", LanguageManager.Instance.GetTextValue("STRING_AddressBook_Unfriend_Btn"), "",LanguageManager.Instance.GetTextValue("STRING_BtnHint_Cancel"),
                                                                        OnUnfriendConfirmPress, OnUnfriendCancelPress
                                                                        );
            void OnUnfriendConfirmPress()
            {
                Debug.Log("[AddressBookDetailAreaChatController][OnPeopleUnfriendPress][OnUnfriendConfirmPress]");
                addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);
                VRMeetingAddressBookDataManager.instance.RemoveFriend(targetUser, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    OnUnfriendCompleted, OnUnfriendFailed);
                void OnUnfriendCompleted(FriendGraphSession session, long requestTime)
                {
                    Debug.Log("[AddressBookDetailAreaChatController][OnUnfriendCompleted] name:" + SyncStringUtils.GetHideString(targetUser.Name, 3));
                    addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
                    // The delegate runs when the result UI finishes. It fills the profile page
                    // with a fresh relationship copy marked FriendshipStatus.None, then shows the
                    // profile with add-friend buttons.
                    addressBookDetailAreaView.EnableUnfriendResultUI(targetUser.Name, delegate
                    {
                        if (addressBookDetailAreaProfileController != null && targetUser != null)
                        {
                            Debug.Log("[AddressBookDetailAreaChatController][RefreshComplete] Set user info to profile page.");
                            var newUser = GenerateUserRelationship(targetUser);
                            newUser.Status = FriendGraph.FriendshipStatus.None;
                            addressBookDetailAreaProfileController.SetUser(PDSPanelAddressBookController.ActiveTab.Chat, newUser);
                        }
                        addressBookDetailAreaView.EnableUserProfileUI(PDSPanelAddressBookController.ActiveTab.Chat);
                        addressBookDetailAreaView.EnableProfileAddFriendButtons();
                    });
                    // The owner is told about the unfriend right after the result UI is requested,
                    // before its delegate runs.
                    pressUnfriendCallback?.Invoke(currentChat);
                }
                void OnUnfriendFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                {
                    // Failure is only logged, with the request time.
                    Debug.LogError(string.Format("[AddressBookDetailAreaChatController][OnUnfriendFailed] {0}", requestTime));
                }
            }
            void OnUnfriendCancelPress()
            {
                Debug.Log("[AddressBookDetailAreaChatController][OnPeopleUnfriendPress][OnUnfriendCancelPress]");
            }
        }

        public void OnDeleteChatPress()
        {
            addressBookDetailAreaView.DisableChatOptionsMenu();
            pressDeleteCallback?.Invoke(currentChat);
        }

        /// <summary>
        /// Copies only Name, PreferredUsername, Iri and CreateTime into a new relationship. Every
        /// other field keeps its default, and the caller sets Status itself.
        /// </summary>
        private FriendGraph.Model.UserRelationship GenerateUserRelationship(FriendGraph.IUserRelationship theUser)
        {
            FriendGraph.Model.UserRelationship newUser = new FriendGraph.Model.UserRelationship();
            newUser.Name = theUser.Name;
            newUser.PreferredUsername = theUser.PreferredUsername;
            newUser.Iri = theUser.Iri;
            newUser.CreateTime = theUser.CreateTime;
            return newUser;
        }
                
        public void OnGroupProfilePress()
        {
            addressBookDetailAreaView.DisableChatOptionsMenu();
            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
            pressGroupProfileCallback?.Invoke(currentChat);
        }

        public void OnGroupMuteOrUnmutePress()
        {
            addressBookDetailAreaView.DisableChatOptionsMenu();
            pressGroupMuteOrUnmuteCallback?.Invoke(currentChat);
        }

        public void OnGroupInvitePress()
        {
            addressBookDetailAreaView.DisableChatOptionsMenu();
            pressGroupInviteCallback?.Invoke(currentChat);
        }

        public void OnGroupEditGroupNamePress()
        {
            addressBookDetailAreaView.DisableChatOptionsMenu();
            pressEditGroupNameCallback?.Invoke(currentChat);
        }

        /// <summary>
        /// Toggles the send-option popup and always closes the chat options menu. The popup is
        /// refreshed to show the current send-by-enter choice.
        /// </summary>
        public void OnChatMessageOptionPress()
        {
            bool current = addressBookDetailAreaView.IsChatMessageOptionVisible();
            addressBookDetailAreaView.DisableChatOptionsMenu();
            addressBookDetailAreaView.SetChatMessageOptionActive(!current);
            addressBookDetailAreaView.UpdateChatMessageOptionsStatus(isMessageSendByEnter);
        }
        /// <summary>
        /// Switches to sending by button only, persists the choice, and closes the popup.
        /// OnKeyPress then stops sending on OUTPUT.
        /// </summary>
        public void OnChatMessageClickSendOptionPress()
        {
            Debug.Log("[AddressBookDetailAreaChatController][OnChatMessageClickSendOptionPress]");
            isMessageSendByEnter = false;
            PDSSettingsUtils.SaveChatMessageSendByEnter(isMessageSendByEnter);
            addressBookDetailAreaView.SetChatMessageOptionActive(false);
        }
        /// <summary>
        /// Restores sending on keyboard OUTPUT, persists the choice, and closes the popup.
        /// </summary>
        public void OnChatMessageEnterSendOptionPress()
        {
            Debug.Log("[AddressBookDetailAreaChatController][OnChatMessageEnterSendOptionPress]");
            isMessageSendByEnter = true;
            PDSSettingsUtils.SaveChatMessageSendByEnter(isMessageSendByEnter);
            addressBookDetailAreaView.SetChatMessageOptionActive(false);
        }
        public void OnGroupLeaveGroupNamePress()
        {
            addressBookDetailAreaView.DisableChatOptionsMenu();
            pressLeaveGroupCallback?.Invoke(currentChat);
        }


        /// <summary>
        /// Linear search of messagesItemList by Iri. It returns the first item whose Iri equals the
        /// note's, or null.
        /// </summary>
        private AddressBookChatMessageItemController IsNoteCreatedMessageItem(FriendGraph.INote theNote)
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
        /// True when any listed item has a null or empty Iri, which AddChatMessageItem treats as
        /// not yet confirmed by the server.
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
        /// Friend data is preferred over chat membership. The user name is used only for the masked
        /// log line.
        /// </summary>
        private FriendGraph.IUserRelationship GetChatUserRelationship(string userName, string preferredUsername)
        {
            var result = VRMeetingAddressBookDataManager.instance.GetFriendByPreferredName(preferredUsername);
            if (result != null)
            {
                return result;
            }
            if (currentChat != null)
            {
                result = currentChat.Member.Data.Find(x => x.PreferredUsername == preferredUsername);
                if (result != null)
                {
                    return result;
                }
            }
            Debug.Log("[AddressBookDetailAreaChatController][GetChatUserRelationship] Can't get target user relation ship. name:" + SyncStringUtils.GetHideString(userName, 3));
            return null;
        }
        /// <summary>
        /// Replaces the current chat without redrawing the title. It then gives each user item
        /// whose member is missing, or is not its sender, the matching member from the new chat.
        /// Items whose sender is not a member keep their old data.
        /// </summary>
        public void UpdateChatData(FriendGraph.IChat theChat)
        {
            currentChat = theChat;
            foreach (AddressBookChatMessageItemController item in messagesItemList)
            {
                if (item.ItemType == AddressBookChatMessageItemType.User)
                {
                    if (item.Member == null || item.Member.Iri != item.SenderIri)
                    {
                        IUserRelationship theMember = currentChat.Member.Data.Find(x => x.Iri == item.SenderIri);
                        if (theMember != null)
                        {
                            item.SetUser(theMember);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Confirms the first unconfirmed item that the local user sent with exactly this note's
        /// text. It copies in the note's Iri, content and time. With two pending "ok" messages, the
        /// earlier one in the list is confirmed first.
        /// </summary>
        private AddressBookChatMessageItemController FindAndUpdateNotVerifyMessage(FriendGraph.INote theNote)
        {
            foreach (AddressBookChatMessageItemController item in messagesItemList)
            {
                if (string.IsNullOrEmpty(item.Iri))
                {
                    if (item.SenderIri == VRMeetingAddressBookDataManager.instance.Me.Iri && item.Message == theNote.Content)
                    {
                        item.SetNoteIri(theNote.Iri);
                        item.SetMessage(theNote.Content);
                        item.SetMessageTime(theNote.CreateTime);
                        return item;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// A note without a sender is treated as not sent by the local user.
        /// </summary>
        private bool IsSendByMe(FriendGraph.INote theNote)
        {
            if (theNote.Sender != null && theNote.Sender.Iri == VRMeetingAddressBookDataManager.instance.Me.Iri)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An empty Iri scrolls to the latest message. An Iri not found among the current items
        /// logs an error and also falls back to the latest message.
        /// </summary>
        private void ScrollToTargetNote(string noteIri)
        {
            if (noteIri == "")
            {
                addressBookDetailAreaView.ScrollToLatestChatMessage();
                return;
            }

            AddressBookChatMessageItemController targetMessageItem = null;
            foreach (AddressBookChatMessageItemController item in messagesItemList)
            {
                if (item.Iri == noteIri)
                {
                    targetMessageItem = item;
                    break;
                }
            }
            if (targetMessageItem == null)
            {
                Debug.LogError("[AddressBookDetailAreaChatController][MoveToTargetNote] Can't find target note Iri:" + noteIri);
                addressBookDetailAreaView.ScrollToLatestChatMessage();
                return;
            }
            addressBookDetailAreaView.ScrollToTargetPositionChatMessage(targetMessageItem);
        }

        #endregion
    }
}
