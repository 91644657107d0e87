/*
 * A serializable record of whether the community service is in use and for which user ID, read and
 * written through ICommunityServiceUsed.
 */
using System;
using FriendGraph.Business;
using UnityEngine;

namespace FriendGraph.Model
{
    [Serializable]
    public class CommunityServiceUsed : ICommunityServiceUsed
    {
        [SerializeField] private bool isused;
        [SerializeField] private string userId;

        public bool IsUsed { get => isused; set => isused = value; }
        public string UserId { get => userId; set => userId = value; }
    }
}
