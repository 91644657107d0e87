/*
 * Adds online location, online status and location URL strings to the basic UserInfo fields. Each
 * one has a public setter so it can be updated in place.
 */
using System;
using FriendGraph.Business;
using UnityEngine;

namespace FriendGraph.Model
{
    /// <summary>Container that describes a single user online information.</summary>
    ///
    [Serializable]
    public class UserOnLineInfoStatus : UserInfo, IUserOnLineInfoStatus
    {
        /// <summary>
        /// Unity's serializer matches these field names to payload keys, so renaming one stops that
        /// value from being filled.
        /// </summary>
        [SerializeField] protected string onlineLocation;
        [SerializeField] protected string onlineStatus;
        [SerializeField] protected string onlineLocationUrl;

        public string OnlineLocation { get => onlineLocation; set => onlineLocation = value; }
        public string OnlineStatus { get => onlineStatus; set => onlineStatus = value; }
        public string OnlineLocationUrl { get => onlineLocationUrl; set => onlineLocationUrl = value; }
    }
}
