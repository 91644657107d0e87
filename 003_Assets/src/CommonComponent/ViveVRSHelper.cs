using System;
using UnityEngine;
using VRMeeting;

namespace CommonComponent
{
    /// <summary>
    /// Helper for the headset system's account service (VRS): follows the system account, signs it in with an
    /// authorization code, asks it for single sign-on web urls, special offers, and app installs from the headset store.
    /// The service lives in the headset's system; where it is not there (desktop, editor), every request answers
    /// with a "service not available" result and no account change is reported.
    /// </summary>
    public class ViveVRSHelper
    {
        // Result codes shared with the account handler and the social manager.
        public const int ResultSuccess = 1;
        /// <summary>
        /// Every failed request, including a bad argument, answers with this code; only the message
        /// tells the cases apart.
        /// </summary>
        public const int ResultServiceNotAvailable = 2;
        /// <summary>
        /// Used only for VRSChangedEvent, never as a reply to a request.
        /// </summary>
        public const int ResultAccountChanged = 17;

        public static readonly string ServiceNotAvailableMessage = "Headset account service is not available.";

        /// <summary> Raised with result code 17 and the new system account id when the system account changes. </summary>
        public event AccountHelperCallBack VRSChangedEvent;

        /// <summary>
        /// Stays false until Init runs.
        /// </summary>
        private bool isServiceAvailable;
        private string currentVRSId = string.Empty;

        public bool IsServiceAvailable { get { return isServiceAvailable; } }

        public string CurrentVRSId { get { return currentVRSId; } }

        public void Init()
        {
            // The account service is part of the headset's system image only.
            isServiceAvailable = Application.platform == RuntimePlatform.Android && !Application.isEditor;
            Debug.LogFormat("[ViveVRSHelper:Init] service available: {0}", isServiceAvailable);
        }

        /// <summary> Tells the app that the system account is now the given id (empty when signed out). </summary>
        protected void OnVRSAccountChanged(string newVRSId)
        {
            // Null is treated as signed out, so null and empty count as the same id.
            newVRSId = newVRSId ?? string.Empty;
            // Repeating the current id raises no event.
            if (newVRSId.Equals(currentVRSId))
            {
                return;
            }

            // Stored before the event is raised, so handlers reading CurrentVRSId see the new id.
            currentVRSId = newVRSId;
            AccountBaseResult abResult = new AccountBaseResult();
            abResult.nResultCode = ResultAccountChanged;
            abResult.szMsg = "VRS account changed";
            abResult.SetResultObj(newVRSId);
            VRSChangedEvent?.Invoke(abResult);
        }

        public void InitVRSLoginByAuthorizeCode(string authCode, AccountHelperCallBack ahCallBack)
        {
            // An empty code is answered without asking the service, with the authorize-code error
            // as the message.
            if (string.IsNullOrEmpty(authCode))
            {
                Reply(ahCallBack, ResultServiceNotAvailable, AccountBaseResult._AuthorizeCodeError, null);
                return;
            }

            ReplyNotAvailable("InitVRSLoginByAuthorizeCode", ahCallBack);
        }

        public void GetViverseWorldSSOUrl(string roomId, AccountHelperCallBack ahCallBack, eUriCallee callee = eUriCallee.Browser)
        {
            ReplyNotAvailable("GetViverseWorldSSOUrl", ahCallBack);
        }

        public void GetAvatarWebSSOUrl(string langCode, AccountHelperCallBack ahCallBack, eViverseWebPage ePage = eViverseWebPage.createAvatar)
        {
            // Without the service there is no sign-in ticket for the url; callers then open the plain avatar web page.
            ReplyNotAvailable("GetAvatarWebSSOUrl", ahCallBack);
        }

        public void AssignAppSpecialOffer(AccountHelperCallBack ahCallBack)
        {
            ReplyNotAvailable("AssignAppSpecialOffer", ahCallBack);
        }

        public void InstallApp(string appId, string packageName, AccountHelperCallBack ahCallBack)
        {
            // Checked before the availability reply, so callers get a message naming the package;
            // appId is not checked.
            if (string.IsNullOrEmpty(packageName))
            {
                Reply(ahCallBack, ResultServiceNotAvailable, "packageName is not valid", null);
                return;
            }

            ReplyNotAvailable("InstallApp", ahCallBack);
        }

        private void ReplyNotAvailable(string request, AccountHelperCallBack ahCallBack)
        {
            Debug.LogWarningFormat("[ViveVRSHelper:{0}] {1}", request, ServiceNotAvailableMessage);
            Reply(ahCallBack, ResultServiceNotAvailable, ServiceNotAvailableMessage, null);
        }

        private static void Reply(AccountHelperCallBack ahCallBack, int resultCode, string message, object resultObj)
        {
            // With no callback the request reports nothing at all.
            if (ahCallBack == null)
            {
                return;
            }

            // Every reply built here carries a null result object.
            AccountBaseResult abResult = new AccountBaseResult();
            abResult.nResultCode = resultCode;
            abResult.szMsg = message;
            abResult.SetResultObj(resultObj);
            ahCallBack(abResult);
        }
    }
}
