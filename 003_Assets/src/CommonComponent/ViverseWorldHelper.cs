/*
 * Looks up the display name of the account behind an access token. GetViverseWorldUserNameAsync
 * builds a GET request to the fixed API base plus the "me" endpoint and puts the token in an
 * AuthKey header. It then passes the returned JSON to ParseViverseWorldUserNameOjbect. The caller
 * gets the result only through the callback, as a success flag and the name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SimpleJSON;
using System;
using UnityEngine;
using System.Net.Http;
using VRMeeting;
using Newtonsoft.Json;

namespace CommonComponent
{
    public class ViverseWorldHelper
    {
        private static readonly string ViverseAPIUrl = "https://world-api.viverse.com/api/hubs-cms/v4/";
        private static readonly string apiMe = "me";

        public static async Task GetViverseWorldUserNameAsync(string szAccessToken, Action<bool, string> callBack)
        {
            string szFunc = "[ViverseWorldHelper][GetViverseWorldUserNameAsync]";
            Debug.LogFormat(" {0} In... ",szFunc);

            RestAPIData tmpData = new RestAPIData
            {
                m_szUrl = ViverseAPIUrl,
                m_szApi = apiMe,
                m_nParseLevel = 1,
            };
            Dictionary<string, string> headerKeyVal = new Dictionary<string, string>();
           
            headerKeyVal.Add("AuthKey", szAccessToken);
            tmpData.m_HeaderKeyVal = headerKeyVal;

            SimpleRestAPIUtil restUtil = new SimpleRestAPIUtil(tmpData, "GET", eRestAPIContent.Jason);
            JSONObject jsUserData = await restUtil.SendRequest();
            string displayName = "";
            bool bResult = ParseViverseWorldUserNameOjbect(jsUserData, out displayName);
            // The callback is optional; with none, the parsed flag and name are discarded.
            callBack?.Invoke(bResult, displayName);

        }
        private static bool ParseViverseWorldUserNameOjbect(JSONObject jsObj, out string displayName)
        {
            bool result = false;                
            displayName = "";
            string szFunc = "[ViverseWorldHelper][ParseViverseWorldUserNameOjbect]";
            
            // If the response object is null, displayName stays empty and false is returned;
            // otherwise the flag is whatever GetField reports for the display_name key.
            if (jsObj != null)
            {
                result = jsObj.GetField(out displayName, "display_name");
                Debug.LogFormat("{0},  Get display name:{1} ",szFunc, displayName);

            }
            else
            {
                Debug.LogFormat("{0}, Get null json(userId) object! ", szFunc);
            }

            return result;
        }

    }
}
