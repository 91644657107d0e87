/*
 * Controls one group row in the address book, turning group data into a member list, a display
 * name and a member line for AddressBookGroupItemView. Both SetGroup overloads store the mode, run
 * the matching SetGroupData and then UpdateGroupItemUi, so the view reflects the latest call.
 * Member IRIs are resolved against VRMeetingAddressBookDataManager.instance.FriendList. A search
 * keyword adds highlight markup to the group name and may replace the member count with a matching
 * friend's name. The owning list uses IsItemInsideViewport and SetColliderEnable while scrolling,
 * and selectedCallback for presses.
 */
namespace VRMeeting.PDS.UI.Panel
{
    using FriendGraph;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using VRMeeting.AddressBook;

    /// <summary>
    /// Group item list Refers to groups, Controller Logic
    /// </summary>
    public class AddressBookGroupItemController : MonoBehaviour
    {
        /// <summary>
        /// Replaced by each SetGroup call; the serialized value is only the starting state.
        /// </summary>
        [SerializeField]
        private GroupItemMode itemMode;

        // view
        [SerializeField]
        private AddressBookGroupItemView addressBookGroupItemView;

        // Store group members
        private List<IUserRelationship> groupMembers = new List<IUserRelationship>();

        /// <summary>
        /// Taken from the group's MembersNum, not from how many members were resolved, so it can
        /// exceed GroupMembers.Count.
        /// </summary>
        private int groupMemberCount;
        public int GroupMemberCount { get { return groupMemberCount; } }

        /// <summary>
        /// Returns the internal list itself, which SetGroupData clears and refills on every
        /// SetGroup call.
        /// </summary>
        public List<IUserRelationship> GroupMembers { get { return groupMembers; } }

        // group raw data
        private string groupNoHighlightName;

        /// <summary>
        /// Plain group name; groupName holds the same text with highlight markup added.
        /// </summary>
        public string GroupNoHighlightName
        {
            get
            {
                return groupNoHighlightName;
            }
            set
            {
                this.groupNoHighlightName = value;
            }
        }

        private string groupName;

        private string groupId;

        public string GroupId
        {
            get
            {
                return groupId;
            }
            set
            {
                this.groupId = value;
            }
        }


        // 从 Search Bar中检索到的包含关键字的群成员名字
        private string findFriendNameMatchSearchKeyword;

        private void OnEnable()
        {
            // update ui in current language
            addressBookGroupItemView.ChangeLanguage();
        }

        /// <summary>
        /// Receives this controller when the row is pressed, so the owner can read its GroupId and
        /// members.
        /// </summary>
        public Action<AddressBookGroupItemController> selectedCallback;


        /// <summary>
        /// Group-related Raw Data Updated
        /// To avoid that after the rearranging of the contact list, 
        /// the result of asynchronous search is still obtained by calling the incorrect Group data.
        /// </summary>
        public void SetGroup(FriendGraph.IFriendGroup group, GroupItemMode groupItemMode = GroupItemMode.General, string searchKeyword = null)
        {
            Debug.Log($"[AddressBookGroupItemController][SetGroup] Name: {SyncStringUtils.GetHideString(group.Name)}, members: {group.MembersNum}");
            this.itemMode = groupItemMode;

            // Group-related Raw Data Updated
            SetGroupData(group, searchKeyword);

            // ui updated
            UpdateGroupItemUi();
        }

        /// <summary>
        /// Does the same as the IFriendGroup overload, for group info whose members are objects
        /// that carry an Iri.
        /// </summary>
        public void SetGroup(FriendGraph.IFriendGroupInfo group, GroupItemMode groupItemMode = GroupItemMode.General, string searchKeyword = null)
        {
            Debug.Log($"[AddressBookGroupItemController][SetGroup] Name: {SyncStringUtils.GetHideString(group.Name)}, members: {group.MembersNum}");
            this.itemMode = groupItemMode;

            // Group-related Raw Data Updated
            SetGroupData(group, searchKeyword);

            // ui updated
            UpdateGroupItemUi();
        }
        
        /// <summary>
        /// Group-related Raw Data Updated
        /// 输入group参数，更新内部的friendGroup参数，以及本地显示方法文字等
        /// </summary>
        /// <param name="group">group.</param>
        private void SetGroupData(FriendGraph.IFriendGroup group,string searchKeyword=null)
        {
            // new groupMembers.
            groupMembers.Clear();
            // Scans every friend for every member; members whose IRI is not in FriendList are left
            // out of groupMembers.
            foreach (var item in group.Members)
            {
                foreach(var friend in VRMeetingAddressBookDataManager.instance.FriendList)
                {
                    if(item.Equals(friend.Iri))
                    {
                        // add user data.
                        groupMembers.Add(friend);

                        //　如果群聊人员里面的用户名字匹配关键词，需要替换成关键词匹配的â名字
                        if(!string.IsNullOrEmpty(searchKeyword))
                        {
                            // Matches on display name or PreferredUsername, ignoring case, but
                            // highlights only within Name, so a match found only through
                            // PreferredUsername stores the plain Name. When several members match,
                            // the last one scanned wins.
                            if(friend.Name.ToLower().Contains(searchKeyword.ToLower())|| friend.PreferredUsername.ToLower().Contains(searchKeyword.ToLower()))
                            {
                                findFriendNameMatchSearchKeyword = GenerateHighlightText(friend.Name,searchKeyword);
                            }
                        }
                    }
                }
            }

            // The mismatch is only logged; the row still shows with the members that were found.
            if(groupMembers.Count!= group.MembersNum)
            {
                Debug.LogError($"[AddressBookGroupItemController][SetGroupData]  can't find some friends by iri.");
            }

            groupNoHighlightName = group.Name;
            groupName =  GenerateHighlightText(group.Name,searchKeyword);
            groupMemberCount = group.MembersNum;
            groupId = group.FriendGroupID;

            
        }

