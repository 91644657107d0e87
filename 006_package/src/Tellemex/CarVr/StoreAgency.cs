/*
 * Defines the asynchronous store API that the rest of the package calls. It covers listing and
 * inspecting apps, installing, cancelling and launching them, querying their status, and account
 * operations such as sign-in, profiles, auth codes and tokens. Every operation reports through a
 * callback rather than a return value, usually with a status, an optional payload and an error
 * message. Instance creates one platform-specific implementation on first access, and Android is
 * the only platform it supports.
 */
using System;
using UnityEngine;
using Tellemex.CarVr.Data;
using Tellemex.Data;
using Status = Tellemex.StoreAgency.Status;

namespace Tellemex.CarVr
{
    public abstract class StoreAgency
    {
        /// <summary>
        /// These default arguments apply only when calling through a StoreAgency reference such as
        /// Instance. The overrides declare no defaults, so a call typed as StoreAgencyAndroid must
        /// pass every argument.
        /// </summary>
        public abstract void GetUserApps(Action<Status, AppData[], string> callback, AppSortedBy sortedBy = AppSortedBy.Title, AppFilter filter = AppFilter.All);
        public abstract void GetApps(Action<Status, AppData[], string> callback, AppSortedBy sortedBy = AppSortedBy.Title);
        public abstract void GetAppDetails(Action<Status, AppDetails, string> callback, AppData appData);

        public abstract void DownloadInstall(string appDataId, Action<Status, string> callback = null);
        public abstract void CancelDownload(string appDataId, Action<Status, string> callback = null);
        public abstract void Play(string appDataId, Action<Status, string> callback = null);
        public abstract void GetAppStatus(string appDataId, Action<Status, AppStatus, string> callback);


        /// <summary>
        /// Reports only a boolean, so the caller gets no status or message explaining a negative
        /// answer.
        /// </summary>
        public abstract void IsSignedIn(Action<bool> callback);

        public abstract void SignIn(Action<Status, string> callback, string authCode, string clientId, string secretId);

        public abstract void SignOut(Action<bool> callback = null);

        public abstract void GetUserProfile(Action<Status, UserProfile, string> callback);

        public abstract void GetServiceInfo(Action<Status, ServiceInfo, string> callback);

        public abstract void GetAccountClientInfo(Action<Status, AccountClientInfo, string> callback);


        public abstract void GetAuthCode(Action<Status, string, string> callback, string clientId, string scope);
        public abstract void GetAppToken(Action<Status, AppToken, string> callback, string clientId, string redirectUrl, string scope, string state);
        public abstract void GetCachedUserProfile(Action<Status, UserProfile, string> callback);
        public abstract void AssignPreloadAppsToUser(Action<Status, string> callback);
        /// <summary>
        /// The instance is built once, on the first read of Instance. Lazy's default thread-safe
        /// mode also caches a thrown exception, so on a non-Android platform every later access
        /// rethrows the same PlatformNotSupportedException.
        /// </summary>
        private static readonly Lazy<StoreAgency> lazy = new Lazy<StoreAgency>(() =>
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return new StoreAgencyAndroid();
            }
            else
            {
                throw new PlatformNotSupportedException();
            }

        });

        public static StoreAgency Instance
        {
            get { return lazy.Value; }
        }




    }
}
