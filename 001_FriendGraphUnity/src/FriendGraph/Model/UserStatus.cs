using System;
using FriendGraph.Business;
using UnityEngine;

namespace FriendGraph.Model
{
    [Serializable]
    public class UserStatus : UserInfo, IUserStatus, IBusinessUserStatus, IEmail, ICommunityServiceUsed
    {
        /// <summary>
        /// Same lowercase names as CommunityServiceUsed, read here through the read-only IsUsed and
        /// UserId.
        /// </summary>
        [SerializeField] protected bool isused;

        /// <summary>
        /// These six flags and summary share their names with the body members CreateUser sends.
        /// </summary>
        [SerializeField] protected bool uploadAccept;
        [SerializeField] protected bool searchable;
        [SerializeField] protected bool listFriend;
        [SerializeField] protected bool messageNotification;
        [SerializeField] protected bool showOnlineLocation;
        [SerializeField] protected bool showOnlineStatus;
        [SerializeField] protected string summary;
        [SerializeField] protected string phone;
        [SerializeField] protected string title;
        [SerializeField] protected string email;
        [SerializeField] protected string userId;
        [SerializeField] protected string[] orgIds;

        /// <summary>
        /// UploadAccept can be set only inside this assembly; ListFriend and MessageNotification
        /// have public setters, other flags none.
        /// </summary>
        public bool UploadAccept { get => uploadAccept; internal set => uploadAccept = value; }

        /// <summary>Retrieve if other people can see if this user is online and idle (privacy).</summary>
        ///
        public bool ShowOnlineStatus => showOnlineStatus;

        /// <summary>Retrieve if other people see where this user is online (privacy).</summary>
        ///
        public bool ShowOnlineLocation => showOnlineLocation;

        /// <summary>Retrieve if other people can search for this person (privacy).</summary>
        ///
        public bool Searchable => searchable;

        /// <summary>Retrieve the free-string containing details, or motto, or state-of-being.</summary>
        /// <remarks>Maximum 255 ASCII characters.</remarks>
        /// 
        public string Summary => summary;

        /// <summary>Retrieve (private) privacy settings:  Create friends only linked to relationships, or open free-for-all.</summary>
        ///
        public bool ListFriend { get => listFriend; set => listFriend = value; }

        /// <summary>Retrieve (private) privacy settings:  Are device owner push-notification messages enabled?</summary>
        ///
        public bool MessageNotification { get => messageNotification; set => messageNotification = value; }

        /// <summary>
        /// Returns the array itself, so callers share it with this object.
        /// </summary>
        public string[] OrgIds => orgIds;

        public string Title => title;

        public string Email => email;

        public string Phone => phone;

        public string UserId => userId;

        public bool IsUsed => isused;
    }
}
