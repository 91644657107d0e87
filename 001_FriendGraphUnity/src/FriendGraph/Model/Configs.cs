using UnityEngine;

namespace FriendGraph.Model
{
	/// <summary>Describes the host we should be using for communicating with the server.</summary>
	///
	[CreateAssetMenu(fileName = "Configs", menuName = "Friend Graph Manager/Configs")]
	public class Configs : ScriptableObject
	{
		/// <remarks>Don't renumber, scene assets rely on these.</remarks>
		public enum BE_HostType
		{
			Development = 0,

			Stage,

			Production,

			/// <summary>Host names set by the app (Utility.SetHost).</summary>
			CUSTOM,

			/// <summary>
			/// BetaDevelopment comes after CUSTOM, so its value is 4; add new values after it.
			/// </summary>
			BetaDevelopment,

			/// <summary>
			/// Aliases share the values 0 and 2 and add no new serialized value.
			/// </summary>
			DEV = Development,
			PROD = Production
		}

		/// <summary>Require to differential-commnunity REST CAll</summary>
		public enum BE_ServiceType
		{
			/// <summary>Community</summary>
			///
			Community = 0,

			/// <summary>User profile sync</summary>
			///
			Sync,

			/// <summary>Community business</summary>
			///
			CommunityBusiness
		}

		[SerializeField] private BE_HostType _communityType;
		[SerializeField] private BE_HostType _syncType;
		public BE_HostType CommunityHost { get => _communityType; set => _communityType = value; }
		public BE_HostType SyncHost { get => _syncType; set => _syncType = value; }
	}
}