        private void SetGroupData(FriendGraph.IFriendGroupInfo group, string searchKeyword = null)
        {
            // new groupMembers.
            groupMembers.Clear();
            foreach (var item in group.Members)
            {
                foreach (var friend in VRMeetingAddressBookDataManager.instance.FriendList)
                {
                    // Each member here is an object, so its Iri is compared, unlike the
                    // IFriendGroup overload, which compares the member value directly.
                    if (item.Iri.Equals(friend.Iri))
                    {
                        // add user data.
                        groupMembers.Add(friend);

                        //　如果群聊人员里面的用户名字匹配关键词，需要替换成关键词匹配的â名字
                        if (!string.IsNullOrEmpty(searchKeyword))
                        {
                            if (friend.Name.ToLower().Contains(searchKeyword.ToLower()) || friend.PreferredUsername.ToLower().Contains(searchKeyword.ToLower()))
                            {
                                findFriendNameMatchSearchKeyword = GenerateHighlightText(friend.Name, searchKeyword);
                            }
                        }
                    }
                }
            }

            if (groupMembers.Count != group.MembersNum)
            {
                Debug.LogError($"[AddressBookGroupItemController][SetGroupData]  can't find some friends by iri.");
            }

            groupNoHighlightName = group.Name;
            groupName = GenerateHighlightText(group.Name, searchKeyword);
            groupMemberCount = group.MembersNum;
            groupId = group.FriendGroupID;
        }

        /// <summary>
        /// Group-related UI Updated
        /// group参数更新之后，刷新界面
        /// </summary>
        private void UpdateGroupItemUi()
        {
            // A friend match from the search takes the member line's place; otherwise the line
            // shows the member count.
            addressBookGroupItemView.SetGroupName(groupName);

            if(!string.IsNullOrEmpty(findFriendNameMatchSearchKeyword))
            {
                addressBookGroupItemView.SetGroupMembersTextToMatchSearchKeywordFriendName(findFriendNameMatchSearchKeyword);
            }
            else
            {
                addressBookGroupItemView.SetGroupMembersText(groupMemberCount);
            }
            
            addressBookGroupItemView.SetHeadIcons(groupMembers);
        }

        //　当列表要Slider的时候，设置Collider enbale,来点击碰到不到碰撞器
        public void SetColliderEnable(bool value)
        {
            if(addressBookGroupItemView!=null)
            {
                addressBookGroupItemView.SetColliderEnable(value);
            }
        }

        /// <summary>
        /// Tests visibility along y in the scroll content's coordinates. The visible band starts at
        /// the content's anchoredPosition.y and runs one viewport height further. Example: content
        /// y 200 and viewport height 500 give the band 200 to 700. An item at y -650 with height
        /// 100 gives 650; 750 &gt; 200 and 650 &lt; 700, so it is inside. At y -720 it gives 720,
        /// which is not below 700. A positive defaultOffset adds half its value to the item's y
        /// before the absolute value is taken.
        /// </summary>
        public bool IsItemInsideViewport(RectTransform contentRect, RectTransform viewportRect, float defaultOffset=0f)
        {
            // Missing references count as inside, so such items are treated as visible.
            if (addressBookGroupItemView == null || addressBookGroupItemView.GetItemRect()==null || contentRect==null || viewportRect==null)
            {
                return true;
            }
            float contentTopY = contentRect.anchoredPosition.y; // viewportRect position y of top edge 
            float contentBottomY = contentTopY + viewportRect.rect.height;// viewportRect position y of bottom edge 
            float anchoredPositionY= Mathf.Abs(addressBookGroupItemView.GetItemRect().anchoredPosition.y + (defaultOffset > 0 ? (defaultOffset / 2) : 0));
          
            bool itemInsideViewportTop = (anchoredPositionY + addressBookGroupItemView.GetItemRect().rect.height) > contentTopY;//bool value to check item  close to the top edge of content rect
            bool itemInsideViewportBottom = (anchoredPositionY) < contentBottomY;//　bool value to check item  close to the bottom edge of content rect
            return itemInsideViewportTop && itemInsideViewportBottom;
        }

        public void OnGroupPressed()
        {
            Debug.Log($"[AddressBookGroupItemController][OnGroupPressed] ");
            selectedCallback?.Invoke(this);
        }

        /// <summary>
        /// Wraps the first case-insensitive occurrence of searchKeyword in a TextMeshPro mark tag,
        /// keeping that text's original casing. Example: "Design Team" with "team" finds index 7,
        /// removes "Team", and inserts it there inside the mark tag, giving "Design
        /// &lt;mark=#FAAF3F6A&gt;Team&lt;/mark&gt;". A null or empty input, a keyword longer than
        /// the name, or no match returns the name unchanged.
        /// </summary>
        public static string GenerateHighlightText(string name, string searchKeyword)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(searchKeyword))
            {
                return name;
            }
            else
            {
                if (name.Length >= searchKeyword.Length)
                {
                    if (name.ToLower().IndexOf(searchKeyword.ToLower()) >= 0)
                    {
                        int index = name.ToLower().IndexOf(searchKeyword.ToLower());
                        var substring = name.Remove(index, searchKeyword.Length);
                        var theFind = name.Substring(index, searchKeyword.Length);
                        string highlightedText = $"<mark=#FAAF3F6A>{theFind}</mark>";
                        return substring.Insert(index, highlightedText);
                    }
                    else
                    {
                        return name;
                    }
                }
                else
                {
                    return name;
                }
            }
        }
    }
}
