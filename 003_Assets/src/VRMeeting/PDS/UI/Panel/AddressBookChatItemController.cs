using System;
using System.Collections.Generic;
using UnityEngine;
using FriendGraph;
using FriendGraph.Model;
using FriendGraph.Business;
using VRMeeting.AddressBook;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// One chat of the chat list: keeps the chat data (name, members, newest note, read status) and shows it on the view.
    /// </summary>
    public class AddressBookChatItemController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookChatItemView addressBookChatItemView;

        public Action<AddressBookChatItemController> selectedCallback;

        /// <summary>
        /// This defaults to General. The two-argument SetChat reuses whatever mode the item was
        /// last given, so a search-note item stays one across refreshes.
        /// </summary>
        private ChatItemMode itemMode = ChatItemMode.General;
        private string chatActorIri = "";
        private string chatName = "";
        private string chatSummary = "";
        private string chatType = "";
        private INote chatNote;
        /// <summary>
        /// This is never null after construction, because SetChatData always replaces it with a
        /// fresh instance. The list controller edits UnreadCount and Iri on it in place and relies
        /// on this.
        /// </summary>
        private ReadStatus chatReadStatus = new ReadStatus(0, "");
        private List<UserRelationship> chatMembers = new List<UserRelationship>();
        /// <summary>
        /// This is the member total reported by the chat, which can exceed the members loaded into
        /// chatMembers. Wherever a count is shown or rebuilt, the larger of the two is used.
        /// </summary>
        private int chatMemberTotal;
        private bool isMuted;
        /// <summary>
        /// This is set false when the list hides or drops the item. The list's empty-history check
        /// counts only items where it is true.
        /// </summary>
        private bool isChatSurvival = true;
        /// <summary>
        /// Local clock in Unix milliseconds at the last SetChatData. It is shown as the message
        /// time when there is no business note, and the list compares against it before refreshing
        /// an existing item.
        /// </summary>
        private long updatedTime;

        public ChatItemMode ItemMode { get { return itemMode; } }
        public string ChatActorIri { get { return chatActorIri; } }
        public string ChatName { get { return chatName; } set { chatName = value; } }
        public string ChatSummary { get { return chatSummary; } set { chatSummary = value; } }
        public string ChatType { get { return chatType; } }
        public INote ChatNote { get { return chatNote; } set { chatNote = value; } }
        public ReadStatus ChatReadStatus { get { return chatReadStatus; } }
        public List<UserRelationship> ChatMembers { get { return chatMembers; } }
        public bool IsChatSurvival { get { return isChatSurvival; } }
        public long UpdatedTime { get { return updatedTime; } }

        private void Awake()
        {
            if (addressBookChatItemView == null)
            {
                addressBookChatItemView = GetComponent<AddressBookChatItemView>();
            }
        }

        private void OnEnable()
        {
            if (addressBookChatItemView != null)
            {
                addressBookChatItemView.ChangeLanguage();
            }
        }

        /// <summary>
        /// Keeps the item's current display mode.
        /// </summary>
        public void SetChat(IChat chat, bool isMuted)
        {
            SetChat(chat, isMuted, itemMode);
        }

        /// <summary>
        /// A null chat is logged and ignored. The previous data and view stay as they were.
        /// </summary>
        public void SetChat(IChat chat, bool isMuted, ChatItemMode chatItemMode)
        {
            if (chat == null)
            {
                Debug.LogError("[AddressBookChatItemController][SetChat] Null chat.");
                return;
            }
            itemMode = chatItemMode;
            SetChatData(chat);
            UpdateChatItemUi(isMuted);
        }

        /// <summary>
        /// Always General mode and never muted, whatever the chat holds.
        /// </summary>
        public void SetFakeChatData(Chat chat)
        {
            SetChat(chat, false, ChatItemMode.General);
        }

        private void SetChatData(IChat chat)
        {
            chatActorIri = chat.TargetIri;
            chatName = chat.Name;
            chatSummary = chat.Summary;
            chatType = chat.Type;
            chatNote = chat.Note;
            // The read status is copied into a new instance, so later unread edits on this item
            // never write back into the chat passed in. A missing read status means 0 unread and
            // an empty read IRI.
            chatReadStatus = new ReadStatus(chat.ReadStatus != null ? chat.ReadStatus.UnreadCount : 0, chat.ReadStatus != null ? chat.ReadStatus.Iri : "");

            // A missing member block gives a total of 0 and an empty member list.
            chatMemberTotal = chat.Member != null ? chat.Member.Total : 0;
            SetMembers(chat.Member != null ? chat.Member.Data : null);
            // This stamps the local time of this call, not a time carried by the chat.
            updatedTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Rebuilds a chat from the data kept by this item.
        /// </summary>
        public IChat GenerateIChat()
        {
            // The member list and read status are copied, so later changes to this item don't
            // alter the returned chat. The total is at least the number of loaded members: a
            // reported total of 2 with 5 loaded members gives 5.
            ChatMembers members = new ChatMembers(new List<UserRelationship>(chatMembers), Math.Max(chatMemberTotal, chatMembers.Count));
            ReadStatus readStatus = new ReadStatus(chatReadStatus.UnreadCount, chatReadStatus.Iri);
            // A note that is not a FriendGraph.Model.Note becomes null in the rebuilt chat.
            return new Chat(members, chatName, chatNote as FriendGraph.Model.Note, chatSummary, chatType, chatActorIri, readStatus);
        }

        /// <summary>
        /// A null user list keeps the current members but still updates the total. The redraw uses
        /// the mute state from the last UpdateChatItemUi.
        /// </summary>
        public void UpdateChatMemberData(int total, List<IUserRelationship> users)
        {
            chatMemberTotal = total;
            if (users != null)
            {
                SetMembers(users);
            }
            UpdateChatItemUi(isMuted);
        }

        // Keeps the members that carry relationship data; a null list leaves no members.
        private void SetMembers(IEnumerable<IUserRelationship> members)
        {
            // The list is cleared before the null check, so a null argument leaves the chat with
            // no members.
            chatMembers.Clear();
            if (members == null)
            {
                return;
            }
            foreach (IUserRelationship member in members)
            {
                // Members of any other IUserRelationship implementation are dropped without a log.
                UserRelationship user = member as UserRelationship;
                if (user != null)
                {
                    chatMembers.Add(user);
                }
            }
        }

        /// <summary>
        /// Matches by Iri and renames every matching entry. The view is redrawn only when at least
        /// one member changed.
        /// </summary>
        public void UpdateChatMemberData(IUserRelationship targetUser, string nickName)
        {
            if (targetUser == null)
            {
                return;
            }
            bool changed = false;
            foreach (UserRelationship member in chatMembers)
            {
                if (member.Iri == targetUser.Iri)
                {
                    member.NickName = nickName;
                    changed = true;
                }
            }
            if (changed)
            {
                UpdateChatItemUi(isMuted);
            }
        }

        public void SetChatSurvival(bool value)
        {
            isChatSurvival = value;
        }

        /// <summary>
        /// The mute state is stored so that later redraws triggered without mute information reuse
        /// it.
        /// </summary>
        public void UpdateChatItemUi(bool isMuted)
        {
            this.isMuted = isMuted;
            if (addressBookChatItemView == null)
            {
                Debug.LogError("[AddressBookChatItemController][UpdateChatItemUi] View is null.");
                return;
            }

            addressBookChatItemView.SetChatName(chatName);
            addressBookChatItemView.SetMutedIcons(isMuted);

            // The peer is the first member who is not me. It drives the presence icon of non-group
            // chats. Head icons also leave me out.
            List<IBusinessUser> headIconUsers = new List<IBusinessUser>();
            UserRelationship peer = null;
            foreach (UserRelationship member in chatMembers)
            {
                if (IsMe(member.Iri))
                {
                    continue;
                }
                if (peer == null)
                {
                    peer = member;
                }
                headIconUsers.Add(member);
            }

            // Group chats show a member count. Every other chat type shows the presence of its
            // peer instead.
            if (chatType == FriendGraph.ChatType.Group_Chat)
            {
                addressBookChatItemView.SetChatMemberNumberVisible(true);
                addressBookChatItemView.SetChatMemberNumber(Math.Max(chatMemberTotal, chatMembers.Count));
            }
            else
            {
                addressBookChatItemView.SetChatMemberNumberVisible(false);
                UpdateStatusIcon(peer);
            }

            // When no member other than me is loaded, SetHeadIcons is not called, so the icons
            // already on the view stay.
            if (headIconUsers.Count > 0)
            {
                addressBookChatItemView.SetHeadIcons(headIconUsers);
            }

            // A note that is not an IBusinessNote, including a null one, shows the placeholder
            // message with updatedTime as its time.
            IBusinessNote businessNote = chatNote as IBusinessNote;
            if (businessNote != null)
            {
                addressBookChatItemView.SetMessageVisible(true);
                // A note without a sender is treated as not sent by me.
                bool sentByMe = chatNote.Sender != null && IsMe(chatNote.Sender.Iri);
                addressBookChatItemView.SetLastMessage(businessNote, sentByMe);
                addressBookChatItemView.SetLastMessageTime(businessNote);
            }
            else
            {
                addressBookChatItemView.SetFakeMessage();
                addressBookChatItemView.SetLastMessageTime(updatedTime);
            }

            // Muted chats never show the unread badge, whatever their unread count.
            if (chatReadStatus != null && chatReadStatus.UnreadCount > 0 && !isMuted)
            {
                addressBookChatItemView.EnableNotification(chatReadStatus.UnreadCount);
            }
            else
            {
                addressBookChatItemView.DisableNotification();
            }
        }

        /// <summary>
        /// A missing user or status, and any status string not listed below, shows offline.
        /// </summary>
        private void UpdateStatusIcon(IUserRelationship user)
        {
            if (user == null || user.OnlineStatus == null)
            {
                addressBookChatItemView.SetStatusOffline();
                return;
            }
            switch (user.OnlineStatus)
            {
                case "online":
                    addressBookChatItemView.SetStatusOnline();
                    break;
                case "busy":
                    addressBookChatItemView.SetStatusBusy();
                    break;
                case "idle":
                    addressBookChatItemView.SetStatusIdle();
                    break;
                case "away":
                    addressBookChatItemView.SetStatusAway();
                    break;
                case "be-right-back":
                    addressBookChatItemView.SetStatusBeRightBack();
                    break;
                case "do-not-disturb":
                    addressBookChatItemView.SetStatusDoNotDistrub();
                    break;
                default:
                    addressBookChatItemView.SetStatusOffline();
                    break;
            }
        }

        /// <summary>
        /// Returns false when the data manager or Me is missing. In that case every member is
        /// treated as another user.
        /// </summary>
        private bool IsMe(string iri)
        {
            return VRMeetingAddressBookDataManager.instance != null && VRMeetingAddressBookDataManager.instance.Me != null
                && VRMeetingAddressBookDataManager.instance.Me.Iri == iri;
        }

        /// <summary>
        /// An empty keyword leaves the current highlighting untouched. The same holds for the
        /// message variant below.
        /// </summary>
        public void HighlightTargetStringOnName(string keyword)
        {
            if (addressBookChatItemView != null && !string.IsNullOrEmpty(keyword))
            {
                addressBookChatItemView.HightlightNameKeyword(keyword);
            }
        }

        public void HighlightTargetStringOnMessage(string keyword)
        {
            if (addressBookChatItemView != null && !string.IsNullOrEmpty(keyword))
            {
                addressBookChatItemView.HightlightMessageKeyword(keyword);
            }
        }

        public void ShowSelectedBackground(bool show)
        {
            if (addressBookChatItemView != null)
            {
                addressBookChatItemView.ShowSelectedBackground(show);
            }
        }

        public void SetColliderEnable(bool value)
        {
            if (addressBookChatItemView != null)
            {
                addressBookChatItemView.SetColliderEnable(value);
            }
        }

        /// <summary>
        /// Returns true when any rect is missing, so callers keep the item's collider on. The
        /// visible band runs from the content's scrolled y to that value plus the viewport height.
        /// Items sit at negative y, so their absolute y is compared, shifted by half of
        /// defaultOffset. Example: content at 300 with a viewport of 400 gives a band of 300 to
        /// 700. An item at -250 with offset 100 and height 100 gives |-250+50| = 200, and 200+100
        /// is not above 300, so it is outside. An item at -450 gives 400, which is inside.
        /// </summary>
        public bool IsItemInsideViewport(RectTransform contentRect, RectTransform viewportRect, float defaultOffset = 0f)
        {
            if (addressBookChatItemView == null || addressBookChatItemView.GetItemRect() == null || contentRect == null || viewportRect == null)
            {
                return true;
            }
            float contentTopY = contentRect.anchoredPosition.y;
            float contentBottomY = contentTopY + viewportRect.rect.height;
            float anchoredPositionY = Mathf.Abs(addressBookChatItemView.GetItemRect().anchoredPosition.y + (defaultOffset > 0 ? (defaultOffset / 2) : 0));

            bool itemInsideViewportTop = (anchoredPositionY + addressBookChatItemView.GetItemRect().rect.height) > contentTopY;
            bool itemInsideViewportBottom = anchoredPositionY < contentBottomY;
            return itemInsideViewportTop && itemInsideViewportBottom;
        }

        /// <summary>
        /// Called when the user picks this existing chat instead of creating a group with the same members.
        /// </summary>
        public void OnSameChatOpen()
        {
            Debug.Log("[AddressBookChatItemController][OnSameChatOpen] " + SyncStringUtils.GetHideString(chatName, 3));
            // Does nothing when no selection callback has been assigned. The same applies to
            // OnChatPressed.
            selectedCallback?.Invoke(this);
        }

        public void OnChatPressed()
        {
            selectedCallback?.Invoke(this);
        }
    }
}
