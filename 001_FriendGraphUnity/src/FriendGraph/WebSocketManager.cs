/*
 * Keeps one WebSocket connection per account and handles sending, receiving, open, close and error
 * events. WebSocketConnection wraps a WebSocketSharp socket and forwards every event to this
 * manager. For each message the manager skips pings, checks the session and connection state,
 * reads the req/res envelope and passes ok messages to the connection's notification listener.
 * Opening a connection starts a background ping thread. Errors and closes stop that thread, and
 * closes with a code other than Normal start reconnect attempts up to MAX_RECONNECT. Exceptions in
 * these handlers are reported through FriendGraphManager.HandleSDKException instead of propagating
 * to the socket's event threads.
 */
using FriendGraph.Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using System.Collections.Generic;
using FriendGraph.Util;
using Types = FriendGraph.Model.Types;
using System.Threading;
using WebSocketSharp;
using CloseEventArgs = WebSocketSharp.CloseEventArgs;
using ErrorEventArgs = WebSocketSharp.ErrorEventArgs;
namespace FriendGraph
{
    internal partial class WebSocketManager : IWebSocketConnectionListener
    {
        private static ILogger _logger = Debug.unityLogger;
        private static String _tag = "WebSocketManager";
        /// <summary>
        /// Keyed by session AccountID, so each account has at most one connection.
        /// </summary>
        private Dictionary<string, WebSocketConnection> _connections = new Dictionary<string, WebSocketConnection>();

        /// <summary>
        /// Throws if the account has no connection. Otherwise it closes with the Normal code, which
        /// OnConnectionClose treats as a plain disconnect with no reconnect, and then drops the
        /// entry.
        /// </summary>
        public void CloseConnection(IUserSession session)
        {
            if (!_connections.ContainsKey(session.AccountID))
            {
                throw ErrorResponseException.WebSocketNotFoundException(session.AccountID);
            }
            _connections[session.AccountID].WebSocket.Close(CloseStatusCode.Normal);
            _connections.Remove(session.AccountID);
        }

        /// <summary>
        /// Serializes msg with JsonUtility using pretty print. A failed session check, a missing
        /// connection or a disconnected state is reported through HandleSDKException, never thrown
        /// to the caller.
        /// </summary>
        public void Send<T>(IUserSession session, WebSocketMsgReq<T> msg) where T : class
        {

            try
            {
                CheckSession(session);
                var accountID = session.AccountID;
                WebSocketConnection connection = _connections[accountID];
                var jsonMsg = JsonUtility.ToJson(msg, true);
                if (connection.IsConnected)
                {
                    connection.WebSocket.Send(jsonMsg);
                    _logger.Log(_tag, "Sended");
                }
                else
                {
                    throw ErrorResponseException.WebSocketInvaidStatusException(session.AccountID);
                }
            }
            catch (Exception exception)
            {
                FriendGraphManager.HandleSDKException(session, exception);
            }
        }

        public void OnConnectionMessage(WebSocketConnection connection, MessageEventArgs args)
        {
            try
            {
                //ignoring ping message
                if (args.IsPing)
                {
                    return;
                }

                CheckSession(connection.Session);

                var accountID = connection.Session.AccountID;

                if (!connection.IsConnected)
                {
                    throw ErrorResponseException.WebSocketInvaidStatusException(accountID);
                }

                var resJsonStr = args.Data;
                _logger.Log(_tag, $"OnMessageEvent: AccountID: {accountID}" + ", resJsonStr: " + resJsonStr);

                // Template for DeserializeAnonymousType: its shape tells Newtonsoft to read the
                // "req" and "res" objects into WebSocketReq and WebSocketRes.
                var anonymous =
                new
                {
                    req =
                    new WebSocketReq(),
                    res =
                    new WebSocketRes()
                };

                var anonymousValue = JsonConvert.DeserializeAnonymousType(resJsonStr, anonymous);

                string id = anonymousValue.req.id;
                int kind = anonymousValue.req.kind;
                int code = anonymousValue.req.code;
                bool ok = anonymousValue.res.ok;

                _logger.Log(_tag, $"OnMessageEvent: id: {id}, kind: {kind}, code: {code}, ok: {ok}");
                // A response with ok false is thrown with the raw JSON and reported by the catch
                // below, so it never reaches a notification handler.
                if (!ok)
                {
                    _logger.LogError(_tag, "OnMessageEvent: websocket respond ok: " + ok);
                    throw ErrorResponseException.WebSocketResponseErrorException(accountID, resJsonStr);
                }

                // kind and code stay raw ints here; the notification manager validates them
                // against its enums.
                HandleMessage(connection, kind, code, resJsonStr);

            }
            catch (Exception exception)
            {
                FriendGraphManager.HandleSDKException(connection.Session, exception);
            }
        }

