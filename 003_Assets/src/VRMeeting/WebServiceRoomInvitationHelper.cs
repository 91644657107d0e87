/*
 * Wraps a REST invitation service for meeting rooms. It lists a user's invitations, posts
 * invitations for several accounts, patches a reply code and deletes an invitation, and a timer
 * can re-run the listing on a fixed interval. The four request methods are async void: each reads
 * the access token from the social manager, builds a RestAPIData request with headers from
 * MakeRquestHeader, awaits SimpleRestAPIUtil.SendRequest and hands the returned JSONObject to a
 * parser that checks its sruCode. Results come back only through an AccountBaseResult passed to
 * the caller's callback, with the payload set by SetResultObj. The polling members (timer,
 * handler, prevTS and stored query arguments) are shared between registration, stop and the tick
 * handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace VRMeeting
{
    //////////////////////////////////////////////////////////////
    // Serve the invitation service.
    public class MeetingInvitationInfo
    {
        // Invitation ID
        public string Id { get; set; }

        // Invited Room Id.
        public string RoomId { get; set; }

        // Invited Accound Id.
        public string InviteeId { get; set; }

        // Creater time.
        public System.DateTime CreateTime { get; set; }

        // Update time.
        public System.DateTime UpdateTime { get; set; }

        // Reply code of the invitee.
        public int Response { get; set; }
    };

    /// <summary>
    /// Request methods keep no per-call state in fields, and only the polling members carry state
    /// between calls, so one instance drives at most one polling timer.
    /// </summary>
    public class WebServiceRoomInvitationHelper
    {
        // We have access points for invitation service.
        protected static readonly string _GetUserInvitationAPI              = "items/invitations?filter[inviteeId]";
        /// <summary>
        /// The filter constants end at the field name, and callers append "=value": for example,
        /// account "a9" gives "items/invitations?filter[inviteeId]=a9".
        /// </summary>
        protected static readonly string _GetMeetingRoomInvitationAPI       = "items/invitations?filter[roomId]";
        protected static readonly string _CreateMeetingRoomAPI              = "items/meetingRooms";
        /// <summary>
        /// This is the path for POSTing a new invitation. DELETE and PATCH append "/" and the
        /// invitation id, as in "items/invitations/r1-a9".
        /// </summary>
        protected static readonly string _CreateRoomInvitationAPI           = "items/invitations";

        // Property for the Invitation Service.
        protected System.Timers.Timer  QueryInvitationtimer                 = null;
        /// <summary>
        /// Holds a timestamp in seconds taken at each registration. The tick handlers only log the
        /// seconds elapsed since it.
        /// </summary>
        protected long prevTS                                               = 0;
        /// <summary>
        /// Holds the callback saved when the timer is first created, which OnTimeExecute reads.
        /// Re-registration does not overwrite it.
        /// </summary>
        protected CommonComponent.AccountHelperCallBack ahInvitationCallBack = null;
        /// <summary>
        /// Keeps the attached delegate instance so re-registration can detach it with -=. A newly
        /// written lambda would not match and could not be removed.
        /// </summary>
        protected System.Timers.ElapsedEventHandler currentTimerHandler     = null;

        /////////////////////////////////////
        /// Service Method.
        /////////////////////////////////////
        //Query Invitation.
        public async void GetUserInvitationListAsync(string accountId, 
                                              CommonComponent.AccountHelperCallBack ahCallBack, 
                                              bool bNotResponseOnly = true)
        {
            string szFunc = $"[WebServiceRoomInvitationHelper:GetUserInvitationList]";
            Debug.Log($"{szFunc} start ");
            CommonComponent.AccountBaseResult sbResult =new CommonComponent.AccountBaseResult();

            string strAccessToken = CommonComponent.SocialManager.instance.GetAccessToken();
            // The token and the account id are both required. If either is missing, the callback
            // gets Failure with a null payload and no request is sent.
            if (string.IsNullOrEmpty(strAccessToken) || string.IsNullOrEmpty(accountId))
            {
                Debug.Log($"{szFunc} paramter missing.. ");
                sbResult.nResultCode = (int)CommonComponent.AccountHelperResultCode.Failure;
                sbResult.szMsg = _DefaultParameterError;
                sbResult.SetResultObj(null);
                ahCallBack?.Invoke(sbResult);
                Debug.Log($"{szFunc} end ");
                return;
            }

            // Send request: get the invitations.
            List<MeetingInvitationInfo> retMeetingRoomList = null;
            try
            {
                // Any exception from sending or parsing lands in the catch below.
                // retMeetingRoomList is only assigned after parsing returns, so it stays null
                // there.
                JSONObject jsRetObj = await ForecGetUserInvitationListAsync(accountId, strAccessToken);

                string msg;
                int nCode;
                // With bNotResponseOnly true (the default), only invitations whose Response equals
                // InvitationReply.UnRead are kept; false keeps them all. A non-null list counts as
                // success, even when it is empty.
                retMeetingRoomList = ParseResponseInvitationObject(jsRetObj, out msg, out nCode, bNotResponseOnly);
                if (retMeetingRoomList != null)
                {
                    sbResult.szMsg = "Success";
                    sbResult.nResultCode = (int)CommonComponent.AccountHelperResultCode.Success;
                }
                else
                {
                    // Only TheRoomNotAcceptable and InAccessibleItem pass through unchanged. Every
                    // other code, NetworkException included, is reported as Failure.
                    switch (nCode)
                    {
                        case (int)CommonComponent.AccountHelperResultCode.TheRoomNotAcceptable:
                        case (int)CommonComponent.AccountHelperResultCode.InAccessibleItem:
                            sbResult.nResultCode = nCode;
                            break;
                        default:
                            sbResult.nResultCode = (int)CommonComponent.AccountHelperResultCode.Failure;
                            break;
                    }
                    sbResult.szMsg = msg;
                }
            }
            catch (Exception e)
            {
                // Web service exception.
                sbResult.nResultCode = (int)CommonComponent.AccountHelperResultCode.Failure;
                sbResult.szMsg = e.Message;
            }

            // Pass the result object.
            sbResult.SetResultObj(retMeetingRoomList);
            ahCallBack?.Invoke(sbResult);
            Debug.Log($"{szFunc} end ");
            return;
        }

        /// <summary>
        /// Sends GET items/invitations?filter[inviteeId]=accountId with the medium timeout. It is
        /// the only request here whose headers are built with bUseAgent true.
        /// </summary>
        protected async Task<JSONObject> ForecGetUserInvitationListAsync(string accountId, string szAccessToken)
        {
            CommonComponent.RestAPIData objBody = new CommonComponent.RestAPIData();
            objBody.m_szUrl = CommonComponent.SocialManager.instance.GetSyncApiDomain();
            objBody.m_szApi = $"{_GetUserInvitationAPI}={accountId}";
            objBody.m_nParseLevel = 2;
            objBody.RequestTimeOut = CommonComponent.SimpleRestAPIUtil.MediumTimeout;

            // Let's make header.
            objBody.m_HeaderKeyVal = MakeRquestHeader(szAccessToken, true);

            CommonComponent.SimpleRestAPIUtil api = new CommonComponent.SimpleRestAPIUtil(objBody, "GET", CommonComponent.eRestAPIContent.Jason);
            JSONObject jsRetObj = await api.SendRequest();
            return jsRetObj;
        }

        /// <summary>
        /// Returns null on every failure path. nCode becomes Success only on the success path,
        /// where msg stays empty.
        /// </summary>
        protected List<MeetingInvitationInfo> ParseResponseInvitationObject(JSONObject jsRetObj, out string msg, out int nCode, bool bNotResponseOnly)
        {
            msg = "";
            nCode = (int)CommonComponent.AccountHelperResultCode.Failure;

            string szFunc = $"[WebServiceRoomInvitationHelper:ParseResponseInvitationObject]";

            List<MeetingInvitationInfo>  retMeetingRoomList = null;
            if(jsRetObj != null)
            {
                // Get status code.
                int sruCode;
                // sruCode falls back to Failed when the field is absent, so such a response takes
                // the error branch.
                jsRetObj.GetField(out sruCode, "sruCode", (int)CommonComponent.eRestRetCode.Failed);
                if (sruCode == (int)CommonComponent.eRestRetCode.Succeed)
                {
                    // Get result data.
                    retMeetingRoomList = new List<MeetingInvitationInfo>();
                    // Each element of the data list is converted and then kept or dropped by the
                    // filter. For example, two UnRead entries plus one other response, with
                    // filtering on, yield a list of two.
                    List<JSONObject> lst = jsRetObj.GetField("data").list;
                    Debug.Log($"{szFunc} objLen: {lst.Count} ");
                    foreach (JSONObject j in lst)
                    {
                        MeetingInvitationInfo mri = ConvertToInvitationInfo(j);
                        if(bNotResponseOnly)
                        {
                            if (mri.Response == (int) InvitationReply.UnRead)
                                retMeetingRoomList.Add(mri);
                        }
                        else
                            retMeetingRoomList.Add(mri);
                        
                    }
                    nCode = (int)CommonComponent.AccountHelperResultCode.Success;
                }
                else if (sruCode == (int)CommonComponent.eRestRetCode.NetworkException)
                {
                    msg = "Rest Api network exception!";
                    nCode = (int)CommonComponent.AccountHelperResultCode.NetworkException;
                    Debug.LogWarning($"{szFunc} Rest api network exception. ");
                }
                else
                {
                    // The errors field is copied into msg, with "N/A" as the fallback, and nCode
                    // stays at Failure.
                    jsRetObj.GetField(out msg, "errors", "N/A");
                    Debug.LogWarning($"{szFunc} Rest api return error message:{msg} ");
                }
            }
            else
            {
                Debug.LogError($"{szFunc} get null  object from server!");
            }

            return retMeetingRoomList;
        }

        /// <summary>
        /// Builds one MeetingInvitationInfo from an invitation object. A missing string field
        /// becomes "" and a missing response becomes 0, and an object is returned even when fields
        /// are absent.
        /// </summary>
        protected MeetingInvitationInfo ConvertToInvitationInfo(JSONObject jsRetObj)
        {
            MeetingInvitationInfo aMeetingInvitation = new MeetingInvitationInfo();

            string szFunc = $"[WebServiceRoomInvitationHelper:ConvertToInvitationInfo]";

            string tmpStr;
            jsRetObj.GetField(out tmpStr, "id", "");
            aMeetingInvitation.Id = tmpStr;

            jsRetObj.GetField(out tmpStr, "roomId", "");
            aMeetingInvitation.RoomId = tmpStr;

            jsRetObj.GetField(out tmpStr, "inviteeId", "");
            aMeetingInvitation.InviteeId = tmpStr;

            // sample: 2023-01-04T09:28:49.773Z
            jsRetObj.GetField(out tmpStr, "date_created", "");
            try
            {
                // DateTime.Parse throws on "" or unreadable text; the catch only logs, leaving
                // CreateTime at DateTime.MinValue. A trailing Z, as in the sample, makes Parse
                // return the value converted to local time.
                aMeetingInvitation.CreateTime = System.DateTime.Parse(tmpStr);
            }
            catch (Exception e)
            {
                Debug.LogError($"{szFunc} get create time exception: {e.StackTrace.ToString()}");
            }

            jsRetObj.GetField(out tmpStr, "date_updated", "");
            try
            {
                // Failures are handled as for CreateTime: a failed parse leaves UpdateTime at
                // DateTime.MinValue.
                aMeetingInvitation.UpdateTime = System.DateTime.Parse(tmpStr);
                Debug.Log($"{szFunc} update: {aMeetingInvitation.UpdateTime}");
            }
            catch (Exception e)
            {
                Debug.LogError($"{szFunc} get update time exception: {e.StackTrace.ToString()}");
            }
            int nInt;
            // A missing response field yields 0, and that value then decides whether the list
            // filter keeps the invitation.
            jsRetObj.GetField(out nInt, "response", 0);
            aMeetingInvitation.Response = nInt;
            Debug.Log($"{szFunc} Invitation id:{aMeetingInvitation.Id}, response:{aMeetingInvitation.Response} ");
            return aMeetingInvitation;
        }

        // Invite users to a meeting room.
        public async void InviteUsersJoinMeetingRoomAsync(string roomId, string[] accountIds,
                                              CommonComponent.AccountHelperCallBack ahCallBack)
        {
            string szFunc = $"[WebServiceRoomInvitationHelper:InviteUserJoinMeeting]";
            Debug.Log($"{szFunc} start ");
            CommonComponent.AccountBaseResult sbResult = new CommonComponent.AccountBaseResult();

            // Requires the token, a room id and a non-null array. An empty array passes this check
            // but ends with Failure, because successInvite stays 0.
            string szToken = CommonComponent.SocialManager.instance.GetAccessToken();
            if (string.IsNullOrEmpty(szToken) || string.IsNullOrEmpty(roomId) 
                    || accountIds == null)
            {
                sbResult.nResultCode = (int)CommonComponent.AccountHelperResultCode.Failure;
                sbResult.szMsg = _DefaultParameterError;
                sbResult.SetResultObj(null);
                ahCallBack?.Invoke(sbResult);
                Debug.Log($"{szFunc} end ");
                return;
            }

            // Data set.
            List<MeetingInvitationInfo> retInvitationList = new List<MeetingInvitationInfo>();
            int successInvite = 0;
            // Invitations go out one at a time, each awaited before the next. A failing account
            // does not stop the loop.
            for (int i = 0; i < accountIds.Length; i++)
            {
                string szInviteeId = accountIds[i];
                Debug.Log($"{szFunc} Send {szInviteeId} invitation..");

                // Send the invitation.
                JSONObject tobj = await InviteUserJoinMeetingRoomAsync(roomId, szInviteeId, szToken);
                // Pauses one second after each POST, so inviting n accounts takes at least n
                // seconds before the callback runs.
                await Task.Delay(1000);

                // Parse the response invitation.
                MeetingInvitationInfo ent = GenericParseResponseObject(tobj, out string msg, out int nCode, our_data =>
                {
                    return ConvertToInvitationInfo(our_data);
                }) as MeetingInvitationInfo;
                if (ent != null)
                {
                    retInvitationList.Add(ent);
                    successInvite++;
                }
            }

            // For example, 3 accounts with 2 parsed replies give InvitationNotComplete and a list
            // of 2. Zero replies give Failure, and 3 give Success.
            if (successInvite == 0) 
                sbResult.nResultCode = (int)CommonComponent.AccountHelperResultCode.Failure;
            else if (successInvite == accountIds.Length)
                sbResult.nResultCode = (int)CommonComponent.AccountHelperResultCode.Success;
            else
                sbResult.nResultCode = (int)CommonComponent.AccountHelperResultCode.InvitationNotComplete;

            // Pass the result object.
            sbResult.SetResultObj(retInvitationList);
            ahCallBack?.Invoke(sbResult);

            Debug.Log($"{szFunc} end ");
            return;
        }
        /// <summary>
        /// POSTs one invitation with response set to UnRead and returns the raw JSONObject for
        /// GenericParseResponseObject. Its headers carry the token, the device serial when known
        /// and the app type, but no agent key.
        /// </summary>
        protected async Task<JSONObject> InviteUserJoinMeetingRoomAsync(string roomId, 
            string accountId, string szAccessToken)
        {
            CommonComponent.RestAPIData objBody = new CommonComponent.RestAPIData();
            objBody.m_szUrl = CommonComponent.SocialManager.instance.GetSyncApiDomain();
            objBody.m_szApi = _CreateRoomInvitationAPI;
            objBody.m_nParseLevel = 1;
            objBody.RequestTimeOut = CommonComponent.SimpleRestAPIUtil.MediumTimeout;

            // Let's make header.
            objBody.m_HeaderKeyVal = MakeRquestHeader(szAccessToken, false);

            // Prepare the payload.
            JSONObject jsObjBody = new JSONObject();
            // The id is built here as roomId-accountId, so room "r1" and account "a9" give
            // "r1-a9". The same pair always yields the same id, which is the id that later goes
            // into the DELETE and PATCH paths.
            string szInvitedId = roomId + "-" + accountId; //use roomId-accountId for invitationId.
            jsObjBody.AddField("id", szInvitedId);
            jsObjBody.AddField("roomId", roomId);
            jsObjBody.AddField("inviteeId", accountId);

            jsObjBody.AddField("response", (int) InvitationReply.UnRead);
            objBody.m_joPayload = jsObjBody;
            Debug.Log($"[InviteUserJoinMeetingRoomAsync] inviteId: {szInvitedId}");

            CommonComponent.SimpleRestAPIUtil api = new CommonComponent.SimpleRestAPIUtil(objBody, "POST", CommonComponent.eRestAPIContent.Jason);
            JSONObject jsRetObj = await api.SendRequest();
            return jsRetObj;
        }

        /// <summary>
        /// Converters return object so one parser serves any result type. Callers cast back with
        /// as, which yields null on a type mismatch.
        /// </summary>
        private delegate object InvitationObjParser(JSONObject jsRetObj);
        /// <summary>
        /// Succeed passes the data field to the converter, NetworkException sets a fixed message,
        /// and any other code goes to ParseInvitationError, which may yield InAccessibleItem. With
        /// a null converter the result is null even though nCode is Success.
        /// </summary>
        private object GenericParseResponseObject(JSONObject jsRetObj, out string msg, out int nCode, InvitationObjParser converter)
        {
            msg = "";
            nCode = (int)CommonComponent.AccountHelperResultCode.Failure;

            string szFunc = "[WebServcieRoomManagmentHelper:GenericParseResponseObject]";

            object ret = null;
            if (jsRetObj != null)
            {
                // Get status code.
                int sruCode;
                jsRetObj.GetField(out sruCode, "sruCode", (int)CommonComponent.eRestRetCode.Failed);
                if (sruCode == (int)CommonComponent.eRestRetCode.Succeed)
                {
                    JSONObject joData = jsRetObj.GetField("data");
                    ret = null != converter ? converter(joData) : null;   
                    nCode = (int)CommonComponent.AccountHelperResultCode.Success;
                }
                else if (sruCode == (int)CommonComponent.eRestRetCode.NetworkException)
                {
                    msg = "Rest Api network exception!";
                    nCode = (int)CommonComponent.AccountHelperResultCode.NetworkException;
                    Debug.LogWarning($"{szFunc} Rest api network exception. ");
                }
                else
                {
                    ParseInvitationError(jsRetObj, out msg, out nCode);
                }
            }
            else
            {
                Debug.LogError($"{szFunc} get null  object from server!");
            }

            return ret;
        }

        /// <summary>
        /// Only the token is checked, and inviteId goes into the path as given. The result object
        /// is a bool, true only when the DELETE response carried sruCode Succeed.
        /// </summary>
        public async void DeleteInvitationAsync(string inviteId, CommonComponent.AccountHelperCallBack ahCallBack)
        {
            string szFunc = $"[WebServcieRoomManagmentHelper:DeleteDeviceAsync]";
            Debug.Log($"{szFunc} Go... ");
            CommonComponent.AccountBaseResult result = new CommonComponent.AccountBaseResult();
            string szAccessToken = CommonComponent.SocialManager.instance.GetAccessToken();
            if (string.IsNullOrEmpty(szAccessToken))
            {
                result.nResultCode = (int)CommonComponent.AccountHelperResultCode.Failure;
                result.szMsg = _DefaultParameterError;
                result.SetResultObj(false);
            }
            else
            {
                // Get the result from service.
                JSONObject retObject = await ForceDeleteInvitationAsync(inviteId, szAccessToken);
                bool isOK = ParseDeleteObject(retObject, out string msg, out int nCode);
                // On failure, nCode comes from ParseDeleteObject: Failure, or InAccessibleItem
                // when the service reported FORBIDDEN.
                result.nResultCode = isOK ? (int)CommonComponent.AccountHelperResultCode.Success : nCode;
                result.szMsg = msg;
                result.SetResultObj(isOK);
            }
            ahCallBack?.Invoke(result);
            Debug.Log($"{szFunc} end! ");
            return;
        }

        /// <summary>
        /// Sends DELETE on items/invitations/{inviteId}. Unlike the other requests, its initializer
        /// does not set RequestTimeOut.
        /// </summary>
        protected async Task<JSONObject> ForceDeleteInvitationAsync(string inviteId, string szAccessToken)
        {
            string szFunc = $"[WebServcieRoomManagmentHelper:ForceDeleteInvitationAsync]";
            Debug.Log($"{szFunc} Go delete invitation: {inviteId} ");
            CommonComponent.SimpleRestAPIUtil api = new CommonComponent.SimpleRestAPIUtil(new CommonComponent.RestAPIData()
            {
                m_szUrl = CommonComponent.SocialManager.instance.GetSyncApiDomain(),
                m_szApi = $"{_CreateRoomInvitationAPI}/{inviteId}",
                m_nParseLevel = 3,
                m_HeaderKeyVal = MakeRquestHeader(szAccessToken)
            }, "DELETE", CommonComponent.eRestAPIContent.Jason);

            // Let's get the result.
            JSONObject ret = await api.SendRequest();
            Debug.Log($"{szFunc} end! ");
            return ret;
        }

        /// <summary>
        /// Returns true only for sruCode Succeed, and a null response keeps the generic message and
        /// Failure. Unlike GenericParseResponseObject, a NetworkException code gets no branch of
        /// its own and goes through ParseInvitationError.
        /// </summary>
        protected bool ParseDeleteObject(JSONObject jsObj, out string msg, out int nCode)
        {
            string szFunc = $"[WebServcieRoomManagmentHelper:ParseDeleteObject]";
            msg = _GenericInvitationError;
            nCode = (int)CommonComponent.AccountHelperResultCode.Failure;
            bool isOK = false;
            if (jsObj != null)
            {
                // Get status code.
                int sruCode;
                jsObj.GetField(out sruCode, "sruCode", (int)CommonComponent.eRestRetCode.Failed);
                if (sruCode == (int)CommonComponent.eRestRetCode.Succeed)
                {
                    nCode = (int)CommonComponent.AccountHelperResultCode.Success;
                    msg = "Success";
                    isOK = true;
                }
                else
                {
                    ParseInvitationError(jsObj, out msg, out nCode);
                }
            }
            else
            {
                Debug.Log($"{szFunc},  Null json object! ");
            }
            return isOK;
        }

        /// <summary>
        /// Reads only the first entry of the errors list: its message (the generic text if absent)
        /// and extensions.code ("ERROR" if absent). Only FORBIDDEN changes nCode, to
        /// InAccessibleItem. Without an errors field, the generic message and Failure remain.
        /// </summary>
        protected void ParseInvitationError(JSONObject jsObj, out string msg, out int nCode)
        {
            msg = _GenericInvitationError;
            nCode = (int)CommonComponent.AccountHelperResultCode.Failure;
            JSONObject joErrors = jsObj.GetField("errors");
            if (joErrors != null)
            {
                JSONObject joError = joErrors.list[0];
                joError.GetField(out msg, "message", _GenericInvitationError);
                string code;
                joError.GetField("extensions").GetField(out code, "code", "ERROR");

                if (code.Equals("FORBIDDEN"))
                {
                    nCode = (int)CommonComponent.AccountHelperResultCode.InAccessibleItem;
                }

                Debug.LogWarning($"[ParseInvitationError] Rest api return error message:{msg} , code: {code}");
            }
        }

        /// <summary>
        /// Sends the reply code as PATCH, with InvitationReply.Read as the default. Success means
        /// the service returned the updated invitation, which becomes the result object.
        /// </summary>
        public async void ReplyInvitationAsync(string inviteId, 
                                               CommonComponent.AccountHelperCallBack ahCallBack,
                                               InvitationReply invReply = InvitationReply.Read)
        {
            string szFunc = $"[WebServcieRoomManagmentHelper:ReplyInvitationAsync]";
            Debug.Log($"{szFunc} Go... ");
            CommonComponent.AccountBaseResult result = new CommonComponent.AccountBaseResult();
            string szAccessToken = CommonComponent.SocialManager.instance.GetAccessToken();
            if (string.IsNullOrEmpty(szAccessToken))
            {
                result.nResultCode = (int)CommonComponent.AccountHelperResultCode.Failure;
                result.szMsg = _DefaultParameterError;
                result.SetResultObj(false);
            }
            else
            {
                // Get the result from service.
                JSONObject retObject = await ForceReplyInvitationAsync(inviteId, szAccessToken, invReply);
                MeetingInvitationInfo meetingInvite = GenericParseResponseObject(retObject, out string msg, 
                    out int nCode, our_data =>
                {
                    return ConvertToInvitationInfo(our_data);
                }) as MeetingInvitationInfo;
                result.nResultCode = meetingInvite != null ? (int)CommonComponent.AccountHelperResultCode.Success : nCode;
                result.szMsg = msg;
                result.SetResultObj(meetingInvite);
            }
            ahCallBack?.Invoke(result);
            Debug.Log($"{szFunc} end! ");
            return;
        }

        /// <summary>
        /// The PATCH body holds only the response field, as the integer value of invReply.
        /// </summary>
        protected async Task<JSONObject> ForceReplyInvitationAsync(string inviteId, string szAccessToken, InvitationReply invReply)
        {
            string szFunc = $"[WebServcieRoomManagmentHelper:ForceReplyInvitationAsync]";
            Debug.Log($"{szFunc} Go reply invitation: {inviteId}  as {invReply}");

            CommonComponent.RestAPIData objBody = new CommonComponent.RestAPIData();
            objBody.m_szUrl = CommonComponent.SocialManager.instance.GetSyncApiDomain();
            objBody.m_szApi = $"{_CreateRoomInvitationAPI}/{inviteId}";
            objBody.m_nParseLevel = 3;
            objBody.RequestTimeOut = CommonComponent.SimpleRestAPIUtil.MediumTimeout;

            // Let's make header.
            objBody.m_HeaderKeyVal = MakeRquestHeader(szAccessToken);

            JSONObject jsObjBody = new JSONObject();
            jsObjBody.AddField("response", (int)invReply);
            objBody.m_joPayload = jsObjBody;

            // Let's send request.
            CommonComponent.SimpleRestAPIUtil api = new CommonComponent.SimpleRestAPIUtil(objBody, "PATCH", CommonComponent.eRestAPIContent.Jason);
            JSONObject ret = await api.SendRequest();
            Debug.Log($"{szFunc} end! ");
            return ret;
        }

        /// <summary>
        /// Both variants send the token under the auth key. bUseAgent true adds the user agent;
        /// false adds the device serial when BusinessProfileUtils.devId is non-empty, plus the app
        /// type. For example, false with an empty devId gives two headers.
        /// </summary>
        protected Dictionary<string, string> MakeRquestHeader(string szAccessToken, bool bUseAgent = false)
        {
            Dictionary<string, string> m_HeaderKeyVal = new Dictionary<string, string>();
            if(bUseAgent)
            {
                m_HeaderKeyVal.Add(WebServiceRoomManagementHelper._Header_AuthKey, szAccessToken);
                m_HeaderKeyVal.Add(WebServiceRoomManagementHelper._Header_AgentKey, WebServiceRoomManagementHelper._DefinedUserAgent);
            }
            else
            {
                m_HeaderKeyVal.Add(WebServiceRoomManagementHelper._Header_AuthKey, szAccessToken);
                if (!String.IsNullOrEmpty(BusinessProfileUtils.devId))
                    m_HeaderKeyVal.Add(WebServiceRoomManagementHelper._Header_DeviceSN, BusinessProfileUtils.devId);
                m_HeaderKeyVal.Add(ViveRegisterApp.HEADER_AppTypeKey, ViveRegisterApp.Type);
            }
            return m_HeaderKeyVal;
        }

        /// <summary>
        /// Used as szMsg whenever the token or a required argument is missing.
        /// </summary>
        protected static readonly string _DefaultParameterError           = "Missing parameters, check the input.";
        protected static readonly string _InviteNotCompletedError = "Not all user been invited, try later";
        /// <summary>
        /// Fallback message for an error response without a message and for a null delete response.
        /// </summary>
        protected static readonly string _GenericInvitationError = "Could not get vaild result from Invitation service";
        //////////////////////////
        /// Invitation Service
        /////////////////////////
        public void RegisterReceiveMeetingInvitation(string accountId, CommonComponent.AccountHelperCallBack ahCallBack, int interval = 30, bool bNotResponseOnly = true)
        {
            string szFunc = $"[WebServcieRoomManagmentHelper:RegisterReceiveMeetingInvitation]";

            // The interval is in seconds and multiplied by 1000, so the default 30 gives 30000 ms.
            // System.Timers.Timer rejects a non-positive interval. The first tick comes one
            // interval after Start, and Elapsed is raised on a thread-pool thread because no
            // SynchronizingObject is set.
            if (null == QueryInvitationtimer)
            {
                Debug.Log($"{szFunc} New timer..! ");
                QueryInvitationtimer = new System.Timers.Timer(interval * 1000);
                // The lambda captures this call's arguments, so ticks query with them rather than
                // with the fields set below.
                currentTimerHandler = (sender, e) => {
                    OnTimeExecuteEx(accountId, ahCallBack, bNotResponseOnly);
                };
                QueryInvitationtimer.Elapsed += currentTimerHandler;  // Give the call back function.
                QueryInvitationtimer.AutoReset = true;
                QueryInvitationtimer.Enabled = true;
                QueryInvitationtimer.Start();
                // These fields are written only when the timer is created. The else branch leaves
                // them holding the first registration's values.
                ahInvitationCallBack = ahCallBack;
                currentQueryAccId = accountId;
                this.bNotResponseOnly = bNotResponseOnly;
            }
            else
            {
                Debug.Log($"{szFunc} Timer exist, change the properity, interval:{interval} ");
                // The timer stays stopped while its interval and handler change. Start then begins
                // the countdown from the new interval.
                QueryInvitationtimer.Stop();
                QueryInvitationtimer.Interval = interval * 1000;
                // Removal relies on the stored delegate. Without it, the previous arguments would
                // keep firing alongside the new ones.
                QueryInvitationtimer.Elapsed -= currentTimerHandler;  // Remove call back function.
                currentTimerHandler = (sender, e) => {
                    OnTimeExecuteEx(accountId, ahCallBack, bNotResponseOnly);
                };
                QueryInvitationtimer.Elapsed += currentTimerHandler;  // Give the call back function.
                QueryInvitationtimer.Start();
            }
            // prevTS is reset on every registration, whether the timer was new or reconfigured.
            prevTS = WebServiceRoomManagementHelper.GetTimestampSec();
        }

        /// <summary>
        /// Stops, disposes and clears the timer, so the next registration builds a new one. The
        /// stored callback and query fields are not cleared, and the call does nothing when no
        /// timer exists.
        /// </summary>
        public void StopReceiveMeetingInvitationList()
        {
            Debug.Log($"[WebServcieRoomManagmentHelper:StopReceiveMeetingInvitationList] go..");
            if (null != QueryInvitationtimer)
            {
                QueryInvitationtimer.Stop();
                QueryInvitationtimer.Dispose();
                QueryInvitationtimer = null;
            }
        }

        /// <summary>
        /// These fields are set only on the first registration and are read by OnTimeExecute.
        /// </summary>
        protected string currentQueryAccId = "";
        protected bool bNotResponseOnly = true;

        /// <summary>
        /// This handler variant queries with the stored fields instead of captured arguments. The
        /// elapsed time is only logged.
        /// </summary>
        protected void OnTimeExecute(object source, System.Timers.ElapsedEventArgs e)
        {
            long timeelapsed = WebServiceRoomManagementHelper.GetTimestampSec() - prevTS;
            QueryInvitationtimer.Stop();
            Debug.Log($"[WebServcieRoomManagmentHelper:OnTimeExecute] Execute time elapsed: {timeelapsed} sec.");
            GetUserInvitationListAsync(currentQueryAccId, ahInvitationCallBack, bNotResponseOnly);
            QueryInvitationtimer.Start();
        }

        /// <summary>
        /// GetUserInvitationListAsync is async void, so it returns at its first incomplete await.
        /// The timer therefore restarts before the reply arrives, the callback runs later, and the
        /// next tick is a full interval after this one.
        /// </summary>
        protected void OnTimeExecuteEx(string accountId, CommonComponent.AccountHelperCallBack ahCallBack, bool bNotResponseOnly)
        {
            long timeelapsed = WebServiceRoomManagementHelper.GetTimestampSec() - prevTS;
            QueryInvitationtimer.Stop();
            Debug.Log($"[WebServcieRoomManagmentHelper:OnTimeExecute] Execute time elapsed: {timeelapsed} sec.");
            GetUserInvitationListAsync(accountId, ahCallBack, bNotResponseOnly);
            QueryInvitationtimer.Start();
        }
    }
}
