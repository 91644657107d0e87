/*
 * Serializable group chat response models. GroupChatMemberResponse sorts member strings into
 * duplicate, failed and succeeded lists, each starting empty. GroupChatInfo exposes a group's IRI,
 * name and last note creation time as read-only values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace FriendGraph.Model
{
    [Serializable]
    public class GroupChatMemberResponse : IGroupChatMemberResponse
    {
        [SerializeField]
        private List<String> duplicate = new();
        [SerializeField]
        private List<String> fail = new();
        [SerializeField]
        private List<String> success = new();
        public List<String> Duplicate => duplicate;
        public List<String> Fail => fail;
        public List<String> Success => success;
    }
    [Serializable]
    public class GroupChatInfo : IGroupChatInfo, IIri
    {
        [SerializeField]
        internal string groupIri;
        [SerializeField]
        internal string name;
        /// <summary>
        /// Stored as an int, while Note keeps its createTime as a long.
        /// </summary>
        [SerializeField]
        internal int lastNoteCreateTime;
        public String Name => name;
        public int LastNoteCreateTime => lastNoteCreateTime;
        public string Iri => groupIri;
    }
}
