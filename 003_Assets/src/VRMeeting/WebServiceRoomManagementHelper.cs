/*
 * Wraps the meeting-area REST service: each public method reads the signed-in user's token from
 * the shared meeting data, awaits a request built against the web-service domain derived from the
 * login server URL, parses the JSON reply into rooms, scenes, area keys or booking limits, and
 * passes an AccountBaseResult to the caller's callback. The public methods are async void, so the
 * callback, invoked once when it is non-null, is the only way a caller learns the outcome. Each
 * endpoint has a request builder (the Forec/Force/Generic/Update helpers) paired with a parser
 * (the Parse/Convert helpers). Parsers report failure through a null or empty return plus an out
 * message and code. Reply status comes from the sruCode field: 0 is success, 2 is reported as a
 * network exception, and a missing field is read as 1 and handled as an error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

using CommonComponent;

namespace VRMeeting
{
	/// <summary>
	/// Holds no instance state; every method works only from its arguments, the static constants
	/// below, and the shared singletons it reads per call, so one instance can serve overlapping
	/// requests.
	/// </summary>
	public class WebServiceRoomManagementHelper
    {
		#region Protected member
		// for RestAPI 	
		// get meeting list
		protected static readonly string _AllMeetingRoomAPI = "api/meetingareaselector/v2/meeting";
		/// <summary>
		/// Endpoint paths are relative: every request builder sets them as m_szApi next to the
		/// domain from GetWebServiceDomain. The invited-meeting path is sent by
		/// ForecGetInvitedPersonalOfficeListAsync as a GET with no query string.
		/// </summary>
		protected static readonly string _InvitedMeetingAPI = "api/meetingareaselector/v1/MeetingArea/GetMeetingByInvitedTellemexId";
		protected static readonly string _OwnerMeetingAPI = "api/meetingareaselector/v1/MeetingArea/GetMeetingByTellemexId";

		// book meeting
		protected static readonly string _BookRecurringMeetingAPI = "api/meetingareaselector/v1/MeetingArea/CreateRecurringMeeting";
		/// <summary>
		/// ForceBookingRoom selects the recurring path when isOpenSpace is true and this personal
		/// path when it is false; the payload differs between the two.
		/// </summary>
		protected static readonly string _BookPersonalMeetingAPI = "api/meetingareaselector/v1/MeetingArea/createpersonalmeeting";

		/// <summary>
		/// ForecGetBookingRoomLimitAsync appends start, end, d and area query parameters to this
		/// path before sending it.
		/// </summary>
		protected static readonly string _CheckMeetingRoomLimitAPI = "api/meetingareaselector/v1/MeetingArea/CheckTimeSlot";
		/// <summary>
		/// A single area-mapping endpoint serves three readers: ParseRoomSceneObject reads its
		/// customScenes list, while ParseServerAreaObject and GetServerAreaKeyList read its data
		/// list.
		/// </summary>
		protected static readonly string _GetMeetingRoomSceneAPI = "api/meetingareaselector/v1/MeetingArea/areamapping";

		/// <summary>
		/// These defaults are written into the out message before parsing starts, so a caller
		/// receives one of them whenever neither the parser nor the server supplies other text.
		/// </summary>
		protected static readonly string _DefaultGetMeetingRoomError = "Could not get your meeting list, please try later.";
		protected static readonly string _DefaultGetBookingRoomLimitError = "Could not get your booking limit, please try later.";
		protected static readonly string _DefaultGetRoomSceneError = "Could not get room scene list, please try later.";

		// common protocol
		public static readonly string _Header_AuthKey = "AuthKey";
		/// <summary>
		/// The header names are public. The device header is added only when the device id is
		/// non-empty, and the agent header only by MakeRquestHeader with bUserAgent set.
		/// </summary>
		public static readonly string _Header_DeviceSN = "X-VSYNC-DEVICE-ID";
		public static readonly string _Header_AgentKey = "User-Agent";

		// personal office API
		protected static readonly string _GetPersonalOfficeListAPI = "api/meetingareaselector/v1/meetingarea/getpersonalofficelist";
		/// <summary>
		/// These personal-office POSTs all go through GenericPostRoomRequestAsync with a JSON
		/// payload carrying the room token and parse level 2.
		/// </summary>
		protected static readonly string _AddPersonalOfficeAPI = "api/meetingareaselector/v1/meetingarea/addselfasinviteduserofmeetingroom";
		protected static readonly string _RemovePersonalOfficeAPI = "api/meetingareaselector/v1/meetingarea/removeselffrominviteduserofmeetingroom";
		protected static readonly string _IsRoomInvitedAPI = "api/meetingareaselector/v1/meetingarea/retrieveselfininviteduserofmeetingroom";
		/// <summary>
		/// Used only by UpdateRoomOwnerRequestAsync, whose payload adds ownerName to the room
		/// token.
		/// </summary>
		protected static readonly string _UpdateRoomOwnerAPI = "api/meetingareaselector/v1/meetingarea/updateroomownername";
		/// <summary>
		/// The value sent in the User-Agent header when MakeRquestHeader is called with bUserAgent
		/// true.
		/// </summary>
		public static readonly string _DefinedUserAgent = "SyncClientRuntime";
		/// <summary>
		/// Payload key under which ForecGetPersonalOfficeListAsync sends the chosen area key.
		/// </summary>
		protected static readonly string _KeyAreaKey = "areaKey";

		#endregion

		#region Public method

		/// <summary>
		/// Use Rest API to get meeting list from server.
		/// </summary>
		/// <param name="startTime">unix timestamp stand for date time you wan to query.</param>
		/// <param name="endTime">unix timestamp stand for date time you wan to query.</param>
		/// <param name="ahCallBack">callback function</param>
		/// <returns></returns>
		public async void GetMeetingRoomList(long startTime, long endTime, AccountHelperCallBack ahCallBack)
		{
			string szFunc = "[WebServcieRoomManagmentHelper:GetMeetingRoomList]";
			Debug.LogFormat("{0} start ", szFunc);

			// Filled on every path and passed to the callback at the end, so the callback runs
			// once whether or not a request was sent.
			AccountBaseResult sbResult = new AccountBaseResult();
            string szTellemexToken = GetTellemexToken();

			// Without a token no request is made; the caller gets UserDataInvalid, the default
			// list error and a null result object.
			if (string.IsNullOrEmpty(szTellemexToken))
            {
				 sbResult.nResultCode = (int)SIGN_UP_FAILED.UserDataInvalid;
				 sbResult.szMsg = _DefaultGetMeetingRoomError;
				 sbResult.SetResultObj( null);
            }
            else
            {
				// create api data 
				JSONObject jsRetObj = await ForecGetMeetingListAsync( startTime,  endTime,  szTellemexToken);
				string szAPIRetMsg;
				int nCode;

				List<MeetingRoomInfo> mRooms = ParseCloudMeetingListObject( jsRetObj,out szAPIRetMsg, out nCode);

				// Success depends only on whether the parser returned a list. A sruCode 0 reply
				// with no meetings yields an empty list and still code 1. The server code left in
				// nCode is not used here.
				sbResult.nResultCode = (mRooms != null) ? 1:(int)SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = szAPIRetMsg;
				sbResult.SetResultObj( mRooms );
			}

			// A null callback is allowed; the request and parsing still run, and the result is
			// only logged.
			if (null != ahCallBack)
            {
				ahCallBack( sbResult );
			}

			Debug.LogFormat("{0} end ", szFunc);
        }


		/// <summary>
		/// call rest api to get meeting list
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="endTime"></param>
		/// <param name="szAccessToken"></param>
		/// <returns></returns>
		protected async Task<JSONObject> ForecGetMeetingListAsync(long startTime, long endTime, string szAccessToken)
		{
			 // create api data 

			RestAPIData info = new RestAPIData();
			// The base URL is derived from the login server URL each time, so a change of login
			// server affects the next request.
			info.m_szUrl = ViveSyncDomain.GetWebServiceDomain(ManagerComponent<WebRequestManager>.Instance.LoginServerUrl);
			// Example: startTime 100 and endTime 200 give
			// "api/meetingareaselector/v2/meeting?startTime=100&endTime=200". The values are unix
			// timestamps passed through unchanged.
			info.m_szApi = _AllMeetingRoomAPI + "?startTime=" + startTime.ToString() + "&endTime=" + endTime.ToString();
			info.m_nParseLevel = 1;

			bool abAccount=false;
			// GetAccountDomain writes the flag through the ref argument. True selects
			// MediumTimeout and false selects SensitiveTimeout; the same choice is repeated in the
			// other GET builders that call it.
			SocialManager.instance.GetAccountDomain( ref abAccount);

			info.RequestTimeOut = ( abAccount )?SimpleRestAPIUtil.MediumTimeout: SimpleRestAPIUtil.SensitiveTimeout;


			Dictionary<string, string> header = new Dictionary<string, string>( );
			header.Add( _Header_AuthKey, szAccessToken );
			// The device id header is added only when the id is non-empty, so a device with no id
			// sends just the token and the app type.
			if (!string.IsNullOrEmpty(BusinessProfileUtils.devId))
            {
				header.Add( _Header_DeviceSN, BusinessProfileUtils.devId );
            }
            header.Add(ViveRegisterApp.HEADER_AppTypeKey, ViveRegisterApp.Type);
			info.m_HeaderKeyVal = header;



			// A GET with JSON content type. The awaited reply may be null, and each parser checks
			// for that before reading fields.
			SimpleRestAPIUtil apiProcessor = new SimpleRestAPIUtil( info, "GET", eRestAPIContent.Jason);

			JSONObject jsRetObj = await apiProcessor.SendRequest();

			return jsRetObj;
		}


		/// <summary>
		/// convert client json object to MeetingRoomInfo list
		/// </summary>
		/// <param name="jsRetObj"></param>
		/// <returns></returns>
		protected List<MeetingRoomInfo> ParseCloudMeetingListObject( JSONObject jsRetObj, out string msg, out int nCode , bool bCheckPersonalOffice = false)
		{
			// default value
			msg = _DefaultGetMeetingRoomError;
			// Out values start as a failure, so every branch that does not overwrite them reports
			// UserDataInvalid with the default list message.
			nCode = (int)SIGN_UP_FAILED.UserDataInvalid;

			string szFunc = "[WebServcieRoomManagmentHelper:ParseCloudMeetingListObject]";
			 		

			List<MeetingRoomInfo> mRooms = null;

			if (null != jsRetObj)
			{
				int nRetCode;
				// The fallback of 1 makes a reply without sruCode take the final else branch,
				// where the server's code and msg are read instead.
				jsRetObj.GetField(out nRetCode, "sruCode", 1);
				if (nRetCode == 0)
				{

					// Meetings are read from the field named by RestAPIData.ExListKey, not from a
					// literal key.
					List<JSONObject> joList = jsRetObj.GetField( CommonComponent.RestAPIData.ExListKey ).list;

					Debug.LogFormat("{0} Get meetings count:{1}", szFunc, joList.Count);

					long lCurSec = GetTimestampSec();

					mRooms = new List<MeetingRoomInfo>( );


					foreach ( JSONObject meetingInfo in joList )
					{
						long lMeetEndTime;
						meetingInfo.GetField( out lMeetEndTime, "endTime" );
						MeetingRoomInfo roomInfo = ConvertToRoomInfo( meetingInfo );
						// With bCheckPersonalOffice set, only entries flagged isPersonalOffice are
						// kept. Example: three entries with one flagged give a list of one;
						// without the flag all three are returned.
						if ( bCheckPersonalOffice )
						{
							if ( (roomInfo.isPersonalOffice == true) )
							{
								mRooms.Add( roomInfo );
							}

						}
						else
						{
							mRooms.Add( roomInfo );
						}

					}

					// The logged count follows filtering, so it can be lower than the count logged
					// above.
					Debug.LogFormat("{0} Valid meetings count:{1}", szFunc, mRooms.Count);
				}
				else if (nRetCode == 2)
				{
					// sruCode 2 is reported to callers as code 99 with a fixed network message,
					// and the server's own msg is not read.
					msg = "Rest Api network exception!";
					nCode = 99;
					Debug.LogWarningFormat( "{0} Rest api network exception. ", szFunc, nCode, msg );

				}
				else
				{
					// Any other sruCode takes the server's code and msg. A missing msg becomes "",
					// which replaces the default message.
					jsRetObj.GetField(out nCode, "code", (int)SIGN_UP_FAILED.UserDataInvalid );
					jsRetObj.GetField(out msg, "msg","");
					Debug.LogWarningFormat("{0} Can't get meeting list from server.!!", szFunc);
				}
			}
			else
			{
				Debug.LogErrorFormat( "{0} get null list object from server!", szFunc );
			}

			// Null on every failure path. A non-null list, possibly empty, is returned only for
			// sruCode 0.
			return mRooms;
		}


		/// <summary>
		/// convert JSON object to meeting room object
		/// </summary>
		/// <param name="jsRetObj"></param>
		/// <returns></returns>
		protected MeetingRoomInfo ConvertToRoomInfo(JSONObject jsRetObj)
		{
			// Missing string fields become "", a missing id becomes 0 and missing flags become
			// false. A single local is reused for every string field, so each value is copied into
			// mRoom before the next read.
			MeetingRoomInfo mRoom = new MeetingRoomInfo();

			string szRoomId;
			jsRetObj.GetField(out szRoomId, "roomId", "" );
			mRoom.roomId = szRoomId;

			jsRetObj.GetField(out szRoomId, "token", "" );
			mRoom.token = szRoomId;

			jsRetObj.GetField(out szRoomId, "description", "" );
			mRoom.description = szRoomId;

			jsRetObj.GetField(out szRoomId, "hostCode", "" );
			mRoom.hostCode = szRoomId;

			jsRetObj.GetField(out szRoomId, "partCode", "" );
			mRoom.partCode = szRoomId;

			jsRetObj.GetField(out szRoomId, "creator", "" );
			mRoom.creator = szRoomId;

			// startTime and endTime are read straight from the field's integer value with no
			// fallback, unlike the other fields.
			long timeStamp = jsRetObj.GetField("startTime").i;
			mRoom.startTime = timeStamp;

			timeStamp = jsRetObj.GetField("endTime").i;
			mRoom.endTime = timeStamp;

			jsRetObj.GetField(out timeStamp, "id", 0 );
			mRoom.id = timeStamp;

			bool bRecurring;
			jsRetObj.GetField(out bRecurring, "isRecurring", false);
			mRoom.isRecurring = bRecurring;

			jsRetObj.GetField(out szRoomId, "customScene", "" );
			mRoom.customScene = szRoomId;

			bool bPersonalMeeting;
			jsRetObj.GetField(out bPersonalMeeting, "isPersonalOffice", false);
			mRoom.isPersonalOffice = bPersonalMeeting;

			jsRetObj.GetField(out szRoomId, "ownerName", "" );
			mRoom.ownerName = szRoomId;
			return mRoom;
		}

		/// <summary>
		/// get current unix timestamp in seconds
		/// </summary>
		/// <returns></returns>
		public static long GetTimestampSec()
		{
			// Whole seconds since the Unix epoch in UTC, with the fraction truncated by the long
			// cast; for example, 1.9 seconds past a whole second counts as that whole second.
			DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			System.TimeSpan diff = DateTime.UtcNow - dt;
			return (long)diff.TotalSeconds;
		}

		/// <summary>
		/// Get tellemex token
		/// </summary>
		/// <returns></returns>
		protected string GetTellemexToken()
		{
			// try to get access token/client id after login success.
			string szTellemexToken = null;
			
			// Every link of the chain is null-checked, so the method returns null until the
			// meeting data, users data, own user and profile all exist. Callers treat null or
			// empty as not signed in.
			if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me
											&& null != VRMeetingDataManager.instance.UsersData.Me.Profile)
			{
				szTellemexToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
			}

			return szTellemexToken;
		}

		/// <summary>
		/// Book a meeting room 
		/// </summary>
		/// <param name="bkRequestInfo"></param>
		/// <param name="ahCallBack"></param>
		public async void BookMeetingRoom( BookMeetingRoomRequestInfo bkRequestInfo, AccountHelperCallBack ahCallBack)
		{
			string szFunc = "[WebServcieRoomManagmentHelper:BookMeetingRoom]";
			Debug.LogFormat("{0} start ", szFunc);

			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();


			// A null booking request is rejected the same way as a missing token, with an empty
			// message and no request sent.
			if (string.IsNullOrEmpty(szTellemexToken) || null == bkRequestInfo )
			{
				sbResult.nResultCode = (int)SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = "";
				sbResult.SetResultObj(null);
			}
			else
			{
				// true selects the recurring-booking path, whose payload includes times and
				// recurrence.
				JSONObject jsRetObj = await ForceBookingRoom(bkRequestInfo,szTellemexToken, true);
				string szAPIRetMsg;
				int nCode;

				// The booking reply goes through the list parser, so success requires sruCode 0
				// and a list under ExListKey.
				List<MeetingRoomInfo> mRooms = ParseCloudMeetingListObject( jsRetObj, out szAPIRetMsg, out nCode);

				if (null != mRooms)
				{
					sbResult.szMsg = "Success";
					sbResult.nResultCode = 1;
				}
				else
				{
					// Only AuthenticationError and ValidateParameterFailed pass through to the
					// caller. Every other code, including 99 for a network exception, becomes
					// UserDataInvalid.
					sbResult.nResultCode = (nCode==(int)SIGN_UP_FAILED.AuthenticationError 
												|| nCode == (int)SIGN_UP_FAILED.ValidateParameterFailed ) ? nCode
											:(int)SIGN_UP_FAILED.UserDataInvalid;
					sbResult.szMsg = szAPIRetMsg;
				}

				// The parsed list is attached on both outcomes, so a failed booking carries a null
				// result object.
				sbResult.SetResultObj( mRooms );

			}

			if (null != ahCallBack)
			{
				ahCallBack( sbResult );
			}

			Debug.LogFormat("{0} end ", szFunc);
		}


		/// <summary>
		/// wrap api call 
		/// </summary>
		/// <param name="bkRequestInfo"></param>
		/// <param name="szAccessToken"></param>
		/// <param name="isOpenSpace"></param>
		/// <returns></returns>
		protected async Task<JSONObject> ForceBookingRoom(BookMeetingRoomRequestInfo bkRequestInfo, string szAccessToken, bool isOpenSpace=true)
		{
			RestAPIData info = new RestAPIData();
			info.m_szUrl = ViveSyncDomain.GetWebServiceDomain(ManagerComponent<WebRequestManager>.Instance.LoginServerUrl);
			// The endpoint and the payload shape are both chosen by isOpenSpace; see the branch
			// below.
			info.m_szApi = (isOpenSpace)?_BookRecurringMeetingAPI: _BookPersonalMeetingAPI;
			info.m_nParseLevel = 1; // parse key to check isCloudMeeting valid
			// A fixed MediumTimeout is used here, without the domain check the GET builders make.
			info.RequestTimeOut = SimpleRestAPIUtil.MediumTimeout;

			Dictionary<string, string> header = new Dictionary<string, string>( );
			// This literal is the same key as _Header_AuthKey.
			header.Add( "AuthKey", szAccessToken );
			if ( !string.IsNullOrEmpty( BusinessProfileUtils.devId ) )
			{
				header.Add( _Header_DeviceSN, BusinessProfileUtils.devId );
			}
            header.Add(ViveRegisterApp.HEADER_AppTypeKey, ViveRegisterApp.Type);
			info.m_HeaderKeyVal = header;

			Dictionary<string, string> payload = new Dictionary<string, string>( );
			// Both booking kinds send areaKey and customScene; the personal kind sends nothing
			// else.
			payload.Add( "areaKey", bkRequestInfo.areaKey );
			payload.Add( "customScene", bkRequestInfo.customScene );


            if (isOpenSpace)
            {
				string st, et;
				// If the range fails ParseBookingTime's check, st and et stay "" and are added to
				// the payload as empty strings, because the returned flag is not read here.
				ParseBookingTime( bkRequestInfo, out st, out et);
				payload.Add( "startTimeStamp", st );
				payload.Add( "endTimeStamp", et );
				payload.Add( "description", bkRequestInfo.description );
				payload.Add( "recurringType", bkRequestInfo.recurringType );
				// recurringLength is sent as its decimal string, since form-data values are
				// strings.
				payload.Add( "recurringLength", bkRequestInfo.recurringLength.ToString( ) );
			}


			info.m_ContentKeyVal = payload;




			// Sent as a form-data POST, unlike the personal-office POSTs, which send a JSON
			// payload.
			SimpleRestAPIUtil apiProcessor = new SimpleRestAPIUtil(info, "POST", eRestAPIContent.FormData );

			JSONObject jsRetObj = await apiProcessor.SendRequest( );

			return jsRetObj;
		}


		/// <summary>
		/// Converts the booking range to strings only when it is valid and reports the result
		/// through the returned flag.
		/// </summary>
		protected bool ParseBookingTime(BookMeetingRoomRequestInfo bkRequestInfo, out string szBegin, out string szEnd)
		{
			bool bRet = false;
			szBegin = "";
			szEnd = "";

			// Both ends must be positive and start must come before end. Example: 1000 and 2000
			// give "1000" and "2000" and return true; 2000 and 1000, or 0 and 2000, leave both
			// strings "" and return false.
			if ( bkRequestInfo.startTimeStamp < bkRequestInfo.endTimeStamp && bkRequestInfo.startTimeStamp > 0 && bkRequestInfo.endTimeStamp > 0 )
			{
				szBegin = bkRequestInfo.startTimeStamp.ToString( );
				szEnd = bkRequestInfo.endTimeStamp.ToString( );
				bRet = true;
			}

			return bRet;

		}


		/// <summary>
		/// Creates a personal space. It follows BookMeetingRoom, but the reply is parsed as a
		/// single room object rather than a list.
		/// </summary>
		public async void BookPersonalSpace(BookMeetingRoomRequestInfo bkRequestInfo, AccountHelperCallBack ahCallBack)
		{
			string szFunc = "[WebServcieRoomManagmentHelper:BookPersonalSpace]";
			Debug.LogFormat("{0} start ", szFunc);

			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();


			if (string.IsNullOrEmpty(szTellemexToken) || null == bkRequestInfo)
			{
				sbResult.nResultCode = (int)SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = "";
				sbResult.SetResultObj(null);
			}
			else
			{
				Debug.LogFormat("{0} areakey: {1}, custome scene: {2} ", szFunc, bkRequestInfo.areaKey, bkRequestInfo.customScene);
				// false selects the personal-meeting path, so only areaKey and customScene are
				// posted.
				JSONObject jsRetObj = await ForceBookingRoom(bkRequestInfo,szTellemexToken, false);
				string szAPIRetMsg;
				int nCode;

				// This parser never returns null, so success is judged by whether it added a room.
				List<MeetingRoomInfo> mRooms = ParseCloudMeetingObject(jsRetObj, out szAPIRetMsg, out nCode);

				if (mRooms.Count > 0)
				{
					sbResult.szMsg = "Success";
					sbResult.nResultCode = 1;
				}
				else
				{
					// The code is passed through unmapped, unlike BookMeetingRoom, so callers can
					// receive 99 or any server code here.
					sbResult.nResultCode = nCode;
					sbResult.szMsg = szAPIRetMsg;
				}

				sbResult.SetResultObj(mRooms);

			}

			if (null != ahCallBack)
			{
				ahCallBack(sbResult);
			}

			Debug.LogFormat("{0} end ", szFunc);
		}

		/// <summary>
		/// parse one-time booking meeting room result
		/// </summary>
		/// <param name="jsRetObj"></param>
		/// <param name="msg"></param>
		/// <param name="nCode"></param>
		/// <returns></returns>
		protected List<MeetingRoomInfo> ParseCloudMeetingObject(JSONObject jsRetObj, out string msg, out int nCode)
		{
			// default value
			msg = _DefaultGetMeetingRoomError;
			nCode = (int)SIGN_UP_FAILED.UserDataInvalid;

			string szFunc = "[WebServcieRoomManagmentHelper:ParseCloudMeetingObject]";


			// The list starts empty rather than null, so failure shows up as an empty list.
			List<MeetingRoomInfo> mRooms = new List<MeetingRoomInfo>();
			
			
			if (null != jsRetObj)
			{
				int nRetCode;
				jsRetObj.GetField(out nRetCode, "sruCode", 1);
				if (nRetCode == 0)
				{
					// The room is built from the top-level reply object itself, not from a nested
					// list or data field.
					MeetingRoomInfo roomInfo = ConvertToRoomInfo(jsRetObj);
					mRooms.Add(roomInfo);

					Debug.LogFormat("{0} Personal space room Id: {1}, index:{2} ", szFunc, roomInfo.roomId, roomInfo.id);

				}
				else if (nRetCode == 2)
				{
					msg = "Rest Api network exception!";
					nCode = 99;
					Debug.LogWarningFormat("{0} Rest api network exception. ", szFunc, nCode, msg);

				}
				else
				{
					// On a server error the message falls back to its own text when msg is absent,
					// and code falls back to UserDataInvalid.
					jsRetObj.GetField(out msg, "msg", "Create personal space failed.");
					jsRetObj.GetField(out nCode, "code", (int)SIGN_UP_FAILED.UserDataInvalid);
					Debug.LogWarningFormat("{0} Rest api return meeting object code {1} message:{2} ", szFunc, nCode, msg);
				}
			}
			else
			{
				Debug.LogErrorFormat("{0} get null  object from server!", szFunc);
			}

			return mRooms;
		}


		/// <summary>
		/// Use Rest API to get booking room available timeslot.
		/// </summary>
		/// <param name="startTime">unix timestamp stand for date time you wan to query.</param>
		/// <param name="endTime">unix timestamp stand for date time you wan to query.</param>
		/// <param name="ahCallBack">callback function</param>
		/// <returns></returns>
		public async void GetBookingRoomLimit(long startTime, long endTime, AccountHelperCallBack ahCallBack)
		{
			string szFunc = "[WebServcieRoomManagmentHelper:GetMeetingRoomLimit]";
			Debug.LogFormat("{0} start ", szFunc);

			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();

			// A missing token reports the meeting-list default message, not the booking-limit one.
			if (string.IsNullOrEmpty(szTellemexToken))
			{
				sbResult.nResultCode = (int)SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = _DefaultGetMeetingRoomError;
				sbResult.SetResultObj(null);
			}
			else
			{
				// create api data 
				JSONObject jsRetObj = await ForecGetBookingRoomLimitAsync(startTime, endTime, szTellemexToken);
				string szAPIRetMsg;
				int nCode;

				BookingRoomLimit bkRmLimit = ParseBookingRoomLimitObject(jsRetObj, out szAPIRetMsg, out nCode);

				// Code 1 depends only on a non-null limit object, which the parser creates only on
				// sruCode 0.
				sbResult.nResultCode = (bkRmLimit != null) ? 1 : (int)SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = szAPIRetMsg;
				sbResult.SetResultObj(bkRmLimit);
			}

			if (null != ahCallBack)
			{
				ahCallBack(sbResult);
			}

			Debug.LogFormat("{0} end ", szFunc);
		}


		/// <summary>
		/// call rest api to get meeting room limitation
		/// </summary>
		/// <param name="startTime">book start time</param>
		/// <param name="endTime">book end time</param>
		/// <param name="szAccessToken"></param>
		/// <returns></returns>
		protected async Task<JSONObject> ForecGetBookingRoomLimitAsync(long startTime, long endTime, string szAccessToken)
		{
			// create api data 

			RestAPIData info = new RestAPIData();
			info.m_szUrl = ViveSyncDomain.GetWebServiceDomain(ManagerComponent<WebRequestManager>.Instance.LoginServerUrl);
			

			// Example: start 100 and end 200 give
			// "...CheckTimeSlot?start=100&end=200&d=1800&area=". The area key is appended below.
			string subApi = _CheckMeetingRoomLimitAPI + "?start=" + startTime.ToString() + "&end=" + endTime.ToString() + "&d=1800&area=";
			info.m_nParseLevel = 1;

			bool abAccount = false;
			SocialManager.instance.GetAccountDomain(ref abAccount);

			info.RequestTimeOut = (abAccount) ? SimpleRestAPIUtil.MediumTimeout : SimpleRestAPIUtil.SensitiveTimeout;
			// The same domain flag that picks the timeout also picks the area: true appends the CN
			// key and false appends the US key.
			info.m_szApi = (abAccount? subApi+ MeetingRoomArea.CN : subApi + MeetingRoomArea.US);

			Dictionary<string, string> header = new Dictionary<string, string>( );
			header.Add( _Header_AuthKey, szAccessToken );
			if (!string.IsNullOrEmpty(BusinessProfileUtils.devId))
			{
				header.Add( _Header_DeviceSN, BusinessProfileUtils.devId );
			}
            header.Add(ViveRegisterApp.HEADER_AppTypeKey, ViveRegisterApp.Type);
			info.m_HeaderKeyVal = header;
			
			SimpleRestAPIUtil apiProcessor = new SimpleRestAPIUtil(info, "GET", eRestAPIContent.Jason);

			JSONObject jsRetObj = await apiProcessor.SendRequest();

			return jsRetObj;
		}

		/// <summary>
		/// convert client json object to BookingRoomLimit
		/// </summary>
		/// <param name="jsRetObj"></param>
		/// <returns></returns>
		protected BookingRoomLimit ParseBookingRoomLimitObject(JSONObject jsRetObj, out string msg, out int nCode)
		{
			// default value
			msg = _DefaultGetBookingRoomLimitError;
			nCode = (int)SIGN_UP_FAILED.UserDataInvalid;

			string szFunc = "[WebServcieRoomManagmentHelper:ParseBookingRoomLimitObject]";


			BookingRoomLimit bkRoomLimit = null;

			if (null != jsRetObj)
			{
				int nRetCode;
				jsRetObj.GetField(out nRetCode, "sruCode", 1);
				if (nRetCode == 0)
				{
					// On success the object is always created; a missing limit reads as 0 and a
					// missing created value as 0f.
					bkRoomLimit = new BookingRoomLimit();
					int nMeetingLimit;
					jsRetObj.GetField(out nMeetingLimit, "limit", 0);
					bkRoomLimit.timeLimit = nMeetingLimit;

					float fCreatedHour;
					jsRetObj.GetField(out fCreatedHour, "created", 0f);
					bkRoomLimit.createdHour = fCreatedHour;
					Debug.LogFormat("{0} Meeting limit:{1}, created:{2}", szFunc, nMeetingLimit, fCreatedHour);
					msg = "Success";
					// Success is the only branch that sets code 1 and "Success"; the caller reads
					// success from the object, not from these out values.
					nCode = 1;
				}
				else
				{
					// On failure the server msg replaces the default only when present, and nCode
					// stays UserDataInvalid.
					jsRetObj.GetField(out msg, "msg", _DefaultGetBookingRoomLimitError);
					Debug.LogWarningFormat("{0} Can't get timeslot from server.!!", szFunc);
				}
			}
			else
			{
				Debug.LogErrorFormat("{0} get null list object from server!", szFunc);
			}

			return bkRoomLimit;
		}


		/// <summary>
		/// get rest api for get custom scene string list
		/// </summary>
		/// <param name="ahCallBack"></param>
		public async void GetRoomSceneList(AccountHelperCallBack ahCallBack)
		{
			string szFunc = "[WebServcieRoomManagmentHelper:GetRoomSceneList]";
			Debug.LogFormat("{0} start ", szFunc);

			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();

			// With no token the method reports the meeting-list default message, not the scene
			// one.
			if (string.IsNullOrEmpty(szTellemexToken))
			{
				sbResult.nResultCode = (int)SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = _DefaultGetMeetingRoomError;
				sbResult.SetResultObj(null);
			}
			else
			{
				// create api data 
				JSONObject jsRetObj = await ForecGetRoomSceneListAsync(szTellemexToken);
				string szAPIRetMsg;
				int nCode;

				List<RoomSceneInfo> rmScenes = ParseRoomSceneObject(jsRetObj, out szAPIRetMsg, out nCode);

				// A non-null list, including an empty one, is reported as success.
				sbResult.nResultCode = (rmScenes != null) ? 1 : (int)SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = szAPIRetMsg;
				sbResult.SetResultObj(rmScenes);
			}

			if (null != ahCallBack)
			{
				ahCallBack(sbResult);
			}

			Debug.LogFormat("{0} end ", szFunc);

		}




		/// <summary>
		/// call rest api to get room scene info list
		/// </summary>
		/// <param name="szAccessToken"></param>
		/// <returns></returns>
		protected async Task<JSONObject> ForecGetRoomSceneListAsync( string szAccessToken)
		{
			// create api data 

			RestAPIData info = new RestAPIData();
			info.m_szUrl = ViveSyncDomain.GetWebServiceDomain(ManagerComponent<WebRequestManager>.Instance.LoginServerUrl);
			info.m_szApi = _GetMeetingRoomSceneAPI;
			// Parse level 3 is used here, unlike the other builders. GetServerAreaData and
			// GetAvailableAreaKeyList send this same request and read a different field from the
			// reply.
			info.m_nParseLevel = 3;

			bool abAccount = false;
			SocialManager.instance.GetAccountDomain(ref abAccount);

			info.RequestTimeOut = (abAccount) ? SimpleRestAPIUtil.MediumTimeout : SimpleRestAPIUtil.SensitiveTimeout;

			Dictionary<string, string> header = new Dictionary<string, string>( );
			header.Add( _Header_AuthKey, szAccessToken );
			if (!string.IsNullOrEmpty(BusinessProfileUtils.devId))
			{
				header.Add( _Header_DeviceSN, BusinessProfileUtils.devId );
			}
            header.Add(ViveRegisterApp.HEADER_AppTypeKey, ViveRegisterApp.Type);
			info.m_HeaderKeyVal = header;

			SimpleRestAPIUtil apiProcessor = new SimpleRestAPIUtil(info, "GET", eRestAPIContent.Jason);

			JSONObject jsRetObj = await apiProcessor.SendRequest();

			return jsRetObj;
		}


		/// <summary>
		/// convert json object to list of RoomSceneInfo
		/// </summary>
		/// <param name="jsRetObj"></param>
		/// <param name="msg"></param>
		/// <param name="nCode"></param>
		/// <returns></returns>
		protected List<RoomSceneInfo> ParseRoomSceneObject(JSONObject jsRetObj, out string msg, out int nCode)
		{
			// default value
			msg = _DefaultGetRoomSceneError;
			nCode = (int)SIGN_UP_FAILED.UserDataInvalid;

			string szFunc = "[WebServcieRoomManagmentHelper:ParseRoomSceneObject]";


			List <RoomSceneInfo> rmSceneList = null;

			if (null != jsRetObj)
			{
				int nRetCode;
				jsRetObj.GetField(out nRetCode, "sruCode", 1);
				if (nRetCode == 0)
				{
					// Scenes are read from the customScenes field of the reply.
					List<JSONObject> joList = jsRetObj.GetField("customScenes").list;

					Debug.LogFormat("{0} Get scene count:{1}", szFunc, joList.Count);

					rmSceneList = new List<RoomSceneInfo>( );


					foreach (JSONObject meetingInfo in joList)
					{
						RoomSceneInfo scInfo = ConvertToSceneInfo(meetingInfo);
						rmSceneList.Add(scInfo);

					}

					Debug.LogFormat("{0} Valid room scene count:{1}", szFunc, rmSceneList.Count);
				}
				else
				{
					// On a non-zero sruCode the server message is not read, so the out message
					// stays the scene default.
					Debug.LogWarningFormat("{0} Can't get scene list from server.!!", szFunc);
				}
			}
			else
			{
				Debug.LogErrorFormat("{0} get null list object from server!", szFunc);
			}

			return rmSceneList;
		}


		/// <summary>
		/// convert json to scene info object
		/// </summary>
		/// <param name="jsRetObj"></param>
		/// <returns></returns>
		protected RoomSceneInfo ConvertToSceneInfo(JSONObject jsRetObj)
		{
			// Missing fields become "". The scene key is logged once per entry as it is parsed.
			RoomSceneInfo rmScInfo = new RoomSceneInfo();

			string szSceneKey;
			jsRetObj.GetField(out szSceneKey, "customSceneKey", "");
			rmScInfo.customSceneKey = szSceneKey;
			Debug.LogFormat("{0} Rroom scene :{1}", "[WebServcieRoomManagmentHelper:ConvertToSceneInfo]", szSceneKey);

			jsRetObj.GetField(out szSceneKey, "title", "");
			rmScInfo.title = szSceneKey;

			jsRetObj.GetField(out szSceneKey, "description", "" );
			rmScInfo.description = szSceneKey;

			return rmScInfo;
		}


		/// <summary>
		/// get server area data, which defines location offset on 3d map and available server area key for server management
		/// </summary>
		/// <param name="countryCode"></param>
		/// <param name="ahCallBack"></param>
		public async void GetServerAreaData(string countryCode, AccountHelperCallBack ahCallBack)
		{
			string szFunc = "[WebServcieRoomManagmentHelper:GetServerAreaKey]";
			Debug.LogFormat("{0} start ", szFunc);


			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();

			// With no token the method still reports success, with the US area as a default and
			// without contacting the server.
			if (string.IsNullOrEmpty(szTellemexToken))
			{
				ServerAreaData svAreaData = new ServerAreaData();
				svAreaData.area = MeetingRoomArea.US;
				svAreaData.description = "US";
				sbResult.nResultCode = 1;
				sbResult.szMsg = "Success";
				sbResult.SetResultObj(svAreaData);
			}
			else
			{

				// create api data 
				JSONObject jsRetObj = await ForecGetRoomSceneListAsync(szTellemexToken);
				string szAPIRetMsg;
				int nCode;

				List<ServerAreaDataEx> svAreaData = ParseServerAreaObject(jsRetObj, out szAPIRetMsg, out nCode);
				ServerAreaData showSvAreaData = null;

				// A failed or unparsable reply falls back to the US area, so every path of this
				// method reports code 1.
				if (svAreaData != null)
				{
					showSvAreaData=FindServerByCountryCode( countryCode, svAreaData);
				}
				else
				{
					showSvAreaData = new ServerAreaData();
					showSvAreaData.area = MeetingRoomArea.US;
					showSvAreaData.description = "US";
				}

				sbResult.nResultCode =  1;
				sbResult.szMsg = "Success";
				sbResult.SetResultObj(showSvAreaData);
			}

			if (null != ahCallBack)
			{
				ahCallBack(sbResult);
			}

			Debug.LogFormat("{0} end ", szFunc);
		}

		/// <summary>
		/// convert json to server area data
		/// </summary>
		/// <param name="jsRetObj"></param>
		/// <param name="msg"></param>
		/// <param name="nCode"></param>
		/// <returns></returns>
		protected List<ServerAreaDataEx> ParseServerAreaObject(JSONObject jsRetObj, out string msg, out int nCode)
		{
			// default value
			msg = _DefaultGetRoomSceneError;
			// msg and nCode keep these defaults on every path, since nothing below updates them;
			// the caller ignores both.
			nCode = (int)SIGN_UP_FAILED.UserDataInvalid;

			string szFunc = "[WebServcieRoomManagmentHelper:ParseServerAreaObject]";


			List<ServerAreaDataEx> serverAreaDataList = null;

			if (null != jsRetObj)
			{
				int nRetCode;
				jsRetObj.GetField(out nRetCode, "sruCode", 1);
				if (nRetCode == 0)
				{
					// Each entry of the data list becomes one ServerAreaDataEx, in reply order,
					// which FindServerByCountryCode depends on for its first-match rule.
					List<JSONObject> joList = jsRetObj.GetField("data").list;

					Debug.LogFormat("{0} Get server area count:{1}", szFunc, joList.Count);

					serverAreaDataList = new List<ServerAreaDataEx>( );


					foreach (JSONObject serverAreaData in joList)
					{
						ServerAreaDataEx serverDataEx = ConvertToServerData(serverAreaData);
						serverAreaDataList.Add(serverDataEx);

					}

					Debug.LogFormat("{0} Valid server area count:{1}", szFunc, serverAreaDataList.Count);
				}
				else
				{
					// A non-zero sruCode returns null, which makes GetServerAreaData fall back to
					// the US area.
					Debug.LogWarningFormat("{0} Can't get server area list from server.!!", szFunc);
				}
			}
			else
			{
				Debug.LogErrorFormat("{0} get null list object from server!", szFunc);
			}

			return serverAreaDataList;
		}


		/// <summary>
		/// convert json object to server area data
		/// </summary>
		/// <param name="jsRetObj"></param>
		/// <returns></returns>
		protected ServerAreaDataEx ConvertToServerData(JSONObject jsRetObj)
		{
			// Only area and the country list are filled; description is not set here, so
			// FindServerByCountryCode copies whatever default that field has.
			ServerAreaDataEx serverDataEx = new ServerAreaDataEx();
			string szFunc = "[WebServcieRoomManagmentHelper:ConvertToServerData]";

			string szAreaKey;
			jsRetObj.GetField(out szAreaKey, "area", "");
			serverDataEx.area = szAreaKey;
			Debug.LogFormat("{0} Server area key :{1}", szFunc, szAreaKey);
						
			List<JSONObject> joList = jsRetObj.GetField("countryCode").list;

			Debug.LogFormat("{0} Server country count :{1}", szFunc, joList.Count);


			List<string> szCountryList = new List<string>();		
			
			foreach (JSONObject countryData in joList)
			{
				
				// Empty or missing country strings are dropped, so only non-empty codes can be
				// matched.
				if (!string.IsNullOrEmpty(countryData.str))
				{	
					szCountryList.Add(countryData.str);
				}

			}


			serverDataEx.countryCode = szCountryList;

			return serverDataEx;
		}


		/// <summary>
		/// find the first match server area key in server list
		/// </summary>
		/// <param name="countryCode"></param>
		/// <param name="ServerData"></param>
		/// <returns></returns>
		protected ServerAreaData FindServerByCountryCode( string countryCode, List<ServerAreaDataEx> ServerData)
		{
			// Starts from the US area, which is returned unchanged only when ServerData is empty.
			string szFunc = "[WebServcieRoomManagmentHelper:FindServerByCountryCode]";
			ServerAreaData svAreaData = new ServerAreaData();
			svAreaData.area = MeetingRoomArea.US;
			svAreaData.description = "US";

			bool bFound= false;

			foreach(ServerAreaDataEx svAreaEx in ServerData)
            {
				Debug.LogFormat("{0} Check area :{1}", szFunc, svAreaEx.area);
				foreach (string szCChk in svAreaEx.countryCode)
                {
					// The match is exact and case-sensitive, and countryCode must be non-null once
					// any entry has a code to compare.
					if ( countryCode.Equals(szCChk) )
                    {
						bFound = true;
						// This break leaves only the inner loop; bFound then stops the outer loop
						// below, so the first matching area in list order wins.
						break;
                    }
                }

				if (bFound)
                {
					svAreaData.area = svAreaEx.area;
					svAreaData.description = svAreaEx.description;
					break;
                }
            }

			// With no match the first entry is used, not US. Example: entries x1 with ["TW"] and
			// x2 with ["JP"]: "JP" gives x2, while "jp" or "FR" gives x1.
			if (!bFound && ServerData.Count > 0)
            {
				svAreaData.area = ServerData[0].area;
				svAreaData.description = ServerData[0].description;
			}

			Debug.LogFormat("{0} Countrycode :{1} --> {2} ", szFunc, countryCode, svAreaData.area);
			return svAreaData;

		}

		#endregion


		#region WebAPI for get personal office
		/// <summary>
		/// provide user to access personal office
		/// this is enterprise version only
		/// </summary>
		/// <param name="ahCallBack"></param>
		public async void GetAvailableAreaKeyList( AccountHelperCallBack ahCallBack)
		{
			string szFunc = "[WebServcieRoomManagmentHelper:GetAvailableAreaKeyList]";
			Debug.LogFormat( "{0} start ", szFunc );


			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();

			// With no token, a one-item list holding the US area key is returned as success,
			// without contacting the server.
			if ( string.IsNullOrEmpty( szTellemexToken ) )
			{
				ServerAreaData svAreaData = new ServerAreaData();
				svAreaData.area = MeetingRoomArea.US;
				svAreaData.description = "US";
				sbResult.nResultCode = 1; 
				sbResult.szMsg = "Success";
				sbResult.SetResultObj( new List<string>() { svAreaData.area } );
			}
			else
			{

				JSONObject jsRetObj = await ForecGetRoomSceneListAsync( szTellemexToken );
				string szAPIRetMsg;
				int nCode;

				// Only the area keys of the area-mapping reply are collected here; the country
				// lists are not read.
				List<string> szKeyList = GetServerAreaKeyList( jsRetObj, out szAPIRetMsg, out nCode );
				if ( null == szKeyList )
				{
					// A failed reply falls back to this fixed key, so the method always reports
					// code 1 with a non-null list. A successful reply with no areas keeps an empty
					// list.
					szKeyList = new List<string>() { "us01" };
				}

				sbResult.nResultCode = 1; 
				sbResult.szMsg = "Success";
				sbResult.SetResultObj( szKeyList );
			}

			if ( null != ahCallBack )
			{
				ahCallBack( sbResult );
			}

			Debug.LogFormat( "{0} end ", szFunc );
		}

		/// <summary>
		/// convert json to serer area key list
		/// </summary>
		/// <param name="jsRetObj"></param>
		/// <param name="msg"></param>
		/// <param name="nCode"></param>
		/// <returns></returns>
		protected List<string> GetServerAreaKeyList( JSONObject jsRetObj, out string msg, out int nCode )
		{
			// default value
			msg = _DefaultGetRoomSceneError;
			nCode = ( int )SIGN_UP_FAILED.UserDataInvalid;

			string szFunc = "[WebServcieRoomManagmentHelper:GetServerAreaKeyList]";


			List<string> areaKeyList = null;

			if ( null != jsRetObj )
			{
				int nRetCode;
				jsRetObj.GetField( out nRetCode, "sruCode", 1 );
				if ( nRetCode == 0 )
				{
					List<JSONObject> joList = jsRetObj.GetField( "data" ).list;

					Debug.LogFormat( "{0} Get server area count:{1}", szFunc, joList.Count );

					areaKeyList =  new List<string>();


					// Each data entry contributes its area string in order, and an entry without
					// one adds "", unlike the empty-code filter in ConvertToServerData.
					foreach ( JSONObject serverAreaData in joList )
					{
						string szKey;
						serverAreaData.GetField( out szKey, "area","" );

						areaKeyList.Add( szKey );

					}

					Debug.LogFormat( "{0} Valid server area count:{1}", szFunc, areaKeyList.Count );
				}
				else
				{
					Debug.LogWarningFormat( "{0} Can't get server area list from server.!!", szFunc );
				}
			}
			else
			{
				Debug.LogErrorFormat( "{0} get null list object from server!", szFunc );
			}

			return areaKeyList;
		}

		/// <summary>
		/// Get personal office from http api
		/// </summary>
		/// <param name="szCountyCode">determine the target areaKey, cn02/us01</param>
		/// <param name="ahCallBack"></param>
		public async void GetPersonalOfficeList( string szCountyCode, AccountHelperCallBack ahCallBack )
		{
			string szFunc = "[WebServiceRoomManagementHelper:GetPersonalOfficeList]";
			Debug.LogFormat( "{0} start ", szFunc );

			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();


			// A missing token reports the meeting-list default message with a null result object.
			if ( string.IsNullOrEmpty( szTellemexToken ) )
			{
				sbResult.nResultCode = ( int )SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = _DefaultGetMeetingRoomError;
				sbResult.SetResultObj( null );
			}
			else
			{
				// create api data 
				JSONObject jsRetObj = await ForecGetPersonalOfficeListAsync( szCountyCode, szTellemexToken );
				string szAPIRetMsg;
				int nCode;

				// return value type: List<MeetingRoomInfo>
				List<MeetingRoomInfo> mRooms = ParseCloudMeetingListObject( jsRetObj, out szAPIRetMsg, out nCode, true );
				// The list parser runs with filtering on, so only entries flagged isPersonalOffice
				// reach the caller, and an empty list still counts as success.
				if ( null != mRooms )
				{
					sbResult.szMsg = "Success";
					sbResult.nResultCode = 1;
				}
				else
				{
					// Same code mapping as BookMeetingRoom: authentication and parameter errors
					// pass through, anything else becomes UserDataInvalid.
					sbResult.nResultCode = ( nCode == ( int )SIGN_UP_FAILED.AuthenticationError
												|| nCode == ( int )SIGN_UP_FAILED.ValidateParameterFailed) ? nCode
											: ( int )SIGN_UP_FAILED.UserDataInvalid;
					sbResult.szMsg = szAPIRetMsg;
				}

				sbResult.SetResultObj( mRooms );

			}

			if ( null != ahCallBack )
			{
				ahCallBack( sbResult );
			}

			Debug.LogFormat( "{0} end ", szFunc );
		}


		/// <summary>
		/// wrap api call 
		/// </summary>
		/// <param name="szCountyCode">determine the target areaKey, cn02/us01</param>
		/// <param name="szAccessToken"></param>
		/// <returns></returns>
		protected async Task<JSONObject> ForecGetPersonalOfficeListAsync( string szCountyCode, string szAccessToken )
		{
			RestAPIData info = new RestAPIData();

			info.m_szUrl = ViveSyncDomain.GetWebServiceDomain( ManagerComponent<WebRequestManager>.Instance.LoginServerUrl );
			info.m_szApi = _GetPersonalOfficeListAPI;
			info.m_nParseLevel = 1; // parse key to check isCloudMeeting valid

			bool abAccount = false;
			SocialManager.instance.GetAccountDomain( ref abAccount );

			info.RequestTimeOut = ( abAccount ) ? SimpleRestAPIUtil.MediumTimeout : SimpleRestAPIUtil.SensitiveTimeout;

			// content & header
			JSONObject payload = new JSONObject();
			// Example: "cn" or "CN" selects the CN area key; any other value, including "us",
			// selects US. A null country code fails at ToLower.
			string szRefAreaKey = ( szCountyCode.ToLower().Equals("cn"))? MeetingRoomArea.CN:MeetingRoomArea.US;
			payload.AddField( _KeyAreaKey, szRefAreaKey );
			// Sent as a JSON body holding only the area key.
			info.m_joPayload = payload;

			// Uses the default header form: token, device id when present, and app type.
			info.m_HeaderKeyVal = MakeRquestHeader( szAccessToken ); 

			SimpleRestAPIUtil apiProcessor = new SimpleRestAPIUtil( info, "POST", eRestAPIContent.Jason );

			JSONObject jsRetObj = await apiProcessor.SendRequest();

			return jsRetObj;
		}



		/// <summary>
		/// get invited personal office from http api
		/// </summary>
		/// <param name="ahCallBack"></param>
		public async void GetInvitedPersonalOfficeList( AccountHelperCallBack ahCallBack )
		{
			string szFunc = "[WebServiceRoomManagementHelper:GetInvitedPersonalOfficeList]";
			Debug.LogFormat( "{0} start ", szFunc );

			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();

			// A missing token gives UserDataInvalid with an empty message and a null result.
			if ( string.IsNullOrEmpty( szTellemexToken ) )
			{
				sbResult.nResultCode = ( int )SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = "";
				sbResult.SetResultObj( null );
			}
			else
			{
				JSONObject jsRetObj = await ForecGetInvitedPersonalOfficeListAsync( szTellemexToken );
				string szAPIRetMsg;
				int nCode;

				// Filtering is on, so invited meetings that are not personal offices are dropped
				// before the count is logged.
				List<MeetingRoomInfo> mRooms = ParseCloudMeetingListObject( jsRetObj, out szAPIRetMsg, out nCode, true );

				if ( null != mRooms )
				{
					sbResult.szMsg = "Success";
					sbResult.nResultCode = 1;
					Debug.LogFormat( "{0} Invited personal office count: {1} ", szFunc, mRooms.Count );
				}
				else
				{
					sbResult.nResultCode =  ( nCode == ( int )SIGN_UP_FAILED.AuthenticationError
												|| nCode == ( int )SIGN_UP_FAILED.ValidateParameterFailed) ? nCode
											: ( int )SIGN_UP_FAILED.UserDataInvalid;
					sbResult.szMsg = szAPIRetMsg;
				}

				sbResult.SetResultObj( mRooms );

			}

			if ( null != ahCallBack )
			{
				// Invoke behaves the same as the direct call used by the other methods.
				ahCallBack.Invoke( sbResult );
			}

			Debug.LogFormat( "{0} end ", szFunc );
		}


		/// <summary>
		/// A GET with no payload and a fixed MediumTimeout, without the domain check other GET
		/// builders make.
		/// </summary>
		protected async Task<JSONObject> ForecGetInvitedPersonalOfficeListAsync( string szAccessToken )
		{
			RestAPIData info = new RestAPIData();

			info.m_szUrl = ViveSyncDomain.GetWebServiceDomain( ManagerComponent<WebRequestManager>.Instance.LoginServerUrl );
			info.m_szApi = _InvitedMeetingAPI;
			info.m_nParseLevel = 1; // parse key to check isCloudMeeting valid
			info.RequestTimeOut = SimpleRestAPIUtil.MediumTimeout;
			info.m_HeaderKeyVal = MakeRquestHeader( szAccessToken ); 

			SimpleRestAPIUtil apiProcessor = new SimpleRestAPIUtil( info, "GET", eRestAPIContent.Jason );

			JSONObject jsRetObj = await apiProcessor.SendRequest();

			return jsRetObj;
		}

	
		/// <summary>
		/// Adds the room identified by roomToken to the user's invited offices; the reply carries
		/// the affected room under data.
		/// </summary>
		public async void AddRoomToInvitedOfficeList( string roomToken, AccountHelperCallBack ahCallBack )
		{
			string szFunc = "[WebServiceRoomManagementHelper:AddRoomToInvitedOfficeList]";
			Debug.LogFormat( "{0} start add room token:{1}",szFunc, roomToken );

			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();

			if ( string.IsNullOrEmpty( szTellemexToken ) )
			{
				sbResult.nResultCode = ( int )SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = "";
				sbResult.SetResultObj( null );
			}
			else
			{

				// Parse level 2 is shared by the personal-office POSTs.
				JSONObject jsRetObj = await GenericPostRoomRequestAsync( _AddPersonalOfficeAPI, szTellemexToken, roomToken, 2 );

				string szAPIRetMsg;
				int nCode;

				// A non-null list always holds exactly one room, taken from the reply's data
				// field.
				List<MeetingRoomInfo> mRooms = ParseResponseRoomObject( jsRetObj, out szAPIRetMsg, out nCode );

				if ( null != mRooms )
				{
					sbResult.szMsg = "Success";
					sbResult.nResultCode = 1;
					Debug.LogFormat( "{0} Invited personal office count: {1} ", szFunc, mRooms.Count );
				}
				else
				{
					sbResult.nResultCode = ( nCode == ( int )SIGN_UP_FAILED.AuthenticationError
												|| nCode == ( int )SIGN_UP_FAILED.ValidateParameterFailed) ? nCode
											: ( int )SIGN_UP_FAILED.UserDataInvalid;
					sbResult.szMsg = szAPIRetMsg;
				}

				sbResult.SetResultObj( mRooms );

			}

			if ( null != ahCallBack )
			{
				ahCallBack( sbResult );
			}

			Debug.LogFormat( "{0} end ", szFunc );
		}


		/// <summary>
		/// Parses a reply of the form sruCode, data and error, as shown in the
		/// ParseRetrieveResultObject summary, into a one-room list.
		/// </summary>
		protected List<MeetingRoomInfo> ParseResponseRoomObject( JSONObject jsRetObj, out string msg, out int nCode )
		{
			// default value
			msg = "";
			nCode = ( int )SIGN_UP_FAILED.UserDataInvalid;

			string szFunc = "[WebServcieRoomManagmentHelper:ParseResponseRoomObject]";


			List<MeetingRoomInfo> mRooms = null;

			if ( null != jsRetObj )
			{
				int nRetCode;
				jsRetObj.GetField( out nRetCode, "sruCode", 1 );
				// The error text doubles as the out message. Its fallback "N/A" is non-empty, so
				// success needs the error field to read as empty.
				jsRetObj.GetField( out msg, "error", "N/A" );

				// Both checks are required: sruCode 0 with an error message still fails and takes
				// the final branch, unless that code is 2.
				if ( nRetCode == 0 && string.IsNullOrEmpty(msg))
				{
					mRooms = new List<MeetingRoomInfo>();
					// The room is built from the nested data object, not from the top-level reply
					// as in ParseCloudMeetingObject.
					JSONObject joData = jsRetObj.GetField( "data" );
					MeetingRoomInfo roomInfo = ConvertToRoomInfo( joData );
					mRooms.Add( roomInfo );


					Debug.LogFormat( "{0} Office room Id: {1}, index:{2} ", szFunc, roomInfo.roomId, roomInfo.id );
					// Code 1 is set only here; the callers still judge success from the list being
					// non-null.
					nCode = 1;

				}
				else if ( nRetCode == 2 )
				{
					msg = "Rest Api network exception!";
					nCode = 99;
					Debug.LogWarningFormat( "{0} Rest api network exception. ", szFunc );

				}
				else
				{					
					// nCode stays UserDataInvalid and the out message is the server's error text,
					// or "N/A".
					Debug.LogWarningFormat( "{0} Rest api return error message:{1} ", szFunc, msg);
				}
			}
			else
			{
				Debug.LogErrorFormat( "{0} get null  object from server!", szFunc );
			}

			return mRooms;
		}


		public async void RemoveRoomFromInvitedOfficeList( string roomToken, AccountHelperCallBack ahCallBack )
		{
			string szFunc = "[WebServiceRoomManagementHelper:RemoveRoomToInvitedOfficeList]";
			Debug.LogFormat( "{0} start remove room token:{1}", szFunc, roomToken );

			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();

			if ( string.IsNullOrEmpty( szTellemexToken ) )
			{
				sbResult.nResultCode = ( int )SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = "";
				sbResult.SetResultObj( null );
			}
			else
			{
				// The remove request carries only the room token; its reply is read for status,
				// not for a room.
				JSONObject jsRetObj = await GenericPostRoomRequestAsync( _RemovePersonalOfficeAPI, szTellemexToken, roomToken, 2 );

				string szAPIRetMsg;
				int nCode;

				// result : nCode==1 return success status
				ParseRetrieveResultObject( jsRetObj, out szAPIRetMsg, out nCode );

				// Success is judged from nCode alone, which the parser sets to 1 only for sruCode
				// 0 with an empty error. The result object is "" on both outcomes.
				if ( nCode == 1 )
				{
					sbResult.szMsg = "Success";
					sbResult.nResultCode = 1;
					Debug.LogFormat( "{0} Remove personal office success! ", szFunc );
				}
				else
				{
					sbResult.nResultCode = ( nCode == ( int )SIGN_UP_FAILED.AuthenticationError
												|| nCode == ( int )SIGN_UP_FAILED.ValidateParameterFailed) ? nCode
											: ( int )SIGN_UP_FAILED.UserDataInvalid;
					sbResult.szMsg = szAPIRetMsg;
				}

				// no result return
				sbResult.SetResultObj( "" );

			}

			if ( null != ahCallBack )
			{
				ahCallBack( sbResult );
			}

			Debug.LogFormat( "{0} end ", szFunc );
		}

		public async void IsRoomInInvitedOfficeList( string roomToken, AccountHelperCallBack ahCallBack )
		{
			string szFunc = "[WebServiceRoomManagementHelper:IsRoomInInvitedOfficeList]";
			Debug.LogFormat( "{0} start check room, token:{1}", szFunc, roomToken );

			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();

			if ( string.IsNullOrEmpty( szTellemexToken ) )
			{
				sbResult.nResultCode = ( int )SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = "";
				sbResult.SetResultObj( null );
			}
			else
			{
				// Same token-only POST as add and remove, sent to the membership-check path.
				JSONObject jsRetObj = await GenericPostRoomRequestAsync( _IsRoomInvitedAPI, szTellemexToken, roomToken, 2 );

				string szAPIRetMsg;
				int nCode;

				// result : bool 
				bool bIsInvited = ParseRetrieveResultObject( jsRetObj, out szAPIRetMsg, out nCode, true );


				// On success the result object is the isInvited flag; on failure it is false, so
				// callers must check the result code to tell "not invited" from "check failed".
				if ( nCode == 1 )
				{
					sbResult.szMsg = "Success";
					sbResult.nResultCode = 1;
					Debug.LogFormat( "{0} Is invited room: {1}", szFunc, bIsInvited );
					sbResult.SetResultObj( bIsInvited );
				}
				else
				{
					sbResult.nResultCode = ( nCode == ( int )SIGN_UP_FAILED.AuthenticationError
												|| nCode == ( int )SIGN_UP_FAILED.ValidateParameterFailed) ? nCode
											: ( int )SIGN_UP_FAILED.UserDataInvalid;
					sbResult.szMsg = szAPIRetMsg;

					// no result return
					sbResult.SetResultObj( false );
				}


			}

			if ( null != ahCallBack )
			{
				ahCallBack( sbResult );
			}

			Debug.LogFormat( "{0} end ", szFunc );
		}

		/// <summary>
		/// Sets the display owner name of the room identified by roomToken; the reply is parsed
		/// like the add request, as one room under data.
		/// </summary>
		public async void UpdateRoomOwnerName(string ownerName, string roomToken, AccountHelperCallBack ahCallBack )
		{
			string szFunc = "[WebServiceRoomManagementHelper:UpdateRoomOwnerName]";
			Debug.LogFormat( "{0} start update owner name, roomtoken:{1}", szFunc, roomToken );

			AccountBaseResult sbResult = new AccountBaseResult();
			string szTellemexToken = GetTellemexToken();

			if ( string.IsNullOrEmpty( szTellemexToken ) )
			{
				sbResult.nResultCode = ( int )SIGN_UP_FAILED.UserDataInvalid;
				sbResult.szMsg = "";
				sbResult.SetResultObj( null );
			}
			else
			{

				// Parse level 2, matching the other personal-office POSTs.
				JSONObject jsRetObj = await UpdateRoomOwnerRequestAsync( ownerName, szTellemexToken, roomToken, 2 );

				string szAPIRetMsg;
				int nCode;

				// Success is a non-null list holding the updated room; its count is always one.
				List<MeetingRoomInfo> mRooms = ParseResponseRoomObject( jsRetObj, out szAPIRetMsg, out nCode );

				if ( null != mRooms)
				{
					sbResult.szMsg = "Success";
					sbResult.nResultCode = 1;
					Debug.LogFormat( "{0} Invited personal office count: {1} ", szFunc, mRooms.Count );
				}
				else
				{
					sbResult.nResultCode = ( nCode == ( int )SIGN_UP_FAILED.AuthenticationError
												|| nCode == ( int )SIGN_UP_FAILED.ValidateParameterFailed ) ? nCode
											: ( int )SIGN_UP_FAILED.UserDataInvalid;
					sbResult.szMsg = szAPIRetMsg;
				}

				sbResult.SetResultObj( mRooms );

			}

			if ( null != ahCallBack )
			{
				ahCallBack( sbResult );
			}

			Debug.LogFormat( "{0} end ", szFunc );
		}

		/// <summary>
		/// Builds a JSON POST whose body pairs the room token with the new owner name.
		/// </summary>
		protected async Task<JSONObject> UpdateRoomOwnerRequestAsync( string szOwnerName, string szAccessToken, string szRoomToken, int nLevel )
		{
			// create api data 

			RestAPIData info = new RestAPIData();

			info.m_szUrl = ViveSyncDomain.GetWebServiceDomain( ManagerComponent<WebRequestManager>.Instance.LoginServerUrl );
			info.m_szApi = _UpdateRoomOwnerAPI;
			info.m_nParseLevel = nLevel; // parse key to check token valid
			info.RequestTimeOut = SimpleRestAPIUtil.MediumTimeout;
			info.m_HeaderKeyVal = MakeRquestHeader( szAccessToken );

			// Field names token and ownerName are what the update path receives; the room token
			// uses the same key as GenericPostRoomRequestAsync.
			JSONObject payload = new JSONObject( );
			payload.AddField( "token",  szRoomToken);
			payload.AddField( "ownerName", szOwnerName );
			info.m_joPayload = payload;

			SimpleRestAPIUtil apiProcessor = new SimpleRestAPIUtil( info, "POST", eRestAPIContent.Jason );

			JSONObject jsRetObj = await apiProcessor.SendRequest( );

			return jsRetObj;
		}


		/// <summary>
		/// get result of RetrieveResultObject
		/// if isInvitedCheck= true each return 
		/// {"sruCode":0,"data":{"isInvited":false},"error":null} 
		/// </summary>
		/// <param name="jsRetObj"></param>
		/// <param name="msg"></param>
		/// <param name="nCode"></param>
		/// <returns></returns>
		protected bool ParseRetrieveResultObject( JSONObject jsRetObj, out string msg, out int nCode, bool checkInvited=false )
		{
			// default value
			msg = "";
			// Failure defaults: no message, UserDataInvalid, and not invited.
			nCode = ( int )SIGN_UP_FAILED.UserDataInvalid;
			// Stays false unless checkInvited is set and the reply succeeds, so the return value
			// means nothing without nCode == 1.
			bool bAlreadyInvited = false;
			string szFunc = "[WebServcieRoomManagmentHelper:ParseRetrieveResultObject]";



			if ( null != jsRetObj )
			{
				int nRetCode;
				jsRetObj.GetField( out nRetCode, "sruCode", 1 );
				jsRetObj.GetField( out msg, "error", "N/A");
				if ( nRetCode == 0 && string.IsNullOrEmpty(msg) )
				{
					// Only the membership check reads data.isInvited; remove ignores the payload
					// and uses the status alone.
					if ( checkInvited )
					{
						jsRetObj.GetField( "data" ).GetField( out bAlreadyInvited, "isInvited", false );
					}
					nCode = 1;

					Debug.LogFormat( "{0} Reurn success!", szFunc);
			
				}
				else if ( nRetCode == 2 )
				{
					msg = "Rest Api network exception!";
					nCode = 99;
					Debug.LogWarningFormat( "{0} Rest api network exception. ", szFunc );

				}
				else
				{
					Debug.LogWarningFormat( "{0} Rest api return error message:{1} ", szFunc, msg );
				}
			}
			else
			{
				Debug.LogErrorFormat( "{0} get null  object from server!", szFunc );
			}

			// nCode is 1 for success, 99 for sruCode 2 and UserDataInvalid otherwise; the out
			// message is the server error, the network text or "".
			return bAlreadyInvited;
		}

		/// <summary>
		/// Shared builder for the token-only personal-office POSTs: the caller picks the path and
		/// parse level, and the body holds just the room token.
		/// </summary>
		protected async Task<JSONObject> GenericPostRoomRequestAsync(string szApi, string szAccessToken, string szRoomToken, int nLevel )
		{
			// create api data 

			RestAPIData info = new RestAPIData();

			info.m_szUrl = ViveSyncDomain.GetWebServiceDomain(ManagerComponent<WebRequestManager>.Instance.LoginServerUrl);
			info.m_szApi = szApi;
			info.m_nParseLevel = nLevel; // parse key to check token valid
			info.RequestTimeOut = SimpleRestAPIUtil.MediumTimeout;
			info.m_HeaderKeyVal = MakeRquestHeader( szAccessToken);

			JSONObject payload = new JSONObject();
			payload.AddField("token", szRoomToken);
			info.m_joPayload = payload;

			SimpleRestAPIUtil apiProcessor = new SimpleRestAPIUtil( info, "POST", eRestAPIContent.Jason );

			JSONObject jsRetObj = await apiProcessor.SendRequest();

			return jsRetObj;
		}

		
		/// <summary>
		/// Both header forms carry the auth token. Every caller in this class uses the default
		/// form.
		/// </summary>
		protected Dictionary<string,string> MakeRquestHeader( string szAccessToken, bool bUserAgent=false )
        {
			Dictionary<string, string> header = new Dictionary<string, string>( );

			// The agent form sends only the token and the fixed User-Agent, with no device id or
			// app type.
			if ( bUserAgent )
            {
				header.Add( _Header_AuthKey, szAccessToken );
				header.Add( _Header_AgentKey, _DefinedUserAgent);
			}
            else
            {
				header.Add( _Header_AuthKey, szAccessToken );
				if ( !string.IsNullOrEmpty( BusinessProfileUtils.devId ) )
				{
					header.Add( _Header_DeviceSN, BusinessProfileUtils.devId );
				}
				header.Add(ViveRegisterApp.HEADER_AppTypeKey, ViveRegisterApp.Type);
			}

			return header;

        }
		#endregion
	}
}
