using System;
using UnityEngine;
using UnityEngine.Networking;

namespace FriendGraph.Model
{
	/// <summary>Response to the list of a user's friends API.</summary>
	///
	[Serializable]
	public class UserFriendInfos : Users, IUserFriendInfos
	{
		/// <summary>
		/// Users holds the list; this adds only the userIri key, exposed as Iri.
		/// </summary>
		[SerializeField] protected string userIri;

		public string Iri => userIri;
	}
}
