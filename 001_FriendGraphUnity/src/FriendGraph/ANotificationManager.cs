/*
 * Routes notification messages from a WebSocket to handlers registered for one session type, with
 * one handler per kind and code pair. Each public RegistCallback overload ties a code enum to its
 * matching WSResKind and wraps the typed handler in a TaskDelegate. That delegate builds event
 * args from the message's "data" JSON and passes them to the handler through
 * FriendGraphManager.Instance.InvorkDelegate. The wrapped delegates live in _taskHandlerMap, keyed
 * by GenerateHash(kind, code). HandleMessage checks the kind and code against their enums, takes
 * out "data" and calls the stored delegate. A handler must therefore be registered before a
 * matching message arrives, or the message is reported as unhandled.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FriendGraph.Model;
using FriendGraph.Util;
using Newtonsoft.Json.Linq;
using UnityEngine;
using FriendGraph.Config;

namespace FriendGraph
{
    /// <summary>
    /// Generic over the session type S but implements the non-generic INotificationListener, so a
    /// connection can pass it raw messages with any IUserSession and the cast to S happens inside.
    /// </summary>
    internal abstract class ANotificationManager<S> : INotificationListener
        where S : class, IUserSession
    {
        /// <summary>
        /// Stored form of every handler: it receives the session and the notification's "data" JSON
        /// string, not the full envelope.
        /// </summary>
        internal delegate void TaskDelegate(S session, string json);
        /// <summary>
        /// Caller-facing handler shape. ARG needs a parameterless constructor because
        /// NotificationEventArgsFactory creates it with new() before filling it from JSON.
        /// </summary>
        internal delegate void TaskHandler<L, ARG>(L listener, S session, ARG args)
            where L : IDelegateListener where ARG : ANotificationEventArgs, new();

        /// <summary>
        /// Keeps the kind and code next to the delegate only so that the null-delegate error
        /// message can name the pair.
        /// </summary>
        internal class TaskDelegateItem<TCode> : ITaskDelegateItem where TCode : Enum
        {
            public TaskDelegate _taskDelegate;
            private readonly WSResKind kind;
            private readonly TCode code;
            public TaskDelegateItem(WSResKind kind, TCode code, TaskDelegate taskDelegate)
            {
                this.kind = kind;
                this.code = code;
                _taskDelegate = taskDelegate;
            }
            /// <summary>
            /// A null delegate is reported through FriendGraphManager.HandleSDKException and the
            /// method returns instead of throwing, so message handling ends quietly for that
            /// message.
            /// </summary>
            public void InvorkTaskDelegate(S session, string json)
            {
                if (_taskDelegate == null)
                {
                    ErrorResponseException sdkException = ErrorResponseException.SDKException(SDKErrorCodes.InternalError, $"TaskDelegate of kind:{kind}, code:{code} is null. No task delegate was provided for the current operation.");
                    FriendGraphManager.HandleSDKException(session, sdkException);
                    return;
                }
                _taskDelegate?.Invoke(session, json);
            }
        }

        internal interface ITaskDelegateItem
        {
            void InvorkTaskDelegate(S session, string json);
        }

        /// <summary>
        /// Static, so every manager instance and every session type share one logger.
        /// </summary>
        private static ILogger _logger = Debug.unityLogger;

        /// <summary>
        /// Set from the runtime type, so log lines name the concrete subclass rather than the
        /// abstract base.
        /// </summary>
        private readonly string _tag;
        /// <summary>
        /// Holds one entry per kind and code pair. RegistCallback adds entries, UnRegistCallback
        /// removes them and InvorkNotification reads them.
        /// </summary>
        private Dictionary<int, ITaskDelegateItem> _taskHandlerMap = new();

        /// <summary>
        /// The session argument is not used here; sessions are passed to each registration and
        /// message call instead.
        /// </summary>
        public ANotificationManager(S session)
        {
            // Set up tag
            _tag = this.GetType().Name;
        }

        // Custom notification callback Event
        public void RegistCallback<L, ARG>(S session, WSNotificationCode code, TaskHandler<L, ARG> handler) where L : IDelegateListener where ARG : ANotificationEventArgs, new()
        {
            // Each overload fixes the WSResKind that belongs to its code enum, so a code can only
            // be registered under its own kind.
            RegistCallback(session, WSResKind.Notification, code, handler);
        }

        public void RegistCallback<L, ARG>(S session, WSUserNotificationCode code, TaskHandler<L, ARG> handler) where L : IDelegateListener where ARG : ANotificationEventArgs, new()
        {
            RegistCallback(session, WSResKind.UserNotification, code, handler);
        }
        public void RegistCallback<L, ARG>(S session, WSFriendGroupNotificationCode code, TaskHandler<L, ARG> handler) where L : IDelegateListener where ARG : ANotificationEventArgs, new()
        {
            RegistCallback(session, WSResKind.FriendGroupNotification, code, handler);
        }


        // Unregist custom notification callback Event
        public void UnRegistCallback(S session, WSNotificationCode code)
        {
            UnRegistCallback(session, WSResKind.Notification, code);
        }

        public void UnRegistCallback(S session, WSUserNotificationCode code)
        {
            UnRegistCallback(session, WSResKind.UserNotification, code);
        }
        public void UnRegistCallback(S session, WSFriendGroupNotificationCode code)
        {
            UnRegistCallback(session, WSResKind.FriendGroupNotification, code);
        }


        // Handle Notification WebSocket Message
        public void HandleMessage(IUserSession session, int kind, int code, string resJsonStr)
        {
            if (session is S s)
            {
                HandleMessage(s, kind, code, resJsonStr);
            }
            else
            {
                var message = $"HandleMessage: session({session.GetType()}) is not a {typeof(S)}";
                _logger.LogError(_tag, message);
                throw ErrorResponseException.SDKException(SDKErrorCodes.InternalError, message);
            }
        }
        private void HandleMessage(S session, int kind, int code, string resJsonStr)
        {
            _logger.Log(_tag, $"HandleMessage: kind:{kind} , code:{code} , resJsonStr:{resJsonStr}");

            // Maps each notification kind to the enum that its codes must belong to, and is used
            // only to validate the incoming int code.
            var resKindMapCodeType = new Dictionary<WSResKind, Type>
            {
                {WSResKind.Notification, typeof(WSNotificationCode)},
                {WSResKind.UserNotification, typeof(WSUserNotificationCode)},
                {WSResKind.FriendGroupNotification, typeof(WSFriendGroupNotificationCode)}
            };

            // The raw int kind must be a defined WSResKind. Otherwise the whole response JSON is
            // attached to the thrown WebSocket response error.
            if (!Enum.IsDefined(typeof(WSResKind), kind))
            {
                _logger.LogError(_tag, $"HandleMessage: Can not resolve response kind:{kind}");
                throw ErrorResponseException.WebSocketResponseErrorException(session.AccountID, resJsonStr);
            }
            var resKind = (WSResKind)kind;
            // The code is validated against the kind's own enum. For example, kind
            // UserNotification checks the code against WSUserNotificationCode.
            if (!Enum.IsDefined(resKindMapCodeType[resKind], code))
            {
                _logger.LogError(_tag, $"HandleMessage: Can not resolve response code:{code}");
                throw ErrorResponseException.WebSocketResponseErrorException(session.AccountID, resJsonStr);
            }

            // Only the "data" member is passed on, as a JSON string, so event args are built from
            // the payload without the envelope.
            JObject responseObject = JsonConvert.DeserializeObject(resJsonStr) as JObject;
            var dataStr = responseObject["data"].ToString();
            // Casts the int code to the kind's enum so the generic InvorkNotification runs with
            // the same TCode type that was used at registration.
            switch (resKind)
            {
                case WSResKind.Notification:
                    InvorkNotification(resKind, (WSNotificationCode)code, session, dataStr);
                    break;
                case WSResKind.UserNotification:
                    InvorkNotification(resKind, (WSUserNotificationCode)code, session, dataStr);
                    break;
                case WSResKind.FriendGroupNotification:
                    InvorkNotification(resKind, (WSFriendGroupNotificationCode)code, session, dataStr);
                    break;
            }

        }

        private void RegistCallback<TCode, L, ARG>(S session, WSResKind kind, TCode code, TaskHandler<L, ARG> handler)
            where TCode : Enum where L : IDelegateListener where ARG : ANotificationEventArgs, new()
        {
            // The closure captures handler; nothing runs until a matching message arrives. On each
            // message, new event args are built from that message's JSON inside the async callback
            // handed to InvorkDelegate<L>.
            TaskDelegate taskTask = (S session, string json) =>
            {
                FriendGraphManager.Instance.InvorkDelegate<L>(
                    async _delegate =>
                    {
                        ARG Args = await NotificationEventArgsFactory.CreateEventArgs<S, ARG>(session, json);
                        handler?.Invoke(_delegate, session, Args);
                    }
                );
            };

            // A second registration for the same pair is reported and dropped, so the first
            // handler stays in effect until UnRegistCallback removes it.
            var hashCode = GenerateHash(kind, code);
            if (_taskHandlerMap.ContainsKey(hashCode))
            {
                var sdkException = ErrorResponseException.SDKException(SDKErrorCodes.InternalError, $"can not find Notification handler with kind: {kind}, code: {code}");
                FriendGraphManager.HandleSDKException(session, sdkException);
                return;
            }

            TaskDelegateItem<TCode> taskDelegateItem = new TaskDelegateItem<TCode>(kind, code, taskTask);
            _taskHandlerMap.Add(hashCode, taskDelegateItem);
        }

        /// <summary>
        /// Unregistering a pair that has no handler is reported as an InternalError rather than
        /// thrown or ignored.
        /// </summary>
        private void UnRegistCallback<TCode>(S session, WSResKind kind, TCode code) where TCode : Enum
        {
            var hashCode = GenerateHash(kind, code);
            if (_taskHandlerMap.ContainsKey(hashCode))
            {
                _taskHandlerMap.Remove(hashCode);
                return;
            }
            var sdkException = ErrorResponseException.SDKException(SDKErrorCodes.InternalError, $"No registered Notification handler found for kind: {kind}, code: {code}");
            FriendGraphManager.HandleSDKException(session, sdkException);
        }

        private void InvorkNotification<TCode>(WSResKind kind, TCode code, S session, string json)
            where TCode : Enum
        {
            // An unregistered pair is reported through HandleSDKException and the message is
            // discarded.
            var hashCode = GenerateHash(kind, code);
            if (!_taskHandlerMap.ContainsKey(hashCode))
            {
                var sdkException = ErrorResponseException.SDKException(SDKErrorCodes.InternalError, $"can not find Notification handler with kind: {kind}, code: {code}");
                FriendGraphManager.HandleSDKException(session, sdkException);
                return;
            }

            _taskHandlerMap[hashCode].InvorkTaskDelegate(session, json);
        }

        /// <summary>
        /// Combines the two enum hash codes with the 17/31 scheme, and unchecked lets the
        /// multiplication wrap on overflow. Example: a kind hash of 2 and a code hash of 5 give
        /// 17*31+2 = 529, then 529*31+5 = 16404.
        /// </summary>
        private static int GenerateHash<TKind, TCode>(TKind kind, TCode code)
            where TKind : Enum where TCode : Enum
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + kind.GetHashCode();
                hash = hash * 31 + code.GetHashCode();
                return hash;
            }
        }
    }
}