        private void HandleMessage(WebSocketConnection connection, int kind, int code, string resJsonStr)
        {
            // A connection built without a notification listener cannot route messages, so this is
            // an InternalError.
            if (connection.NotificationManager == null)
            {
                var message = $"HandleMessage: NotificationManager is null in connection: {connection.Session}";
                _logger.LogError(_tag, message);
                throw ErrorResponseException.SDKException(SDKErrorCodes.InternalError, message);
            }
            else
            {
                connection.NotificationManager.HandleMessage(connection.Session, kind, code, resJsonStr);
            }
        }

        /// <summary>
        /// With no session there is nothing to report to, so the error is dropped. Otherwise only
        /// the keep-alive thread is stopped and no reconnect starts from here.
        /// </summary>
        public void OnConnectionError(WebSocketConnection connection, ErrorEventArgs args)
        {
            try
            {
                if (connection.Session == null)
                {
                    return;
                }
                CheckSession(connection.Session);
                var accountID = connection.Session.AccountID;

                _logger.Log(_tag, "OnErrorEvent: AccountID: " + accountID);
                StopKeepAlive(connection);
            }
            catch (Exception exception)
            {
                FriendGraphManager.HandleSDKException(connection.Session, exception);
            }
        }

        public void OnConnectionClose(WebSocketConnection connection, CloseEventArgs args)
        {
            try
            {
                CheckSession(connection.Session);
                var accountID = connection.Session.AccountID;
                _logger.Log(_tag, "OnCloseEvent: AccountID: " + accountID + ", Code: " + args.Code + ", Reason: " + args.Reason);


                // Codes outside CloseStatusCode skip the switch and only stop keep-alive, leaving
                // IsConnected unchanged.
                if (Enum.IsDefined(typeof(CloseStatusCode), args.Code))
                {
                    CloseStatusCode code = (CloseStatusCode)args.Code;
                    switch (code)
                    {
                        // A Normal close only marks the connection as disconnected; keep-alive is
                        // stopped after the switch.
                        case CloseStatusCode.Normal:
                            {
                                connection.IsConnected = false;
                                break;
                            }
                        // Every other defined code stops keep-alive, tries a reconnect if the
                        // count is below MAX_RECONNECT and then always throws, so the close is
                        // reported even while reconnecting. With ReconnectCount at 10, only the
                        // report happens.
                        default:
                            {
                                StopKeepAlive(connection);
                                if (connection.ReconnectCount < WebSocketConnection.MAX_RECONNECT)
                                {
                                    HandleReconnect(args, connection.Session);
                                }
                                throw ErrorResponseException.WebSocketCloseException(accountID, code, args.Reason);
                            }
                    }
                }

                StopKeepAlive(connection);
            }
            catch (Exception exception)
            {
                FriendGraphManager.HandleSDKException(connection.Session, exception);
            }
        }

        /// <summary>
        /// IsConnected is already true here, because the socket's open handler sets it before
        /// calling this.
        /// </summary>
        public void OnConnectionOpen(WebSocketConnection connection, EventArgs args)
        {
            try
            {
                CheckSession(connection.Session);
                var accountID = connection.Session.AccountID;

                _logger.Log(_tag, "OnOpenEvent: AccountID: " + connection);
                StartKeepAlive(connection);
            }
            catch (Exception exception)
            {
                FriendGraphManager.HandleSDKException(connection.Session, exception);
            }
        }

        /// <summary>
        /// Attaches one-time open and close handlers, calls Connect and counts the attempt. The
        /// regular close handler also stays attached, so a failed attempt runs OnConnectionClose
        /// again, which starts the next attempt while the count is below MAX_RECONNECT.
        /// </summary>
        private void HandleReconnect(CloseEventArgs args, IUserSession session)
        {
            _logger.Log(_tag, "OnCloseEvent: AccountID: " + session.AccountID + "start reconnect...");
            var wss = _connections[session.AccountID];

            // A successful reconnect detaches both one-time handlers and resets the count, so a
            // later disconnect gets the full MAX_RECONNECT attempts again.
            void onOpen(object sender, EventArgs e)
            {
                _logger.Log(_tag, "HandleReconnect: AccountID: " + session.AccountID + " reconnected");
                wss.WebSocket.OnOpen -= onOpen;
                wss.WebSocket.OnClose -= onClose;
                wss.ReconnectCount = 0;
            }

            // Detaches both handlers. Once the count has reached MAX_RECONNECT the connection is
            // marked down and a reconnect-failed exception is logged and reported.
            void onClose(object sender, CloseEventArgs args)
            {
                _logger.Log(_tag, "HandleReconnect: AccountID: " + session.AccountID + " reconnect failed");
                wss.WebSocket.OnOpen -= onOpen;
                wss.WebSocket.OnClose -= onClose;
                if (wss.ReconnectCount >= WebSocketConnection.MAX_RECONNECT)
                {
                    // connection will close
                    wss.IsConnected = false;
                    var e = ErrorResponseException.WebSocketReconnectFailException(session.AccountID);
                    WebSocketManager._logger.LogException(e);
                    FriendGraphManager.HandleSDKException(session, e);
                }

            }

            wss.WebSocket.OnOpen += onOpen;
            wss.WebSocket.OnClose += onClose;
            Connect(wss.WebSocket);
            // Counted after Connect is called, so the first attempt is recorded as 1.
            wss.ReconnectCount += 1;
        }


