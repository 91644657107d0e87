/*
 * A DataContainer list of UserOnLineInfoStatus entries that adds no members.
 */
using System;

namespace FriendGraph.Model
{
	[Serializable]
	public class OnlineLocationsAndStatuses : DataContainer<UserOnLineInfoStatus>
	{
	}
}
