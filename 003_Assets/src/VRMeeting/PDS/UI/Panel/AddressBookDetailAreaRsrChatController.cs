/*
 * Drives the chat pane of the address book detail view. It loads a chat's notes from
 * VRMeetingAddressBookDataManager, keeps a per-chat note cache, adds day-separator notes and feeds
 * the result to a recyclable scroll list through the view's dataset helper. SetChat opens a chat,
 * resets request tracking and the day-label set, and issues the first fetch. Reaching the list's
 * tail recycling state then pages in older notes, gated by NoteRequestInfo. EventBus handlers,
 * registered in OnEnable and removed in OnDisable, add live notes and drop caches of removed
 * chats. Option and keyboard handlers either call the data manager or pass the current chat to
 * public callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using FriendGraph;
using FriendGraph.Model;
using FriendGraph.Notification;
using CommonComponent;
using PolyAndCode.UI;
using static PolyAndCode.UI.RecyclingSystem;
using Events = VRMeeting.Events;
using AddressBookModel = VRMeeting.AddressBook.Model;
using AddressBook = VRMeeting.AddressBook;
using Menu = VRMeeting.Menu;
using Assets.Themes.VRMeeting.Scripts.Menus;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Controls the chat area of the address book detail view.
    /// </summary>
    public class AddressBookDetailAreaRsrChatController : MonoBehaviour
    {
        /// <summary>
        /// Day key and day-label text. Every note time is converted from Unix milliseconds to local
        /// time before formatting, so two notes belong to the same day only if their local calendar
        /// dates match.
        /// </summary>
        const string TIMELINE_FORMAT = "MM/dd/yyyy";
        #region Serialized Fields
        [SerializeField]
        private AddressBookDetailAreaProfileController                  addressBookDetailAreaProfileController;
        [SerializeField]
        private AddressBookDetailAreaView                               addressBookDetailAreaView;
        [SerializeField]
        private AddressBookDialogManager                                addressBookDialogManager;
        /// <summary>
        /// Used only by OnChatMessageEditBoxPress; when it is unassigned, pressing the edit box
        /// does nothing.
        /// </summary>
        [SerializeField]
        private Menu.BaseKeyBoardSpawner                                keyboardSpawner;
        [SerializeField]
        private SyncUiObj.PDSUGUIViewportHelper                         pDSUGUIViewportHelper;
        #endregion

        #region Callbacks
        /// <summary>
        /// Option-menu handlers invoke these with currentChat, and a null entry is skipped through
        /// the null-conditional call. ClearCallback resets every one of them.
        /// </summary>
        public System.Action<FriendGraph.IChat>                         pressProfileCallback;
        public System.Action<FriendGraph.IChat>                         pressMuteOrUnmuteCallback;
        public System.Action<FriendGraph.IChat>                         pressUnfriendCallback;
        public System.Action<FriendGraph.IChat>                         pressDeleteCallback;
        public System.Action<FriendGraph.IChat>                         pressGroupProfileCallback;
        public System.Action<FriendGraph.IChat>                         pressGroupMuteOrUnmuteCallback;
        public System.Action<FriendGraph.IChat>                         pressGroupInviteCallback;
        public System.Action<FriendGraph.IChat>                         pressEditGroupNameCallback;
        public System.Action<FriendGraph.IChat>                         pressLeaveGroupCallback;
        #endregion

        #region private fields
        /// <summary>
        /// Read from PDSSettingsUtils in each OnEnable and saved back by the two send-option
        /// handlers. When true, each OUTPUT from the keyboard is sent immediately in OnKeyPress.
        /// </summary>
        private bool                                                    isMessageSendByEnter = true;
        private int                                                     retrieveFirstTimeNoteNumberPerPage = 50;
        /// <summary>
        /// Page size passed to GetNotesBeforeNote. AddOlderChatMessages also compares against it: a
        /// list whose length differs from this value gets a closing day label for its last note.
        /// </summary>
        private int                                                     retrieveHistoryNoteNumberPerPage = 50;
        private long                                                    lastGetNoteRequestTime = 0;
        private string                                                  editingChatMessage = "";
        private string                                                  currentChatIri = "";
        private FriendGraph.IChat                                       currentChat = null;
        private List<AddressBookChatMessageItemController>              messagesItemList = new List<AddressBookChatMessageItemController>();
        private float                                                   lastSetChatTime = 0;
        /// <summary>
        /// Tracks the in-flight note request for one chat. OnScrollToTop reads it to refuse a new
        /// history page while the previous request has no end time recorded.
        /// </summary>
        private NoteRequestInfo                                         notesRequestInfo = new NoteRequestInfo();
        /// <summary>
        /// Note cache keyed by chat TargetIri. It is filled by live note events and by fetch
        /// results, and an entry is removed when its chat is reported removed.
        /// </summary>
        private Dictionary<string, ChatNotes>                           chatNotesDict = new Dictionary<string, ChatNotes>();
        /// <summary>
        /// Day strings that already have a separator note in the current list. The key and value
        /// are the same string. SetChat clears it, and AddChatTimeLine adds to it with
        /// Dictionary.Add, so callers test IsAddedTimeLine or ContainsKey first to avoid a
        /// duplicate-key exception.
        /// </summary>
        private Dictionary<string, string>                              timeLineDict = new Dictionary<string, string>();
        private List<global::Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Example.ExampleListItem>   exampleVerticalListItems = new List<global::Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Example.ExampleListItem>();
        /// <summary>
        /// Kept in a field so the same delegate instance is passed each time listening restarts
        /// after a history page completes.
        /// </summary>
        System.Action<RecyclingState> OnScrollToTopCallback;
        /// <summary>
        /// Mute flag for the current chat. SetChat sets it from its bMuteChat argument, and
        /// OnOptionsButtonPress copies it into the view before the options menu opens.
        /// </summary>
        private bool                                                    bMuted = false;
        #endregion

        #region properties
        public string                                                   CurrentChatIri
        {
            get
            {
                return currentChatIri;
            }
        }

        public FriendGraph.IChat                                        CurrentChat
        {
            get
            {
                return currentChat;
            }
        }
        /// <summary>
        /// Changing this does not update the view directly; the value reaches the view only the
        /// next time the options menu opens.
        /// </summary>
        public bool                                                     ChatMute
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
        #endregion

        #region public functions
        /// <summary>
        /// Lets the owner detach before rebinding. After this call the option handlers still close
        /// menus but notify nobody.
        /// </summary>
        public void ClearCallback()
        {
            pressProfileCallback                = null;
            pressMuteOrUnmuteCallback           = null;
            pressUnfriendCallback               = null;
            pressDeleteCallback                 = null;
            pressGroupProfileCallback           = null;
            pressGroupMuteOrUnmuteCallback      = null;
            pressGroupInviteCallback            = null;
            pressEditGroupNameCallback          = null;
            pressLeaveGroupCallback             = null;
        }

        public void ChangeChatViewLanguage()
        {
            addressBookDetailAreaView.ChangeRsrChatViewLanguage();
        }
        #endregion

        #region Unity Life Cycle
        /// <summary>
        /// Refreshes localized text and the send-by-Enter preference, then subscribes. Each
        /// subscription is removed in OnDisable, so a disabled controller receives none of these
        /// events.
        /// </summary>
        void OnEnable()
        {
            ChangeChatViewLanguage();

            isMessageSendByEnter = PDSSettingsUtils.IsChatMessageSendByEnter();

            // Register Event handler
            EventBus.StartListeningEvent<Events.FriendGraph.FriendGraphChatsChanged>(OnFriendGraphChatsChanged);
            EventBus.StartListeningEvent<Events.FriendGraph.FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            EventBus.StartListeningEvent<Events.FriendGraph.FriendGraphFriendListChanged>(OnFriendGraphFriendListChanged);
            EventBus.StartListeningEvent<Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);  // For Chat Message notify language change
            EventBus.StartListeningEvent<Tutorial.Event.SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);

        }

        /// <summary>
        /// Mirrors OnEnable exactly; each handler passed here must be the same method group that
        /// was registered so that it can be removed.
        /// </summary>
        void OnDisable()
        {
            // Unregister Event handler
            EventBus.StopListeningEvent<Events.FriendGraph.FriendGraphChatsChanged>(OnFriendGraphChatsChanged);
            EventBus.StopListeningEvent<Events.FriendGraph.FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            EventBus.StopListeningEvent<Events.FriendGraph.FriendGraphFriendListChanged>(OnFriendGraphFriendListChanged);
            EventBus.StopListeningEvent<Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);  // For Chat Message notify language change
            EventBus.StopListeningEvent<Tutorial.Event.SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);
        }
        #endregion

        #region Eventbus Event
        /// <summary>
        /// Only System-type message items are re-localized; user messages keep their text.
        /// </summary>
        private void OnLanguageSettingsChanged(Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            if(theEvent.settingItemId == SettingsItemId.Language)
            {
                foreach(AddressBookChatMessageItemController item in messagesItemList)
                {
                    if (item.ItemType == AddressBookChatMessageItemType.System)
                    {
                        item.ChangeLanguage();
                    }
                }
            }
        }

        /// <summary>
        /// Removing the cache entry makes a later SetChat on a chat with the same IRI start without
        /// stale notes from the deleted chat.
        /// </summary>
        private void OnFriendGraphChatsChanged(Events.FriendGraph.FriendGraphChatsChanged theEvent)
        {
            # region Confirm chat notes of deleted chat
            foreach(FriendGraph.IChat chat in theEvent.removedChats)
            {
                //
                // Clean the cache chat note cache nofe the chats have been deleted.
                //
                if(chatNotesDict.ContainsKey(chat.TargetIri))
                {
                    chatNotesDict.Remove(chat.TargetIri);
                }
            }
            # endregion
        }

        /// <summary>
        /// The note is cached for any chat, but it reaches the list only when it belongs to the
        /// open chat. Notes from other chats wait in chatNotesDict.
        /// </summary>
        private void OnFriendGraphNoteChanged(Events.FriendGraph.FriendGraphNoteChanged theEvent)
        {
            AddNoteToCache(theEvent.chatIri, theEvent.note);

            // Add note to UI
            if (currentChat != null && theEvent.chatIri == currentChat.TargetIri)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnFriendGraphNoteChanged] Note changed. chat:" + SyncStringUtils.GetHideString(currentChat.Name, 3));
                
                // The day key comes from the note's CreateTime in local time, so it matches the
                // keys that AddOlderChatMessages stores for fetched notes.
                string date;
                DateTime dateTime = DateTimeOffset.FromUnixTimeMilliseconds(theEvent.note.CreateTime).UtcDateTime;
                dateTime = dateTime.ToLocalTime();
                date = dateTime.ToString(TIMELINE_FORMAT);

                // The separator is pushed to the dataset before the note itself (bUpdate true), so
                // a new day's label enters the list ahead of its first note.
                if (!timeLineDict.ContainsKey(date))
                {
                    // Once have new date in chat note, then add timeline and put timeline dict
                    AddChatTimeLine(date, true);
                }

                AddNewMessage(theEvent.note);
                // Incoming notes from other members are marked read at once because the chat is on
                // screen. The user's own notes are skipped.
                if (IsSendByMe(theEvent.note) == false)
                {
                    ReadNotes(theEvent.chatIri, theEvent.note);
                }
            }
        }

        /// <summary>
        /// Any open or close of the settings panel closes both the message-option panel and the
        /// chat options menu.
        /// </summary>
        private void OnSettingPanelOpenCloseEvent(Tutorial.Event.SettingPanelOpenCloseEvent theEvent)
        {
            if (addressBookDetailAreaView == null)
            {
                return;
            }

            addressBookDetailAreaView.SetRsrChatMessageOptionActive(false);
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
        }

        /// <summary>
        /// Marks a note read through the data manager using the current time as the request time.
        /// On success it raises AddressbookReadNoteCompleteEvent with that time. A missing chat
        /// IRI, a missing note or a note without an IRI only logs an error.
        /// </summary>
        private void ReadNotes(string chatIri, FriendGraph.INote theNote)
        {
            if (!string.IsNullOrEmpty(chatIri) && theNote != null && !string.IsNullOrEmpty(theNote.Iri))
            {
                AddressBook.VRMeetingAddressBookDataManager.instance.ReadNotes(chatIri, theNote, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    delegate (FriendGraph.FriendGraphSession session, long requestTime)
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][ReadNotes][OnReadNotesCompleted] chatIri:" + chatIri);
                        EventBus.TriggerEvent(new Events.AddressbookReadNoteCompleteEvent(chatIri, theNote, requestTime));
                    },
                    OnReadNotesFailed);
            }
            else
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][ReadNotes] Unexpect case.");
            }

            void OnReadNotesFailed(FriendGraph.FriendGraphSession session, long requestTime, FriendGraph.ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][ReadNotes][OnReadNotesFailed]");
            }
        }


        /// <summary>
        /// For a private chat, the message input is shown or hidden depending on whether the other
        /// member is still a friend. Group chats are left unchanged. The other member is the first
        /// one whose IRI is not the local user's.
        /// </summary>
        private void OnFriendGraphFriendListChanged(Events.FriendGraph.FriendGraphFriendListChanged theEvent)
        {
            if (currentChat != null && currentChat.Type == FriendGraph.ChatType.Private_Chat)
            {
                var privateChatUser = currentChat.Member.Data.Find(x => x.Iri != AddressBook.VRMeetingAddressBookDataManager.instance.Me.Iri);
                if (privateChatUser != null)
                {
                    bool bIsFriend = AddressBook.VRMeetingAddressBookDataManager.instance.IsUserMyFriend(privateChatUser.PreferredUsername);
                    Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][OnFriendGraphFriendListChanged] name:{0}, isFriend:{1}",
                        SyncStringUtils.GetHideString(privateChatUser.Name, 3), bIsFriend));
                    addressBookDetailAreaView.SetRsrChatMessageInputVisible(bIsFriend, privateChatUser.Name);
                }
            }
        }

        /// <summary>
        /// A note with no sender counts as not sent by the local user.
        /// </summary>
        private bool IsSendByMe(FriendGraph.INote theNote)
        {
            if (theNote.Sender != null && theNote.Sender.Iri == AddressBook.VRMeetingAddressBookDataManager.instance.Me.Iri)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the cache entry on first use. ChatNotes.AddNewNote then skips a duplicate IRI
        /// and keeps newest-first order.
        /// </summary>
        private void AddNoteToCache(string chatIri, FriendGraph.INote theNote)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][AddNoteToCache]");
            if (!chatNotesDict.ContainsKey(chatIri))
            {
                chatNotesDict.Add(chatIri, new ChatNotes());
            }

            chatNotesDict[chatIri].AddNewNote(theNote);
        }
        #endregion

        #region AddressBookAddressListController Event Callback
        /// <summary>
        /// Opens a chat. It resets the input, menus, list and request tracking, sets the title and
        /// avatar, then fetches notes, either the newest ones or the ones around targetNoteIri. The
        /// callbacks compare their chat with currentChatIri, so a reply for a chat the user has
        /// since left changes no UI. clearReadCount decides whether every fetched note or only the
        /// chat's latest note is marked read.
        /// </summary>
        public void SetChat(PDSPanelAddressBookController.ActiveTab tab, FriendGraph.IChat theChat, bool bMuteChat, string targetNoteIri = "",  bool clearReadCount= false)
        {
            // currentChat is assigned before the null check, so a null argument leaves no current
            // chat while currentChatIri keeps its previous value.
            currentChat = theChat;
            addressBookDetailAreaView.EnableChatViewUI(tab);

            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat]");
            if (theChat == null)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat] Detect null, ignore this action.");
                return;
            }

            // Reset clears any pending paging state, so a history request still running for the
            // previous chat no longer blocks paging here.
            lastSetChatTime                 = Time.time;
            notesRequestInfo.Reset();
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            addressBookDetailAreaView.SetRsrChatMessageOptionActive(false);
            addressBookDetailAreaView.SetRsrChatMessageInputVisible(true, "");
            editingChatMessage              = "";
            addressBookDetailAreaView.SetRsrChatMessageEditBoxText(editingChatMessage);
            addressBookDetailAreaView.SetRsrChatMessageSendButtonInteractable(false);
            addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.ContactList);
            CleanRsrChatContentView();
            EnableRsrChatList();

            // currentChatIri is set before any fetch is issued; the stale-reply checks in the
            // callbacks compare against it.
            currentChat = theChat;
            currentChatIri = theChat.TargetIri;
            EventBus.TriggerEvent(new Events.TelemetryEvents.TelemetryReadChatMessageEvent());

            //
            // Check this chat is muted.
            //
            bMuted = bMuteChat;

            // A private chat is titled and pictured after the first member who is not the local
            // user. The input is shown only if that member is a friend.
            if (theChat.Type == FriendGraph.ChatType.Private_Chat)
            {
                for (int i=0; i<theChat.Member.Data.Count; i++)
                {
                    if (theChat.Member.Data[i].Iri != AddressBook.VRMeetingAddressBookDataManager.instance.Me.Iri)
                    {
                        // The nickname is preferred, and the plain name is used when the nickname
                        // is an empty string. A count of 1 adds no suffix because the type is not
                        // a group chat.
                        SetRsrChatContentViewTitle(theChat.Type, theChat.Member.Data[i].NickName == "" ? theChat.Member.Data[i].Name : theChat.Member.Data[i].NickName, 1);
                        SetRsrChatContentViewTitleHeadIcon(new List<FriendGraph.IUserRelationship>() { theChat.Member.Data[i] });
                        var target = theChat.Member.Data[i];
                        bool bIsFriend = AddressBook.VRMeetingAddressBookDataManager.instance.IsUserMyFriend(theChat.Member.Data[i].PreferredUsername);
                        addressBookDetailAreaView.SetRsrChatMessageInputVisible(bIsFriend, target.Name);
                        break;
                    }
                }
            }
            else
            {
                SetRsrChatContentViewTitle(theChat.Type, theChat.Name, theChat.Member.Total);
                SetRsrChatContentViewTitleHeadIcon(theChat.Member.Data);
            }

            // The request start time is recorded as pending. While the end time stays below it,
            // OnScrollToTop refuses to start a history page for this chat.
            lastGetNoteRequestTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
            notesRequestInfo.SetStartTime(theChat.TargetIri, lastGetNoteRequestTime);
            if (targetNoteIri == "")
            {
                AddressBook.VRMeetingAddressBookDataManager.instance.GetChatNotes(theChat.TargetIri,
                    delegate (long requestTime, List<FriendGraph.INote> theNotesList)
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted]");
                        notesRequestInfo.SetEndTime(theChat.TargetIri, requestTime);
                        // This stale check does not return, but both branches below are skipped,
                        // so the code falls through to scroll and re-enable the chat view.
                        if (theChat.TargetIri != currentChatIri)
                        {
                            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted] Not current chat, ignore this callback.");
                        }
                        else if (theNotesList == null)
                        {
                            Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted] List is empty");
                            addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
                            return;
                        }
                        else
                        {
                            if (theNotesList.Count > 0)
                            {
                                AddNotesToCache(currentChatIri, theNotesList);
                                AddOlderChatMessages(theNotesList, delegate (){ Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnAddRsrMessageCOmpleted] OK!"); }, false);
                                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted] UnReadCount:{0}",
                                    theChat.ReadStatus.UnreadCount));
                                // Read marking happens only when the chat reports unread notes.
                                // Example: UnreadCount 3 with clearReadCount true sends one
                                // ReadNotes per fetched note; with false it sends one ReadNotes
                                // for theChat.Note.
                                if (theChat.ReadStatus.UnreadCount != 0)
                                {
                                    if (clearReadCount)
                                    {
                                        foreach(FriendGraph.INote note in theNotesList)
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
                        }
                        addressBookDetailAreaView.ScrollToLatestRsrChatMessage();
                        addressBookDetailAreaView.EnableChatViewUI(tab);
                    },
                    delegate (FriendGraph.FriendGraphSession session, long requestTime, FriendGraph.ErrorResponse errorResponse)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesFailed]");
                        notesRequestInfo.SetEndTime(theChat.TargetIri, requestTime);
                        if (theChat.TargetIri != currentChatIri)
                        {
                            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesFailed] Not current chat, ignore this callback.");
                            return;
                        }
                        addressBookDetailAreaView.EnableChatViewUI(tab);
                    });
            }
            else
            {
                // The targeted fetch mirrors the branch above. Here every unread case marks only
                // theChat.Note read, and the view is re-enabled without scrolling to the latest
                // message.
                AddressBook.VRMeetingAddressBookDataManager.instance.GetChatNotesWithIri(theChat.TargetIri, targetNoteIri,
                    delegate (long requestTime, List<FriendGraph.INote> theNotesList)
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted]");
                        notesRequestInfo.SetEndTime(theChat.TargetIri, requestTime);
                        if (theChat.TargetIri != currentChatIri)
                        {
                            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted] Not current chat, ignore this callback.");
                        }
                        else if (theNotesList == null)
                        {
                            Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted] List is empty");
                            addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
                            return;
                        }
                        else
                        {
                            if (theNotesList.Count > 0)
                            {
                                AddNotesToCache(currentChatIri, theNotesList);
                                AddOlderChatMessages(theNotesList, delegate () { Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnAddRsrMessageCOmpleted] OK!"); }, false);
                                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted] UnReadCount:{0}",
                                    theChat.ReadStatus.UnreadCount));
                                if (theChat.ReadStatus.UnreadCount != 0)
                                {
                                    ReadNotes(theChat.TargetIri, theChat.Note);
                                }
                            }
                        }
                        addressBookDetailAreaView.EnableChatViewUI(tab);
                    },
                    delegate (FriendGraph.FriendGraphSession session, long requestTime, FriendGraph.ErrorResponse errorResponse)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesFailed]");
                        notesRequestInfo.SetEndTime(theChat.TargetIri, requestTime);
                        if (theChat.TargetIri != currentChatIri)
                        {
                            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesFailed] Not current chat, ignore this callback.");
                            return;
                        }
                        addressBookDetailAreaView.EnableChatViewUI(tab);
                    });
            }


            // The cached note list for this chat is emptied in place. The ChatNotes entry itself
            // stays, so later AddNotesToCache calls reuse it.
            if (chatNotesDict.ContainsKey(currentChatIri))
            {
                chatNotesDict[currentChatIri].notes.Clear();
            }

            // Day labels are per list, so the set is emptied to let the new chat's notes get their
            // own separators.
            timeLineDict.Clear();
            // The cache is shown only when it still holds notes at this point;
            // AddOlderChatMessages indexes sourceData[0] and needs a non-empty list.
            if (chatNotesDict.ContainsKey(currentChatIri) && chatNotesDict[currentChatIri].notes.Count > 0)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat] Set chat cache to UI");
                AddOlderChatMessages(chatNotesDict[currentChatIri].notes,
                    delegate () {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnAddRsrMessageCOmpleted] OK!");
                    },
                    false);

                addressBookDetailAreaView.EnableChatViewUI(tab);
                addressBookDetailAreaView.ScrollToLatestRsrChatMessage();
            }
        }

        /// <summary>
        /// Appends 30 example items with ids 0 through 29 to exampleVerticalListItems.
        /// </summary>
        private void CreateFakeListItems(FriendGraph.IChat chat)
        {
            for (int i = 0; i < 30; i++)
            {
                global::Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Example.ExampleListItem newData = new global::Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Example.ExampleListItem();
                newData.SetId(i);
                exampleVerticalListItems.Add(newData);
            }
        }
        #endregion

        #region private functions
        #region Show/Hide Recycle List
        /// <summary>
        /// Switches the right pane to the chat layout and shows the recycle list. It stops any
        /// recycling-state listener before registering OnScrollToTop, which then drives history
        /// paging.
        /// </summary>
        public void EnableRsrChatList()
        {
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            addressBookDetailAreaView.ShowRsrVerticalList(true);
            addressBookDetailAreaView.GetRsrRecycleScrollRect().StopListenRecyclingStateChange();
            OnScrollToTopCallback = new System.Action<RecyclingState>(OnScrollToTop);
            addressBookDetailAreaView.GetRsrRecycleScrollRect().StartListenRecyclingStateChange(OnScrollToTopCallback, 0);
        }
        #endregion

        /// <summary>
        /// Only RECYCLE_TAIL triggers paging; the other states are ignored.
        /// </summary>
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
                case RecyclingState.RECYCLE_HEAD:
                case RecyclingState.RECYCLE_MIDDLE:
                    break;
                case RecyclingState.RECYCLE_TAIL:
                    {
                        // Paging starts if the tracked request belongs to another chat or this
                        // chat's last request finished. Example: startTime 1000 and endTime 0
                        // means pending, so the request is ignored; after SetEndTime(chat, 1000)
                        // the end time is at least the start time and paging may start.
                        if ((notesRequestInfo.chatIri != currentChat.TargetIri)
                            || ((notesRequestInfo.chatIri == currentChat.TargetIri) && (notesRequestInfo.startTime != 0)
                                && (notesRequestInfo.endTime >= notesRequestInfo.startTime)))
                        {
                            GetNotesBeforeLatestNote();
                        }
                        else
                        {
                            Debug.Log("[AddressBookDetailAreaRsrChatController][OnScrollToTop] Ignore this action, previous request haven't complete.");
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public void CleanRsrChatContentView()
        {
            addressBookDetailAreaView.ShowRsrVerticalList(false);
            exampleVerticalListItems.Clear();
            addressBookDetailAreaView.CleanRsrListContentView();
        }

        /// <summary>
        /// Static, so this flag and the timing value are shared by every instance of this
        /// controller, not kept per chat pane.
        /// </summary>
        static bool isRetrievingNotes = false;
        static float startGetNotesTime = 0;
        /// <summary>
        /// Requests one page of notes older than the last cached note of the current chat. While
        /// the request runs, recycling-state listening is stopped so the tail state cannot fire
        /// again. Both callbacks restart listening and clear isRetrievingNotes.
        /// </summary>
        private void GetNotesBeforeLatestNote()
        {
            if (currentChat == null && isRetrievingNotes == true)
            {
                return;
            }
            // With no cached notes this returns an empty string, which is passed on as the anchor
            // note IRI.
            string targetNoteIri = GetCurrentLatestNoteIri(currentChat.TargetIri);
            string requestChatIri = currentChat.TargetIri;
            Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote] targetNote:" + targetNoteIri);
            Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote] StopListenRecyclingStateChange ++ STOP");
            // Listening is stopped before the request so that repeated tail states during the wait
            // do not queue further pages.
            addressBookDetailAreaView.GetRsrRecycleScrollRect().StopListenRecyclingStateChange();
            isRetrievingNotes = true;
            startGetNotesTime = Time.realtimeSinceStartup;
            // This local shadows the field of the same name; the success callback compares
            // requestTime against this local value.
            long lastGetNoteRequestTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
            AddressBook.VRMeetingAddressBookDataManager.instance.GetNotesBeforeNote(currentChat.TargetIri, targetNoteIri, 0, retrieveHistoryNoteNumberPerPage, lastGetNoteRequestTime,
                delegate (FriendGraph.FriendGraphSession session, long requestTime, FriendGraph.INotes response)
                {
                    Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted]");
                    Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted]  StartListenRecyclingStateChange -- START");
                    // Listening restarts first, so it resumes even when the response is rejected
                    // below.
                    addressBookDetailAreaView.GetRsrRecycleScrollRect().StartListenRecyclingStateChange(OnScrollToTopCallback, 0);
                    isRetrievingNotes = false;
                    // The end time is recorded against currentChat at callback time, not
                    // requestChatIri. SetEndTime ignores it unless the tracked chat matches.
                    notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);
                    // A reply whose request time differs from the one sent is logged and not
                    // shown.
                    if (lastGetNoteRequestTime != requestTime)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] Request Time mismatch.");
                    }
                    else if (response == null)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] Null response.");
                    }
                    else if (response.Data == null)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] No chat data.");
                    }
                    else
                    {
                        if (response.Data.Count > 0)
                        {
                            Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] response count:{0}", response.Data.Count));
                            // The page is always cached under the chat it was requested for, but
                            // the list is rebuilt only if that chat is still open. The whole
                            // cached list goes to AddOlderChatMessages in append mode, and days
                            // already labelled are skipped there.
                            AddNotesToCache(requestChatIri, response.Data);
                            if (requestChatIri == currentChatIri)
                            {
                                AddOlderChatMessages(chatNotesDict[currentChatIri].notes, delegate () { Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote] PPPPP GetNotesTime={0}sec", Time.realtimeSinceStartup - startGetNotesTime)); }, true);
                            }
                        }
                    }
                },
                delegate (FriendGraph.FriendGraphSession session, long requestTime, FriendGraph.ErrorResponse errorResponse)
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesFailed]");
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted]  StartListenRecyclingStateChange -- START");
                    addressBookDetailAreaView.GetRsrRecycleScrollRect().StartListenRecyclingStateChange(OnScrollToTopCallback, 0);
                    isRetrievingNotes = false;
                    notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);
                });

            // The pending state is recorded after the request call. OnScrollToTop treats the chat
            // as busy until a callback records an end time at or after this start.
            notesRequestInfo.Reset();
            notesRequestInfo.SetStartTime(currentChat.TargetIri, lastGetNoteRequestTime);
        }

        /// <summary>
        /// Holds one request's chat IRI and its start and end times, with 0 meaning unset. A
        /// request counts as finished when startTime is nonzero and endTime is at least startTime.
        /// </summary>
        class NoteRequestInfo
        {
            public string   chatIri = "";
            public long     startTime = 0;
            public long     endTime = 0;

            public void Reset()
            {
                chatIri = "";
                startTime = 0;
                endTime = 0;
            }
            /// <summary>
            /// Overwrites the chat and start time but leaves endTime as it was. Callers call Reset
            /// first, which zeroes endTime and so marks the request pending.
            /// </summary>
            public bool SetStartTime(string chatIri, long startTime)
            {
                this.chatIri    = chatIri;
                this.startTime  = startTime;
                return true;
            }
            /// <summary>
            /// Accepts an end time only for the tracked chat, with a start time set and the value
            /// not earlier than the start. Example: start 1000 with value 999 is rejected and the
            /// method returns false.
            /// </summary>
            public bool SetEndTime(string chatIri, long value)
            {
                if (this.chatIri == chatIri
                    && startTime != 0
                    && value >= startTime)
                {
                    endTime = value;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Bulk form of AddNoteToCache. Each note goes through AddNewNote, so duplicates are
        /// dropped and the list stays newest first whatever order the input has.
        /// </summary>
        private void AddNotesToCache(string chatIri, List<FriendGraph.INote> theNotes)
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
        /// Linear search of messagesItemList by note IRI. It returns the first matching item, or
        /// null when none matches.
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
        /// True if any item in messagesItemList has a null or empty IRI; an empty list gives false.
        /// </summary>
        private bool IsAnyMessageNotVerify()
        {
            foreach (AddressBookChatMessageItemController item in messagesItemList)
            {
                if (String.IsNullOrEmpty(item.Iri))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The cache is kept newest first, so the last element is the oldest cached note. Its IRI
        /// is the anchor for fetching older history. It returns an empty string for an unknown chat
        /// or an empty cache.
        /// </summary>
        private string GetCurrentLatestNoteIri(string chatIri)
        {
            string latestNoteIri = "";

            if (chatNotesDict.ContainsKey(chatIri))
            {
                if (chatNotesDict[chatIri].notes.Count > 0)
                {
                    latestNoteIri = chatNotesDict[chatIri].notes[chatNotesDict[chatIri].notes.Count - 1].Iri;
                }
            }
            return latestNoteIri;
        }


        /// <summary>
        /// A note counts as a system message when both its sender and its receiver IRIs equal the
        /// chat's own IRI. With no current chat it returns false.
        /// </summary>
        private bool IsSystemMessage(FriendGraph.INote note)
        {
            if (currentChat == null)
            {
                return false;
            }
            return (note.Sender.Iri == currentChat.TargetIri && note.Receiver.Iri == currentChat.TargetIri);
        }

        /// <summary>
        /// Per-chat note list kept in descending CreateTime order, so index 0 holds the newest
        /// note. lastUpdateTime is stamped on every AddNewNote call, including calls that find a
        /// duplicate.
        /// </summary>
        class ChatNotes
        {
            public long lastUpdateTime = 0;
            public List<FriendGraph.INote> notes = new List<FriendGraph.INote>();

            public ChatNotes()
            {

            }

            /// <summary>
            /// Inserts in front of the first note that is not newer than the new one, so a note
            /// with the same time as an existing one goes before it.
            /// </summary>
            public void AddNewNote(FriendGraph.INote theNote)
            {
                lastUpdateTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();

                // Notes are unique by IRI. A repeat returns here, after lastUpdateTime has already
                // been stamped.
                foreach (FriendGraph.INote note in notes)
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
                    // Example: times [300, 200] with a new note at 250. At i 0, 250 is below 300
                    // and more notes follow. At i 1, 250 is at least 200, so it is inserted at
                    // index 1, giving [300, 250, 200]. A note older than all others is appended by
                    // the i+1 branch.
                    for (int i = 0; i < notes.Count; i++)
                    {
                        if (theNote.CreateTime >= notes[i].CreateTime)
                        {
                            notes.Insert(i, theNote);
                            break;
                        }
                        else if (i + 1 >= notes.Count)
                        {
                            notes.Add(theNote);
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// With newest-first order, this is the newest note's time, or 0 when the list is
            /// empty.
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
            /// The oldest note's time, or 0 when the list is empty.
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

        // Enter the notes as older chat messages
        private void AddOlderChatMessages(List<FriendGraph.INote> sourceData, System.Action completedCallback, bool append = false)
        {
            // sourceData must hold at least one note because index 0 is read here. Callers check
            // Count, or pass the non-empty cache, before calling.
            DateTime previousDate = DateTimeOffset.FromUnixTimeMilliseconds(sourceData[0].CreateTime).UtcDateTime.ToLocalTime();
            DateTime currentDate = default(DateTime);
            FriendGraph.INote timeNote;

            if (addressBookDetailAreaView.IsRsrRecycleScrollRect() == true)
            {
                //--- REFRESH RECYCLE LIST ITEM
                AddressBookRsrRecycleListDatasetHelper recycleListDataSetHelper = addressBookDetailAreaView.GetRsrRecycleDatasetHelper();
                PolyAndCode.UI.RecyclableScrollRect recycleScrollRect = addressBookDetailAreaView.GetRsrRecycleScrollRect();

                string date;
                // Separators go into a copy, so the caller's list, which may be the cache itself,
                // never gains separator notes.
                List<FriendGraph.INote> notes = new List<FriendGraph.INote>(sourceData);
                int offset = 0;

                startAddChatMsgTime = Time.realtimeSinceStartup;

                // A separator for a day goes right after that day's run of notes, and offset
                // accounts for the separators already inserted. Example: days [A, A, B] give [A,
                // A, labelA, B]. A day already in timeLineDict gets no second label.
                for (int index = 0; index < sourceData.Count; index ++)
                {
                    currentDate = DateTimeOffset.FromUnixTimeMilliseconds(sourceData[index].CreateTime).UtcDateTime.ToLocalTime();
                    if(previousDate.Date != currentDate.Date)
                    {
                        date = previousDate.ToString(TIMELINE_FORMAT);
                        if (!IsAddedTimeLine(date))
                        {
                            timeNote = AddChatTimeLine(date, false);
                            notes.Insert(index + offset, timeNote);
                            offset ++;
                        }
                        previousDate = currentDate;
                    }
                }

                // When the list length differs from the page size of 50, the last note's day also
                // gets a trailing separator, so [A, A, B] ends as [A, A, labelA, B, labelB]. A
                // list of exactly 50 ends without one.
                if (sourceData.Count != retrieveHistoryNoteNumberPerPage)
                {
                    // Append today tab
                    previousDate = DateTimeOffset.FromUnixTimeMilliseconds(sourceData[sourceData.Count - 1].CreateTime).UtcDateTime.ToLocalTime();
                    date = previousDate.ToString(TIMELINE_FORMAT);
                    if (!IsAddedTimeLine(date))
                    {
                        timeNote = AddChatTimeLine(date, false);
                        notes.Insert(notes.Count, timeNote);
                    }
                }
                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][AddOlderChatMessages] PPPPP AddChatTimeLine AddChatMsgTime={0} sec", Time.realtimeSinceStartup - startAddChatMsgTime));

                // Notes are passed as IBusinessNote through an as-cast, so any note that is not
                // that type arrives as null.
                recycleListDataSetHelper.UpdateList(currentChat as FriendGraph.Business.IBusinessChat, notes.ConvertAll(n => n as FriendGraph.Business.IBusinessNote));
                recycleListDataSetHelper.selectedCallback = n => OnChatHistoryItemSelected(n);

                //--- REFRESH DATA SET
                startRefreshToRsrTime = Time.realtimeSinceStartup;

                //ReloadData
                if (recycleScrollRect.IsInitialized)
                {
                    // The first use initializes the scroll rect. After that, paging appends at the
                    // tail and a new chat reloads the whole list. completedCallback is passed to
                    // whichever path runs.
                    if (append)
                    {
                        addressBookDetailAreaView.RefreshRsrChatData(AppendMode.TAIL, completedCallback);
                    }
                    else
                    {
                        recycleScrollRect.ReloadData(recycleListDataSetHelper, completedCallback);
                    }
                }
                else //Initialize
                {
                    recycleScrollRect.Initialize(recycleListDataSetHelper, completedCallback);
                }
                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][AddOlderChatMessages] PPPPP RefreshRsrChatData RefreshToRsrTime={0} sec", Time.realtimeSinceStartup - startRefreshToRsrTime));

            }
            else
            {
                Debug.LogError("IsRsrRecycleScrollRect() == false");
            }
        }

        /// <summary>
        /// Static timing marks used only for the duration logs above, shared across instances.
        /// </summary>
        static float startAddChatMsgTime = 0;
        static float startRefreshToRsrTime = 0;

        private void OnChatHistoryItemSelected(FriendGraph.INote note)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnExampleListItemSelected] Select note= " + note.Content);
        }


        /// <summary>
        /// Only group chats get a member count, and only when it is at least 1. Example: "Team"
        /// with 5 becomes "Team(5)", and with 0 it stays "Team".
        /// </summary>
        public void SetRsrChatContentViewTitle(string chatType, string title, int groupNumber)
        {
            string theTitle = title;
            if (chatType == FriendGraph.ChatType.Group_Chat)
            {
                if (groupNumber < 1)
                {
                    theTitle = title;
                }
                else
                {
                    theTitle = title + string.Format("({0})", groupNumber.ToString());
                }
            }
            addressBookDetailAreaView.SetRsrChatContentViewTitle(theTitle);
        }

        public void SetRsrChatContentViewTitleHeadIcon(List<FriendGraph.IUserRelationship> users)
        {
            addressBookDetailAreaView.SetRsrChatContentViewTitleHeadIcon(users);
        }
        #endregion

        #region Chat area UI event handler
        /// <summary>
        /// Opens the in-room keyboard. Only when that keyboard is in use does it get the current
        /// draft and route key presses to OnKeyPress.
        /// </summary>
        public void OnChatMessageEditBoxPress()
        {
            if (keyboardSpawner != null)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, Menu.CurrentKeyboardPlace.Room);
                if (keyboardSpawner.IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(editingChatMessage);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                }
            }
        }

        /// <summary>
        /// Every press triggers a UI click event first.
        /// </summary>
        private void OnKeyPress(Menu.MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent(new Events.UI.ClickEvent());

            if (type == Menu.MultiLanguageKeyboardBaseController.KeyType.OUTPUT
                || type == Menu.MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                // Only OUTPUT keys change state here. ENTER passes the outer test but fails this
                // one, so it does nothing. An OUTPUT replaces the whole draft with the keyboard's
                // text.
                if (type != Menu.MultiLanguageKeyboardBaseController.KeyType.ENTER)
                {
                    editingChatMessage = text;
                    addressBookDetailAreaView.SetRsrChatMessageEditBoxText(text);
                    addressBookDetailAreaView.SetRsrChatMessageSendButtonInteractable(true);

                    // In send-by-Enter mode every keyboard output is sent at once. Otherwise it
                    // waits for the send button.
                    if (isMessageSendByEnter)
                    {
                        OnSendChatMessagePress();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the draft as a new note in the current chat and clears the draft and the send
        /// button right after the request is issued, without waiting for the reply. A missing chat
        /// or an empty draft returns before anything is cleared.
        /// </summary>
        public void OnSendChatMessagePress()
        {
            if (currentChat == null)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress]Chat is null.");
                return;
            }

            if (String.IsNullOrEmpty(editingChatMessage))
            {
                Debug.LogWarning("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress] No message.");
                return;
            }
            else
            {
                EventBus.TriggerEvent(new Events.TelemetryEvents.TelemetrySentChatMessageEvent());

                DateTimeOffset timeOffset = DateTimeOffset.Now;
                long unixTime = timeOffset.ToUnixTimeMilliseconds();
                string tempChatIri = currentChatIri;
                // The current Unix time in milliseconds is passed as the request time. The note is
                // not added to the list here.
                AddressBook.VRMeetingAddressBookDataManager.instance.CreateNote(currentChat.TargetIri, editingChatMessage, unixTime,
                    delegate (FriendGraph.FriendGraphSession session, long requestTime)
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress][OnCreateNoteCompleted]");
                        // The IRI captured at send time is compared with the chat open at reply
                        // time; a mismatch only logs.
                        if (tempChatIri != currentChat.TargetIri)
                        {
                            Debug.LogError("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress][OnCreateNoteCompleted] User has changed chat.");
                            return;
                        }
                    },
                    OnCreateNoteFailed);
                void OnCreateNoteFailed(FriendGraph.FriendGraphSession session, long requestTime, FriendGraph.ErrorResponse errorResponse)
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress][OnCreateNoteFailed]");
                }
            }

            // Clean edit box
            editingChatMessage = "";
            // The edit box and the send button are reset to match the cleared draft.
            addressBookDetailAreaView.SetRsrChatMessageEditBoxText("");
            addressBookDetailAreaView.SetRsrChatMessageSendButtonInteractable(false);
        }

        /// <summary>
        /// Handle of the running auto-send coroutine, or null when none runs;
        /// OnAutoTestSendChatMessagePress uses it as a toggle.
        /// </summary>
        private IEnumerator                         autoTestSendChatMessageCoroutine = null;

        /// <summary>
        /// The first press starts the coroutine and the next press stops it and clears the handle.
        /// </summary>
        public void OnAutoTestSendChatMessagePress()
        {
            if(autoTestSendChatMessageCoroutine == null)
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
        /// <summary>
        /// Sends up to 1000 notes, one per second, with content "S_" plus the loop index. It stops
        /// early if the chat becomes null, and its callbacks stop it on a send failure or a chat
        /// change.
        /// </summary>
        public IEnumerator AutoTestSendChatMessageCoroutine()
        {
            for (int i = 0; i < 1000; i++)
            {
                yield return new WaitForSeconds(1.0f);
                if (currentChat == null)
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress]Chat is null.");
                    yield break;
                }

                EventBus.TriggerEvent(new Events.TelemetryEvents.TelemetrySentChatMessageEvent());

                DateTimeOffset timeOffset = DateTimeOffset.Now;
                long unixTime = timeOffset.ToUnixTimeMilliseconds();
                string tempChatIri = currentChatIri;
                AddressBook.VRMeetingAddressBookDataManager.instance.CreateNote(currentChat.TargetIri, "S_" + i.ToString(), unixTime,
                    delegate (FriendGraph.FriendGraphSession session, long requestTime)
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][OnCreateNoteCompleted]");
                        if (tempChatIri != currentChat.TargetIri)
                        {
                            Debug.LogError("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][OnCreateNoteCompleted] User has changed chat.");
                            StopCoroutine(autoTestSendChatMessageCoroutine);
                            autoTestSendChatMessageCoroutine = null;
                        }
                    },
                    delegate (FriendGraph.FriendGraphSession session, long requestTime, FriendGraph.ErrorResponse errorResponse)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][OnCreateNoteFailed]");
                        // The handle is cleared as well, so the next button press starts a fresh
                        // run instead of trying to stop this one.
                        StopCoroutine(autoTestSendChatMessageCoroutine);
                        autoTestSendChatMessageCoroutine = null;
                    });

                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][CreateNote]   i={0}", i));
            }

        }

        /// <summary>
        /// Pushes a single live note to the head of the dataset, then scrolls to item 0 once the
        /// refresh completes.
        /// </summary>
        private void AddNewMessage(FriendGraph.INote note)
        {
            AddressBookRsrRecycleListDatasetHelper recycleListDataSetHelper = addressBookDetailAreaView.GetRsrRecycleDatasetHelper();
            recycleListDataSetHelper.UpdateList(currentChat as FriendGraph.Business.IBusinessChat, note as FriendGraph.Business.IBusinessNote);

            addressBookDetailAreaView.RefreshRsrChatData(AppendMode.HEAD, () => { StartCoroutine(ScrollToItem(0)); });
        }
        /// <summary>
        /// Waits until the end of the frame before scrolling to the data index.
        /// </summary>
        private IEnumerator ScrollToItem(int index)
        {
            yield return new WaitForEndOfFrame();
            addressBookDetailAreaView.GetRsrRecycleScrollRect().ScrollToData(index);
        }

        /// <summary>
        /// True only when the day string already has a separator in the current list.
        /// </summary>
        private bool IsAddedTimeLine(string timeText)
        {
            if (!timeLineDict.ContainsKey(timeText))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Builds a separator note whose content is the day text, stamped with the current time,
        /// sent by the local user and marked with the "DateLine" argument. It then records the day
        /// in timeLineDict. With bUpdate, the separator is also pushed straight to the dataset;
        /// otherwise the caller inserts it into its own list.
        /// </summary>
        private FriendGraph.Model.Note AddChatTimeLine(string timeText, bool bUpdate)
        {
            DateTimeOffset timeOffset = DateTimeOffset.Now;
            long unixTime = timeOffset.ToUnixTimeMilliseconds();
            FriendGraph.Model.Note timeLineNote = new FriendGraph.Model.Note(timeText, unixTime, null, AddressBook.VRMeetingAddressBookDataManager.instance.Me, "DateLine");
            // Dictionary.Add throws on a repeated key, so callers check the day first.
            timeLineDict.Add(timeText, timeText);

            if(bUpdate)
            {
                AddressBookRsrRecycleListDatasetHelper recycleListDataSetHelper = addressBookDetailAreaView.GetRsrRecycleDatasetHelper();
                recycleListDataSetHelper.UpdateList(currentChat as FriendGraph.Business.IBusinessChat, timeLineNote);
            }

            return timeLineNote;
        }

        #endregion

        #region Chat area option menu UI event handler
        /// <summary>
        /// Refreshes title, avatar and mute state only when the updated chat has the same target as
        /// the open one; the message list is not reloaded. For private chats the title uses the
        /// member's Name, whereas SetChat prefers the nickname.
        /// </summary>
        public void UpdateChat(FriendGraph.IChat theChat, bool bMute)
        {
            if (theChat == null || currentChat == null)
            { 
                return; 
            }
            if(theChat.TargetIri == currentChat.TargetIri)
            {
                currentChat = theChat;

                if (theChat.Type == FriendGraph.ChatType.Private_Chat)
                {
                    for (int i = 0; i < theChat.Member.Data.Count; i++)
                    {
                        if (theChat.Member.Data[i].Iri != AddressBook.VRMeetingAddressBookDataManager.instance.Me.Iri)
                        {
                            SetRsrChatContentViewTitle(theChat.Type, theChat.Member.Data[i].Name, 1);
                            SetRsrChatContentViewTitleHeadIcon(new List<FriendGraph.IUserRelationship>() { theChat.Member.Data[i] });
                            addressBookDetailAreaView.ChatMute = bMute;
                            break;
                        }
                    }
                }
                else
                {
                    SetRsrChatContentViewTitle(theChat.Type, theChat.Name, theChat.Member.Total);
                    SetRsrChatContentViewTitleHeadIcon(theChat.Member.Data);
                    addressBookDetailAreaView.ChatMute = bMute;
                }
            }
        }

        #endregion

        #region Chat area option menu UI event handler
        /// <summary>
        /// Toggles the chat options menu and always closes the message-option panel. On opening,
        /// the menu gets the stored mute flag and the chat type, and for a private chat the
        /// unfriend entry is shown only while the other member is a friend.
        /// </summary>
        public void OnOptionsButtonPress()
        {
            if (currentChat == null)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][OnOptionsButtonPress] Unexpect case.");
                return;
            }

            addressBookDetailAreaView.SetRsrChatMessageOptionActive(false);
            if (addressBookDetailAreaView.IsRsrChatOptionsMenuVisible())
            {
                addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            }
            else
            {
                //
                // Check this chat is muted.
                //
                addressBookDetailAreaView.ChatMute = bMuted;

                addressBookDetailAreaView.EnableRsrChatOptionsMenu(currentChat.Type);
                if (currentChat.Type == FriendGraph.ChatType.Private_Chat)
                {
                    var privateChatUser = currentChat.Member.Data.Find(x => x.Iri != AddressBook.VRMeetingAddressBookDataManager.instance.Me.Iri);
                    if (privateChatUser != null)
                    {
                        bool bIsFriend = AddressBook.VRMeetingAddressBookDataManager.instance.IsUserMyFriend(privateChatUser.PreferredUsername);
                        addressBookDetailAreaView.SetRsrPeopleUnfriendOptionVisible(bIsFriend);
                    }
                }
            }
        }

        /// <summary>
        /// The layout returns to its normal width before the owner is told to show the profile.
        /// </summary>
        public void OnPeopleProfilePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnPeopleProfilePress]");

            //-- fire nav to caller to handle select
            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
            pressProfileCallback?.Invoke(currentChat);
        }

        public void OnPeopleMuteOrUnmutePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnPeopleMuteOrUnmutePress]");

            //-- fire nav to caller to handle select
            pressMuteOrUnmuteCallback?.Invoke(currentChat);
        }

        /// <summary>
        /// Unfriending is confirmed through a dialog and is valid only for a private chat. The
        /// target is the first member who is not the local user, and its name fills the localized
        /// title and message.
        /// </summary>
        public void OnPeopleUnfriendPress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();

            Debug.Log("[AddressBookDetailAreaRsrChatController][OnPeopleUnfriendPress]");
            if (currentChat == null || currentChat.Type != FriendGraph.ChatType.Private_Chat)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][OnPeopleUnfriendPress] Unexpect case.");
                return;
            }
            // Create a dialog
            FriendGraph.IUserRelationship targetUser = currentChat.Member.Data.Find(x => x.Iri != AddressBook.VRMeetingAddressBookDataManager.instance.Me.Iri);
            string confirmTitle = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Dialog_Unfriend_Title"), targetUser.Name);
            string confirmMessage = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Dialog_Unfriend_Message"), targetUser.Name);
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog("",
                confirmTitle,
                "",
                confirmMessage,
                "",
                SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Unfriend_Btn"),
                "",
                SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_BtnHint_Cancel"),
                OnUnfriendConfirmPress,
                OnUnfriendCancelPress);
            
            // Shows the loading screen and asks the data manager to remove the friend, with the
            // current time as the request time. A failure only logs.
            void OnUnfriendConfirmPress()
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnPeopleUnfriendPress][OnUnfriendConfirmPress]");
                addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);
                AddressBook.VRMeetingAddressBookDataManager.instance.RemoveFriend(targetUser, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    delegate (FriendGraph.FriendGraphSession session, long requestTime)
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][OnUnfriendCompleted] name:" + SyncStringUtils.GetHideString(targetUser.Name, 3));
                        addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
                        // The result UI runs RefreshComplete when it finishes, while the owner's
                        // unfriend callback below is invoked right away with the chat that is
                        // current at that moment.
                        addressBookDetailAreaView.EnableUnfriendResultUI(targetUser.Name, RefreshComplete);

                        //
                        // Notify upper layer to remove list data and reload.
                        //
                        pressUnfriendCallback?.Invoke(currentChat);

                        // Turns the pane into the former friend's profile: a copied relationship
                        // with status None, shown with the add-friend buttons.
                        void RefreshComplete()
                        {
                            if (addressBookDetailAreaProfileController != null && targetUser != null)
                            {
                                Debug.Log("[AddressBookDetailAreaRsrChatController][RefreshComplete] Set user info to profile page.");
                                // A fresh copy is built so that setting Status to None does not
                                // touch the chat's member object.
                                FriendGraph.Model.UserRelationship user = GenerateUserRelationship(targetUser);
                                user.Status = FriendshipStatus.None;
                                addressBookDetailAreaProfileController.SetUser(PDSPanelAddressBookController.ActiveTab.Chat, user);
                            }
                            addressBookDetailAreaView.EnableUserProfileUI(PDSPanelAddressBookController.ActiveTab.Chat);
                            addressBookDetailAreaView.EnableProfileAddFriendButtons();
                        }
                    },
                    OnUnfriendFailed);
            }

            void OnUnfriendCancelPress()
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnPeopleUnfriendPress][OnUnfriendCancelPress]");
            }

            void OnUnfriendFailed(FriendGraph.FriendGraphSession session, long requestTime, FriendGraph.ErrorResponse errorResponse)
            {
                Debug.LogError(string.Format("[AddressBookDetailAreaRsrChatController][OnUnfriendFailed] {0}", requestTime));
            }
        }

        /// <summary>
        /// Deletion itself is left to the owner's callback; this only closes the menu and passes
        /// the chat on.
        /// </summary>
        public void OnDeleteChatPress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            pressDeleteCallback?.Invoke(currentChat);
        }

        /// <summary>
        /// Copies only name, preferred username, IRI and create time. Every other field keeps the
        /// new object's defaults.
        /// </summary>
        private FriendGraph.Model.UserRelationship GenerateUserRelationship(FriendGraph.IUserRelationship theUser)
        {
            FriendGraph.Model.UserRelationship user = new UserRelationship();
            user.Name                   = theUser.Name;
            user.PreferredUsername      = theUser.PreferredUsername;
            user.Iri                    = theUser.Iri;
            user.CreateTime             = theUser.CreateTime;

            return user;
        }

        /// <summary>
        /// Like the people profile handler, it restores the normal layout width before the owner is
        /// notified.
        /// </summary>
        public void OnGroupProfilePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            //-- fire nav to caller to handle select
            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
            pressGroupProfileCallback?.Invoke(currentChat);
        }

        public void OnGroupMuteOrUnmutePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            //-- fire nav to caller to handle select
            pressGroupMuteOrUnmuteCallback?.Invoke(currentChat);
        }

        public void OnGroupInvitePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            //-- fire nav to caller to handle select
            pressGroupInviteCallback?.Invoke(currentChat);
        }

        public void OnGroupEditGroupNamePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            //-- fire nav to caller to handle select
            pressEditGroupNameCallback?.Invoke(currentChat);
        }

        #endregion

        #region Chat area Message Options UI event handler
        /// <summary>
        /// Toggles the message-option panel, closes the chat options menu, and syncs the option
        /// display with the current send mode.
        /// </summary>
        public void OnChatMessageOptionPress()
        {
            bool visible = addressBookDetailAreaView.IsRsrChatMessageOptionVisible();
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            addressBookDetailAreaView.SetRsrChatMessageOptionActive(!visible);
            addressBookDetailAreaView.UpdateRsrChatMessageOptionsStatus(isMessageSendByEnter);
        }

        /// <summary>
        /// Switches to sending only with the button and persists the choice, which OnEnable reads
        /// back.
        /// </summary>
        public void OnChatMessageClickSendOptionPress()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnChatMessageClickSendOptionPress]");
            isMessageSendByEnter = false;
            PDSSettingsUtils.SaveChatMessageSendByEnter(isMessageSendByEnter);
            addressBookDetailAreaView.SetRsrChatMessageOptionActive(false);
        }

        /// <summary>
        /// Switches to sending on each keyboard output and persists the choice.
        /// </summary>
        public void OnChatMessageEnterSendOptionPress()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnChatMessageEnterSendOptionPress]");
            isMessageSendByEnter = true;
            PDSSettingsUtils.SaveChatMessageSendByEnter(isMessageSendByEnter);
            addressBookDetailAreaView.SetRsrChatMessageOptionActive(false);
        }
        #endregion

        /// <summary>
        /// Leaving is handled by the owner through pressLeaveGroupCallback; this only closes the
        /// menu first.
        /// </summary>
        public void OnGroupLeaveGroupNamePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            //-- fire nav to caller to handle select
            pressLeaveGroupCallback?.Invoke(currentChat);
        }


        /// <summary>
        /// Replaces currentChat without comparing targets, then rebinds user message items to
        /// members of the new chat.
        /// </summary>
        public void UpdateChatData(FriendGraph.IChat theChat)
        {
            currentChat = theChat;

            foreach(AddressBookChatMessageItemController item in messagesItemList)
            {
                if(item.ItemType == AddressBookChatMessageItemType.User)
                {
                    // An item is rebound only when it has no member or its member's IRI differs
                    // from its sender IRI. A sender no longer in the chat's member data leaves the
                    // item unchanged.
                    if ((item.Member == null) || (item.Member.Iri != item.SenderIri))
                    {
                        FriendGraph.IUserRelationship user = currentChat.Member.Data.Find(x => x.Iri == item.SenderIri);
                        if (user != null)
                        {
                            item.SetUser(user);
                        }
                    }
                }
            }
        }
    }
}
