using System;

namespace FriendGraph.Model
{
	/// <summary>A list of user online infos.</summary>
	///
	[Serializable]
	public class UserOnLineInfoList : DataContainer<UserOnLineInfoStatus, UserOnLineInfoStatus>
	{
	}
}
