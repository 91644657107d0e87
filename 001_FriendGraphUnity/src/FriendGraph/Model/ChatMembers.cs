/*
 * Serializable ranged list of chat members, stored as UserRelationship with a total count and
 * exposed through IDatas as IBusinessUser. One constructor takes business users and converts each
 * one with Utility.SerializationOverwrite.
 */
using System;
using System.Collections.Generic;
using FriendGraph.Business;

namespace FriendGraph.Model
{
    [Serializable]
    public class ChatMembers : RangedDataContainer<UserRelationship, IUserRelationship>, IDatas<IBusinessUser>
    {
        public ChatMembers() { }

        public ChatMembers(List<UserRelationship> data, int total)
        {
            this.data = data;
            this.total = total;
        }

        /// <summary>
        /// Builds a fresh list from the input items, so an empty input gives an empty list while
        /// total is taken as passed.
        /// </summary>
        public ChatMembers(List<IBusinessUser> _data, int total)
        {
            data = new List<UserRelationship>();
            for (int index = 0; index < _data.Count; index++)
            {
                UserRelationship userRelationship = Utility.SerializationOverwrite<UserRelationship>(_data[index]);
                data.Add(userRelationship);
            }
            this.total = total;
        }
        /// <summary>
        /// ConvertAll builds a new list on every access, so changes made to it do not reach data.
        /// </summary>
        List<IBusinessUser> IDatas<IBusinessUser>.Data => data.ConvertAll<IBusinessUser>(a => a);
    }
}