        /// <summary>
        /// Cancels and clears the token. If no keep-alive is running, nothing happens. The thread
        /// exits at its next loop check, which can come up to about 20 s later because it may be
        /// sleeping.
        /// </summary>
        private void StopKeepAlive(WebSocketConnection connection)
        {
            if (connection.KeepAliveCancellation != null)
            {
                connection.KeepAliveCancellation.Cancel();
                connection.KeepAliveCancellation = null;
            }
        }
        private void StartKeepAlive(WebSocketConnection connection)
        {
            var wsState = connection;

            // A second open without a stop would leave two ping loops running, so the old one is
            // cancelled and logged before the new token replaces it.
            if (wsState.KeepAliveCancellation != null)
            {
                wsState.KeepAliveCancellation.Cancel();
                _logger.LogError(_tag, "Keep alive thread has already running in websocket with AccountID: " + wsState.Session.AccountID + ", kill it and recreate.");
            }

            wsState.KeepAliveCancellation = new CancellationTokenSource();
            CancellationToken token = wsState.KeepAliveCancellation.Token;
            // Pings, measures how long the ping took and sleeps for the rest of 20000 ms. For
            // example, a 150 ms ping leads to a 19850 ms sleep, so pings start about every 20 s.
            // Cancellation is checked only at the top of the loop.
            wsState.KeepAliveThread = new Thread(() =>
            {
                var stopwatch = new System.Diagnostics.Stopwatch();
                while (!token.IsCancellationRequested)
                {
                    stopwatch.Start();
                    wsState.WebSocket.Ping();
                    stopwatch.Stop();
                    var elapsedMs = (int)stopwatch.ElapsedMilliseconds;
                    _logger.Log(_tag, $"KeepAlivePing: Ping elapsed: {elapsedMs}");
                    stopwatch.Reset();
                    Thread.Sleep(20000 - elapsedMs);
                }
            });
            // A background thread does not keep the process alive on exit.
            wsState.KeepAliveThread.IsBackground = true;
            wsState.KeepAliveThread.Start();
        }


    }

    /// <summary>
    /// State for one account's socket: the session, the WebSocketSharp instance, the connected
    /// flag, keep-alive handles, the reconnect count and the listeners its events go to.
    /// </summary>
    internal class WebSocketConnection
    {
        /// <summary>
        /// Reconnect attempts allowed in a row before the connection is given up and marked
        /// disconnected.
        /// </summary>
        internal static readonly int MAX_RECONNECT = 10;

        internal IUserSession Session { get; private set; }
        internal WebSocketSharp.WebSocket WebSocket { get; private set; }
        /// <summary>
        /// Set to true by the socket's open handler. Set to false on a Normal close or when
        /// reconnects run out.
        /// </summary>
        internal bool IsConnected { get; set; }
        internal CancellationTokenSource KeepAliveCancellation { get; set; }
        internal Thread KeepAliveThread { get; set; }
        internal int ReconnectCount { get; set; }

        private readonly IWebSocketConnectionListener _connectionlistener;
        private readonly INotificationListener _notificationListener;
        internal INotificationListener NotificationManager
        {
            get
            {
                return _notificationListener;
            }
        }

        /// <summary>
        /// Creates the socket but does not connect it. Each socket event is forwarded to the
        /// listener together with this connection, so the manager can find the session and state
        /// for that event.
        /// </summary>
        internal WebSocketConnection(IUserSession session, string url, INotificationListener notificationManager, IWebSocketConnectionListener listener)
        {
            this.IsConnected = false;
            this._connectionlistener = listener;
            this._notificationListener = notificationManager;
            Session = session;

            var wss = new WebSocketSharp.WebSocket(url);
            wss.EmitOnPing = true; // SDK shoud receive ping frame
            wss.OnOpen += (sender, e) =>
            {
                // Set before the listener runs, so OnConnectionOpen and later Send calls see the
                // connection as up.
                this.IsConnected = true;
                this._connectionlistener.OnConnectionOpen(this, e);
            };

            wss.OnClose += (sender, e) =>
            {
                this._connectionlistener.OnConnectionClose(this, e);
            };

            wss.OnMessage += (sender, e) =>
            {
                this._connectionlistener.OnConnectionMessage(this, e);
            };

            wss.OnError += (sender, e) =>
            {
                this._connectionlistener.OnConnectionError(this, e);
            };

            this.WebSocket = wss;
        }
    }
}
