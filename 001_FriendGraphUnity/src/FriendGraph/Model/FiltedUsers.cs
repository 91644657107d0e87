/*
 * Maps the filtered-users response to a range header (total, size, from) and three user lists:
 * everyone, those online, and those at the same location. IFiltedUsers exposes all of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace FriendGraph.Model
{
    /// <summary>Response to the filtered list of users API.</summary>
    ///
    [Serializable]
    public class FiltedUsers : IFiltedUsers
    {
        [SerializeField] protected int total;
        [SerializeField] protected int size;
        [SerializeField] protected int from;

        [Serializable]
        protected class FiltedUsersData : IFiltedUsers.IFiltedUsersData
        {
            /// <summary>
            /// The arrays start empty rather than null. Each getter returns its array as
            /// IList&lt;IUserRelationship&gt; through array covariance, so Add or Remove on it
            /// throws instead of growing the list.
            /// </summary>
            [SerializeField] protected UserRelationship[] all = new UserRelationship[] { };
            [SerializeField] protected UserRelationship[] online = new UserRelationship[] { };
            [SerializeField] protected UserRelationship[] sameLocation = new UserRelationship[] { };


            public IList<IUserRelationship> All => all;

            public IList<IUserRelationship> Online => online;

            public IList<IUserRelationship> SameLocation => sameLocation;
        }

        [SerializeField] protected FiltedUsersData data;

        public IFiltedUsers.IFiltedUsersData Data => data;
        public int Total => total;
        public int Size => size;
        public int From => from;
    }
}
