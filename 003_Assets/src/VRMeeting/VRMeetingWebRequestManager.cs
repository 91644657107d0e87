/*
 * Extends the base web request manager with app-lifecycle hooks and a table of measured response
 * times per area key. Start sets the app version and registers a quit callback, and OnDestroy
 * unregisters it. On quit, a leave request is sent only when a file room token exists.
 * AddSpeedData stores timings that GetFastAreaKey later scans to pick the quickest area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting.Session;

namespace VRMeeting
{
    public class VRMeetingWebRequestManager : WebRequestManager
    {
        /// <summary>
        /// Holds one response time per area key, and a later measurement replaces an earlier one.
        /// </summary>
        private Dictionary<string, float> areaKeyVsResponseTimeMap = new Dictionary<string, float>();
        
        private void Start()
        {
            SetAppVer(Version.GetFullVersion());

            // Register App Quit Callback
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationQuitCallback(
                VRMeetingAppLifeCyclePriority.WebRequestManager, OnApplicationQuitHandler);

            // Clearing here drops any timings added before Start ran.
            areaKeyVsResponseTimeMap.Clear();
        }

        public void AddSpeedData(string inAreaKey, float inResponseTime)
        {
            Debug.Log("[VRMeetingWebRequestManager][AddSpeedData][Enter] AreaKey : " + inAreaKey + ", response time : " + inResponseTime);
            // Add throws on an existing key, so the old entry is removed first and the call acts
            // as an overwrite.
            if (areaKeyVsResponseTimeMap.ContainsKey(inAreaKey))
            {
                areaKeyVsResponseTimeMap.Remove(inAreaKey);
            }
            areaKeyVsResponseTimeMap.Add(inAreaKey, inResponseTime);
            Debug.Log("[VRMeetingWebRequestManager][AddSpeedData][Leave]");
        }

        public string GetFastAreaKey()
        {
            Debug.Log("[VRMeetingWebRequestManager][GetFastAreaKey][Enter]");
            // Only times below 100 can win. An empty map, or one where every time is 100 or more,
            // returns the empty string. For example, {A: 0.8, B: 0.3} returns B. Strict less-than
            // keeps the first key enumerated on a tie.
            float tmpFastTime = 100;
            string tmpFastAreaKey = string.Empty;
            foreach (KeyValuePair<string, float> kvp in areaKeyVsResponseTimeMap)
            {
                if(kvp.Value < tmpFastTime)
                {
                    tmpFastAreaKey = kvp.Key;
                    tmpFastTime = kvp.Value;
                }
            }
            Debug.Log("[VRMeetingWebRequestManager][GetFastAreaKey][Leave] Key : " + tmpFastAreaKey);
            return tmpFastAreaKey;
        }

        private void OnDestroy()
        {
            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationQuitCallback(
                VRMeetingAppLifeCyclePriority.WebRequestManager, OnApplicationQuitHandler);
        }

        private void OnApplicationQuitHandler()
        {
            Debug.Log("[VRMeetingWebRequestManager:OnApplicationQuitHandler] App quits, try to send leave information");
            // Each link in the chain is checked, so quitting before a session or outside a file
            // room returns early without dereferencing null.
            if (null == VRMeetingDataManager.instance ||
                null == VRMeetingDataManager.instance.SessionData ||
                null == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData ||
                string.IsNullOrEmpty(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[VRMeetingWebRequestManager:OnApplicationQuitHandler] No session data, no need to send leave information");
                return;
            }

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();

            var content = new LeaveContentRoomData();
            content.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // Uses the same full version string that Start passed to SetAppVer.
            content.version = Version.GetFullVersion();

            helper.LeaveFileRoomRequest(content);
            Debug.Log("[VRMeetingWebRequestManager:OnApplicationQuitHandler] Send leave information");
        }
    }
}
