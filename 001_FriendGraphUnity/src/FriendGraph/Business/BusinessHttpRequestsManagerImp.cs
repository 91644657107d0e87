/*
 * Builds authenticated requests for the community business service. The header override stamps an
 * outgoing request with the session's account ID and token. CreateUser posts a new user's profile
 * text and privacy flags to the business user endpoint and returns the reply read as a UserStatus.
 */
using System.Threading.Tasks;
using FriendGraph.Model;
using UnityEngine.Networking;

namespace FriendGraph.Business
{
	/// <summary>HTTP request manager for the community business service.</summary>
	///
	public class BusinessHttpRequestsManagerImp : AbstractHttpRequestManager
	{
		protected override void ConfigRequestAuthHeader(IUserCertification sessionCertification, UnityWebRequest req)
		{
			string accountId = sessionCertification.AccountID;
			// The account ID goes through Utility.CheckAccountID before its header is set, and the
			// token gets the same check just before the AuthKey header.
			Utility.CheckAccountID(accountId);
			req.SetRequestHeader("X-BRARIBEX-Account-Id", accountId);

			string token = sessionCertification.BRARIBEXToken;
			Utility.CheckBRARIBEXToken(token);
			req.SetRequestHeader("AuthKey", token);
		}

		internal async Task<UserStatus> CreateUser(IUserCertification sessionCertification, string name, string preferredUsername, string summary, bool searchable, bool showOnlineLocation, bool showOnlineStatus, bool listFriend, bool uploadAccept, bool messageNotification)
		{
			string url = HostNameCommunityBusiness + "/api/community-business/v1/braribex/user";
			var body = new
			{
				listFriend,
				messageNotification,
				uploadAccept,
				name,
				preferredUsername,
				searchable,
				showOnlineLocation,
				showOnlineStatus,
				summary
			};

			return await PostJsonRequestWithResponse<UserStatus>(sessionCertification, url, body, new UserStatus());
		}
	}
}
