/*
 * UserInfo plus the showOnlineLocation flag, exposed read-only through IShowOnlineLocation for
 * that setting's response.
 */
using System;
using UnityEngine;

namespace FriendGraph.Model
{
    /// <summary>Response of `user.json` `showOnlineLocation` API.</summary>
    ///
    [Serializable]
    public class ShowOnlineLocationResp : UserInfo, IShowOnlineLocation
    {
        [SerializeField] protected bool showOnlineLocation;

        public bool ShowOnlineLocation => showOnlineLocation;
    }
}
