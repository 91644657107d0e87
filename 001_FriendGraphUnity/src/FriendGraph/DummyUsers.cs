using FriendGraph.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FriendGraph
{
    [CreateAssetMenu(fileName = "DummyUsers", menuName = "Friend Graph Manager/DummyUsers")]
    public class DummyUsers : ScriptableObject
    {
        [SerializeField] public FriendGroupInfo _friendGroup;
        [SerializeField]
        private List<UserProfile> _userDatas = new List<UserProfile>();

        [SerializeField] private UserProfile _currentUser;

        /// <summary>
        /// Braces are doubled because String.Format reads a single brace as a placeholder. Slots
        /// 0-3 are the iri, name, preferredUsername and status.
        /// </summary>
        private readonly string _jsonTemplete = @"
                {{
                    ""iri"": ""{0}"",
                    ""name"": ""{1}"",
                    ""preferredUsername"": ""{2}"",
                    ""status"": ""{3}"",
                    ""headIconDataUrl"": ""http://images.example/head-icon.jpg"",
                    ""snapshotDataUrl"": ""http://images.example/snapshot.jpg""
                }}";

        [SerializeField] public DataContainer<FriendGroup, IFriendGroup> _friendGroups =  new DataContainer<FriendGroup, IFriendGroup>();
        [SerializeField] public DataContainer<UserOnLineInfoStatus, IUserOnLineInfoStatus> _favoriteFriendsList = 
            new DataContainer<UserOnLineInfoStatus, IUserOnLineInfoStatus>();

        public List<UserProfile> UserDatas => _userDatas;
        public UserProfile CurrentUser => _currentUser;


        [ContextMenu("DebugFakeUser")]
        public void DebugFakeUser()
        {
            string name = "FakeUser";

            // The current user keeps a fixed account id, so its IRI is the same on every run. The
            // 100 others get a fresh GUID on each call.
            _currentUser = CreateUserAndProfile(name, "144ed2b8-c17d-4f61-a11c-63049e7e5aff");
            _userDatas.Clear();
            // DummyChats reads all 100 users for its group chats.
            var userAcount = 100;
            for (int i = 0; i < userAcount; i++)
            {
                string newName = "User_" + i.ToString();
                UserProfile user = CreateUserAndProfile(newName, Guid.NewGuid().ToString());
                _userDatas.Add(user);

            }
        }

        private UserProfile CreateUserAndProfile(string name, string accountID)
        {
            string id = accountID;
            string iri = "https://vr-community.example/users/" + id;
            // The account id doubles as preferredUsername, and status starts as None.
            string json = String.Format(_jsonTemplete, iri, name, id, FriendshipStatus.None);
            UserProfile user = new UserProfile();
            // Fills the new profile's fields from the JSON, matching them by name.
            JsonUtility.FromJsonOverwrite(json, user);
            return user;
        }

        [ContextMenu("DebugSet10UsersFriend")]
        public void DebugSet10UsersFriend()
        {
            for (int i = 0; i < _userDatas.Count; i++)
            {
                _userDatas[i].Status = FriendshipStatus.Friend;
            }
        }

        [ContextMenu("DebugSetAllUsersUnFriend")]
        public void DebugSetAllUsersUnFriend()
        {
            for (int i = 0; i < _userDatas.Count; i++)
            {
                _userDatas[i].Status = FriendshipStatus.None;
            }
        }
    }
}
