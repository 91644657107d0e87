using UnityEngine;
using System.Net.WebSockets;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using WebSocketSharp;
using Cysharp.Threading.Tasks;
using UnityEngine.Networking;
using System.Diagnostics;
using FriendGraph.Model;
using System.Linq;

namespace FriendGraph
{
    public partial class FriendGraphManager : Singleton<FriendGraphManager>
    {
        /// <summary>
        /// Serialized, so it is set in the inspector. Configs returns it as is, and that may be
        /// null.
        /// </summary>
        [SerializeField]
        private FriendGraph.Model.Configs _configs;

        /// <summary>
        /// Both maps are keyed by accountID. Community and business sessions are kept apart, so one
        /// account can have one of each.
        /// </summary>
        private Dictionary<string, FriendGraphSession> _sessionsMap = new Dictionary<string, FriendGraphSession>();
        private Dictionary<string, FriendGraph.Business.BusinessFriendGraphSession> _businessSessionsMap = new Dictionary<string, FriendGraph.Business.BusinessFriendGraphSession>();
        private WebSocketManager _webSocketConnections = new WebSocketManager();
        private HttpRequestManager _httpRequests = new HttpRequestManager();
        private FriendGraph.Business.BusinessHttpRequestsManagerImp _businessHttpRequests = new FriendGraph.Business.BusinessHttpRequestsManagerImp();

        /// <summary>
        /// Listener lists are keyed by their interface type.
        /// </summary>
        private GenericListsTable _delegatesTable = new GenericListsTable();

        private static ILogger _logger = UnityEngine.Debug.unityLogger;
        private static string _tag = "FriendGraphManager";

        internal WebSocketManager WebSocketManager => _webSocketConnections;
        internal HttpRequestManager ComminutyHttpRequestsManager => _httpRequests;
        internal FriendGraph.Business.BusinessHttpRequestsManagerImp BusinessHttpRequestsManager => _businessHttpRequests;

        public FriendGraph.Model.Configs Configs => this._configs;


        /// <summary>Get the session that has been created by specific account id</summary>
        /// <param name="accountID"> accountID that be used to specify a session account ID</param>
        public FriendGraphSession GetSession(string accountID)
        {
            // An unknown id reports InvaidAccountID to the SDK error delegates and returns null.
            if (_sessionsMap.TryGetValue(accountID, out FriendGraphSession session))
            {
                return session;
            }
            else
            {
                ErrorResponseException e = ErrorResponseException.InvaidAccountIDException(accountID);
                // session is null after a failed TryGetValue, so the delegates receive no session.
                OnSDKError(session, e);
                _logger.LogException(e);
                return null;
            }
        }

        /// <summary>If a session for accountID already exists and is open it is returned, if it exists but is closed an error is reported and null is returned; otherwise a new session is opened with braribexToken</summary>
        /// <param name="accountID">session or account ID to 'create'</param>
        /// <param name="braribexToken">nullable token for initialize and open session and connection</param>
        public FriendGraphSession CreateSession(string accountID, string braribexToken = null)
        {
            _logger.Log(_tag, "CreateSession: accountID: " + accountID);
            
            // An existing session is reused only while it is open. A closed one stays in the map,
            // so this id returns null until DestorySession removes it.
            if (_sessionsMap.TryGetValue(accountID, out FriendGraphSession session))
            {
                if (session.IsOpen)
                {
                    return session;
                }

                {
                    var e = ErrorResponseException.SessionCloseException(accountID);
                    OnSDKError(session, e);
                    _logger.LogException(e);
                    return null;
                }
            }

            // braribexToken may be null.
            FriendGraphSession newSession = new FriendGraphSession(accountID, braribexToken);

            // Add throws on a duplicate key. The lookup above returns in both branches, so
            // accountID is new here.
            _sessionsMap.Add(accountID, newSession);

            newSession.Open(Singleton<FriendGraphManager>.Instance);

            // Both session kinds take their host type from CommunityHost; only the service type
            // differs.
            string h = Utility.GetHost(FriendGraph.Model.Configs.BE_ServiceType.Community, Configs.CommunityHost);
            // the host may carry a port ("host:port"), which UriBuilder.Host would take for an IPv6 address
            string u = new UriBuilder(Constants.WS_PROTOCAL + "://" + h)
                {
                    Path = "api/community-service/v1/ws",
                    Query = $"X-BRARIBEX-Account-Id={accountID}",
                }
                .ToString();

            // The url has the form
            // <protocol>://<host>/api/community-service/v1/ws?X-BRARIBEX-Account-Id=<accountID>.
            WebSocketManager.OpenConnection(u, newSession, new CommunityNotificationManager(newSession));

            return newSession;
        }

