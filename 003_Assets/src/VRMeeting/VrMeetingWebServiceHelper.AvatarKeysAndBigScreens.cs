/*
 * Builds and sends avatar, big-screen and bookmark web requests. Each public method fills a fresh
 * WebRequestData with the endpoint, API constant, a POST with a JSON body, an optional auth token,
 * the payload and the callbacks, then hands it to WebRequestManager. Avatar and bookmark requests
 * pass the caller's string callback straight through, so callers parse the raw response
 * themselves. Big-screen requests instead store the caller's typed callback in a field and
 * register a private completion method, which filters out empty and null-literal replies, parses
 * the JSON into Session types and then invokes the stored callback. Each kind of big-screen
 * request has one callback field, so a new request of that kind replaces the callback of one still
 * in flight.
 */
using UnityEngine;

namespace VRMeeting
{
	public partial class VrMeetingWebServiceHelper
	{
		#region AR
		/// <summary>
		/// Has the shape of a string callback, so it can be set as the m_Cb of a WebRequestData. It
		/// parses the reply into Session.ReturnedAvatarData and forwards the avatar data and key to
		/// GetAvatarDataByKeyDelegate.
		/// </summary>
		private void GetAvatarDataByKeyStringCb(string inStr)
		{
			// An empty or null reply is logged as an error and dropped, so the delegate never
			// fires for it.
			if (string.IsNullOrEmpty(inStr))
			{
				Debug.LogError("[VrMeetingWebServiceHelper][GetAvatarDataByKeyStringCb] Return string is null or empty");
				return;
			}

			// JsonUtility maps JSON fields onto the serializable fields of ReturnedAvatarData by
			// name, and any field missing from the JSON keeps its default value.
			Session.ReturnedAvatarData aReturnedAvatarData = JsonUtility.FromJson<Session.ReturnedAvatarData>(inStr);

			// On a null result the method logs the whole raw string, then returns without
			// notifying anyone.
			if (aReturnedAvatarData == null)
			{
				Debug.LogError("[VrMeetingWebServiceHelper][GetAvatarDataByKeyStringCb] Return string is not valid format, str : " + inStr);
				return;
			}

			// notify avatar module to set avatar
			if (GetAvatarDataByKeyDelegate != null)
			{
				// The null check covers the case where nothing has subscribed. Subscribers receive
				// the avatar data as the first argument and the key as the second.
				GetAvatarDataByKeyDelegate(aReturnedAvatarData.avatarData, aReturnedAvatarData.avatarKey);
			}
		}

		// Web API - DownloadAvatarFaceTextureByKeyRequest
		public void DownloadAvatarFaceTextureByKeyRequest(Session.DownloadAvatarTextureByKeyInputData inData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDownloadCb, CallbackDefs.StringDelegate inErrorCb, int inTimeout = 20)
		{
			// Goes through DownloadFile rather than ExecuteWebRequest, and it also stores
			// inDownloadCb as m_WebRequestDownloadComplete. inTimeout defaults to 20 and is copied
			// to m_TimeOut, which the other requests here leave unset.
			WebRequestData aWebRequestData = new WebRequestData();
			// Every avatar request targets AccessAvatarDataUrl with POST and JSON, so only the API
			// constant, the input type and the dispatch call tell them apart.
			aWebRequestData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
			aWebRequestData.m_Api = DOWNLOAD_AVATAR_FACE_TEXTURE_BY_KEY;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			// Each link from the data manager instance down to the profile is checked, so a
			// missing user or profile skips the token instead of throwing. The request is still
			// sent, just without m_AuthToken, and every method below repeats this guard.
			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = inCb;
			aWebRequestData.m_ErrorCb = inErrorCb;
			// Only this request sets a download-complete handler; the others rely on m_Cb and
			// m_ErrorCb alone.
			aWebRequestData.m_WebRequestDownloadComplete = inDownloadCb;
			aWebRequestData.m_TimeOut = inTimeout;
			WebRequestManager.Instance.DownloadFile(aWebRequestData);
		}

