using System;
using System.Collections.Generic;
using FriendGraph.Business;

namespace FriendGraph.Model
{
	/// <summary>A ranged list of users returned by the server.</summary>
	///
	[Serializable]
	public class Users : RangedDataContainer<UserRelationship, IUserRelationship>, IUsers, IBusinessUsers, IDatas<IBusinessUser>
	{
		/// <summary>
		/// Explicit, so reached only through IDatas&lt;IBusinessUser&gt;; builds a new list per
		/// call.
		/// </summary>
		List<IBusinessUser> IDatas<IBusinessUser>.Data => data.ConvertAll<IBusinessUser>(a => a);
	}
}
