/*
 * Shows one row in a list of existing chat groups: the group name with the time of its latest
 * message, plus a radio button for selection. SetExistChatGroup stores the pair. For the marker
 * entry it writes the name directly. For other groups it blanks the label and starts a coroutine
 * that gets the last message time, either from the stored note or by requesting notes through
 * VRMeetingAddressBookDataManager. Every time path ends in OnCheckLastMessageTimeCompleted, which
 * writes the name with the time, and presses go back to the owner through selectedCallback with
 * the stored pair.
 */
namespace VRMeeting.PDS.UI.Panel
{
    using FriendGraph;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;
    using VRMeeting.AddressBook;
    using VRMeeting.NORVATEC.UI.Model;

    public class AddressBookExistChatGroupItemController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookExistChatGroupItemView addressBookExistChatGroupItemView;

        /// <summary>
        /// Set by the owning list; it receives this item's stored pair when the row is pressed, so
        /// the list can update which radio button is on.
        /// </summary>
        public Action<KeyValuePair<string, AddressBookChatItemController>> selectedCallback;

        private KeyValuePair<string, AddressBookChatItemController> chatGroupItem;

        /// <summary>
        /// Summary value of the entry built locally by the list controller; it must equal the same
        /// constant there, which the list compares against to select that entry.
        /// </summary>
        private const string FAKE_GROUP_CHAT = "fake_group_chat_20231109";

        /// <summary>
        /// Handle of the running time lookup, kept so a later SetExistChatGroup can stop it.
        /// </summary>
        private IEnumerator checkLastMessageTimeCoroutine;

        /// <summary>
        /// Filled only for real groups; the marker entry returns before this is set, so it keeps
        /// its earlier value, which is null on a fresh item.
        /// </summary>
        private string chatActorIri;

        public void SetExistChatGroup(KeyValuePair<string, AddressBookChatItemController> existChatGroupItem)
        {
            Debug.Log("[AddressBookExistChatGroupItemController][SetExistChatGroup] " + existChatGroupItem.Value.ChatName);
            chatGroupItem = existChatGroupItem;
            // The marker entry has no chat to query, so its name is shown as is with no time
            // suffix.
            if (existChatGroupItem.Value.ChatSummary == FAKE_GROUP_CHAT)
            {
                addressBookExistChatGroupItemView.setExistChatGroupName(chatGroupItem.Value.ChatName);
                return;
            }
            chatActorIri = chatGroupItem.Value.ChatActorIri;
            // Blank the label until the asynchronous time lookup calls back with the full text.
            addressBookExistChatGroupItemView.setExistChatGroupName("");
            checkLastMessageTime(chatGroupItem.Value.ChatNote, chatGroupItem.Value.ChatActorIri, chatGroupItem.Value.ChatName, OnCheckLastMessageTimeCompleted);
        }

        public string GetChatGroupName()
        {
            // KeyValuePair is a struct, so before SetExistChatGroup runs, Value is null and the
            // empty string is returned.
            if (chatGroupItem.Value != null)
            {
                return chatGroupItem.Value.ChatName;
            }
            return string.Empty;
        }

        public string GetChatActorIri()
        {
            return chatActorIri;
        }

        public string GetChatSummary()
        {
            if (chatGroupItem.Value != null)
            {
                return chatGroupItem.Value.ChatSummary;
            }
            return string.Empty;
        }

        public void setSelected(bool enable)
        {
            addressBookExistChatGroupItemView.setRadionButton(enable);
        }

        public void OnChatGroupItemPressed()
        {
            selectedCallback?.Invoke(chatGroupItem);
        }

        /// <summary>
        /// Stops an earlier run that is still pending before starting a new one, so a rebound item
        /// does not keep a coroutine for its previous group.
        /// </summary>
        private void checkLastMessageTime(FriendGraph.INote existedChatNote, string iri, string chatName, System.Action<string, string> completedCallback)
        {
            if (checkLastMessageTimeCoroutine != null)
            {
                StopCoroutine(checkLastMessageTimeCoroutine);
            }
            checkLastMessageTimeCoroutine = DoCheckLastMessageTimeCoroutine(existedChatNote, iri, chatName, completedCallback);
            StartCoroutine(checkLastMessageTimeCoroutine);
        }

