/*
 * Serializable chat models. Chats is a ranged list of Chat that is also exposed as IBusinessChat.
 * Chat holds members, name, latest note, summary, type, a target IRI and read status, and
 * ReadStatus holds an unread count and the last note's IRI. Private SerializeField fields carry
 * the data. Each class exposes it through settable concrete properties and through read-only
 * interface views over the same fields, so setting ChatMembers or ChatNote also changes what
 * Member and Note return.
 */
using FriendGraph.Business;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FriendGraph.Model
{
    [Serializable]
    public class Chats : RangedDataContainer<Chat, IChat>, IChats, IBusinessChats
    {
        /// <summary>
        /// Creates a new list on each read, which holds the same Chat objects cast to
        /// IBusinessChat.
        /// </summary>
        List<IBusinessChat> IDatas<IBusinessChat>.Data => data.ConvertAll<IBusinessChat>(a => a);
    }

    [Serializable]
    public class Chat : IChat, IBusinessChat
    {
        [SerializeField]
        private ChatMembers member;
        [SerializeField]
        private string name;
        [SerializeField]
        private Note note;
        [SerializeField]
        private string summary;
        [SerializeField]
        private string type;
        /// <summary>
        /// Serialized as actorIri but exposed as TargetIri.
        /// </summary>
        [SerializeField]
        private string actorIri;
        [SerializeField]
        private ReadStatus readStatus;

        public Chat() { }
        public Chat(ChatMembers member, string name, Note note, string summary, string type, string actorIri, ReadStatus readStatus)
        {
            this.member = member;
            this.name = name;
            this.note = note;
            this.summary = summary;
            this.type = type;
            this.actorIri = actorIri;
            this.readStatus = readStatus;
        }

        /// <summary>
        /// Read-only interface view of the same member field that ChatMembers reads and writes.
        /// </summary>
        public IDatas<IUserRelationship> Member => member;
        public String Name
        {
            get => name;
            set => name = value;
        }
        public ChatMembers ChatMembers
        {
            get => member;
            set => member = value;
        }
        public INote Note => note;
        public Note ChatNote
        {
            get => note;
            set => note = value;
        }
        public String Summary
        {
            get => summary;
            set => summary = value;
        }
        public String Type
        {
            get => type;
            set => type = value;
        }
        public String TargetIri
        {
            get => actorIri;
            set => actorIri = value;
        }
        public ReadStatus ChatReadStatus
        {
            get => readStatus;
            set => readStatus = value;
        }
        /// <summary>
        /// Interface view of the same readStatus object that ChatReadStatus exposes.
        /// </summary>
        public IReadStatus ReadStatus => readStatus;
        /// <summary>
        /// Explicit implementations give the business interfaces their own element types over the
        /// same fields.
        /// </summary>
        IDatas<IBusinessUser> IChatBase<IBusinessUser>.Member => member;
        IBusinessNote IBusinessChat.Note => note;
    }

    [Serializable]
    public class ReadStatus : IReadStatus, IIri
    {
        [SerializeField]
        private int unreadCount;
        [SerializeField]
        private string lastNoteIri;

        /// <summary>
        /// Leaves every field at its default so the object can be filled later through the setters.
        /// </summary>
        public ReadStatus() { }

        public ReadStatus(int unreadCount, string lastNoteIri)
        {
            this.unreadCount = unreadCount;
            this.lastNoteIri = lastNoteIri;
        }

        public int UnreadCount
        {
            get => unreadCount;
            set => unreadCount = value;
        }
        /// <summary>
        /// The IIri identity of a read status is the IRI of the last note, not an IRI of the chat.
        /// </summary>
        public string Iri
        {
            get => lastNoteIri;
            set => lastNoteIri = value;
        }
    }
}
