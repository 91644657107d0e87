/*
 * UserInfo plus the showOnlineStatus flag, exposed read-only through IShowOnlineStatus for that
 * response.
 */
using System;
using UnityEngine;

namespace FriendGraph.Model
{
    /// <summary>Response of `user.json` `showOnlineStatus` API.</summary>
    ///
    [Serializable]
    public class ShowOnlineStatusResp : UserInfo, IShowOnlineStatus
    {
        [SerializeField] protected bool showOnlineStatus;

        public bool ShowOnlineStatus => showOnlineStatus;
    }
}