		// Web API - UpdateAvatarDataByTellemexRequest
		public void UpdateAvatarDataByTellemexRequest(Session.UpdateAvatarInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			// The caller's callbacks receive the raw response string unparsed; no field of this
			// class is touched, so concurrent calls do not interfere.
			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
			aWebRequestData.m_Api = UPDATE_AVATAR_DATA_BY_TELLEMEX_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = inCb;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		// Web API - UpdateAvatarDataByAvatarKeyRequest
		public void UpdateAvatarDataByAvatarKeyRequest(Session.UpdateAvatarByKeyInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			// Differs from UpdateAvatarDataByTellemexRequest only in taking
			// UpdateAvatarByKeyInputData and in its API constant.
			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
			aWebRequestData.m_Api = UPDATE_AVATAR_DATA_BY_AVATAR_KEY_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = inCb;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		// Web API - UpdatePresetAvatarDataByAvatarKeyRequest
		public void UpdatePresetAvatarDataByAvatarKeyRequest(Session.UpdateAvatarByKeyInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			// Takes the same UpdateAvatarByKeyInputData as UpdateAvatarDataByAvatarKeyRequest, so
			// one payload can go to either endpoint; the API constant alone selects the preset
			// one.
			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
			aWebRequestData.m_Api = UPDATE_PRESET_AVATAR_DATA_BY_AVATAR_KEY_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = inCb;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		// Web API - ClearAvatarDataRequest
		public void ClearAvatarDataRequest(Session.RetrieveUserAvatarByKeyInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			// Takes RetrieveUserAvatarByKeyInputData, while ClearAvatarDataByTellemexRequest and
			// UnRegisterAvatarKeyAndTellemexRequest take RetrieveUserAvatarInputData. The input
			// type has to match the endpoint chosen by the API constant.
			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
			aWebRequestData.m_Api = CLEAR_AVATAR_DATA_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = inCb;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		// Web API - ClearAvatarDataByTellemexRequest
		public void ClearAvatarDataByTellemexRequest(Session.RetrieveUserAvatarInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
			aWebRequestData.m_Api = CLEAR_AVATAR_DATA_BY_TELLEMEX_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = inCb;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		// Web API - RegisterAvatarKeyAndTellemexRequest
		public void RegisterAvatarKeyAndTellemexRequest(Session.RegisterAvatarKeyAndTellemexInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			// Among the avatar requests this is the only one dispatched through ExecuteImmediately
			// instead of ExecuteWebRequest. That call is its only visible difference from the
			// others, so keep it when editing.
			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
			aWebRequestData.m_Api = REGISTER_AVATAR_KEY_AND_TELLEMEX_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = inCb;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteImmediately(aWebRequestData);
		}

		// Web API - UnRegisterAvatarKeyAndTellemexRequest
		public void UnRegisterAvatarKeyAndTellemexRequest(Session.RetrieveUserAvatarInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			// Uses the same input type as ClearAvatarDataByTellemexRequest. Unlike its registering
			// counterpart above, it is sent with ExecuteWebRequest.
			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
			aWebRequestData.m_Api = UNREGISTER_AVATAR_KEY_AND_TELLEMEX_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = inCb;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		// Web API - GetContentRoomBigScreenData
		public void GetContentRoomBigScreenDataRequest(Session.RetrieveContentRoomData inData, GetContentRoomBigScreenCb inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			Debug.Log("[VrMeetingWebServiceHelper::GetContentRoomBigScreenDataRequest]");

			// The callback is stored before sending so that OnGetContentRoomBigScreenComplete can
			// read it when the reply arrives. A second call made before then overwrites it, and
			// the completion method reads the field only when it runs, so both replies reach the
			// newer callback.
			getContentRoomBigScreenCb = inCb;

			WebRequestData aWebRequestData = new WebRequestData();
			// m_Url is left unset for every big-screen request, whereas the avatar and bookmark
			// requests set it explicitly.
			aWebRequestData.m_Api = GET_BIGSCREEN_DATA_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			// The manager receives the private completion method, not inCb; that method turns the
			// string into BigScreenData before calling inCb. Failures skip this step and go
			// straight to inErrorCb.
			aWebRequestData.m_Cb = OnGetContentRoomBigScreenComplete;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		/// <summary>
		/// Handles a successful get in three cases. An empty or null string does nothing after the
		/// log, the JSON literal null or an empty JSON string only logs, and anything else is
		/// parsed and delivered.
		/// </summary>
		private void OnGetContentRoomBigScreenComplete(string inStr)
		{
			Debug.Log("[VrMeetingWebServiceHelper::OnGetContentRoomBigScreenComplete] str : " + inStr);
			if (!string.IsNullOrEmpty(inStr))
			{
				// The verbatim literal is two double-quote characters, the JSON form of an empty
				// string. Together with the literal null it marks a room with no big-screen data,
				// and in both cases the stored callback is not called.
				if (inStr == "null" || inStr == @"""""")
				{
					Debug.Log("[VrMeetingWebServiceHelper::OnGetContentRoomBigScreenComplete] current big screen data is null");
				}
				else
				{
					// The body is expected to be one JSON object whose fields match BigScreenData.
					// List replies are handled by the screens variant, which wraps them first.
					Session.BigScreenData aBigScreenData = JsonUtility.FromJson<Session.BigScreenData>(inStr);
					if (aBigScreenData == null)
					{
						Debug.LogError("[VrMeetingWebServiceHelper::OnGetContentRoomBigScreenComplete] current big screen data is null");
					}
					// The callback runs with the parsed value even after the error log above, so
					// receivers should accept a null BigScreenData.
					if (getContentRoomBigScreenCb != null)
					{
						getContentRoomBigScreenCb(aBigScreenData);
					}
				}
			}
		}

		// Web API - GetContentRoomBigScreenDataScreensRequest
		public void GetContentRoomBigScreenDataScreensRequest(Session.RetrieveContentRoomDataScreens inData, GetContentRoomBigScreensCb inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			// Follows the same flow as GetContentRoomBigScreenDataRequest against the screens
			// endpoint. The reply there is a list, and it reaches the caller as BigScreenDatas
			// through getContentRoomBigScreenScreensCb.
			Debug.Log("[VrMeetingWebServiceHelper::GetContentRoomBigScreenDataScreensRequest]");

			getContentRoomBigScreenScreensCb = inCb;

			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Api = GET_BIGSCREEN_DATA_SCREENS_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = OnGetContentRoomBigScreenScreensComplete;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		/// <summary>
		/// Uses the same empty, null-literal and empty-JSON-string filter as the single get, but it
		/// logs without the body.
		/// </summary>
		private void OnGetContentRoomBigScreenScreensComplete(string inStr)
		{
			Debug.Log("[VrMeetingWebServiceHelper::OnGetContentRoomBigScreenScreensComplete]");
			if (!string.IsNullOrEmpty(inStr))
			{
				if (inStr == "null" || inStr == @"""""")
				{
					Debug.Log("[VrMeetingWebServiceHelper::OnGetContentRoomBigScreenScreensComplete] current big screen data is null");
				}
				else
				{
					// JsonUtility cannot parse a JSON array at the top level, so the body is
					// wrapped in an object whose key must match a field named screens in
					// BigScreenDatas. For example, [{...},{...}] becomes
					// {"screens":[{...},{...}]}, and the two entries fill that list.
					inStr = "{\"screens\":" + inStr + "}";
					Session.BigScreenDatas aBigScreenDatas = JsonUtility.FromJson<Session.BigScreenDatas>(inStr);
					if (aBigScreenDatas == null)
					{
						Debug.LogError("[VrMeetingWebServiceHelper::OnGetContentRoomBigScreenComplete] current big screen data is null");
					}
					// As with the single get, the callback receives the parsed value whether or
					// not it is null.
					if (getContentRoomBigScreenScreensCb != null)
					{
						getContentRoomBigScreenScreensCb(aBigScreenDatas);
					}
				}
			}
		}

		// Web API - SetContentRoomBigScreenData
		public void SetContentRoomBigScreenDataRequest(Session.UpdateContentRoomBigScreenData inData, SetContentRoomBigScreenCb inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			Debug.Log("[VrMeetingWebServiceHelper::SetContentRoomBigScreenDataRequest]");

			// Set requests keep callback fields separate from the get callbacks, so a pending get
			// and a pending set do not replace each other's callbacks.
			setContentRoomBigScreenCb = inCb;

			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Api = SET_BIGSCREEN_DATA_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			// The reply is parsed into BigScreenData, the same type the get request yields, and is
			// delivered through setContentRoomBigScreenCb.
			aWebRequestData.m_Cb = OnSetContentRoomBigScreenComplete;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		/// <summary>
		/// Applies the same three cases as the get handler; only a reply that is neither empty nor
		/// a null literal reaches the stored set callback.
		/// </summary>
		private void OnSetContentRoomBigScreenComplete(string inStr)
		{
			Debug.Log("[VrMeetingWebServiceHelper::OnSetContentRoomBigScreenComplete] str : " + inStr);
			if (!string.IsNullOrEmpty(inStr))
			{
				if (inStr == "null" || inStr == @"""""")
				{
					Debug.Log("[VrMeetingWebServiceHelper::OnSetContentRoomBigScreenComplete] current big screen data is null");
				}
				else
				{
					Session.BigScreenData aBigScreenData = JsonUtility.FromJson<Session.BigScreenData>(inStr);
					if (aBigScreenData == null)
					{
						Debug.LogError("[VrMeetingWebServiceHelper::OnSetContentRoomBigScreenComplete] current big screen data is null");
					}
					if (setContentRoomBigScreenCb != null)
					{
						setContentRoomBigScreenCb(aBigScreenData);
					}
				}
			}
		}

		// Web API - SetContentRoomBigScreenDataScreens
		public void SetContentRoomBigScreenDataScreensRequest(Session.UpdateContentRoomBigScreenDataScreens inData, SetContentRoomBigScreenCb inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			Debug.Log("[VrMeetingWebServiceHelper::SetContentRoomBigScreenDataScreensRequest]");

			// Accepts the same SetContentRoomBigScreenCb type as
			// SetContentRoomBigScreenDataRequest but keeps it in setContentRoomBigScreenScreensCb,
			// so the single and screens variants can be pending at once.
			setContentRoomBigScreenScreensCb = inCb;

			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Api = SET_BIGSCREEN_DATA_SCREENS_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = OnSetContentRoomBigScreenScreensComplete;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		private void OnSetContentRoomBigScreenScreensComplete(string inStr)
		{
			Debug.Log("[VrMeetingWebServiceHelper::OnSetContentRoomBigScreenScreensComplete] str : " + inStr);
			if (!string.IsNullOrEmpty(inStr))
			{
				if (inStr == "null" || inStr == @"""""")
				{
					Debug.Log("[VrMeetingWebServiceHelper::OnSetContentRoomBigScreenScreensComplete] current big screen data is null");
				}
				else
				{
					// The request carries a screens payload, but the reply is parsed as one
					// BigScreenData object without the list wrapping used for get-screens. The
					// server's answer therefore has to be a single object here.
					Session.BigScreenData aBigScreenData = JsonUtility.FromJson<Session.BigScreenData>(inStr);
					if (aBigScreenData == null)
					{
						Debug.LogError("[VrMeetingWebServiceHelper::OnSetContentRoomBigScreenScreensComplete] current big screen data is null");
					}
					if (setContentRoomBigScreenScreensCb != null)
					{
						setContentRoomBigScreenScreensCb(aBigScreenData);
					}
				}
			}
		}

		// Web API - GetContentRoomExtraBigScreenData
		public void GetContentRoomExtraBigScreenDataRequest(Session.RetrieveContentRoomData inData, GetContentRoomExtraBigScreenCb inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			Debug.Log("[VrMeetingWebServiceHelper::GetContentRoomExtraBigScreenDataRequest]");

			// The extra big-screen requests repeat the big-screen flow against the webview API
			// constants, each with its own callback field. Extra and regular screens can therefore
			// be fetched at the same time without replacing each other's callbacks.
			getContentRoomExtraBigScreenCb = inCb;

			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Api = GET_WEBVIEW_BIGSCREEN_DATA_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = OnGetContentRoomExtraBigScreenComplete;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		/// <summary>
		/// Follows the same rules as OnGetContentRoomBigScreenComplete, but it delivers to
		/// getContentRoomExtraBigScreenCb.
		/// </summary>
		private void OnGetContentRoomExtraBigScreenComplete(string inStr)
		{
			Debug.Log("[VrMeetingWebServiceHelper::OnGetContentRoomExtraBigScreenComplete] str : " + inStr);
			if (!string.IsNullOrEmpty(inStr))
			{
				if (inStr == "null" || inStr == @"""""")
				{
					Debug.Log("[VrMeetingWebServiceHelper::OnGetContentRoomExtraBigScreenComplete] current big screen data is null");
				}
				else
				{
					Session.BigScreenData aBigScreenData = JsonUtility.FromJson<Session.BigScreenData>(inStr);
					if (aBigScreenData == null)
					{
						Debug.LogError("[VrMeetingWebServiceHelper::OnGetContentRoomExtraBigScreenComplete] current big screen data is null");
					}
					if (getContentRoomExtraBigScreenCb != null)
					{
						getContentRoomExtraBigScreenCb(aBigScreenData);
					}
				}
			}
		}

		// Web API - GetContentRoomExtraBigScreenDataScreens
		public void GetContentRoomExtraBigScreenDataScreensRequest(Session.RetrieveContentRoomDataScreens inData, GetContentRoomExtraBigScreenCb inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			Debug.Log("[VrMeetingWebServiceHelper::GetContentRoomExtraBigScreenDataScreensRequest]");

			// Takes the same GetContentRoomExtraBigScreenCb type as the single extra get, but
			// stores it in a separate field.
			getContentRoomExtraBigScreenScreensCb = inCb;

			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Api = GET_WEBVIEW_BIGSCREEN_DATA_SCREENS_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = OnGetContentRoomExtraBigScreenScreensComplete;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		private void OnGetContentRoomExtraBigScreenScreensComplete(string inStr)
		{
			Debug.Log("[VrMeetingWebServiceHelper::OnGetContentRoomExtraBigScreenScreensComplete] str : " + inStr);
			if (!string.IsNullOrEmpty(inStr))
			{
				if (inStr == "null" || inStr == @"""""")
				{
					Debug.Log("[VrMeetingWebServiceHelper::OnGetContentRoomExtraBigScreenScreensComplete] current big screen data is null");
				}
			}
		}

		// Web API - SetContentRoomExtraBigScreenData
		public void SetContentRoomExtraBigScreenDataRequest(Session.UpdateContentRoomBigScreenData inData, SetContentRoomExtraBigScreenCb inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			Debug.Log("[VrMeetingWebServiceHelper::SetContentRoomExtraBigScreenDataRequest]");

			// Only OnSetContentRoomExtraBigScreenComplete reads this field, when the set reply
			// arrives.
			setContentRoomExtraBigScreenCb = inCb;

			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Api = SET_WEBVIEW_BIGSCREEN_DATA_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = OnSetContentRoomExtraBigScreenComplete;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		private void OnSetContentRoomExtraBigScreenComplete(string inStr)
		{
			Debug.Log("[VrMeetingWebServiceHelper::OnSetContentRoomExtraBigScreenComplete] str : " + inStr);
			if (!string.IsNullOrEmpty(inStr))
			{
				if (inStr == "null" || inStr == @"""""")
				{
					Debug.Log("[VrMeetingWebServiceHelper::OnSetContentRoomExtraBigScreenComplete] current big screen data is null");
				}
				else
				{
					// Follows the same parsing rule as the regular set: one BigScreenData object,
					// and the callback is invoked even when the result is null.
					Session.BigScreenData aBigScreenData = JsonUtility.FromJson<Session.BigScreenData>(inStr);
					if (aBigScreenData == null)
					{
						Debug.LogError("[VrMeetingWebServiceHelper::OnSetContentRoomExtraBigScreenComplete] current big screen data is null");
					}
					if (setContentRoomExtraBigScreenCb != null)
					{
						setContentRoomExtraBigScreenCb(aBigScreenData);
					}
				}
			}
		}

		// Web API - SetContentRoomExtraBigScreenDataScreens
		public void SetContentRoomExtraBigScreenDataScreensRequest(Session.UpdateContentRoomBigScreenDataScreens inData, SetContentRoomExtraBigScreenCb inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			Debug.Log("[VrMeetingWebServiceHelper::SetContentRoomExtraBigScreenDataScreensRequest]");

			setContentRoomExtraBigScreenScreensCb = inCb;

			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Api = SET_WEBVIEW_BIGSCREEN_DATA_SCREENS_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = OnSetContentRoomExtraBigScreenScreensComplete;
			aWebRequestData.m_ErrorCb = inErrorCb;
			WebRequestManager.Instance.ExecuteWebRequest(aWebRequestData);
		}

		private void OnSetContentRoomExtraBigScreenScreensComplete(string inStr)
		{
			Debug.Log("[VrMeetingWebServiceHelper::OnSetContentRoomExtraBigScreenScreensComplete] str : " + inStr);
			if (!string.IsNullOrEmpty(inStr))
			{
				if (inStr == "null" || inStr == @"""""")
				{
					Debug.Log("[VrMeetingWebServiceHelper::OnSetContentRoomExtraBigScreenScreensComplete] current big screen data is null");
				}
			}
		}

		// Web API - Book Mark
		public void GetBookMarkDataRequest(Session.RetrieveUserBookMarkInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			// Bookmark data is requested from LoginServerUrl rather than the avatar endpoint, and
			// like avatar registration it is dispatched with ExecuteImmediately.
			WebRequestData aWebRequestData = new WebRequestData();
			aWebRequestData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
			aWebRequestData.m_Api = GET_BOOK_MARK_DATA_WEB_API;
			aWebRequestData.m_Method = WEB_REQUEST_METHOD.Post;
			aWebRequestData.m_UseJson = true;

			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				aWebRequestData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			// The running client's full version is written into inData before it becomes the
			// payload, so any version value the caller passed in is replaced.
			inData.version = Version.GetFullVersion();
			aWebRequestData.m_Data = inData;
			aWebRequestData.m_Cb = inCb;
			aWebRequestData.m_ErrorCb = inErrorCb;
			// The raw response string goes to inCb unparsed, so callers deserialize the bookmark
			// data themselves.
			WebRequestManager.Instance.ExecuteImmediately(aWebRequestData);
		}
		#endregion
	}
}
