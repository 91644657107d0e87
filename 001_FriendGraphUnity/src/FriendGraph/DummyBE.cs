using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using FriendGraph.Model;
using UnityEngine;
using System.Threading;

namespace FriendGraph
{
    /// <summary>
    /// Fake backend that seeds the dummy user, request and chat assets and raises
    /// FriendGraphManager delegates.
    /// </summary>
    public class DummyBE : Singleton<DummyBE>
    {
        [SerializeField]
        private DummyUsers _dummyUsers;
        [SerializeField]
        private DummyChats _dummyChats;
        [SerializeField]
        private DummyFriendRequests _dummyFndReqs;

        [SerializeField]
        private bool _initialized;

        public Dictionary<string,byte[]> _uploadedFile;

        public DummyUsers DummyUsers => _dummyUsers;

        public DummyChats DummyChats => _dummyChats;

        public DummyFriendRequests DummyFndReqs => _dummyFndReqs;

        void Awake()
        {
            Initialize();
        }

        [ContextMenu("Initialize")]
        public void Initialize()
        {
            // Stops a second call from Awake or the context menu from reseeding, which would give
            // every user a new id.
            if (_initialized)
                return;

            // Order matters: users must exist before the other fakes index UserDatas, and all
            // users become Friend before users 20-39 get request states.
            DummyUsers.DebugFakeUser();
            DummyUsers.DebugSet10UsersFriend();
            DummyFndReqs.FakeReceivedFndReq();
            DummyFndReqs.FakeSendedFndReq();
            DummyChats.DebugFakeChats();
            _uploadedFile = new Dictionary<string, byte[]>();
            _initialized = true;
        }
        [ContextMenu("SetAllUserToFriend")]
        public void SetAllUserToFriend()
        {
            // Only ReceiveRequest entries become friends; SendRequest and None stay as they are.
            for (int i = 0; i < _dummyUsers.UserDatas.Count; i++)
            {
                var userData = _dummyUsers.UserDatas[i];
                if (userData.Status == FriendshipStatus.ReceiveRequest)
                {
                    userData.Status = FriendshipStatus.Friend;
                }
            }
        }

        [ContextMenu("SimulateNoteReadNumChanged")]
        public void SimulateNoteReadNumChanged()
        {
            FriendGraphManager.Instance.InvorkDelegate<INotesChangedDelegate>(
            (d) =>
            {
                var info = new NoteReadNotificationEventArgs();

                // Raised with a null sender and default event args.
                d?.OnNoteReadNumUpdate(null,info);
            });
        }

        #region Simulate BE
        public async UniTask SimulateReceiveFndReq(FriendGraphSession session)
        {
            // Update UserProfile
            var newFnd = _dummyUsers.UserDatas[0];
            // The received list is replaced by user 0 alone.
            newFnd.Status = FriendshipStatus.ReceiveRequest;
            DummyFndReqs.ReceivedFndReq.Clear();
            DummyFndReqs.ReceivedFndReq.Add(newFnd);

            // Waits 1000 ms on the Update loop, then one more frame, before notifying request
            // delegates.
            await UniTask.Delay(1000, false, PlayerLoopTiming.Update, default(CancellationToken));
            await UniTask.Yield();
            FriendGraphManager.Instance.InvorkDelegate<IFriendRequestsDelegate>(
                (d) =>
                {
                });
        }
        #endregion
    }
}
