using FriendGraph.Model;
using System.Collections.Generic;
using UnityEngine;

namespace FriendGraph
{
    /// <summary>
    /// Fake incoming and outgoing friend requests, drawn from fixed index ranges of
    /// DummyUsers.UserDatas.
    /// </summary>
    [CreateAssetMenu(fileName = "DummyFriendRequests", menuName = "Friend Graph Manager/DummyFriendRequests")]
    public class DummyFriendRequests : ScriptableObject
    {
        [SerializeField]
        private DummyUsers _dummyUsers;
        [SerializeField]
        private List<UserRelationship> _sendedFndReq = new List<UserRelationship>();
        [SerializeField]
        private List<UserRelationship> _receivedFndReq = new List<UserRelationship>();

        [ContextMenu("FakeReceivedFndReq")]
        public void FakeReceivedFndReq()
        {
            // Clearing first makes a rerun replace the list rather than append to it.
            ReceivedFndReq.Clear();
            for (int i = 0; i < 10; i++)
            {
                // Users 20-29 become incoming requests, so UserDatas needs at least 30 entries.
                var friend = _dummyUsers.UserDatas[20 + i];
                friend.Status = FriendshipStatus.ReceiveRequest;
                ReceivedFndReq.Add(friend);
            }
        }

        [ContextMenu("FakeSendedFndReq")]
        public void FakeSendedFndReq()
        {
            SendedFndReq.Clear();
            for (int i = 0; i < 10; i++)
            {
                // Users 30-39 become outgoing requests, so the two ranges never overlap.
                var friend = _dummyUsers.UserDatas[30 + i];
                friend.Status = FriendshipStatus.SendRequest;
                SendedFndReq.Add(friend);
            }
        }

        #region Properties
        public List<UserRelationship> SendedFndReq => _sendedFndReq;
        public List<UserRelationship> ReceivedFndReq => _receivedFndReq;
        #endregion
    }
}
