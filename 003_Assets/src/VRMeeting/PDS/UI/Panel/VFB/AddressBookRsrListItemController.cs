/*
 * Renders one row of a chat's note list. A row may be a time marker, a date marker, the local
 * user's message, a system announcement or another member's message. SetItemInfo classifies the
 * note in that order, hides every section of the serialized item view, then shows and fills only
 * the matching one. System announcements carry JSON, which is deserialized into the nested data
 * classes and turned into a localized sentence chosen by its verb and the chat type. Bubble
 * highlights use a deadline in Time.realtimeSinceStartup: a future deadline switches the highlight
 * on, and the enq coroutine switches it off once the deadline passes, through the view fetched in
 * OnEnable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Infrastructure.RSRClient;
using FriendGraph.Model;
using static FriendGraph.Model.Note;
using Newtonsoft.Json;
using SmartLocalization;
using UnityEngine;
using VRMeeting;
using VRMeeting.Altatro.BusinessCommunity;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    class AddressBookRsrListItemController : AddressBookChatMessageItemController
    {
        /// <summary>
        /// Fetched from this GameObject in OnEnable and used only for the highlight toggles; row
        /// content goes through itemView.
        /// </summary>
        private AddressBookRsrListItemView addressBookRsrListItemView;

        [SerializeField]
        private Collider exampleVerticalListItemCollider;

        public Action<RsrListItem> selectedCallback;
        public Action<RsrListItem> hoverInCallback;

        /// <summary>
        /// Highlight deadline in realtimeSinceStartup seconds. The value -1 always lies in the
        /// past, so no highlight runs until SetItemInfo sets a later time.
        /// </summary>
        private float mHighLightTime = -1;

        private IBusinessNote note = null;
        /// <summary>
        /// The chat passed to SetItemInfo; IsSystemMessage and GenerateMessageConclusion read its
        /// target Iri and its type.
        /// </summary>
        private IBusinessChat currentChat = null;
        [SerializeField]
        private AddressBookRsrListItemView itemView;

        /// <summary>
        /// The row kind chosen by SetItemInfo; the highlight code acts only for SendByMe and
        /// FriendMessage.
        /// </summary>
        private MsgType msgType;

        /// <summary>
        /// Shape of a system announcement's JSON, filled by Newtonsoft by property name. verb
        /// selects the sentence in GenerateMessageConclusion, subject supplies the first name
        /// argument, objectUserList lists the affected users and objectGroup carries the new group
        /// name.
        /// </summary>
        private class SystemChatMessageData
        {
            public MessageSubject subject
            {
                get;
                set;
            }

            public String verb
            {
                get;
                set;
            }

            public List<ObjectUserList> objectUserList
            {
                get;
                set;
            }

            public ObjectGroup objectGroup
            {
                get;
                set;
            }
        }

        private class MessageSubject
        {
            public String userIri
            {
                get;
                set;
            }

            public String preferredUsername
            {
                get;
                set;
            }
            public String name
            {
                get;
                set;
            }
        }

        private class ObjectGroup
        {
            public String groupIri
            {
                get;
                set;
            }

            public String name
            {
                get;
                set;
            }
        }

        private class ObjectUserList
        {
            public String userIri
            {
                get;
                set;
            }

            public String preferredUsername
            {
                get;
                set;
            }

            public String name
            {
                get;
                set;
            }
        }



        /// <summary>
        /// Row kinds. Only TimeLine has an explicit value; the rest follow as 1 to 4.
        /// </summary>
        private enum MsgType
        {
            TimeLine = 0,
            DateLine,
            SendByMe,
            SystemMessage,
            FriendMessage,
        }

        /// <summary>
        /// Verb strings matched against SystemChatMessageData.verb in GenerateMessageConclusion;
        /// any other verb produces an "Unknown behavior" text.
        /// </summary>
        const string MESSAGE_VERB_CREATEGROUP = "CREATE-GROUP";

        const string MESSAGE_VERB_REMOVEMEMBER = "DELETE-MEMBER";

        const string MESSAGE_VERB_CREATEMEMBER = "CREATE-MEMBER";

        const string MESSAGE_VERB_CHANGEGROUPNAME = "CHANGE-GROUP-NAME";

        const string MESSAGE_VERB_LEAVEGROUP = "LEAVE-GROUP";

        const string MESSAGE_VERB_SESSION_STARTED = "SESSION-STARTED";

        const string MESSAGE_VERB_SESSION_FINISHED = "SESSION-FINISHED";

        const string MESSAGE_VERB_SESSION_CANCELLED = "SESSION-CANCELLED";



        void Awake()
        {

        }

        void Start()
        {

        }

        /// <summary>
        /// Caches the highlight view before SetItemInfo needs it; the lookup runs only while the
        /// field is still null.
        /// </summary>
        void OnEnable()
        {
            if (addressBookRsrListItemView == null)
            {
                addressBookRsrListItemView = gameObject.GetComponent<AddressBookRsrListItemView>();
            }
        }

        void OnDisable()
        {
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Fills the row for one note. The marker checks come first because those notes are
        /// identified by Iri alone. Sent-by-me is tested before the system check, so a note whose
        /// sender Iri is the local user's gets the own-message layout.
        /// </summary>
        public void SetItemInfo(IBusinessChat chat, IBusinessNote theNote, float highLightTime)
        {
            currentChat = chat;
            note = theNote;

            // Clears every section first, so a row filled earlier as another kind shows only the
            // new section.
            itemView.HideAll();

            if (IsTimeLine(theNote))
            {
                itemView.ShowTimeTitle(true);
                // Time-marker rows show the note's CreateTime, while date-marker rows below show
                // its Content as the title.
                itemView.SetTimeTimeText(theNote.CreateTime);

                msgType = MsgType.TimeLine;
            }
            else if (IsDateLine(theNote))
            {
                itemView.ShowTimeTitle(true);
                itemView.SetTimeTitle(theNote.Content);

                msgType = MsgType.DateLine;
            }
            else if (IsSendByMe(theNote))
            {
                itemView.ShowMyChatMessageItem(true);

                // Seen label from ReadNum. Below 2 it is empty. Exactly 2 in a private chat gives
                // the plain localized seen text. Any other case appends the count, e.g. ReadNum 4
                // in a group chat gives the seen text followed by " 4".
                if (theNote.ReadNum < 2)
                {
                    itemView.SetMySeeText("");
                }
                else if (theNote.ReadNum == 2 && chat.Type == ChatType.Private_Chat)
                {
                    itemView.SetMySeeText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Seen_Btn"));
                }
                else
                {
                    itemView.SetMySeeText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Seen_Btn") + " " + theNote.ReadNum);
                }

                itemView.SetMyMessageText(theNote.Content);
                itemView.SetMyTimeText(theNote.CreateTime);
                msgType = MsgType.SendByMe;
            }
            else if (IsSystemMessage(theNote))
            {
                itemView.ShowAnnouncement(true);

                // Empty content yields null data, which GenerateMessageConclusion turns into an
                // empty announcement.
                SystemChatMessageData data = ParsingSystemMessage(theNote.Content);
                itemView.SetAnnouncementText(GenerateMessageConclusion(data));

                itemView.SetAnnouncementTimeText(theNote.CreateTime);
                msgType = MsgType.SystemMessage;
            }
            else//friend
            {
                itemView.ShowFriendChatMessageItem(true);

                // Resolves the sender against the chat's members for the avatar; a null result is
                // passed on to the view unchanged.
                IBusinessUser user = GetChatBusinessUser(chat, theNote.Sender);
                itemView.SetUser(user);
                itemView.SetFriendMessageTimeText(theNote.CreateTime);

                itemView.SetFriendMessageText(theNote.Content);
                itemView.SetFriendNameText(theNote.Sender.Name);
                // The ID label falls back to PreferredUsername when the sender has no Name.
                itemView.SetFriendIdText(theNote.Sender.Name == null ? theNote.Sender.PreferredUsername : theNote.Sender.Name);
                msgType = MsgType.FriendMessage;
            }

            mHighLightTime = highLightTime;
            // A future deadline turns the highlight on and starts a coroutine to turn it off.
            // Otherwise the highlight is turned off explicitly, so one left from an earlier fill
            // of this row does not stay visible.
            if (highLightTime > Time.realtimeSinceStartup)
            {
                ShowHightLight();
            }
            else
            {
                if (msgType == MsgType.FriendMessage)
                {
                    addressBookRsrListItemView.ShowFriendMsgHighlight(false);
                }
                else if (msgType == MsgType.SendByMe)
                {
                    addressBookRsrListItemView.ShowMyMsgHighlight(false);
                }
            }
        }

        /// <summary>
        /// Only the two bubble kinds have highlights. Each call starts another enq coroutine, and
        /// all of them end at the deadline held in mHighLightTime.
        /// </summary>
        public void ShowHightLight()
        {
            if (msgType == MsgType.FriendMessage)
            {
                addressBookRsrListItemView.ShowFriendMsgHighlight(true);
                StartCoroutine(enq());
            }
            else if (msgType == MsgType.SendByMe)
            {
                addressBookRsrListItemView.ShowMyMsgHighlight(true);
                StartCoroutine(enq());
            }
        }

        /// <summary>
        /// Lookup order: first a chat member by Iri. If that fails and the shared org member list
        /// has entries, org members are searched by Iri; otherwise chat members are searched by
        /// display name. Returns null when the second lookup also fails.
        /// </summary>
        private IBusinessUser GetChatBusinessUser(IBusinessChat chat, IBusinessUserInfo userinfo)
        {
            Debug.Log("[AddressBookRsrListItemController][GetChatBusinessUser] chat.Name:" + chat.Name + "   userName:" + userinfo.Name);

            // use IRI to find user instead of display name is more reliable
            IBusinessUser noteSender = AddressBookCommonUtils.GetChatBusinessUserByIri(chat, userinfo.Iri);
            if (null != noteSender)
            {
                return noteSender;
            }

            if (AddressBookChatListController.sOrgMembers.Count > 0)
            {
                noteSender = AddressBookCommonUtils.GetChatBusinessUserByOrgMembers(chat, userinfo.Iri);
                if (null != noteSender)
                {
                    return noteSender;
                }
            }
            else
            {
                noteSender = AddressBookCommonUtils.GetChatBusinessUserByName(chat, userinfo.Name);
                if (null != noteSender)
                {
                    return noteSender;
                }
            }

            return null;
        }

        #region parsing system message

        /// <summary>
        /// Null or empty content is logged and yields null; anything else goes straight to
        /// Newtonsoft deserialization.
        /// </summary>
        private SystemChatMessageData ParsingSystemMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                Debug.LogError("[AddressBookRsrListItemController][ParsingSystemMessage] unexpect message:" + message);
                return null;
            }

            SystemChatMessageData data = JsonConvert.DeserializeObject<SystemChatMessageData>(message);

            return data;
        }

        /// <summary>
        /// Builds the announcement text from the verb and the chat type. Null data gives an empty
        /// string. For the member and create verbs, a chat that is neither a group nor a session
        /// chat also leaves the text empty.
        /// </summary>
        private string GenerateMessageConclusion(SystemChatMessageData messageData)
        {
            string messageConclusion = "";

            if (null != messageData)
            {
                string param1;
                string param2;
                switch (messageData.verb)
                {
                    case MESSAGE_VERB_CREATEMEMBER:
                        param1 = "";
                        param2 = "";
                        ParseMembersNameFromObjectUserListNewFormat(messageData.objectUserList, out param1, out param2);

                        // Uses the one-member sentence when a single user is listed, or when two
                        // are listed and the parser left param2 empty. For example, [me, Bob] with
                        // the local user first gives param1 "Bob" and param2 "", while [Alice,
                        // Bob] from another user fills both and takes the plural form.
                        if (messageData.objectUserList.Count == 1 || (messageData.objectUserList.Count == 2 && string.IsNullOrEmpty(param2)))//Add
                        {
                            if (currentChat.Type == ChatType.Group_Chat)
                            {
                                messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Announce_Add_One_Member"), messageData.subject.name, param1);
                            }
                            else if (currentChat.Type == ChatType.Session_Chat)
                            {
                                messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Session_Announce_Add_One_Member"), messageData.subject.name, param1);
                            }
                        }
                        else
                        {
                            if (currentChat.Type == ChatType.Group_Chat)
                            {
                                messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Announce_Add_Members"), messageData.subject.name, param1, param2);
                            }
                            else if (currentChat.Type == ChatType.Session_Chat)
                            {
                                messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Session_Announce_Add_Members"), messageData.subject.name, param1, param2);
                            }
                        }
                        break;
                    case MESSAGE_VERB_REMOVEMEMBER:
                        // A removal listing exactly one user who is also the subject is shown as
                        // that user leaving.
                        if (IsLeaveGroupBySelf(messageData.subject.userIri, messageData.objectUserList))
                        {
                            messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Announce_Left_Group"), messageData.subject.name);
                        }
                        else
                        {
                            param1 = "";
                            param2 = "";
                            ParseRemovedMembersNameFromObjectUserList(messageData.objectUserList, out param1, out param2);
                            if (messageData.objectUserList.Count == 1)
                            {
                                if (currentChat.Type == ChatType.Group_Chat)
                                {
                                    messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Announce_Remove_One_Member"), messageData.subject.name, param1);
                                }
                                else if (currentChat.Type == ChatType.Session_Chat)
                                {
                                    messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Session_Announce_Remove_One_Member"), messageData.subject.name, param1);
                                }
                            }
                            else
                            {
                                if (currentChat.Type == ChatType.Group_Chat)
                                {
                                    messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Announce_Remove_Members"), messageData.subject.name, param1, param2);
                                }
                                else if (currentChat.Type == ChatType.Session_Chat)
                                {
                                    messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Session_Announce_Remove_Members"), messageData.subject.name, param1, param2);
                                }
                            }
                        }
                        break;
                    case MESSAGE_VERB_CREATEGROUP:
                        if (currentChat.Type == ChatType.Group_Chat)
                        {
                            messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Announce_Create_Chat"), messageData.subject.name);
                        }
                        else if (currentChat.Type == ChatType.Session_Chat)
                        {
                            messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Session_Announce_Create"), messageData.subject.name);
                        }
                        break;
                    case MESSAGE_VERB_CHANGEGROUPNAME:
                        messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Announce_Name_Changed"), messageData.subject.name, messageData.objectGroup.name);
                        break;
                    case MESSAGE_VERB_LEAVEGROUP:
                        // LEAVE-GROUP names the first listed user, not the subject.
                        messageConclusion = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Announce_Left_Group"), messageData.objectUserList[0].name);
                        break;
                    case MESSAGE_VERB_SESSION_STARTED:
                        messageConclusion = LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Session_Announce_Start");
                        break;
                    case MESSAGE_VERB_SESSION_FINISHED:
                        messageConclusion = LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Session_Announce_End");
                        break;
                    case MESSAGE_VERB_SESSION_CANCELLED:
                        messageConclusion = LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Session_Announce_Cancel_Owner");
                        break;
                    default:
                        // Unrecognised verbs are shown raw instead of being hidden.
                        messageConclusion = "Unknown behavior " + messageData.verb;
                        break;
                }
            }
            return messageConclusion;
        }

        /// <summary>
        /// True only for a single-entry list whose Iri equals the subject's.
        /// </summary>
        private bool IsLeaveGroupBySelf(string subjectUserIri, List<ObjectUserList> objUserList)
        {
            return (objUserList.Count == 1) && (subjectUserIri == objUserList[0].userIri);
        }

        /// <summary>
        /// Joins every name with ", " and adds nothing after the last, e.g. [A, B, C] gives "A, B,
        /// C" and an empty list gives "".
        /// </summary>
        private string ParseMembersNameFromObjectUserList(List<ObjectUserList> userList)
        {
            string names = "";

            for (int i = 0; i < userList.Count; ++i)
            {
                names += userList[i].name + (((i + 1) >= userList.Count) ? "" : ", ");
            }

            return names;
        }

        /// <summary>
        /// Splits added members into a leading part and a last name for the announcement arguments.
        /// When the first entry is the local user, it is skipped. Two entries give param1 as the
        /// second name; three give the second and third names. Any other count joins entries 1 to
        /// Count-2 into param1 and puts the last name in param2, e.g. [me, A, B, C, D] gives "A, B,
        /// C" and "D".
        /// </summary>
        private void ParseMembersNameFromObjectUserListNewFormat(List<ObjectUserList> userList, out string friendparam1, out string friendparam2)
        {
            friendparam1 = "";
            friendparam2 = "";

            if (userList[0].userIri.Equals(VRMeetingVFBCommunityManager.instance.Me.Iri))//I add friends
            {
                if (2 == userList.Count)
                {
                    friendparam1 = userList[1].name;
                }
                else if (3 == userList.Count)
                {
                    friendparam1 = userList[1].name;
                    friendparam2 = userList[2].name;
                }
                else
                {
                    for (int i = 1; i < userList.Count - 1; ++i)
                    {
                        // No comma is added after index Count-2, the last entry joined into
                        // param1.
                        friendparam1 += userList[i].name + (((i + 1) >= userList.Count - 1) ? "" : ", ");
                    }

                    friendparam2 = userList[userList.Count - 1].name;
                }
            }
            else//others add friends
            {
                // Here every entry counts. One entry fills param1, two fill both, and three or
                // more join all but the last, e.g. [A, B, C] gives "A, B" and "C".
                if (1 == userList.Count)
                {
                    friendparam1 = userList[0].name;
                }
                else if (2 == userList.Count)
                {
                    friendparam1 = userList[0].name;
                    friendparam2 = userList[1].name;
                }
                else
                {
                    for (int i = 0; i < userList.Count - 1; ++i)
                    {
                        friendparam1 += userList[i].name + (((i + 1) >= userList.Count - 1) ? "" : ", ");
                    }

                    friendparam2 = userList[userList.Count - 1].name;
                }
            }
        }

        /// <summary>
        /// Same split as the other-user branch above, without skipping the local user, so removed
        /// members are listed exactly as given.
        /// </summary>
        private void ParseRemovedMembersNameFromObjectUserList(List<ObjectUserList> userList, out string friendparam1, out string friendparam2)
        {
            friendparam1 = "";
            friendparam2 = "";

            if (1 == userList.Count)
            {
                friendparam1 = userList[0].name;
            }
            else if (2 == userList.Count)
            {
                friendparam1 = userList[0].name;
                friendparam2 = userList[1].name;
            }
            else
            {
                for (int i = 0; i < userList.Count - 1; ++i)
                {
                    friendparam1 += userList[i].name + (((i + 1) >= userList.Count - 1) ? "" : ", ");
                }

                friendparam2 = userList[userList.Count - 1].name;
            }
        }

        /// <summary>
        /// Same join as ParseMembersNameFromObjectUserList, but over preferredUsername.
        /// </summary>
        private string ParseMembersPreferredNameFromObjectUserList(List<ObjectUserList> userList)
        {
            string names = "";

            for (int i = 0; i < userList.Count; ++i)
            {
                names += userList[i].preferredUsername + (((i + 1) >= userList.Count) ? "" : ", ");
            }

            return names;
        }

        #endregion

        #region Override Scrollrect Functions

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

        #endregion

        #region utils

        /// <summary>
        /// Time-marker rows are notes whose Iri is the literal "TimeLine"; IsDateLine below uses
        /// "DateLine" the same way.
        /// </summary>
        private bool IsTimeLine(IBusinessNote theNote)
        {
            if (theNote.Iri.Equals("TimeLine"))
            {
                return true;
            }

            return false;
        }

        private bool IsDateLine(IBusinessNote theNote)
        {
            if (theNote.Iri.Equals("DateLine"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A note with no sender never counts as the local user's.
        /// </summary>
        private bool IsSendByMe(IBusinessNote theNote)
        {
            if (null != theNote.Sender && theNote.Sender.Iri == VRMeetingVFBCommunityManager.instance.Me.Iri)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A system note is one both sent by and addressed to the chat's own target Iri; without a
        /// current chat, no note qualifies.
        /// </summary>
        private bool IsSystemMessage(IBusinessNote note)
        {
            if (null == currentChat)
            {
                return false;
            }
            if (note.Sender.Iri == currentChat.TargetIri && note.Receiver.Iri == currentChat.TargetIri)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Waits out the highlight, then switches it off. WaitForSeconds runs on scaled time, so
        /// the loop rechecks real time and waits again if it woke early. The loop also follows a
        /// deadline moved by a later SetItemInfo, and the switch-off uses msgType as it is at that
        /// moment.
        /// </summary>
        IEnumerator enq()
        {
            while (mHighLightTime > Time.realtimeSinceStartup)
            {
                yield return new WaitForSeconds(mHighLightTime - Time.realtimeSinceStartup);
            }

            if (msgType == MsgType.FriendMessage)
            {
                addressBookRsrListItemView.ShowFriendMsgHighlight(false);
            }
            else if (msgType == MsgType.SendByMe)
            {
                addressBookRsrListItemView.ShowMyMsgHighlight(false);
            }
        }

        #endregion

    }
}
