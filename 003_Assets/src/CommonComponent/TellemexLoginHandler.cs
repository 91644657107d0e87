using Tellemex;
using UnityEngine;
using VRMeeting;

namespace CommonComponent
{
    /// <summary>
    /// Sign-in wrapper for the Tellemex platform: starts the platform for the app and reads the signed-in user.
    /// Result codes are the social manager's: 1 success, 2 not ready, 3 not initialized.
    /// </summary>
    public class TellemexLoginHandler : ILoginHandler
    {
        private bool isInitialized;
        private bool isLocalEnvironment;
        /// <summary>
        /// Only one login waits at a time; a new Login replaces an earlier callback, which is then
        /// never called.
        /// </summary>
        private LoginCallback pendingCallback;

        public override bool IsInitialized()
        {
            return isInitialized;
        }

        public override void AsLocalEnvironment(bool isLocalEnvironment)
        {
            this.isLocalEnvironment = isLocalEnvironment;
        }

        public override void Login(LoginCallback callback)
        {
            pendingCallback = callback;

            if (isInitialized)
            {
                CheckUserReady();
                return;
            }

            Debug.LogFormat("[TellemexLoginHandler:Login] Init platform, local environment: {0}", isLocalEnvironment);
            // A result of 1 only means the request was accepted; the outcome arrives later in
            // OnInitialized.
            int result = Api.Init(OnInitialized, ViveRegisterApp.TelleMexAppId);
            if (result != 1)
            {
                FinishLogin(false, "Tellemex init failed: " + result);
            }
        }

        private void OnInitialized(int result)
        {
            // The async callbacks use 0 for success, unlike the 1 that the calls return.
            if (result != 0)
            {
                Debug.LogError("[TellemexLoginHandler:OnInitialized] result: " + result);
                FinishLogin(false, "Tellemex init callback result: " + result);
                return;
            }

            // Set before the user check, so a later Login skips Init and goes straight to
            // CheckUserReady.
            isInitialized = true;
            CheckUserReady();
        }

        private void CheckUserReady()
        {
            int result = User.IsReady(OnUserReady);
            if (result != 1)
            {
                FinishLogin(false, "Tellemex user is not ready: " + result);
            }
        }

        private void OnUserReady(int result)
        {
            if (result != 0)
            {
                FinishLogin(false, "Tellemex user is not signed in: " + result);
                return;
            }

            // On success the message carries the user id, not a text.
            FinishLogin(true, User.GetUserId());
        }

        private void FinishLogin(bool isSuccess, string message)
        {
            // The callback is cleared before it runs, so each login is answered once and a Login
            // started inside the callback keeps its own.
            LoginCallback callback = pendingCallback;
            pendingCallback = null;
            if (callback != null)
            {
                callback(isSuccess, message);
            }
        }

        public override void Shutdown()
        {
            if (!isInitialized)
            {
                return;
            }

            // Cleared before asking the platform to stop, so the next Login inits again whatever
            // the shutdown result.
            isInitialized = false;
            Api.Shutdown(result => Debug.Log("[TellemexLoginHandler:Shutdown] result: " + result));
        }

        public override int GetLocalPlayerID(out string localPlayerID)
        {
            localPlayerID = User.GetUserId();
            // Returns 2 (not ready) while no user id is available, else 1.
            return string.IsNullOrEmpty(localPlayerID) ? 2 : 1;
        }

        public override int GetLocalPlayerName(out string localPlayerName)
        {
            localPlayerName = User.GetUserName();
            return string.IsNullOrEmpty(localPlayerName) ? 2 : 1;
        }
    }
}
