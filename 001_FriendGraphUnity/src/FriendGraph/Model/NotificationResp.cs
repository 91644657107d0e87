/*
 * Payload classes for server notifications. The base class turns the raw verb string into an
 * Operation. The generic base returns the object itself as its notification interface, so handlers
 * get the same instance typed for their case. Subclasses add the fields for their event: user
 * lists, chat and note targets, note read counts, chat profile changes, online status with
 * locations, and group membership.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FriendGraph.Business;

namespace FriendGraph.Model
{
    internal abstract class ANotificationEventArgs : INotificationEventArgsBase, IOperationNotification
    {
        [SerializeField] protected string verb;
        /// <summary>
        /// The getter parses verb with Enum.Parse, which throws when verb is null or matches no
        /// Operation member. The setter stores the member name, so a set value always parses back.
        /// </summary>
        public Operation Operation { get => Enum.Parse<Operation>(verb); set => verb = value.ToString(); }
    }

    internal abstract class ANotificationEventArgs<T> : ANotificationEventArgs, INotificationEventArgs<T> where T : class
    {
        /// <summary>
        /// `this as T` would give null if a subclass did not implement T. Every subclass here
        /// implements the interface it passes, so EventArgs returns the object itself.
        /// </summary>
        public T EventArgs { get => this as T; }
    }

    [Serializable]
    internal class UsersListNotificationEventArgs : ANotificationEventArgs<IUsersListNotification>, IUsersListNotification, IConcreteDatas<UserRelationship>
    {
        public IUserRelationship[] ObjectUserList
        {
            get
            {
                // ConvertAll with an identity lambda copies the list and ToArray copies it again.
                // The result is a UserRelationship array returned as IUserRelationship[] through
                // covariance, and each read allocates a fresh array.
                var iusers = objectUserList.ConvertAll<UserRelationship>(x => x).ToArray();

                return iusers;
            }
        }

        [SerializeField] internal List<UserRelationship> objectUserList = new List<UserRelationship>();

        /// <summary>
        /// This hands out the backing list itself, so edits to it show up in ObjectUserList.
        /// SetConcreteData swaps the reference without copying.
        /// </summary>
        public List<UserRelationship> GetConcreteData()
        {
            return objectUserList;
        }

        public void SetConcreteData(List<UserRelationship> concretes)
        {
            objectUserList = concretes;
        }
    }

    [Serializable]
    internal class ChatNotificationEventArgs : ANotificationEventArgs<IChatNotification>, IChatNotification
    {
        [SerializeField] public string targetGroupIri;

        public string TargetChatIri { get => targetGroupIri; }
    }

    [Serializable]
    internal class NoteNotificationEventArgs : ANotificationEventArgs<INoteNotification>, INoteNotification, IChatNotification
    {
        /// <summary>
        /// This class also implements IChatNotification, and its TargetChatIri reads targetActorIri
        /// rather than a group IRI field.
        /// </summary>
        [SerializeField] public string targetActorIri;
        [SerializeField] public Note note;

        public INote Note => note;

        /// <summary>Identify the chat that something has happened to.</summary>
        ///
        public string TargetChatIri => targetActorIri;
    }

    [Serializable]
    internal class NoteReadNotificationEventArgs : ANotificationEventArgs<INoteReadNotification>, INoteReadNotification
    {
        [Serializable]
        internal class NoteRead : INoteReadNotification.INoteRead
        {
            [SerializeField] public string noteIri;
            [SerializeField] public int readNum;

            /// <summary>Identify a note that has been updated.</summary>
            /// <remarks>Absolute IRI.</remarks>
            public string NoteIri => noteIri;

            /// <summary>The new read number.</summary>
            ///
            public int ReadNum => readNum;
        }

        [SerializeField] public string targetActorIri;
        /// <summary>
        /// Each entry pairs a note IRI with its new read count. Note returns this same array typed
        /// as the interface, without copying.
        /// </summary>
        [SerializeField] public NoteRead[] note;

        /// <summary>What target will has happened to.</summary>
        /// <remarks>Absolute IRI.</remarks>
        public string TargetNoteIri => targetActorIri;

        /// <summary>The note that has been updated.</summary>
        ///
        public INoteReadNotification.INoteRead[] Note => note;
    }

    [Serializable]
    internal class ChatProfileNotificationEventArgs : ANotificationEventArgs<IChatProfileNotification>, IChatProfileNotification
    {
        [SerializeField] public string targetGroupIri;
        [SerializeField] public string name;
        [SerializeField] public string summary;

        /// <summary>Chat summary returned from server.</summary>
        ///
        public string Summary => summary;

        /// <summary>The chat name from the server.</summary>
        ///
        public string Name => name;

        /// <summary>Identify the chat that something has happened to.</summary>
        ///
        public string TargetChatIri => targetGroupIri;
    }

    [Serializable]
    internal class UserOnlineStatusNotificationEventArgs : ANotificationEventArgs<IOnlineStatus>, IOnlineStatus
	{
        [SerializeField] public string onlineStatus;

        public string OnlineStatus { get => onlineStatus; set => onlineStatus = value; }

    }

    [Serializable]
    internal class OtherUserOnlineStatusNotificationEventArgs : ANotificationEventArgs<IUserOnlineStatusChangeNotification>, IUserOnlineStatusChangeNotification, IIri, IOnlineStatus
    {
        [SerializeField] private string targetActorIri;
        [SerializeField] private string onlineStatus;
        [SerializeField] private UserLocation[] locations;

        public IUserLocation[] Locations
        {
            get
            {
                // The backing UserLocation array is returned as IUserLocation[] through
                // covariance, so no copy is made and it stays null if locations was never filled.
                IUserLocation[] arrays = locations; return arrays;
            }
        }

        /// <summary>What target will has happened to.</summary>
        ///
        public string Iri => targetActorIri;

        public string OnlineStatus { get => onlineStatus; set => onlineStatus = value; }
    }

    [Serializable]
    internal class FriendGroupMemberChangeNotificationEventArgs : ANotificationEventArgs<IFriendGroupMemberChangeNotification>, IFriendGroupMemberChangeNotification, IIri
    {
        /// <summary>
        /// categoryId is what Iri returns.
        /// </summary>
        [SerializeField] internal string categoryId;
        [SerializeField] internal string[] members;

        /// <summary>Members of the group.</summary>
        ///
        public string[] Members => members;

        /// <summary>Random ASCII identifier for the category.</summary>
        /// <remarks>Named as such for consistency with the API.</remarks>
        public string Iri => categoryId;
    }
}
