using System;

namespace FriendGraph.Model
{
	/// <summary>Container that describes the amount of requests the user has made.</summary>
	///
	[Serializable]
	public class FriendSendReceiveRequests : IFriendSendReceiveRequests
	{
		/// <summary>
		/// Unity serialization skips auto-properties and interface-typed members, so these are set
		/// in code.
		/// </summary>
		public IUsers Send { get; set; }

		public IUsers Receive { get; set; }
	}
}
