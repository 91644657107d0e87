/*
 * Implements the store API on Android. Each request goes to StoreAgent.Call with a CarVrFunction
 * identifier and string arguments, and the reply is then translated. Every reply arrives as a
 * status and a message string: on SUCCESS the message is the payload, which is parsed by
 * JsonUtility, AppData.FromJson or the AppStatus constructor depending on the operation; otherwise
 * the message becomes the error text and the payload stays null. Callbacks that already take only
 * a status and a message are passed straight through, and the sign-in check and sign-out reduce
 * the status to a boolean.
 */
using System;
using UnityEngine;
using Tellemex.CarVr.Data;
using Tellemex.Data;
using Status = Tellemex.StoreAgency.Status;

namespace Tellemex.CarVr
{
    public class StoreAgencyAndroid : StoreAgency
    {
        private static readonly string typeName = typeof(StoreAgencyAndroid).Name;

        private enum Function: int
        {
            Prepare,
            UnInit
        }

        /// <summary>
        /// Each member names an operation that StoreAgent.Call is asked to perform, and each public
        /// method below passes the member of the same name.
        /// </summary>
        private enum CarVrFunction: int
        {
            GetServiceInfo,
            SignIn,
            SignOut,
            IsSignedIn,
            GetUserProfile,

            GetUserApps,
            GetApps,
            GetAppDetails,

            DownloadInstall,
            CancelDownload,
            Play,

            GetAppStatus,

            GetAccountClientInfo,
            GetAuthCode,
            GetAppToken,
            GetCachedUserProfile,
            AssignPreloadAppsToUser
        }

        public override void GetUserApps(Action<Status, AppData[], string> callback, AppSortedBy sortedBy, AppFilter filter)
        {
            // Enum arguments are sent as their member names through ToString, so AppSortedBy.Title
            // is sent as the text "Title".
            StoreAgent.Call((Status s, string msg) =>
            {
                Call(callback, s, msg);
            },CarVrFunction.GetUserApps, sortedBy.ToString(),filter.ToString() );
        }


        public override void GetApps(Action<Status, AppData[], string> callback, AppSortedBy sortedBy)
        {
            // Always requests the unfiltered list by sending the name of AppFilter.All, in the
            // same argument position that GetUserApps uses for its filter.
            StoreAgent.Call((Status s, string msg) =>
            {
                Call(callback, s, msg);
            },CarVrFunction.GetApps,sortedBy.ToString(),Data.AppFilter.All.ToString());
        }

        public override void GetAppDetails(Action<Status, AppDetails, string> callback, AppData appData)
        {
            // appData.id is read before the request is issued, so a null appData throws here
            // rather than inside the callback. The same appData object is later handed to Init on
            // the parsed details.
            StoreAgent.Call((Status s, string msg) =>
            {                
                // With no callback the reply is dropped and nothing is parsed. The other
                // translating callbacks below follow the same rule.
                if (callback == null) return;
                string errorMessage = null;
                AppDetails detail = null;
                if (s == Status.SUCCESS)
                {
                    detail = JsonUtility.FromJson<AppDetails>(msg);
                    // Init runs only on success and receives the AppData the request was made
                    // with, which ties the details to that app.
                    detail.Init(appData);
                }
                else
                {
                    errorMessage = msg;
                }
                callback?.Invoke(s, detail, errorMessage);
                }, CarVrFunction.GetAppDetails, appData.id, "false");
        }

        public override void IsSignedIn(Action<bool> callback)
        {
            StoreAgent.Call((Status s, string msg) =>
            {
                // Any status other than SUCCESS, including errors, becomes false, and the message
                // is discarded.
                callback?.Invoke(s == Status.SUCCESS);
            }, CarVrFunction.IsSignedIn);
        }


        public override void SignIn(Action<Status, string> callback, string authCode, string clientId, string secretId)
        {
            // The caller's callback is passed through unchanged, so it receives the raw status and
            // message. The arguments are sent in the order auth code, client id, secret id.
            StoreAgent.Call( callback, CarVrFunction.SignIn, authCode, clientId, secretId);
        }

        public override void SignOut(Action<bool> callback)
        {
            StoreAgent.Call( (Status s, string msg)=>
            {
                // Only SUCCESS becomes true, and the caller cannot see why a sign-out failed.
                callback?.Invoke(s == Status.SUCCESS);
            }, CarVrFunction.SignOut);
        }

        public override void GetUserProfile(Action<Status, UserProfile, string> callback)
        {
            StoreAgent.Call((Status s, string msg) =>
            {
                if (callback == null) return;
                string errorMessage = null;
                UserProfile userProfile = null;
                if (s == Status.SUCCESS)
                {
                    // A success message that is not valid JSON makes FromJson throw inside this
                    // callback, and the caller's callback is then never invoked.
                    userProfile = JsonUtility.FromJson<UserProfile>(msg);
                }
                else
                {
                    errorMessage = msg;
                }
                callback?.Invoke(s, userProfile, errorMessage);
            }, CarVrFunction.GetUserProfile);
        }

