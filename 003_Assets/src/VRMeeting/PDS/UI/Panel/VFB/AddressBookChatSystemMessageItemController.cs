/*
 * Controller for a group-chat system announcement row. The note text it receives is JSON that
 * describes who did what: a subject user, a verb, the affected users and a group. SetMessage
 * stores the text through the base class, deserializes it with Newtonsoft.Json and turns it into a
 * localized sentence for the row's view. The parsed data is cached, so ChangeLanguage can rebuild
 * the sentence without parsing again. Timestamps arrive as Unix milliseconds and are shown as
 * local 12-hour clock time.
 */
using CommonComponent;
using FriendGraph.Model;
using static FriendGraph.Model.Note;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using VRMeeting.Altatro.App.Helper;


namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookChatSystemMessageItemController : AddressBookChatMessageItemController
    {
        /// <summary>
        /// JSON shape of the acting user; the property names are the JSON keys.
        /// </summary>
        private class MessageSubject
        {
            public string userIri { get; set; }
            public string preferredUsername { get; set; }
            public string name { get; set; }
        }

        /// <summary>
        /// One affected user in the announcement, with the same fields as the subject.
        /// </summary>
        private class ObjectUserList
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
        
        /// <summary>
        /// Root of the deserialized announcement; verb selects which sentence template is used.
        /// </summary>
        private class SystemChatMessageData
        {
            public MessageSubject subject { get; set; }
            public string verb { get; set; }
            public List<ObjectUserList> objectUserList { get; set; }
            public ObjectGroup objectGroup { get; set; }
        }

        [SerializeField] AddressBookChatSystemMessageItemView chatMessageItemView;

        /// <summary>
        /// Null until a non-empty message has been parsed; while it is null,
        /// GenerateMessageConclusion returns an empty string.
        /// </summary>
        private SystemChatMessageData messageData = null;
        private string messageVerb = "";

        public bool IsAllowToDisplay { get => true; }

        
        /// <summary>
        /// Compared exactly, case included, against the verb field of the JSON.
        /// </summary>
        private const string MESSAGE_VERB_CREATEGROUP = "CREATE-GROUP";
        private const string MESSAGE_VERB_REMOVEMEMBER = "DELETE-MEMBER";
        private const string MESSAGE_VERB_CREATEMEMBER = "CREATE-MEMBER";
        private const string MESSAGE_VERB_CHANGEGROUPNAME = "CHANGE-GROUP-NAME";

        /// <summary>
        /// Rebuilds the sentence from the cached data using the current language's templates;
        /// before any message is parsed it leaves the view untouched.
        /// </summary>
        public override void ChangeLanguage()
        {
            if (messageData != null)
            {
                chatMessageItemView.SetMessage(GenerateMessageConclusion());
            }
        }

        public override void SetMessage(string message)
        {
            // The base call must run first, because parsing reads the message field that it sets.
            base.SetMessage(message);
            ParsingSystemMessage();
            chatMessageItemView.SetMessage(GenerateMessageConclusion());
        }

        public override void SetMessageTime(long time)
        {
            base.SetMessageTime(time);

            // Milliseconds are turned into a UTC instant, converted to the device's zone and
            // formatted with a two-digit 12-hour hour and an AM/PM designator, so 14:05 local time
            // shows as "02:05 PM".
            System.DateTime newTime = System.DateTimeOffset.FromUnixTimeMilliseconds(time).UtcDateTime.ToLocalTime();
            chatMessageItemView.SetMessageTime(newTime.ToString("hh:mm tt"));
        }

        public override RectTransform GetItemRect()
        {
            if (chatMessageItemView != null)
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
            // A null or empty message is logged and leaves messageData as it was, so the view
            // shows the sentence of the previously parsed message, or an empty string for a new
            // row.
            if (string.IsNullOrEmpty(message))
            {
                Debug.LogError("[AddressBookChatSystemMessageItemController][ParsingSystemMessage] unexpect message:" + message);
                return;
            }

            messageData = JsonConvert.DeserializeObject<SystemChatMessageData>(message);
        }

        private string GenerateMessageConclusion()
        {
            string messageConclusionString = "";
            if (messageData != null)
            {
                // The verb is also stored in messageVerb before it selects a case.
                messageVerb = messageData.verb;

                switch (messageVerb)
                {
                    // Adds: the template gets the subject's name and two name strings built from
                    // the affected list by the NewFormat helper, which never reads the list's
                    // first entry.
                    case MESSAGE_VERB_CREATEMEMBER:      
                        {
                            string parameer1;
                            string parameter2;
                            ParseMembersNameFromObjectUserListNewFormat(messageData.objectUserList, out parameer1, out parameter2);
                            messageConclusionString = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Announce_Chat_Add_Members"),
                                messageData.subject.name, parameer1, parameter2);
                        }
                        break;
                    case MESSAGE_VERB_REMOVEMEMBER:    
                        {
                            // Counts as leaving when exactly one user is affected and that user is
                            // the subject; otherwise the subject removed the listed members.
                            if(IsLeaveGroupBySelf( messageData.subject.userIri , messageData.objectUserList))
                            {
                                messageConclusionString = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Announce_Left_Chat"),
                                messageData.subject.name);
                            }
                            else
                            {
                                string memberNames = ParseMembersNameFromObjectUserList(messageData.objectUserList);
                                messageConclusionString = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Announce_Remove_Members"),
                                messageData.subject.name, memberNames);
                            }

                        }
                        break;
                    // Creation uses only the subject's name; a rename also passes the new group
                    // name.
                    case MESSAGE_VERB_CREATEGROUP:       
                        {
                            messageConclusionString = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Announce_Create_Chat"), 
                                messageData.subject.name);
                        }
                        break;
                    case MESSAGE_VERB_CHANGEGROUPNAME:  
                        {
                            messageConclusionString = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Announce_Name_Changed"),
                                messageData.subject.name, messageData.objectGroup.name);
                        }
                        break;
                    // Any unrecognised verb yields an unlocalized line that contains the raw verb.
                    default:
                        messageConclusionString = "Unknown behavior " + messageData.verb;
                        break;
                }
            }
            return messageConclusionString;
        }

        /// <summary>
        /// Example: subject "u1" with objectUserList [u1] gives true; [u1, u2] or [u2] gives false.
        /// </summary>
        private bool IsLeaveGroupBySelf(string subjectUserIri,  List<ObjectUserList> objUserList)
        {
            return objUserList.Count == 1 && subjectUserIri == objUserList[0].userIri;
        }

        /// <summary>
        /// Joins names with ", " and no trailing separator: [Ann, Bob, Cy] gives "Ann, Bob, Cy",
        /// and an empty list gives "".
        /// </summary>
        private string ParseMembersNameFromObjectUserList(List<ObjectUserList> userList)
        {
            string result = "";
            for (int i = 0; i < userList.Count; i++)
            {
                result = result + userList[i].name + (i + 1 >= userList.Count ? "" : ", ");
            }
            return result;
        }

        /// <summary>
        /// Entry 0 is never read. With 3 entries the outputs are the names at indexes 1 and 2.
        /// Otherwise the entries from index 1 to Count−2 are joined into the first output and the
        /// last name becomes the second. So [A,B,C,D] gives "B, C" and "D", and [A,B] gives "" and
        /// "B".
        /// </summary>
        private void ParseMembersNameFromObjectUserListNewFormat( List<ObjectUserList> userList, out string friendparam1,  out string friendparam2)
        {
            friendparam2 = "";
            friendparam1 = "";
            if(userList.Count == 3)
            {
                friendparam1 = userList[1].name; 
                friendparam2 = userList[2].name;

                return;
            }

            for (int i = 1; i < userList.Count-1; i++)
            {
                // The separator is left out once i+1 reaches Count−1, that is after the last
                // middle entry.
                friendparam1 = friendparam1 + userList[i].name + (i + 1 >= userList.Count-1 ? "" : ", ");
            }

            friendparam2 = userList[userList.Count - 1].name; ;
        }

        private string ParseMembersPreferredNameFromObjectUserList(List<ObjectUserList> userList)
        {
            string result = "";
            for (int i = 0; i < userList.Count; i++)
            {
                result = result + userList[i].preferredUsername + (i + 1 >= userList.Count ? "" : ", ");
            }
            return result;
        }
    }
}
