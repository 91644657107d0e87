using FriendGraph.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dummy for Interaction test.
/// </summary>
/// 

namespace FriendGraph
{
    /// <summary>
    /// Fake chats and notes. Group chats read users 0-99, so DummyUsers must already hold at least
    /// 100 users.
    /// </summary>
    [CreateAssetMenu(fileName = "DummyChats", menuName = "Friend Graph Manager/DummyChats")]
    public class DummyChats : ScriptableObject
    {
        [SerializeField]
        private DummyUsers _dummyUsers;

        internal List<Chat> ChatDatas => _chatdatas;
        internal List<Note> Notedatas => _notedatas;

        [ContextMenu("DebugFakeChats")]
        public void DebugFakeChats()
        {
            // Clearing first makes a rerun replace the data instead of appending to it.
            ChatDatas.Clear();
            Notedatas.Clear();

            // One private chat each for users 0-9, with that user as the only member and as host.
            var _PrivateChatAmount = 10;
            for (int i = 0; i < _PrivateChatAmount; i++)
            {
                long timeStamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                UserProfile user = _dummyUsers.UserDatas[i];
                List<UserRelationship> members = new List<UserRelationship>() { user};
                ChatMembers chatMembers = new ChatMembers(members, 1);

                string notekeyIri = "https://vr-community.example/notes/" + Guid.NewGuid();
                var note = new Note(_dummyUsers.CurrentUser.Iri + " to " + user.Iri 
                    + ", noteIri: " + notekeyIri, timeStamp, _dummyUsers.CurrentUser, user, notekeyIri);
                Notedatas.Add(note);
                // The read count starts at 0 and points at the chat's single note.
                ReadStatus readStatus = new ReadStatus(0, notekeyIri);
                
                string hostid = user.Iri;
                var chat = new Chat(chatMembers, user.Name, note, "test", ChatType.Private_Chat, hostid, readStatus);
                _chatdatas.Add(chat);
            }

            int _GroupChatAmount = 10;
            for (int j = 0; j < _GroupChatAmount; j++)
            {
                List<UserRelationship> members = new List<UserRelationship>() {};
                // Group j takes users j*10 to j*10+9. For example, Group_3 holds users 30-39, so
                // the ten groups span all 100 users.
                for (int i = j * 10; i < (j * 10) + 10; i++)
                {
                    UserProfile user = _dummyUsers.UserDatas[i];
                    members.Add(user);
                }

                ChatMembers chatMembers = new ChatMembers(members, members.Count);
                List<Note> notes = new List<Note>();
                for (int i = 0; i < members.Count; i++)
                {
                    var user = members[i];
                    string notekeyIri = "https://vr-community.example/notes/" + Guid.NewGuid();
                    string content = _dummyUsers.CurrentUser.Iri + " to " + user.Iri
                        + ", noteIri: " + notekeyIri;
                    long timeStamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    var note = new Note(content, timeStamp, _dummyUsers.CurrentUser, user, notekeyIri);
                    notes.Add(note);
                    // Every group note is also stored, giving 10 + 100 = 110 notes in Notedatas.
                    Notedatas.Add(note);
                }
                // The first member's note is the chat's note and read pointer, and the first
                // member is also host.
                ReadStatus readStatus = new ReadStatus(0, notes[0].Iri);

                string hostid = members[0].Iri;
                var cc = new Chat(chatMembers, "Group_" + j, notes[0], "test", ChatType.Group_Chat, hostid, readStatus);
                _chatdatas.Add(cc);
            }
        }

        [SerializeField] public DataContainer<GroupChatInfo, IGroupChatInfo> _groupChatInfos = new DataContainer<GroupChatInfo, IGroupChatInfo>();
        [SerializeField] public GroupChatMemberResponse _groupChatMemberResponse = new GroupChatMemberResponse();
        [SerializeField]
        private List<Chat> _chatdatas = new List<Chat>();
        [SerializeField]
        private List<Note> _notedatas = new List<Note>();
    }
}