        public override void GetServiceInfo(Action<Status, ServiceInfo, string> callback)
        {
            StoreAgent.Call((Status s, string msg) =>
            {
                if (callback == null) return;
                string errorMessage = null;
                ServiceInfo serviceInfo = null;
                if (s == Status.SUCCESS)
                {
                    serviceInfo = JsonUtility.FromJson<ServiceInfo>(msg);
                }
                else
                {
                    errorMessage = msg;
                }
                callback?.Invoke(s, serviceInfo, errorMessage);
            }, CarVrFunction.GetServiceInfo);

        }

        public override void GetAccountClientInfo(Action<Status, AccountClientInfo, string> callback)
        {
            StoreAgent.Call((Status s, string msg) =>
            {
                if (callback == null) return;
                string errorMessage = null;
                AccountClientInfo serviceInfo = null;
                if (s == Status.SUCCESS)
                {
                    serviceInfo = JsonUtility.FromJson<AccountClientInfo>(msg);
                }
                else
                {
                    errorMessage = msg;
                }
                callback?.Invoke(s, serviceInfo, errorMessage);
            }, CarVrFunction.GetAccountClientInfo);
        }

        public override void GetAuthCode(Action<Status, string, string> callback, string clientId, string scope)
        {
            StoreAgent.Call((Status s, string msg) =>
            {
                if (callback == null) return;
                string errorMessage = null;
                string authCode = "";
                if (s == Status.SUCCESS)
                {
                    // On success the message itself is the auth code, and no JSON parsing is done.
                    authCode = msg;
                }
                else
                {
                    errorMessage = msg;
                }
                callback?.Invoke(s, authCode, errorMessage);
            }, CarVrFunction.GetAuthCode, clientId, scope);
        }

        /// <summary>
        /// The four strings are sent in parameter order: clientId, redirectUrl, scope, state.
        /// </summary>
        public override void GetAppToken(Action<Status, AppToken, string> callback, string clientId, string redirectUrl, string scope, string state)
        {
            StoreAgent.Call((Status s, string msg) =>
            {
                if (callback == null) return;
                string errorMessage = null;
                AppToken appToken = null;
                if (s == Status.SUCCESS)
                {
                    appToken = JsonUtility.FromJson<AppToken>(msg);
                }
                else
                {
                    errorMessage = msg;
                }
                callback?.Invoke(s, appToken, errorMessage);
            }, CarVrFunction.GetAppToken, clientId, redirectUrl, scope, state);
        }

        /// <summary>
        /// Same handling as GetUserProfile but requests CarVrFunction.GetCachedUserProfile; both
        /// replies are decoded into UserProfile.
        /// </summary>
        public override void GetCachedUserProfile(Action<Status, UserProfile, string> callback)
        {
            StoreAgent.Call((Status s, string msg) =>
            {
                if (callback == null) return;
                string errorMessage = null;
                UserProfile userProfile = null;
                if (s == Status.SUCCESS)
                {
                    userProfile = JsonUtility.FromJson<UserProfile>(msg);
                }
                else
                {
                    errorMessage = msg;
                }
                callback?.Invoke(s, userProfile, errorMessage);
            }, CarVrFunction.GetCachedUserProfile);
        }
        public override void AssignPreloadAppsToUser(Action<Status, string> callback)
        {
            // The callback is passed through unchanged, so it receives the raw status and message.
            StoreAgent.Call(callback, CarVrFunction.AssignPreloadAppsToUser);
        }
        /// <summary>
        /// DownloadInstall, CancelDownload and Play all hand the caller's callback, which the
        /// base-class default allows to be null, straight to StoreAgent.Call with the app id as the
        /// only argument.
        /// </summary>
        public override void DownloadInstall(string appDataId, Action<Status, string> callback)
        {
            StoreAgent.Call(callback, CarVrFunction.DownloadInstall, appDataId);
        }

        public override void CancelDownload(string appDataId, Action<Status, string> callback)
        {
            StoreAgent.Call(callback, CarVrFunction.CancelDownload, appDataId);
        }

        public override void Play(string appDataId, Action<Status, string> callback)
        {
            StoreAgent.Call(callback, CarVrFunction.Play, appDataId);
        }

        public override void GetAppStatus(string appDataId, Action<Status, AppStatus, string> callback)
        {
            StoreAgent.Call((Status s, string msg) =>
            {
                if (callback == null) return;
                string errorMessage = null;
                AppStatus appStatus = null;
                if (s == Status.SUCCESS)
                {
                    // The payload goes to the AppStatus constructor as a raw string instead of
                    // being decoded as JSON.
                    appStatus = new AppStatus(msg);
                }
                else 
                {
                    errorMessage = msg;
                }
                callback?.Invoke(s, appStatus, errorMessage);
            }, CarVrFunction.GetAppStatus, appDataId);
        }

   
        /// <summary>
        /// Shared reply handler for GetUserApps and GetApps. On SUCCESS the message is decoded into
        /// an array by AppData.FromJson; otherwise the message becomes the error text and the array
        /// stays null.
        /// </summary>
        private void Call(Action<Status, AppData[], string> callback, Status s, string msg)
        {

            if (callback == null) return;
            string errorMessage = null;
            AppData[] appData = null;
            if (s == Status.SUCCESS)
            {
                appData = AppData.FromJson(msg);
            }
            else
            {
                errorMessage = msg;
            }

            callback?.Invoke(s, appData, errorMessage);
        }

        

    }
}