        /// <summary>
        /// For an unknown id, the error goes to the SDK error delegates and the log, and nothing is
        /// removed.
        /// </summary>
        public void DestorySession(string accountID)
        {
            _logger.Log(_tag, "DestorySession: accountID: " + accountID);
            var session = GetSession(accountID);
            if (session != null)
            {
                // close the socket while the session is open: its close handler checks the session
                WebSocketManager.CloseConnection(session);

                // Once the entry is removed, CreateSession for this id builds a new session.
                session.Close();

                _sessionsMap.Remove(accountID);
            }
            else
            {
                var e = ErrorResponseException.InvaidAccountIDException(accountID);
                OnSDKError(session, e);
                _logger.LogException(e);
            }
        }

        /// <summary>Get the session that has been created by specific account id</summary>
        /// <param name="accountID"> accountID that be used to specify a session account ID</param>
        public FriendGraph.Business.BusinessFriendGraphSession GetBusinessSession(string accountID)
        {
            if (_businessSessionsMap.TryGetValue(accountID, out FriendGraph.Business.BusinessFriendGraphSession session))
            {
                return session;
            }
            else
            {
                ErrorResponseException e = ErrorResponseException.InvaidAccountIDException(accountID);
                OnBusinessSDKError(session, e);
                _logger.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Same rules as CreateSession, applied to the business map and the business error
        /// delegates.
        /// </summary>
        public FriendGraph.Business.BusinessFriendGraphSession CreateBusinessSession(string accountID, string braribexToken = null)
        {
            _logger.Log(_tag, "CreateBusinessSession: accountID: " + accountID);
            if (_businessSessionsMap.TryGetValue(accountID, out FriendGraph.Business.BusinessFriendGraphSession session))
            {
                if (session.IsOpen)
                {
                    return session;
                }

                {
                    var e = ErrorResponseException.SessionCloseException(accountID);
                    OnBusinessSDKError(session, e);
                    _logger.LogException(e);
                    return null;
                }
            }

            FriendGraph.Business.BusinessFriendGraphSession newSession = new FriendGraph.Business.BusinessFriendGraphSession(accountID, braribexToken);

            _businessSessionsMap.Add(accountID, newSession);

            newSession.Open(Singleton<FriendGraphManager>.Instance);


            // The business host uses the community host type. The token, not the account id, goes
            // in the query.
            string h = Utility.GetHost(FriendGraph.Model.Configs.BE_ServiceType.CommunityBusiness, Configs.CommunityHost);
            // A null token gives an empty authkey value, because interpolating null yields "".
            string u = new UriBuilder(Constants.WS_PROTOCAL + "://" + h)
                {
                    Path = "api/community-business/v2/ws",
                    Query = $"authkey={braribexToken}",
                }
                .ToString();

            WebSocketManager.OpenConnection(u, newSession, new FriendGraph.Business.BusinessNotificationManager(newSession));

            return newSession;
        }


        /// <summary>
        /// Business counterpart of DestorySession, with the same close-then-remove order. It logs
        /// under the DestorySession name.
        /// </summary>
        public void DestoryBusinessSession(string accountID)
        {
            _logger.Log(_tag, "DestorySession: accountID: " + accountID);
            var session = GetBusinessSession(accountID);
            if (session != null)
            {
                // close the socket while the session is open: its close handler checks the session
                WebSocketManager.CloseConnection(session);

                session.Close();

                _businessSessionsMap.Remove(accountID);
            }
            else
            {
                var e = ErrorResponseException.InvaidAccountIDException(accountID);
                OnBusinessSDKError(session, e);
                _logger.LogException(e);
            }
        }

        private GenericListsTable DelegatesTable => _delegatesTable;

        /// <summary>
        /// Lists are keyed by T at the call site, not by the runtime type, so one object registered
        /// as two interfaces sits in two lists. A repeat within one list is skipped. Null is not
        /// rejected.
        /// </summary>
        public void RegistDelegate<T>(T @delegate) where T : IDelegateListener
        {
            if (!_delegatesTable.ContainsKey<T>())
            {
                var listeners = new List<T>();
                if (!listeners.Contains(@delegate))
                {
                    listeners.Add(@delegate);
                }
                _delegatesTable.AddEntry<T>(listeners);
            }
            else
            {
                var listeners = _delegatesTable.GetEntry<T>();
                if (!listeners.Contains(@delegate))
                {
                    listeners.Add(@delegate);
                }
            }
        }

        /// <summary>
        /// An unknown T or an unregistered delegate is a no-op. The list stays in the table even
        /// when empty.
        /// </summary>
        public void UnregistDelegate<T>(T @delegate) where T : IDelegateListener
        {
            if (!_delegatesTable.ContainsKey<T>())
            {
                return;
            }

            var listeners = _delegatesTable.GetEntry<T>();
            if (listeners.Contains(@delegate))
            {
                listeners.Remove(@delegate);
            }
        }

        /// <summary>
        /// Returns only the list for exactly T. InvorkDelegate also takes lists of interfaces that
        /// extend T.
        /// </summary>
        public IEnumerable<T> GetDelegates<T>() => DelegatesTable.GetEntry<T>();

        public bool ComtainDelegates<T>() => this.DelegatesTable.ContainsKey<T>();

        /// <summary>
        /// Each typed wrapper fixes T to its interface, so the delegate lands in that interface's
        /// list.
        /// </summary>
        public void RegistUserOnlineStatusUpdateDelegate(IUserOnlineStatusUpdateDelegate @delegate) => this.RegistDelegate(@delegate);
        public void UnregistUserOnlineStatusUpdateDelegate(IUserOnlineStatusUpdateDelegate @delegate) => this.UnregistDelegate(@delegate);

        public void RegistFriendListChangedDelegate(IFriendListDelegate @delegate) => this.RegistDelegate(@delegate);
        public void UnregistFriendListChangedDelegate(IFriendListDelegate @delegate) => this.UnregistDelegate(@delegate);

        /// <summary>
        /// Removes listeners of every type, business ones included.
        /// </summary>
        public void UnregistAllDelegate()
        {
            _delegatesTable.Clear();
        }

        #region  FriendRequests 
        public void RegistFriendRequestsChangedDelegate(IFriendRequestsDelegate @delegate) => this.RegistDelegate(@delegate);
        public void UnregistFriendRequestsChangedDelegate(IFriendRequestsDelegate @delegate) => this.UnregistDelegate(@delegate);
        #endregion


        public void RegistSDKErrorDelegate(ISDKErrorDelegate @delegate) => this.RegistDelegate(@delegate);
        public void UnregistSDKErrorDelegate(ISDKErrorDelegate @delegate) => this.UnregistDelegate(@delegate);

        public void RegistNotesChangedDelegate(INotesChangedDelegate @delegate) => this.RegistDelegate(@delegate);
        public void UnregistNotesChangedDelegate(INotesChangedDelegate @delegate) => this.UnregistDelegate(@delegate);

        public void RegistChatListUpdateDelegate(IChatListUpdateDelegate @delegate) => this.RegistDelegate(@delegate);
        public void UnregistChatListUpdateDelegate(IChatListUpdateDelegate @delegate) => this.UnregistDelegate(@delegate);

    #region Create User
        /// <summary>
        /// 'create' a new user to server 
        /// you can update the user's search-able, show-online-location, show-onlined-status by request more
        /// </summary>
        /// <param name="accountID">'create' a user with accountID</param>
        /// 
        /// <param name="name">display in UI name by FriendGraph SDK user or player, other player may query by this column, 
        /// It can be duplicated and case-sensitive in the same Game</param>
        /// 
        /// <param name="preferredUsername">immutable unique name-id in the same Game for specify this user as well as use in mention content, 
        /// other player may query by this column and it is case-insensitively</param>
        /// 
        /// <param name="summary">description summary</param>
        /// 
        /// <param name="searchable">if false, would make this new account un-query by other people search, default is value is false</param>
        /// 
        /// <param name="showOnlineLocation">if false, this account would not shown where the account played while it online, default value is false</param>
        /// 
        /// <param name="showOnlineStatus">if false, this account would not shown when the account is online, default value is true</param>
        public async UniTask<IUser> CreateBRARIBEX_User
            (string accountID, string name, string preferredUsername, string summary,
            bool? searchable = null, bool? showOnlineLocation = null, bool? showOnlineStatus = null) 
        {
            // Errors reach the caller as exceptions and are not passed to the SDK error delegates.
            return await ComminutyHttpRequestsManager.CreateUser(accountID, name, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus );
        }

        /// <summary>
        /// 'create' a new user to server 
        /// you can update the user's search-able, show-online-location, show-onlined-status by request more
        /// </summary>
        /// <param name="email">'create' a user with email</param>
        /// 
        /// <param name="name">display in UI name by FriendGraph SDK user or player, other player may query by this column, 
        /// It can be duplicated and case-sensitive in the same Game</param>
        /// 
        /// <param name="password">password is used to sign up new user with email, same with normal website process</param>
        /// 
        /// <param name="preferredUsername">immutable unique name-id in the same Game for specify this user as well as use in mention content, 
        /// other player may query by this column and it is case-insensitively</param>
        /// 
        /// <param name="summary">description summary</param>
        /// 
        /// <param name="searchable">if false, would make this new account un-query by other people search, default is value is false</param>
        /// 
        /// <param name="showOnlineLocation">if false, this account would not shown where the account played while it online, default value is false</param>
        /// 
        /// <param name="showOnlineStatus">if false, this account would not shown when the account is online, default value is true</param>
        public async UniTask<IUser> CreateUser
            (string email, string name, string password, string preferredUsername, string summary,
            bool? searchable = null, bool? showOnlineLocation = null, bool? showOnlineStatus = null)
        {
            return await ComminutyHttpRequestsManager.CreateUser(email, name, password, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus );
        }

        /// <summary>
        /// 'create' a new user to server 
        /// you can update the user's search-able, show-online-location, show-onlined-status by request more
        /// </summary>
        /// <param name="accountID">'create' a user with accountID</param>
        /// 
        /// <param name="name">display in UI name by FriendGraph SDK user or player, other player may query by this column, 
        /// It can be duplicated and case-sensitive in the same Game</param>
        /// 
        /// <param name="preferredUsername">immutable unique name-id in the same Game for specify this user as well as use in mention content, 
        /// other player may query by this column and it is case-insensitively</param>
        /// 
        /// <param name="summary">description summary</param>
        /// 
        /// <param name="requestTime">timestamp from calling by this method for indetify this request time</param>
        /// 
        /// <param name="onCompleted">[Main Thread] callback when the process completed</param>
        /// <param name="onFailed">[Main Thread] callback when the process failed</param>
        /// 
        /// <param name="searchable">if false, would make this new account un-query by other people search, default is value is false</param>
        /// 
        /// <param name="showOnlineLocation">if false, this account would not shown where the account played while it online, default value is false</param>
        /// 
        /// <param name="showOnlineStatus">if false, this account would not shown when the account is online, default value is true</param>
        public void CreateBRARIBEX_User
            (string accountID, string name, string preferredUsername, string summary, long requestTime,
            CompletedCallback<IUser> onCompleted, FailedCallback onFailed,
            bool? searchable = null, bool? showOnlineLocation = null, bool? showOnlineStatus = null)
        {
            _logger.Log(_tag, "CreateUser");
            // Start_CreateUser is async void: this method returns before the request ends, and
            // results come only through the callbacks.
            Start_CreateUser();
            async void Start_CreateUser()
            {
                try
                {
                    var res = await ComminutyHttpRequestsManager.CreateUser(accountID, name, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus );
                    // Callbacks run on a later player-loop step, which is the main thread.
                    await UniTask.Yield();

                    // There is no session for a new user, so the callbacks receive null.
                    onCompleted?.Invoke(null, requestTime, res);
                    _logger.Log(_tag, "CreateUser::onCompleted");
                    res = null;
                }
                catch (ErrorResponseException e)
                {
                    // Only ErrorResponseException is handled: onFailed first, then the SDK error
                    // delegates with no session. Other exceptions do not reach onFailed.
                    onFailed?.Invoke(null, requestTime, e.ErrorResponse);
                    _logger.Log(_tag, "StartAsyncTask::onFailed");
                    OnSDKError(null, e);
                }
            }
        }

        /// <summary>
        /// 
        /// 'create' a new user to server 
        /// you can update the user's search-able, show-online-location, show-onlined-status by request more
        /// </summary>
        /// <param name="email">'create' a user with email</param>
        /// 
        /// <param name="name">display in UI name by FriendGraph SDK user or player, other player may query by this column, 
        /// It can be duplicated and case-sensitive in the same Game</param>
        /// 
        /// <param name="password">password is used to sign up new user with email, same with normal website process</param>
        /// 
        /// <param name="preferredUsername">immutable unique name-id in the same Game for specify this user as well as use in mention content, 
        /// other player may query by this column and it is case-insensitively</param>
        /// 
        /// <param name="summary">description summary</param>
        /// 
        /// <param name="requestTime">timestamp from calling by this method for indetify this request time</param>
        /// 
        /// <param name="onCompleted">[Main Thread] callback when the process completed</param>
        /// <param name="onFailed">[Main Thread] callback when the process failed</param>
        /// 
        /// <param name="searchable">if false, would make this new account un-query by other people search, default is value is false</param>
        /// 
        /// <param name="showOnlineLocation">if false, this account would not shown where the account played while it online, default value is false</param>
        /// 
        /// <param name="showOnlineStatus">if false, this account would not shown when the account is online, default value is true</param>
        public void CreateUser
            (string email, string name, string password, string preferredUsername, string summary, long requestTime,
            CompletedCallback<IUser> onCompleted, FailedCallback onFailed,
            bool? searchable = null, bool? showOnlineLocation = null, bool? showOnlineStatus = null)
        {
            _logger.Log(_tag, "CreateUser");
            Start_CreateUser();
            async void Start_CreateUser()
            {
                try
                {
                    var res = await ComminutyHttpRequestsManager.CreateUser(email, name, password, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus );
                    // Same yield as above before the callbacks.
                    await UniTask.Yield();

                    onCompleted?.Invoke(null, requestTime, res);
                    _logger.Log(_tag, "CreateUser::onCompleted");
                    res = null;
                }
                catch (ErrorResponseException e)
                {
                    onFailed?.Invoke(null, requestTime, e.ErrorResponse);
                    _logger.Log(_tag, "StartAsyncTask::onFailed");
                    OnSDKError(null, e);
                }
            }
        }


        /// <summary> 
        /// Use a account for login the session
        /// </summary>
        /// <param name="accountID">session or account ID to 'create'</param>
        /// <param name="token">login token for sign in to session account</param>
        /// 
        /// <param name="name">user's display name, this value must not be empty or null</param>
        /// <param name="preferredUsername">user's preferretd username, this value must not be empty or null and unique</param>
        /// <param name="summary">user's summary</param>
        /// <param name="requestTime">timestamp of requesting, this value must not be empty or null</param>
        /// <param name="onCompleted">[Main Thread] callback when the process completed</param>
        /// <param name="onFailed">[Main Thread] callback when the process failed</param>
        /// 
        /// <param name="searchable"> false for make this accounbt that cannot be quried by other people</param>
        /// <param name="showOnlineLocation"> false for make this account that playing location cannot be shown by other people</param>
        /// <param name="showOnlineStatus">false for make this account that playing status and time cannot be shown by other people</param>
        public void CreateBusinessBRARIBEX_User(string accountID, string token, string name, string preferredUsername, string summary, long requestTime, 
            FriendGraph.Business.CompletedCallback<FriendGraph.Business.IBusinessUserStatus> onCompleted, FriendGraph.Business.FailedCallback onFailed,
            bool searchable = false, bool showOnlineLocation = true, bool showOnlineStatus = true, bool listFriend = true,
            bool uploadAccept = false, bool messageNotification = true) 
        {
            // Unlike the community create, these flags are plain bools with fixed defaults: not
            // searchable, location and status shown.
            _logger.Log(_tag, "CreateBusinessUser");
            Start_CreateUser();
            async void Start_CreateUser()
            {
                try
                {
                    // The token is used only to authenticate this request; no session is created
                    // or stored.
                    var certification = new SessionCertification(accountID, token);
                    var res = await BusinessHttpRequestsManager.CreateUser(certification, name, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus, listFriend, uploadAccept, messageNotification);
                    await UniTask.Yield();
                    onCompleted?.Invoke(null, requestTime, res);
                    _logger.Log(_tag, "CreateUser::onCompleted");
                    res = null;
                }
                catch (ErrorResponseException e)
                {
                    onFailed?.Invoke(null, requestTime, e.ErrorResponse);
                    _logger.Log(_tag, "CreateBusinessUser::onFailed");
                    // Goes to the business SDK error delegates with no session.
                    OnBusinessSDKError(null, e);
                }
            }
        }

        #endregion Create User


        /// <summary>
        /// session may be null, for errors raised outside any session.
        /// </summary>
        private void OnSDKError(FriendGraphSession session, ErrorResponseException e)
        {
            InvorkDelegate((ISDKErrorDelegate d) =>
            {
                // RegistDelegate does not reject null, so a listener list can hold a null entry.
                if (d != null)
                {
                    d.OnSDKError(session, e);
                }
            });
        }

        /// <summary>
        /// Business counterpart of OnSDKError; session may be null.
        /// </summary>
        private void OnBusinessSDKError(FriendGraph.Business.BusinessFriendGraphSession session, ErrorResponseException e)
        {
            InvorkDelegate((FriendGraph.Business.ISDKErrorDelegate d) =>
            {
                if (d != null)
                {
                    d.OnSDKError(session, e);
                }
            });
        }
    }
}
