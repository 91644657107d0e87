using System;
using System.Collections.Generic;

namespace FriendGraph.Model
{
	/// <summary>Container that describes the amount of requests the user has made.</summary>
	/// <remarks>Model anme here was changed for clarity.  This class does refer to friendships
	/// because the backend exposes tables that start with FRIENDSHIP that relate to both friend list
	/// invitations and friend requests.
	/// </remarks>
	///

	[Serializable]
	public class UsersFriendshipStatus : DataContainer<UserRelationship, IFriendshipStatus>, IUsersFriendshipStatus
	{
		public UsersFriendshipStatus(List<UserRelationship> data)
		{
			// Replaces the base's empty list with the caller's list itself, null included.
			this.data = data;
		}

		/// <summary>
		/// Needed because the list constructor removes the implicit one.
		/// </summary>
		public UsersFriendshipStatus()
		{
		}
	}
}
