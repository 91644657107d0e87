/*
 * Builds and manages a dialog list of existing chat groups, from which one entry is chosen before
 * continuing. addExistChatGroup first inserts a locally built marker entry, then adds one item per
 * given group, wiring each item's selectedCallback to OnChatGroupSelected and preselecting the
 * first given group. The chosen pair is kept in selectedChatGroupItem. Continue and Cancel both
 * destroy the items first, then hand the choice, or nothing, to the callbacks set by the owner.
 */
namespace VRMeeting.PDS.UI.Panel
{
    using FriendGraph;
    using FriendGraph.Model;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using VRMeeting.AddressBook;
    using VRMeeting.NORVATEC.UI.Model;

    public class AddressBookExistChatGroupItemListController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookChatListView addressBookChatListView;

        /// <summary>
        /// Holds every item this controller created, in display order with the marker entry first;
        /// ClearItems destroys the items and empties the list.
        /// </summary>
        private List<AddressBookExistChatGroupItemController> existChatGroupItemList = new List<AddressBookExistChatGroupItemController>();

        /// <summary>
        /// Held apart from the items, so it is still readable after ClearItems destroys them in
        /// OnContinueButtonPress.
        /// </summary>
        private KeyValuePair<string, AddressBookChatItemController> selectedChatGroupItem;

        /// <summary>
        /// Must equal the constant in AddressBookExistChatGroupItemController, since both sides use
        /// it to recognise the marker entry.
        /// </summary>
        private const string FAKE_GROUP_CHAT = "fake_group_chat_20231109";

        public Action<KeyValuePair<string, AddressBookChatItemController>> continueButtonCallback;

        public Action cancelButtonCallback;

        public void ClearItems()
        {
            foreach (AddressBookExistChatGroupItemController item in existChatGroupItemList)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
            existChatGroupItemList.Clear();
        }

        /// <summary>
        /// Drops the owner's callbacks so a later press does not reach a handler set during an
        /// earlier use of the dialog.
        /// </summary>
        public void ClearCallbacks()
        {
            continueButtonCallback = null;
            cancelButtonCallback = null;
        }

        public void OnContinueButtonPress()
        {
            ClearItems();
            continueButtonCallback?.Invoke(selectedChatGroupItem);
        }

        public void OnCancelButtonPress()
        {
            ClearItems();
            cancelButtonCallback?.Invoke();
        }

        /// <summary>
        /// Items are only appended, so calling this again without ClearItems adds a second marker
        /// entry and a second set of rows. It returns true in every case.
        /// </summary>
        public bool addExistChatGroup(List<KeyValuePair<string, AddressBookChatItemController>> chatGroupItemList)
        {
            Debug.Log($"[AddressBookExistChatGroupItemListController][addExistChatGroup] {chatGroupItemList.Count}");

            // 创建一个固定的组，跳过存在的群组
            addFakeChatGroupItem();
            foreach (KeyValuePair<string, AddressBookChatItemController> chatGroupItem in chatGroupItemList)
            {
                GameObject chatGroupItemObject = addressBookChatListView.AddExistChatGroupItem();
                if (chatGroupItemObject != null)
                {
                    var chatGroupItem_item = chatGroupItemObject.GetComponent<AddressBookExistChatGroupItemController>();
                    if (chatGroupItem_item != null)
                    {
                        chatGroupItem_item.SetExistChatGroup(chatGroupItem);
                        chatGroupItem_item.selectedCallback = OnChatGroupSelected;
                        existChatGroupItemList.Add(chatGroupItem_item);
                        // Preselects the first entry of the given list, not the marker row. With
                        // an empty list nothing is preselected, and selectedChatGroupItem keeps
                        // its previous value.
                        if (chatGroupItemList.IndexOf(chatGroupItem) == 0)
                        {
                            selectedChatGroupItem = chatGroupItem;
                            chatGroupItem_item.setSelected(true);
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Gives radio-style selection: it stores the chosen pair and switches each item's button
        /// on or off. The marker entry is recognised by its summary, and real groups by
        /// ChatActorIri.
        /// </summary>
        private void OnChatGroupSelected(KeyValuePair<string, AddressBookChatItemController> chatGroup)
        {
            selectedChatGroupItem = chatGroup;
            foreach (AddressBookExistChatGroupItemController item in existChatGroupItemList)
            {
                if (item.GetChatSummary() == selectedChatGroupItem.Value.ChatSummary && selectedChatGroupItem.Value.ChatSummary == FAKE_GROUP_CHAT)
                {
                    item.setSelected(true);
                }
                else if (item.GetChatActorIri() == selectedChatGroupItem.Value.ChatActorIri)
                {
                    item.setSelected(true);
                }
                else
                {
                    item.setSelected(false);
                }
            }
        }

        /// <summary>
        /// Builds a Chat with placeholder values only to obtain an AddressBookChatItemController.
        /// It then overwrites the name with localized text and the summary with FAKE_GROUP_CHAT, so
        /// the items treat it as the marker entry; it is not preselected.
        /// </summary>
        private void addFakeChatGroupItem()
        {
            ReadStatus readStatus = new ReadStatus(0, "");
            IChat ichat = new Chat(null, "user.Name", null, "summary", ChatType.Private_Chat, "fakeIri", readStatus);
            var cat = GenerateChatItem(ichat, null, ChatItemMode.General);
            KeyValuePair<string, AddressBookChatItemController> fakeChatGroupItem = new KeyValuePair<string, AddressBookChatItemController>("fakeIri", cat);
            fakeChatGroupItem.Value.ChatName = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Create_New");
            fakeChatGroupItem.Value.ChatSummary = FAKE_GROUP_CHAT;
            GameObject chatGroupItemObject = addressBookChatListView.AddExistChatGroupItem();
            if (chatGroupItemObject != null)
            {
                var chatGroupItem_item = chatGroupItemObject.GetComponent<AddressBookExistChatGroupItemController>();
                if (chatGroupItem_item != null)
                {
                    chatGroupItem_item.SetExistChatGroup(fakeChatGroupItem);
                    chatGroupItem_item.selectedCallback = OnChatGroupSelected;
                    existChatGroupItemList.Add(chatGroupItem_item);
                }
            }
        }

        /// <summary>
        /// Returns null when the view yields no object or the object has no
        /// AddressBookChatItemController.
        /// </summary>
        private AddressBookChatItemController GenerateChatItem(IChat chat, Transform targetParent = null, ChatItemMode itemMode = ChatItemMode.General)
        {
            AddressBookChatItemController chatItem = null;
            var chatItemObject = addressBookChatListView.GenerateFakeChatItem();
            if (chatItemObject != null)
            {
                // The GameObject name ends with the last five characters of TargetIri: a TargetIri
                // of "abcdefgh" gives "..._defgh", and IRIs of five characters or fewer are used
                // whole.
                chatItemObject.name = "ChatItem_" + chat.Type + "_" + itemMode.ToString() + "_" + ((chat.TargetIri.Length > 5) ? chat.TargetIri.Substring(chat.TargetIri.Length - 5) : chat.TargetIri);
                chatItem = chatItemObject.GetComponent<AddressBookChatItemController>();
                if (chatItem != null)
                {
                    chatItem.SetFakeChatData((Chat)chat);
                }
            }
            return chatItem;
        }

    }
}
