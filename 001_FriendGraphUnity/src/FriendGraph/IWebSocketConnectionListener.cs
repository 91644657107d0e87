/*
 * Internal callback set for a WebSocketConnection, with one method per websocket-sharp event:
 * open, close, message and error. Each method gets the connection that raised the event and that
 * event's args.
 */
using System;
using UnityEngine;
using WebSocketSharp;
using WebSocket = WebSocketSharp.WebSocket;

namespace FriendGraph
{
    internal interface IWebSocketConnectionListener
    {
        void OnConnectionOpen(WebSocketConnection connection, EventArgs e);

        void OnConnectionClose(WebSocketConnection connection, CloseEventArgs e);

        void OnConnectionMessage(WebSocketConnection connection, MessageEventArgs e);

        void OnConnectionError(WebSocketConnection connection, ErrorEventArgs e);
    }
}
