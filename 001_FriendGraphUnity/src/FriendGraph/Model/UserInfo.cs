using System;
using FriendGraph.Business;
using UnityEngine;

namespace FriendGraph.Model
{
    /// <summary>A structure to describe minimal information for a user.</summary>
    /// <remarks>Use this structure in lieu of abstracting away the entire user object while still providing lookup information.
    /// Use this data to display simple UI tables such as search results.
    /// For additional information use the user IRI to request additional information from the server.
    /// </remarks>
    /// 
    [Serializable]
    public class UserInfo : IUser, INickName, IIri, IPreferredUsername, IBusinessUserInfo, IDomainName
    {
        /// <summary>
        /// Protected so derived response types inherit them; each field name is its serialized key,
        /// so renaming one changes the key.
        /// </summary>
        [SerializeField] protected string name;
        [SerializeField] protected string domainName;
        [SerializeField] protected string preferredUsername;
        /// <summary>
        /// Serialized as userIri and exposed as Iri.
        /// </summary>
        [SerializeField] protected string userIri;
        [SerializeField] protected string nickName;

        /// <summary>Retrieve the human-readable first name and last name of this user.</summary>
        /// <remarks>This is a server cached string not guaranteed to be up to date.</remarks>
        /// 
        public string Name { get => name; set => name = value; }

        /// <summary>Retrieve the human-readable username (nickname) of this user.</summary>
        /// <remarks>This is a server cached string not guaranteed to be up to date.</remarks>
        /// 
        public string PreferredUsername { get => preferredUsername; set => preferredUsername = value; }

        /// <summary>Retrieve the link that can display this user on the net.</summary>
        ///
        public string Iri { get => userIri; set => userIri = value; }

        /// <summary>Retrieve the `nick name` set for this user.</summary>
        /// <remarks>Use as a mnemonic device.  Not given to friends when this user is added to their friendslist.</remarks>
        ///
        public string NickName { get => nickName; set => nickName = value; }

        /// <summary>
        /// Read-only unlike its siblings, so domainName comes only from deserialization or a
        /// subclass.
        /// </summary>
        public string DomainName => domainName;
    }
}
