/*
 * The fullest user record. On top of UserStatus's profile and privacy fields, it holds a creation
 * time, head icon and snapshot data URLs, a relationship status, online presence and a favorite
 * flag.
 */
using System;
using UnityEngine;
using FriendGraph.Business;

namespace FriendGraph.Model
{
    // This class contains information most server requests return when representing a user.
    [Serializable]
    public class UserRelationship : UserStatus, IUserRelationship, IBusinessUser
    {
        [SerializeField] private long createTime;
        [SerializeField] private string headIconDataUrl;
        [SerializeField] private string status;
        [SerializeField] private string onlineLocation;
        [SerializeField] private string onlineStatus;
        [SerializeField] private string onlineLocationUrl;
        [SerializeField] private string snapshotDataUrl;
        /// <summary>
        /// favorite has only a getter, so it changes only through serialization or a subclass.
        /// </summary>
        [SerializeField] protected bool favorite;

        /// <summary>
        /// The parameterless constructor leaves every field at its default. The two-argument one
        /// sets only the icon URL and the status.
        /// </summary>
        public UserRelationship() { }

        public UserRelationship(string headIconDataUrl, string status)
        {
            this.headIconDataUrl = headIconDataUrl;
            this.status = status;
        }

        public string HeadIconDataUrl { get => headIconDataUrl; set => headIconDataUrl = value; }
        public string Status { get => status; set => status = value; }
        public long CreateTime { get => createTime; set => createTime = value; }
        public string OnlineLocation { get => onlineLocation; set => onlineLocation = value; }
        public string OnlineStatus { get => onlineStatus; set => onlineStatus = value; }
        public string OnlineLocationUrl { get => onlineLocationUrl; set => onlineLocationUrl = value; }
        public bool Favorite => favorite;
        public string SnapshotDataUrl { get => snapshotDataUrl; set => snapshotDataUrl = value; }
    }
}
