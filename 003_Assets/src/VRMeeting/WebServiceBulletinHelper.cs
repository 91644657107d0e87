using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.NewLobby.Events.LoadingAssetBundle;

namespace VRMeeting
{
    // The bulletin service of the meeting server: the app versions, the maintenance notice and the network monitor criteria.
    // The answer comes back as an AccountBaseResult: nResultCode 1 and the parsed object, or 0 and the error message.
    public class WebServiceBulletinHelper
    {
        /// <summary>
        /// nResultCode values handed to the callback: 1 when the parser gave an object, 0 for a
        /// transport error or a null or thrown parse.
        /// </summary>
        public const int RESULT_SUCCESS = 1;
        public const int RESULT_FAIL = 0;

        private const string GET_VERSION_META_INFO_WEB_API = "bulletin/getversionmetainfo";
        private const string GET_MAINTENANCE_META_INFO_WEB_API = "bulletin/getmaintenancemetainfo";
        private const string GET_APP_MONITOR_CRITERIA_WEB_API = "bulletin/getappmonitorcriteria";

        [Serializable]
        private class MonitorCriteriaList
        {
            public NetworkMonitorCriteria[] criteria;
        }

        public void GetVersionMetaInfo(AccountHelperCallBack inCallback)
        {
            // A reply whose ServerVersion is missing or empty is reported as a failure, not as a
            // version object with blank fields.
            SendRequest(GET_VERSION_META_INFO_WEB_API, inCallback, (inData) =>
            {
                BasicVersionMetaInfo info = JsonUtility.FromJson<BasicVersionMetaInfo>(inData);
                if (info == null || string.IsNullOrEmpty(info.ServerVersion))
                {
                    return null;
                }
                return info;
            });
        }

        public void GetViverseBusinessMaintenceMetaInfo(AccountHelperCallBack inCallback)
        {
            SendRequest(GET_MAINTENANCE_META_INFO_WEB_API, inCallback, (inData) =>
            {
                // Any object the parser returns is passed on as success; none of its fields are
                // checked here.
                return JsonUtility.FromJson<ViverseBusinessMaintenceMetaInfo>(inData);
            });
        }

        public void GetAppMonitorCriteria(AccountHelperCallBack inCallback)
        {
            SendRequest(GET_APP_MONITOR_CRITERIA_WEB_API, inCallback, (inData) =>
            {
                // JsonUtility cannot read a bare JSON array, so the answer must be an object whose
                // criteria field holds the array.
                MonitorCriteriaList list = JsonUtility.FromJson<MonitorCriteriaList>(inData);
                if (list == null || list.criteria == null)
                {
                    return null;
                }

                // Keyed by type: a later entry with the same type replaces an earlier one, and
                // entries that are null or have no type are dropped. An empty criteria array gives
                // an empty dictionary, which still counts as success.
                Dictionary<string, NetworkMonitorCriteria> criteriaSet = new Dictionary<string, NetworkMonitorCriteria>();
                for (int i = 0; i < list.criteria.Length; i++)
                {
                    NetworkMonitorCriteria item = list.criteria[i];
                    if (item != null && !string.IsNullOrEmpty(item.type))
                    {
                        criteriaSet[item.type] = item;
                    }
                }
                return criteriaSet;
            });
        }

        private void SendRequest(string inApi, AccountHelperCallBack inCallback, Func<string, object> inParser)
        {
            WebRequestData webData = new WebRequestData();
            webData.m_Url = WebRequestManager.Instance.LoginServerUrl;
            webData.m_Api = inApi;
            webData.m_Method = WEB_REQUEST_METHOD.Get;
            webData.m_UseJson = false;
            // Without a signed-in profile the request goes out with no auth token.
            if (VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webData.m_Data = null;
            webData.m_Cb = (inData) =>
            {
                object resultObject = null;
                string error = string.Empty;
                // A parser that throws is handled like one that returns null: the caller gets
                // RESULT_FAIL with the fixed message, and the exception text reaches only the log.
                try
                {
                    resultObject = inParser(inData);
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }

                if (resultObject == null)
                {
                    Debug.LogError("[WebServiceBulletinHelper][" + inApi + "] Invalid answer: " + inData + " " + error);
                    Answer(inCallback, RESULT_FAIL, "Server return null or invalid data", null);
                    return;
                }
                Answer(inCallback, RESULT_SUCCESS, "Success.", resultObject);
            };
            webData.m_ErrorCb = (inError) =>
            {
                Debug.LogError("[WebServiceBulletinHelper][" + inApi + "] " + inError);
                Answer(inCallback, RESULT_FAIL, inError, null);
            };

            WebRequestManager.Instance.ExecuteWebRequest(webData);
        }

        private static void Answer(AccountHelperCallBack inCallback, int inCode, string inMsg, object inResult)
        {
            AccountBaseResult result = new AccountBaseResult();
            result.nResultCode = inCode;
            result.szMsg = inMsg;
            result.SetResultObj(inResult);
            inCallback?.Invoke(result);
        }
    }
}
