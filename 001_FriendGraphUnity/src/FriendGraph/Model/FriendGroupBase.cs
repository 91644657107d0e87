using System;
using System.Collections.Generic;
using FriendGraph.Business;
using UnityEngine;

namespace FriendGraph.Model
{
	/// <summary>Describes the bulk of attributes all FriendGroup object share</summary>
	///
	public abstract class FriendGroupBase<T, V> : IFriendGroupBase<V> where T:V
	{
		/// <summary>This FriendGroup unique identifier.</summary>
		/// <remarks>Named as such for consistency with the API.</remarks>
		///
		[SerializeField] internal string categoryId;

		/// <summary>User provided name for this FriendGroup (case-sensitive).</summary>
		///
		[SerializeField] internal string name;

		/// <summary>Determine number of members in this FriendGroup.</summary>
		///
		[SerializeField] internal int membersNum;

		/// <summary>User provided name for this FriendGroup (case-sensitive).</summary>
		///
		public string Name => name;

		/// <remarks>Named as such for consistency with the API.</remarks>
		public string FriendGroupID => categoryId;

		/// <summary>Determine number of members in this FriendGroup.</summary>
		///
		public int MembersNum => membersNum;

		/// <summary>List users that are members of this FriendGroup.</summary>
		///
		public List<V> Members => members.ConvertAll<V>(a => a);

		/// <summary>List users that are members of this FriendGroup.</summary>
		///
		[SerializeField] internal List<T> members = new List<T>();
	}

	/// <summary>
	/// Members are UserOnLineInfoStatus objects; Members hands them out as IUserOnLineInfoStatus in
	/// a new list on every read.
	/// </summary>
	[Serializable]
	public class FriendGroupInfo : FriendGroupBase<UserOnLineInfoStatus, IUserOnLineInfoStatus>, IFriendGroupInfo
	{
	}

	/// <summary>
	/// Members are plain strings, so T and V match and Members is only a fresh copy of the list.
	/// </summary>
	[Serializable]
	public class FriendGroup : FriendGroupBase<string, string>, IFriendGroup
	{
	}
}
