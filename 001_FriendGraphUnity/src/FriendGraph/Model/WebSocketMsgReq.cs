/*
 * Envelope types for WebSocket messages: a request header (id, kind, code), a response header (ok,
 * time, msg), and generic wrappers that pair these headers with a typed data payload.
 */
using System;
using UnityEngine;

namespace FriendGraph.Model
{
    /// <summary>Request to keemp the connection alive on WebSocket client.</summary>
    ///
    [Serializable]
    public sealed class WebSocketReq
    {
        public string id;  // uuid (REQ.ID)
        public int kind;  // [REQ.KIND.HEARTBEAT]=2001
        public int code;  // [REQ.CODE.?]
    }

    [Serializable]
    public sealed class WebSocketRes
    {
        public bool ok;
        public long time;
        public string msg;
    }

    [Serializable]
    public sealed class WebSocketMsgReq<T> where T : class
    {
        /// <summary>
        /// req is created up front so a caller can fill in id, kind and code straight away; only
        /// data comes through the constructor.
        /// </summary>
        public WebSocketReq req = new WebSocketReq();

        public T data;

        public WebSocketMsgReq(T data)
        {
            this.data = data;
        }
    }

    public abstract class WebSocketMsgRes
    {
        public WebSocketReq req;
        public WebSocketRes res;

        /// <summary>
        /// Both headers are created here, so the generic subclass, which calls base(), never starts
        /// with them null.
        /// </summary>
        public WebSocketMsgRes()
        {
            req = new WebSocketReq();
            res = new WebSocketRes();
        }
    }

    [Serializable]
    public sealed class WebSocketMsgRes<T> : WebSocketMsgRes where T : class
    {
        public T data;

        public WebSocketMsgRes(T data)
            : base()
        {
            this.data = data;
        }
    }
}
