namespace FriendGraph
{
    internal partial class WebSocketManager
    {
        /// <summary>Open the notification websocket of a session; its messages go to notificationManager.</summary>
        public void OpenConnection(string url, IUserSession session, INotificationListener notificationManager)
        {
            // A null or closed session throws here, before any existing connection is touched.
            CheckSession(session);
            string accountID = session.AccountID;
            // Only one connection per account is kept. The old one loses its keep-alive and is
            // closed, and removing it keeps Add from throwing on a duplicate key.
            if (_connections.TryGetValue(accountID, out WebSocketConnection old))
            {
                StopKeepAlive(old);
                old.WebSocket.Close(WebSocketSharp.CloseStatusCode.Normal);
                _connections.Remove(accountID);
            }

            _logger.Log(_tag, "OpenConnection: AccountID: " + accountID + ", url: " + url);
            // The constructor subscribes the socket events before Connect, so no open event is
            // missed.
            WebSocketConnection connection = new WebSocketConnection(session, url, notificationManager, this);
            _connections.Add(accountID, connection);
            // Returns before the socket is open; IsConnected turns true only in the open event.
            Connect(connection.WebSocket);
        }

        /// <summary>Connect on a worker thread; the socket's events report the outcome.</summary>
        private static void Connect(WebSocketSharp.WebSocket webSocket)
        {
            // WebSocket.ConnectAsync starts its work with a delegate BeginInvoke, which .NET (unlike Mono) does not support.
            System.Threading.Tasks.Task.Run(() => webSocket.Connect());
        }

        /// <summary>Throws unless the session is there and open.</summary>
        private static void CheckSession(IUserSession session)
        {
            if (session == null)
            {
                throw ErrorResponseException.SDKException(SDKErrorCodes.InvaidArgument, "session is null");
            }
            // An empty account id throws before the open state is checked.
            Model.Utility.CheckAccountID(session.AccountID);
            if (!session.IsOpen)
            {
                throw ErrorResponseException.SessionCloseException(session.AccountID);
            }
        }
    }
}