        /// <summary>
        /// If there is no note, or the note's CreateTime is 0, it asks the data manager for the
        /// chat's notes and formats the result through convertLastMessageTime; otherwise it formats
        /// the note's CreateTime itself. Each path hands the chat name and the formatted text to
        /// completedCallback.
        /// </summary>
        private IEnumerator DoCheckLastMessageTimeCoroutine(FriendGraph.INote existedChatNote, string iri, string chatName, System.Action<string, string> completedCallback)
        {
            // StartCoroutine runs synchronously up to the first yield, so this defers all work and
            // the callback until after SetExistChatGroup has returned.
            yield return null;
            long updatedTime = 0L;
            string lastMessageTime = "";


            if (existedChatNote == null || existedChatNote.CreateTime == 0L)
            {
                VRMeetingAddressBookDataManager.instance.GetChatNotes(iri, delegate (long requestTime, List<FriendGraph.INote> theNotesList)
                {
                    Debug.Log("[AddressBookExistChatGroupItemController][DoCheckLastMessageTimeCoroutine][OnGetNotesCompleted]");
                    // A null list means no data, so the current time is used and the row still
                    // shows a time.
                    if (theNotesList == null)
                    {
                        Debug.LogError("[AddressBookExistChatGroupItemController][DoCheckLastMessageTimeCoroutine][OnGetNotesCompleted] List is empty");
                        updatedTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    }
                    // Only the first note's CreateTime is used as the last message time.
                    if (theNotesList != null && theNotesList.Count > 0)
                    {
                        DateTime dateTime = DateTimeOffset.FromUnixTimeMilliseconds(theNotesList[0].CreateTime).UtcDateTime.ToLocalTime();
                        updatedTime = theNotesList[0].CreateTime;

                        Debug.Log($"[AddressBookExistChatGroupItemController][DoCheckLastMessageTimeCoroutine][OnGetNotesCompleted] the last message create time {dateTime}");

                    } // 获取Group的listItem的时候，假如没有一个群聊会出Index out of range。
                    // checkLastMessageTime
                    completedCallback(chatName, convertLastMessageTime(updatedTime));
                }, delegate (FriendGraph.FriendGraphSession session, long requestTime, FriendGraph.ErrorResponse errorResponse)
                {
                    Debug.LogError($"[AddressBookExistChatGroupItemController][DoCheckLastMessageTimeCoroutine][OnGetNotesFailed] {errorResponse}");
                    // On request failure the row falls back to the current time, which formats as
                    // today's clock time.
                    updatedTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    completedCallback(chatName, convertLastMessageTime(updatedTime));
                }); ;
            }
            else
            {
                // This is the note's local calendar date. Example: a note from March 5 seen on
                // March 20 of the same year gives "03/05", and a note from March 19 gives the
                // localized yesterday text. A note from today, or from any other year, gives a
                // 12-hour clock time such as "03:15 PM".
                var date = DateTimeOffset.FromUnixTimeMilliseconds(existedChatNote.CreateTime).LocalDateTime.Date;
                // 比较年份
                if (date.Year == DateTime.Now.Year)
                {
                    // 今天之前,比较天数
                    if (date.DayOfYear != DateTime.Now.DayOfYear)
                    {
                        // 昨天
                        if (date.DayOfYear + 1 == DateTime.Now.DayOfYear)
                        {
                            lastMessageTime = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Yesterday");
                        }
                        else
                        {
                            // Invariant culture with a quoted slash keeps the separator a "/"
                            // whatever the device culture.
                            lastMessageTime = date.ToString("MM'/'dd", CultureInfo.InvariantCulture);
                        }
                        completedCallback(chatName, lastMessageTime);
                        yield break;
                    }
                }

                // Reached for a note from today or from another year.
                lastMessageTime = DateTimeOffset.FromUnixTimeMilliseconds(existedChatNote.CreateTime).UtcDateTime.ToLocalTime().ToString("hh:mm tt");
                completedCallback(chatName, lastMessageTime);

            }
        }

        /// <summary>
        /// Example: chatName "Team" and "03:15 PM" become "Team( &lt;sprite=0&gt; 03:15 PM)", where
        /// TextMeshPro draws the sprite tag as inline sprite 0.
        /// </summary>
        private void OnCheckLastMessageTimeCompleted(string chatName, string lastMsgTime)
        {
            string nameChange;

            nameChange = chatName + "(" + " <sprite=0> " + lastMsgTime + ")";

            addressBookExistChatGroupItemView.setExistChatGroupName(nameChange);
        }

        /// <summary>
        /// Uses the same year, yesterday and other-day rules as the stored-note branch, but
        /// compares the date of the offset-zero value from FromUnixTimeMilliseconds. The clock-time
        /// fallback converts to local time, and the other-day case takes the first five characters
        /// of the date's default string form.
        /// </summary>
        private string convertLastMessageTime(long lastMsgTime)
        {
            Debug.Log($"[AddressBookExistChatGroupItemController][convertLastMessageTime] msgTime: {lastMsgTime}");
            string lastMessageTime;
            var date = DateTimeOffset.FromUnixTimeMilliseconds(lastMsgTime);
            // 比较年份
            if (date.Date.Year == DateTime.Now.Year)
            {
                // 今天之前,比较天数
                if (DateTimeOffset.FromUnixTimeMilliseconds(lastMsgTime).Date.DayOfYear != DateTime.Now.DayOfYear)
                {
                    // 昨天
                    if (DateTimeOffset.FromUnixTimeMilliseconds(lastMsgTime).Date.DayOfYear + 1 == DateTime.Now.DayOfYear)
                    {
                        lastMessageTime = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Yesterday");
                    }
                    else
                    {
                        lastMessageTime = DateTimeOffset.FromUnixTimeMilliseconds(lastMsgTime).Date.Date.ToString().Substring(0, 5);
                    }
                    return lastMessageTime;
                }
            }
            return lastMessageTime = DateTimeOffset.FromUnixTimeMilliseconds(lastMsgTime).UtcDateTime.ToLocalTime().ToString("hh:mm tt");
        }

    }
}
