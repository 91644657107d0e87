/*
 * Serializable note models. Notes is a ranged list of Note that is also exposed as IBusinessNote.
 * Note holds content, its IRI, creation time, sender and receiver, a read count and attached
 * files. Its fields are internal, so other code in the assembly can set them directly, while
 * public access is read-only except for ReadNum and SetFiles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FriendGraph.Business;

namespace FriendGraph.Model
{
    [Serializable]
    public class Notes : RangedDataContainer<Note, INote>, INotes, IBusinessNotes
    {
        List<IBusinessNote> IDatas<IBusinessNote>.Data => data.ConvertAll<IBusinessNote>(a => a);
    }

    [Serializable]
    public class Note : INote, IBusinessNote
    {
        /// <summary>
        /// Replaces the files array reference; the constructor does not take files, so a note has
        /// no files until this is called or the field is deserialized.
        /// </summary>
        public void SetFiles(File[] files)
        {
            this.files = files;
        }

        [SerializeField] internal string content;
        [SerializeField] internal string noteIri;
        [SerializeField] internal long createTime;
        [SerializeField] internal UserInfo receiver;
        [SerializeField] internal UserInfo sender;
        [SerializeField] internal int readNum;
        [SerializeField] internal File[] files;

        /// <summary>
        /// readNum stays 0 and files stays null until they are set separately.
        /// </summary>
        public Note(string content, long createTime, UserInfo receiver, UserInfo sender, string noteIri)
        {
            this.content = content;
            this.createTime = createTime;
            this.receiver = receiver;
            this.sender = sender;
            this.noteIri = noteIri;
        }

        public String Content => content;
        public long CreateTime => createTime;
        /// <summary>
        /// Returns the same value as CreateTime, under a second name.
        /// </summary>
        public long Timestamp => createTime;
        public IUser Receiver => receiver;
        public IUser Sender => sender;
        public string Iri => noteIri;
        public int ReadNum { get => readNum; set => readNum = value; }
        public INote.IFile[] Files => files;
        IBusinessUserInfo IBusinessNote.Receiver => receiver;
        IBusinessUserInfo IBusinessNote.Sender => sender;

        /// <summary>
        /// Attachment record with name, type and URL, all settable.
        /// </summary>
        [Serializable]
        public class File : INote.IFile
        {
            [SerializeField] private string name;
            [SerializeField] private string type;
            [SerializeField] private string url;

            public string Name { get => name; set => name = value; }
            public string Type { get => type; set => type = value; }
            public string Url { get => url; set => url = value; }
        }
    }
}
