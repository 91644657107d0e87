using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace FriendGraph
{
    /// <summary>
    /// A signed-in account of the friend graph service: its account id and token, and whether it is open.
    /// Sessions are created and opened by FriendGraphManager.
    /// </summary>
    public abstract class FriendGraphSessionBase : IUserSession
    {
        protected ILogger _logger = Debug.unityLogger;
        protected string _tag => GetType().Name;

        private readonly string _accountID;
        private readonly string _braribexToken;
        private FriendGraphManager _friendGraphManager;
        private bool _isOpen;

        protected FriendGraphSessionBase(string accountID, string braribexToken)
        {
            _accountID = accountID;
            _braribexToken = braribexToken;
        }

        public string AccountID => _accountID;

        public string BRARIBEXToken => _braribexToken;

        public FriendGraphManager FriendGraphManager => _friendGraphManager;

        public bool IsOpen => _isOpen;

        /// <summary>
        /// Sets the manager before marking the session open; opening again replaces the manager.
        /// </summary>
        public void Open(FriendGraphManager friendGraphManager)
        {
            _friendGraphManager = friendGraphManager;
            _isOpen = true;
        }

        /// <summary>
        /// Only clears the flag: the manager is kept, and calls started afterwards fail.
        /// </summary>
        public void Close()
        {
            _isOpen = false;
        }
    }

    /// <summary>
    /// A session whose API calls go through the request manager H and report failures to callbacks of type F.
    /// </summary>
    public abstract class FriendGraphSessionBase<F, H> : FriendGraphSessionBase
        where F : Delegate
        where H : AbstractHttpRequestManager, new()
    {
        private readonly H _requester = new H();

        protected FriendGraphSessionBase(string accountID, string braribexToken) : base(accountID, braribexToken)
        {
        }

        /// <summary>The request manager that sends this session's REST calls.</summary>
        public H Requester => _requester;

        /// <summary>
        /// Receives every failure of StartAsyncTask, including calls made while the session is
        /// closed.
        /// </summary>
        protected abstract void OnAsyncTaskFail(long requestTime, ErrorResponse errorResponse, F failDelegate);

        /// <summary>Run an API call; a failure is handed to OnAsyncTaskFail with the request time and fail callback.</summary>
        protected void StartAsyncTask(Func<UniTask> task, long requestTime, F failDelegate)
        {
            // Returns to the caller at the first await inside Run, so callers cannot await the
            // call.
            Run();

            async void Run()
            {
                // Checked once before the call; closing the session during the await does not stop
                // it.
                if (!IsOpen)
                {
                    ErrorResponseException closed = ErrorResponseException.SessionCloseException(AccountID);
                    _logger.LogWarning(_tag, closed.Message);
                    OnAsyncTaskFail(requestTime, closed.ErrorResponse, failDelegate);
                    return;
                }

                // Both catches keep exceptions from leaving the async void method.
                try
                {
                    await task();
                }
                catch (ErrorResponseException e)
                {
                    _logger.LogWarning(_tag, "StartAsyncTask::onFailed " + e.Message);
                    OnAsyncTaskFail(requestTime, e.ErrorResponse, failDelegate);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    // Any other exception becomes an InternalError SDK error with the exception's
                    // message.
                    ErrorResponseException sdkException = ErrorResponseException.SDKException(SDKErrorCodes.InternalError, e.Message);
                    OnAsyncTaskFail(requestTime, sdkException.ErrorResponse, failDelegate);
                }
            }
        }
    }
}
