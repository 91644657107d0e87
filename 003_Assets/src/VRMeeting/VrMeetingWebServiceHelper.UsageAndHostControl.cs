/*
 * Builds and sends the helper's HTTP requests for free-user usage, network and reachability
 * checks, host-control settings, media tokens, meeting-minutes uploads and minutes status, all
 * through the shared WebRequestManager instance. Each request method fills a WebRequestData with
 * an API path, HTTP method, JSON flag, payload and callbacks. Most methods also attach the current
 * user's profile token when the VRMeetingDataManager chain down to Profile is present. Most pass
 * the caller's callbacks straight to the manager. The consume-usage and media-token paths instead
 * keep the caller's callbacks in instance fields and route the raw reply through private handlers
 * that parse it first. Each stored field holds one pending caller, so a second request of the same
 * kind sent before the first reply replaces the earlier callback.
 */
using VRMeeting;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using UniRx;
using Google.Protobuf.WellKnownTypes;
using VRMeeting.Session;
using CommonComponent;
using VRMeeting.Data;
using Unity.VisualScripting;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        // free user modes

        // GetUserRemainingUsageRequestStringCb - NOTE : only support FreeUser now
        void GetUserRemainingUsageRequestStringCb(string inStr)
        {
            // Success handler for the remaining-usage request: parses the raw reply, hands the
            // result to the stored remainingUsageCb, then clears the field so a late or repeated
            // reply finds no callback to invoke.
            Debug.Log("[VrMeetingWebServiceHelperForFreeUsage][GetUserRemainingUsageRequestStringCb][Enter]");

            // Starts as null before the try, so a parse exception and a null parse result both
            // reach the else branch below.
            FreeUserRemaingUsageData remainingUsageData = null;
            // parse json
            try
            {
                // JsonUtility fills only the fields that FreeUserRemaingUsageData exposes to Unity
                // serialization; keys in the reply with no matching field are ignored.
                remainingUsageData = UnityEngine.JsonUtility.FromJson<FreeUserRemaingUsageData>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError("[VrMeetingWebServiceHelperForFreeUsage][GetUserRemainingUsageRequestStringCb] Unable to parse return string, raw str : " + inStr + ", e : " + e.Message);
                // On a parse exception the caller gets a null argument and the field is cleared.
                // Execution then continues, so the else branch below logs a second error for the
                // same reply.
                if (null != remainingUsageCb)
                {
                    remainingUsageCb(null);
                    remainingUsageCb = null;
                }
            }

            // A null result without an exception only logs; in that case the stored callback is
            // neither invoked nor cleared.
            if (null != remainingUsageData)
            {
                if (null != remainingUsageCb)
                {
                    remainingUsageCb(remainingUsageData);
                    // Cleared after the call so the callback fires once per reply; the next
                    // request has to set the field again.
                    remainingUsageCb = null;
                }
            }
            else
            {
                Debug.LogError("[VrMeetingWebServiceHelperForFreeUsage][GetUserRemainingUsageRequestStringCb] Return string cannot be parsed, raw str : " + inStr);
            }

            Debug.Log("[VrMeetingWebServiceHelperForFreeUsage][GetUserRemainingUsageRequestStringCb][Leave]");
        }

        // ConsumeUserUsageRequest - NOTE : only support FreeUser now
        public void ConsumeUserUsageRequest(FreeUserConsumeUsageData inData, FreeUserRemainingUsageDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // Posts the caller's consume-usage payload and sends the reply through
            // ConsumeUserUsageRequestStringCb, which delivers the parsed remaining usage to inCb.
            Debug.Log("[VrMeetingWebServiceHelperForFreeUsage][ConsumeUserUsageRequest][Enter]");

            // Stored before the request is queued so the handler can find it when the reply
            // arrives. A second call before that reply overwrites it, and the earlier caller is
            // never called back.
            consumeUsageCb = inCb;

            WebRequestData data = new WebRequestData();
            // Unlike the host-control requests below, this one names its target explicitly: the
            // manager's login server URL.
            data.m_Url = ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            data.m_Api = CONSUME_USER_USAGE_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true;
            // Every link from the manager instance down to Profile is checked. If any link is
            // null, the request is still sent, but without an auth token set here.
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = inData;
            // The private handler receives the raw string instead of inCb, so parsing and the
            // one-shot clearing stay in this class.
            data.m_Cb = ConsumeUserUsageRequestStringCb;
            // Errors go straight to inErrorCb and bypass consumeUsageCb, which stays set after a
            // failed request until the next call replaces it.
            data.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);

            Debug.Log("[VrMeetingWebServiceHelperForFreeUsage][ConsumeUserUsageRequest][Leave]");
        }

        /// <summary>
        /// Mirrors GetUserRemainingUsageRequestStringCb for the consume reply: parse with
        /// JsonUtility, pass the result (or null) to consumeUsageCb, then clear it. It writes no
        /// enter or leave log lines.
        /// </summary>
        void ConsumeUserUsageRequestStringCb(string inStr)
        {
            FreeUserRemaingUsageData remainingUsageData = null;
            // parse json
            try
            {
                remainingUsageData = UnityEngine.JsonUtility.FromJson<FreeUserRemaingUsageData>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError("[VrMeetingWebServiceHelperForFreeUsage][ConsumeUserUsageRequestStringCb] Unable to parse return string, raw str : " + inStr + ", e : " + e.Message);
                // A malformed reply gives the caller a null argument. The else branch below then
                // logs again, because the result is still null.
                if (null != consumeUsageCb)
                {
                    consumeUsageCb(null);
                    consumeUsageCb = null;
                }
            }

            // If parsing returns null without throwing, consumeUsageCb is not called and stays
            // set.
            if (null != remainingUsageData)
            {
                if (null != consumeUsageCb)
                {
                    consumeUsageCb(remainingUsageData);
                    consumeUsageCb = null;
                }
            }
            else
            {
                Debug.LogError("[VrMeetingWebServiceHelperForFreeUsage][ConsumeUserUsageRequestStringCb] Return string cannot be parsed, raw str : " + inStr);
            }
        }

        // CheckSpeedRequest - check speed while entering area selector
        public void CheckSpeedRequest(string inRootUrl,
                                        CheckSpeedInputData inData,
                                        CallbackDefs.StringDelegate inCb,
                                        CallbackDefs.StringDelegate inErrorCb)
        {

            // Posts to inRootUrl, so the caller picks the target server instead of reading one
            // from the manager. The auth token is attached as in the other JSON posts.
            Debug.Log("[VrMeetingWebServiceHelper][CheckSpeedRequest][Enter]");

            WebRequestData data = new WebRequestData();
            data.m_Url = inRootUrl;
            Debug.Log("[VrMeetingWebServiceHelper][CheckSpeedRequest] Assigned url : " + inRootUrl);
            data.m_Api = CHECK_SPEED_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = inData;
            data.m_Cb = inCb;
            data.m_ErrorCb = inErrorCb;
            // This is the only request in this file that sets m_withResponseTime. Its effect is
            // handled inside WebRequestManager, and the caller's callbacks pass through unchanged.
            data.m_withResponseTime = true;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);

            Debug.Log("[VrMeetingWebServiceHelper][CheckSpeedRequest][Leave]");
        }

        /// <summary>
        /// GET against the manager's area-selector URL with no body and no auth token, so it does
        /// not depend on the user data chain being filled in.
        /// </summary>
        public void CheckHealthRequest(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[VrMeetingWebServiceHelper][CheckHealthRequest][Enter]");

            WebRequestData data = new WebRequestData();
            data.m_Url = ManagerComponent<WebRequestManager>.Instance.MeetingAreaSelectorUrl;
            data.m_Api = CHECK_HEALTH_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Get;
            data.m_UseJson = false;
            data.m_Data = null;
            data.m_Cb = inCb;
            data.m_ErrorCb = inErrorCb;
            // Retry count 2 and timeout 3 are passed to the manager as they are. Only this method
            // and CheckExtURLRequest set these fields in this file.
            data.m_Retry = 2;
            data.m_TimeOut = 3;
            // Uses ExecuteImmediately instead of ExecuteWebRequest, which the JSON requests in
            // this file use.
            ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(data);

            Debug.Log("[VrMeetingWebServiceHelper][CheckHealthRequest][Leave]");
        }

        /// <summary>
        /// Calls CheckExtURLRequest with the EXTERNAL_GOOGLE_URL constant, wrapped in its own enter
        /// and leave logs.
        /// </summary>
        public void CheckGoogleRequest(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[VrMeetingWebServiceHelper][CheckGoogleRequest][Enter]");

            CheckExtURLRequest(EXTERNAL_GOOGLE_URL, inCb, inErrorCb);

            Debug.Log("[VrMeetingWebServiceHelper][CheckGoogleRequest][Leave]");
        }

        /// <summary>
        /// Same as CheckGoogleRequest, but with the EXTERNAL_BAIDU_URL constant.
        /// </summary>
        public void CheckBaiduRequest(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[VrMeetingWebServiceHelper][CheckBaiduRequest][Enter]");

            CheckExtURLRequest(EXTERNAL_BAIDU_URL, inCb, inErrorCb);

            Debug.Log("[VrMeetingWebServiceHelper][CheckBaiduRequest][Leave]");
        }

        /// <summary>
        /// Reachability probe to any host: a GET to extURL with the same retry and timeout values
        /// as CheckHealthRequest. No auth token is attached, so the user's token is not sent to an
        /// outside host.
        /// </summary>
        public void CheckExtURLRequest(string extURL, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[VrMeetingWebServiceHelper][CheckExtURLRequest][Enter]");

            WebRequestData data = new WebRequestData();
            data.m_Url = extURL;
            // The API part is empty, so extURL alone has to name the full target.
            data.m_Api = string.Empty;
            data.m_Method = WEB_REQUEST_METHOD.Get;
            data.m_UseJson = false;
            data.m_Data = null;
            data.m_Cb = inCb;
            data.m_ErrorCb = inErrorCb;
            data.m_Retry = 2;
            data.m_TimeOut = 3;
            ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(data);

            Debug.Log("[VrMeetingWebServiceHelper][CheckExtURLRequest][Leave]");
        }

        // GetHostControlDataRequest
        public void GetHostControlDataRequest(GetHostControlInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// The host-control requests below share one shape: a POST with a JSON body, the user's
			// token when available, and the caller's callbacks passed through untouched. m_Url is
			// never assigned in them, unlike in the usage, speed, health and external checks, so
			// they rely on WebRequestData's default for it.
			WebRequestData data = new WebRequestData();
			data.m_Api = GET_HOST_CONTROL_DATA_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// SetHostControlDataRequest
		public void SetHostControlDataRequest(SetHostControlInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Same as GetHostControlDataRequest, but posts a SetHostControlInputModel to
			// SET_HOST_CONTROL_DATA_WEB_API.
			WebRequestData data = new WebRequestData();
			data.m_Api = SET_HOST_CONTROL_DATA_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// ClearHostControlDataRequest
		public void ClearHostControlDataRequest(SetHostControlInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Takes the same SetHostControlInputModel type as the set request; only the API
			// constant differs.
			WebRequestData data = new WebRequestData();
			data.m_Api = CLEAR_HOST_CONTROL_DATA_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// SetHostControlIndividualUserMute
		public void SetHostControlIndividualUserMute(SetHostControlIndividualInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// First of the per-user host-control setters. Each posts a
			// SetHostControlIndividualInputModel and differs from the others only in its API
			// constant, so a new per-user lock can follow this same template.
			WebRequestData data = new WebRequestData();
			data.m_Api = SET_HOST_CONTROL_INDIVIDUAL_USER_MUTE_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// SetHostControlIndividualUserLockTeleport
		public void SetHostControlIndividualUserLockTeleport(SetHostControlIndividualInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Per-user teleport lock, built on the same template as
			// SetHostControlIndividualUserMute.
			WebRequestData data = new WebRequestData();
			data.m_Api = SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_TELEPORT_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

        // SetHostControlIndividualUserLockShare
        public void SetHostControlIndividualUserLockShare(SetHostControlIndividualInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Per-user share lock. Its reply string goes to inCb unparsed, as with the other
            // setters.
            WebRequestData data = new WebRequestData();
            data.m_Api = SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_SHARE_WEB_API;
            data.m_Method = WEB_REQUEST_METHOD.Post;
            data.m_UseJson = true;
            if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            data.m_Data = inData;
            data.m_Cb = inCb;
            data.m_ErrorCb = inErrCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
        }

        // SetHostControlIndividualUserLockToSeat
        public void SetHostControlIndividualUserLockToSeat(SetHostControlIndividualInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Per-user lock-to-seat setter; same payload type and callback flow as the setters
			// above.
			WebRequestData data = new WebRequestData();
			data.m_Api = SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_TO_SEAT_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// SetHostControlIndividualUserLockSnapshot
		public void SetHostControlIndividualUserLockSnapshot(SetHostControlIndividualInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Per-user snapshot lock; only SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_SNAPSHOT_WEB_API
			// distinguishes it.
			WebRequestData data = new WebRequestData();
			data.m_Api = SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_SNAPSHOT_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// SetHostControlIndividualUserLockAnnotation
		public void SetHostControlIndividualUserLockAnnotation(SetHostControlIndividualInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Per-user annotation lock; same template.
			WebRequestData data = new WebRequestData();
			data.m_Api = SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_ANNOTATION_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// SetHostControlIndividualUserLockEmoji
		public void SetHostControlIndividualUserLockEmoji(SetHostControlIndividualInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Per-user emoji lock; same template.
			WebRequestData data = new WebRequestData();
			data.m_Api = SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_EMOJI_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// SetHostControlIndividualUserLockDrawingPen
		public void SetHostControlIndividualUserLockDrawingPen(SetHostControlIndividualInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Per-user drawing-pen lock; same template.
			WebRequestData data = new WebRequestData();
			data.m_Api = SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_DRAWINGPEN_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// SetHostControlIndividualUserLockLaserPen
		public void SetHostControlIndividualUserLockLaserPen(SetHostControlIndividualInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Per-user laser-pen lock and the last of the setters; same template.
			WebRequestData data = new WebRequestData();
			data.m_Api = SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_LASERPEN_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// GetHostControlIndividualUserLockStatus
		public void GetHostControlIndividualUserLockStatus(GetHostControleIndividualInputModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Reads per-user host-control state. Its input type,
			// GetHostControleIndividualInputModel, is a different class from the one the setters
			// take, and the reply string goes to inCb unparsed.
			WebRequestData data = new WebRequestData();
			data.m_Api = GET_HOST_CONTROL_INDIVIDUAL_USER_DATA_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// CheckHostCodeValidRequest
		public void CheckHostCodeValidRequest(CheckHostCodeModel inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Host-code validity check. The reply string reaches inCb unparsed, so the caller
			// interprets the result.
			WebRequestData data = new WebRequestData();
			data.m_Api = CHECK_HOST_CODE_VALID_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}

		// Get media token
		public void GetMediaTokenRequest(string inAssetInfoId, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			// Both caller callbacks are kept in fields because the private handlers below need
			// them. They are not cleared after use, so they stay until the next call replaces
			// them.
			getMediaTokenRequestCb = inCb;
			getMediaTokenRequestErrorCb = inErrorCb;
			WebRequestData data = new WebRequestData();
			// The id is concatenated into the query as it is, without URL escaping. For example,
			// inAssetInfoId "42" gives "meetingroom/getmediatoken?id=42". The path is a literal
			// here, not a constant like the other APIs.
			data.m_Api = "meetingroom/getmediatoken?id=" + inAssetInfoId;
			data.m_Method = WEB_REQUEST_METHOD.Get;
			data.m_UseJson = false;
			// m_IgnoreVersion is set only on this request in this file.
			data.m_IgnoreVersion = true;
			if (null != VRMeetingDataManager.instance &&
                null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me &&
                null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = null;
			data.m_Cb = OnGetMediaTokenComplete;
			data.m_ErrorCb = OnGetMediaTokenError;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}
		private void OnGetMediaTokenComplete(string inStr)
		{
			// Parsed with Newtonsoft instead of JsonUtility, and outside any try/catch, so a
			// malformed body makes DeserializeObject throw out of this handler instead of reaching
			// the error callback.
			MediaTokenModel model = Newtonsoft.Json.JsonConvert.DeserializeObject<MediaTokenModel>(inStr);
			if (null != model)
			{
				// If no success callback is stored, nothing is reported at all, even when the
				// token is empty.
				if (null != getMediaTokenRequestCb)
				{
					// A parsed body with a null or empty token counts as a server error and
					// forwards the model's Message. For example, token "" with Message "expired"
					// gives "Server return error : expired".
					if (string.IsNullOrEmpty(model.token))
					{
						// The log line sits inside this check, so with no error callback stored
						// the failure is not logged either.
						if (null != getMediaTokenRequestErrorCb)
						{
							Debug.LogError("[VrMeetingWebServiceHelper][OnGetMediaTokenComplete] Server return error : " + inStr);
							getMediaTokenRequestErrorCb("Server return error : " + model.Message);
						}
					}
					else
					{
						getMediaTokenRequestCb(model.token);
					}
				}
			}
			else
			{
				// A null model, for example from a body that is the JSON literal null, is reported
				// with the raw reply text.
				Debug.LogError("[VrMeetingWebServiceHelper][OnGetMediaTokenComplete] Server return error : " + inStr);
				if (null != getMediaTokenRequestErrorCb)
				{
					getMediaTokenRequestErrorCb("Server return unknown data : " + inStr);
				}
			}
		}
		/// <summary>
		/// Failure reported by the manager itself; its error text is forwarded to the stored error
		/// callback unchanged.
		/// </summary>
		private void OnGetMediaTokenError(string inStr)
		{
			Debug.LogError("[VrMeetingWebServiceHelper][OnGetMediaTokenError] Server return error : " + inStr);
			if (null != getMediaTokenRequestErrorCb)
			{
				getMediaTokenRequestErrorCb(inStr);
			}
		}

		// UploadAudioRecordingRequest
		public void UploadAudioRecordingRequest(MeetingMinutesAudioWithTokenData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Builds a multipart form instead of a JSON body and sends it with UploadFile. inData
			// must not be null, since its fields are read directly.
			Debug.Log("[VrMeetingWebServiceHelper][UploadAudioRecordingRequest][Enter]");
			WWWForm form = new WWWForm();
			// The form's Token field comes from inData and is separate from the profile auth token
			// set on the request below.
			form.AddField("Token", inData.Token);
			// Folder, UnderFolder and UserName are always in the form. A null or empty value is
			// sent as an empty string, so the server always receives these keys.
			if (string.IsNullOrEmpty(inData.Folder))
			{
				form.AddField("Folder", "");
			}
			else
			{
				form.AddField("Folder", inData.Folder);
			}

			if (string.IsNullOrEmpty(inData.UnderFolder))
			{
				form.AddField("UnderFolder", "");
			}
			else
			{
				form.AddField("UnderFolder", inData.UnderFolder);
			}

			if (string.IsNullOrEmpty(inData.UserName))
			{
				form.AddField("UserName", "");
			}
			else
			{
				form.AddField("UserName", inData.UserName);
			}

			// Falls back to a default language: null or "" becomes "en-US", while a value such as
			// "ja-JP" is sent unchanged.
			if (string.IsNullOrEmpty(inData.LanguageCode))
			{
				form.AddField("LanguageCode", "en-US");
			}
			else
			{
				form.AddField("LanguageCode", inData.LanguageCode);
			}
			// Unlike the fields above, the two alternate language codes are left out of the form
			// entirely when empty.
			if (!string.IsNullOrEmpty(inData.AtlLangCode1))
			{
				form.AddField("AtlLangCode1", inData.AtlLangCode1);
			}
			if (!string.IsNullOrEmpty(inData.AtlLangCode2))
			{
				form.AddField("AtlLangCode2", inData.AtlLangCode2);
			}
			form.AddBinaryData("FileToUpload", inData.FileToUpload, WWW.EscapeURL(inData.Filename), "application/octet-stream");
			// The client version is sent as a form field in the body.
			form.AddField("version", Version.GetFullVersion());
			Debug.Log("[VrMeetingWebServiceHelper][UploadAudioRecordingRequest] Try to upload, filename : " + inData.Filename);
			WebRequestData data = new WebRequestData();
			data.m_Api = UPLOAD_AUDIO_RECORDING_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			// Same token lookup as elsewhere, but a missing link in the chain is logged as a
			// warning. The upload still goes ahead.
			if (null != VRMeetingDataManager.instance &&
				null != VRMeetingDataManager.instance.UsersData &&
				null != VRMeetingDataManager.instance.UsersData.Me &&
				null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			else
            {
				Debug.LogWarning("[VrMeetingWebServiceHelper][UploadAudioRecordingRequest] can't get AuthToken ");
			}
			data.m_Data = form;
			// JSON is off because m_Data is the WWWForm itself.
			data.m_UseJson = false;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			// This request goes to UploadFile, not ExecuteWebRequest.
			ManagerComponent<WebRequestManager>.Instance.UploadFile(data);
		}

		// SetMeetingMinutesStatusRequest
		public void SetMeetingMinutesStatusRequest(SetMeetingMinutesStatusData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			// Posts the meeting-minutes status as JSON with the usual token lookup. Like the
			// host-control calls, it sets no URL and passes the callbacks straight through.
			WebRequestData data = new WebRequestData();
			data.m_Api = SET_MEETING_MINUTES_STATUS_WEB_API;
			data.m_Method = WEB_REQUEST_METHOD.Post;
			data.m_UseJson = true;
			if (null != VRMeetingDataManager.instance &&
				null != VRMeetingDataManager.instance.UsersData &&
				null != VRMeetingDataManager.instance.UsersData.Me &&
				null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				data.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}
			data.m_Data = inData;
			data.m_Cb = inCb;
			data.m_ErrorCb = inErrCb;
			ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(data);
		}
	}
}
