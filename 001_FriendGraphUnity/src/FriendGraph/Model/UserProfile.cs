/*
 * Adds no members; it is a UserRelationship that also carries IUserProfile.
 */
using System;
using UnityEngine;

namespace FriendGraph.Model
{
    [Serializable]
    public class UserProfile : UserRelationship, IUserProfile
    {
    }
}
