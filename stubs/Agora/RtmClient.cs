// Stand-in for Agora RTM 1.x's RtmClient, RtmChannel and RtmCallManager: an in-process message server.
using System;
using System.Collections.Generic;
using System.Linq;
using Agora.Rtc;

namespace agora_rtm
{
    /// <summary>The server side: who is logged in, who is in which channel, and the stored attributes.</summary>
    internal static class RtmServer
    {
        internal static readonly Dictionary<string, RtmClient> Clients = new Dictionary<string, RtmClient>();
        internal static readonly Dictionary<string, List<RtmChannel>> Channels = new Dictionary<string, List<RtmChannel>>();
        internal static readonly Dictionary<string, List<RtmChannelAttribute>> ChannelAttributes = new Dictionary<string, List<RtmChannelAttribute>>();
        internal static readonly object Lock = new object();

        internal static RtmClient Online(string userId)
        {
            lock (Lock) return userId != null && Clients.TryGetValue(userId, out var c) ? c : null;
        }

        internal static List<RtmChannel> Members(string channelId)
        {
            lock (Lock) return Channels.TryGetValue(channelId, out var l) ? new List<RtmChannel>(l) : new List<RtmChannel>();
        }
    }

    public class RtmClient : IDisposable
    {
        private RtmClientEventHandler handler;
        private readonly string appId;
        private string userId;
        private bool loggedIn;
        private bool disposed;
        private RtmCallManager callManager;
        private readonly List<RtmAttribute> userAttributes = new List<RtmAttribute>();

        public RtmClient(string appId, RtmClientEventHandler eventHandler)
        {
            this.appId = appId;
            handler = eventHandler;
        }

        internal string UserId => userId;
        internal bool LoggedIn => loggedIn;
        internal RtmCallManager CallManager => callManager;

        internal void Post(Action<RtmClientEventHandler> call)
        {
            AgoraCallbackQueue.Post(() =>
            {
                var h = handler;
                if (!disposed && h != null) call(h);
            });
        }

        public int Login(string token, string userId)
        {
            if (disposed) return (int)LOGIN_ERR_CODE.LOGIN_ERR_NOT_INITIALIZED;
            if (string.IsNullOrEmpty(appId)) return (int)LOGIN_ERR_CODE.LOGIN_ERR_INVALID_APP_ID;
            if (string.IsNullOrEmpty(userId) || userId.Trim().Length == 0) return (int)LOGIN_ERR_CODE.LOGIN_ERR_INVALID_ARGUMENT;
            if (loggedIn)
            {
                Post(h => h.OnLoginFailure?.Invoke(h.GetId(), LOGIN_ERR_CODE.LOGIN_ERR_ALREADY_LOGGED_IN));
                return 0;
            }
            this.userId = userId;
            RtmClient previous;
            lock (RtmServer.Lock)
            {
                RtmServer.Clients.TryGetValue(userId, out previous);
                RtmServer.Clients[userId] = this;
            }
            if (previous != null && previous != this) previous.Kick();
            loggedIn = true;
            Post(h => h.OnConnectionStateChanged?.Invoke(h.GetId(), CONNECTION_STATE.CONNECTION_STATE_CONNECTING, CONNECTION_CHANGE_REASON.CONNECTION_CHANGE_REASON_LOGIN));
            Post(h =>
            {
                h.OnConnectionStateChanged?.Invoke(h.GetId(), CONNECTION_STATE.CONNECTION_STATE_CONNECTED, CONNECTION_CHANGE_REASON.CONNECTION_CHANGE_REASON_LOGIN_SUCCESS);
                h.OnLoginSuccess?.Invoke(h.GetId());
            });
            return 0;
        }

        /// <summary>Another client logged in with the same user id.</summary>
        private void Kick()
        {
            LeaveServer(false);
            Post(h => h.OnConnectionStateChanged?.Invoke(h.GetId(), CONNECTION_STATE.CONNECTION_STATE_ABORTED, CONNECTION_CHANGE_REASON.CONNECTION_CHANGE_REASON_REMOTE_LOGIN));
        }

        private void LeaveServer(bool removeFromClients)
        {
            loggedIn = false;
            lock (RtmServer.Lock)
            {
                if (removeFromClients && userId != null && RtmServer.Clients.TryGetValue(userId, out var c) && c == this) RtmServer.Clients.Remove(userId);
                foreach (var list in RtmServer.Channels.Values) list.RemoveAll(ch => ch.Client == this);
            }
            userAttributes.Clear();
        }

        public int Logout()
        {
            if (!loggedIn)
            {
                Post(h => h.OnLogout?.Invoke(h.GetId(), LOGOUT_ERR_CODE.LOGOUT_ERR_USER_NOT_LOGGED_IN));
                return (int)LOGOUT_ERR_CODE.LOGOUT_ERR_USER_NOT_LOGGED_IN;
            }
            LeaveServer(true);
            Post(h =>
            {
                h.OnLogout?.Invoke(h.GetId(), LOGOUT_ERR_CODE.LOGOUT_ERR_OK);
                h.OnConnectionStateChanged?.Invoke(h.GetId(), CONNECTION_STATE.CONNECTION_STATE_DISCONNECTED, CONNECTION_CHANGE_REASON.CONNECTION_CHANGE_REASON_LOGOUT);
            });
            return 0;
        }

        public int RenewToken(string token) { return loggedIn ? 0 : -1; }

        public int SetLogFile(string logFile) { return 0; }
        public int SetLogFileSize(int fileSizeInKBytes) { return 0; }

        public void Dispose()
        {
            if (disposed) return;
            if (loggedIn) LeaveServer(true);
            disposed = true;
            handler = null;
        }

        // ---- messages ----

        public TextMessage CreateMessage(string message) { return new TextMessage(message); }
        public TextMessage CreateMessage(byte[] rawMessage, string description) { return new TextMessage(rawMessage, description); }
        public TextMessage CreateMessage() { return new TextMessage(""); }

        public int SendMessageToPeer(string peerId, IMessage message)
        {
            return SendMessageToPeer(peerId, message, new SendMessageOptions());
        }

        /// <summary>Hands the message to the peer's client when it is logged in here; otherwise it is unreachable.</summary>
        public int SendMessageToPeer(string peerId, IMessage message, SendMessageOptions options)
        {
            if (!loggedIn) return (int)PEER_MESSAGE_ERR_CODE.PEER_MESSAGE_ERR_USER_NOT_LOGGED_IN;
            if (string.IsNullOrEmpty(peerId)) return (int)PEER_MESSAGE_ERR_CODE.PEER_MESSAGE_ERR_INVALID_USERID;
            if (message == null) return (int)PEER_MESSAGE_ERR_CODE.PEER_MESSAGE_ERR_INVALID_MESSAGE;
            long id = message.GetMessageId();
            var peer = RtmServer.Online(peerId);
            if (peer != null && peer.loggedIn)
            {
                var copy = (message as TextMessage)?.CopyForDelivery() ?? new TextMessage(message.GetText());
                string from = userId;
                peer.Post(h => h.OnMessageReceivedFromPeer?.Invoke(h.GetId(), from, copy));
                Post(h => h.OnSendMessageResult?.Invoke(h.GetId(), id, PEER_MESSAGE_ERR_CODE.PEER_MESSAGE_ERR_OK));
            }
            else
            {
                var code = options != null && options.enableOfflineMessaging ? PEER_MESSAGE_ERR_CODE.PEER_MESSAGE_ERR_CACHED_BY_SERVER : PEER_MESSAGE_ERR_CODE.PEER_MESSAGE_ERR_PEER_UNREACHABLE;
                Post(h => h.OnSendMessageResult?.Invoke(h.GetId(), id, code));
            }
            return 0;
        }

        public int QueryPeersOnlineStatus(string[] peerIds, ref long requestId)
        {
            if (!loggedIn) return (int)QUERY_PEERS_ONLINE_STATUS_ERR.QUERY_PEERS_ONLINE_STATUS_ERR_USER_NOT_LOGGED_IN;
            if (peerIds == null || peerIds.Length == 0) return (int)QUERY_PEERS_ONLINE_STATUS_ERR.QUERY_PEERS_ONLINE_STATUS_ERR_INVALID_ARGUMENT;
            long req = requestId;
            var statuses = peerIds.Select(p =>
            {
                bool online = RtmServer.Online(p) != null;
                return new PeerOnlineStatus { peerId = p, isOnline = online, onlineState = online ? PEER_ONLINE_STATE.PEER_ONLINE_STATE_ONLINE : PEER_ONLINE_STATE.PEER_ONLINE_STATE_OFFLINE };
            }).ToArray();
            Post(h => h.OnQueryPeersOnlineStatusResult?.Invoke(h.GetId(), req, statuses, statuses.Length, QUERY_PEERS_ONLINE_STATUS_ERR.QUERY_PEERS_ONLINE_STATUS_ERR_OK));
            return 0;
        }

        // ---- user attributes ----

        private int UserAttributeOp(ref long requestId, Action change, Func<RtmClientEventHandler, RtmClientEventHandler.OnAttributeResultHandler> pick)
        {
            if (!loggedIn) return (int)ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_USER_NOT_LOGGED_IN;
            change();
            long req = requestId;
            Post(h => pick(h)?.Invoke(h.GetId(), req, ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_OK));
            return 0;
        }

        public int SetLocalUserAttributes(RtmAttribute[] attributes, ref long requestId)
        {
            return UserAttributeOp(ref requestId, () => { userAttributes.Clear(); if (attributes != null) userAttributes.AddRange(attributes); }, h => h.OnSetLocalUserAttributesResult);
        }

        public int AddOrUpdateLocalUserAttributes(RtmAttribute[] attributes, ref long requestId)
        {
            return UserAttributeOp(ref requestId, () =>
            {
                if (attributes == null) return;
                foreach (var a in attributes) { userAttributes.RemoveAll(x => x.key == a.key); userAttributes.Add(a); }
            }, h => h.OnAddOrUpdateLocalUserAttributesResult);
        }

        public int DeleteLocalUserAttributesByKeys(string[] attributeKeys, ref long requestId)
        {
            return UserAttributeOp(ref requestId, () => { if (attributeKeys != null) userAttributes.RemoveAll(x => attributeKeys.Contains(x.key)); }, h => h.OnDeleteLocalUserAttributesResult);
        }

        public int ClearLocalUserAttributes(ref long requestId)
        {
            return UserAttributeOp(ref requestId, () => userAttributes.Clear(), h => h.OnClearLocalUserAttributesResult);
        }

        public int GetUserAttributes(string userId, ref long requestId)
        {
            if (!loggedIn) return (int)ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_USER_NOT_LOGGED_IN;
            long req = requestId;
            var peer = RtmServer.Online(userId);
            var attrs = peer != null ? peer.userAttributes.ToArray() : new RtmAttribute[0];
            var err = peer != null ? ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_OK : ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_USER_NOT_FOUND;
            Post(h => h.OnGetUserAttributesResult?.Invoke(h.GetId(), req, userId, attrs, attrs.Length, err));
            return 0;
        }

        public int GetUserAttributesByKeys(string userId, string[] attributeKeys, ref long requestId)
        {
            if (!loggedIn) return (int)ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_USER_NOT_LOGGED_IN;
            long req = requestId;
            var peer = RtmServer.Online(userId);
            var attrs = peer != null ? peer.userAttributes.Where(a => attributeKeys == null || attributeKeys.Contains(a.key)).ToArray() : new RtmAttribute[0];
            var err = peer != null ? ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_OK : ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_USER_NOT_FOUND;
            Post(h => h.OnGetUserAttributesResult?.Invoke(h.GetId(), req, userId, attrs, attrs.Length, err));
            return 0;
        }

        // ---- channel attributes ----

        public RtmChannelAttribute CreateChannelAttribute() { return new RtmChannelAttribute(); }

        private int ChannelAttributeOp(string channelId, ChannelAttributeOptions options, ref long requestId, Action<List<RtmChannelAttribute>> change, Func<RtmClientEventHandler, RtmClientEventHandler.OnAttributeResultHandler> pick)
        {
            if (!loggedIn) return (int)ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_USER_NOT_LOGGED_IN;
            if (string.IsNullOrEmpty(channelId)) return (int)ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_INVALID_ARGUMENT;
            RtmChannelAttribute[] now;
            lock (RtmServer.Lock)
            {
                if (!RtmServer.ChannelAttributes.TryGetValue(channelId, out var list)) RtmServer.ChannelAttributes[channelId] = list = new List<RtmChannelAttribute>();
                change(list);
                now = list.Select(a => a.Copy()).ToArray();
            }
            long req = requestId;
            Post(h => pick(h)?.Invoke(h.GetId(), req, ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_OK));
            if (options != null && options.enableNotificationToChannelMembers)
            {
                foreach (var ch in RtmServer.Members(channelId)) ch.Post(h => h.OnAttributesUpdated?.Invoke(h.GetId(), now, now.Length));
            }
            return 0;
        }

        private RtmChannelAttribute Stamp(RtmChannelAttribute a)
        {
            var c = a.Copy();
            c.lastUpdateUserId = userId;
            c.lastUpdateTs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return c;
        }

        public int SetChannelAttributes(string channelId, RtmChannelAttribute[] attributes, ChannelAttributeOptions options, ref long requestId)
        {
            return ChannelAttributeOp(channelId, options, ref requestId, list =>
            {
                list.Clear();
                if (attributes != null) foreach (var a in attributes) if (a != null) list.Add(Stamp(a));
            }, h => h.OnSetChannelAttributesResult);
        }

        public int AddOrUpdateChannelAttributes(string channelId, RtmChannelAttribute[] attributes, ChannelAttributeOptions options, ref long requestId)
        {
            return ChannelAttributeOp(channelId, options, ref requestId, list =>
            {
                if (attributes == null) return;
                foreach (var a in attributes)
                {
                    if (a == null) continue;
                    list.RemoveAll(x => x.GetKey() == a.GetKey());
                    list.Add(Stamp(a));
                }
            }, h => h.OnAddOrUpdateChannelAttributesResult);
        }

        public int DeleteChannelAttributesByKeys(string channelId, string[] attributeKeys, ChannelAttributeOptions options, ref long requestId)
        {
            return ChannelAttributeOp(channelId, options, ref requestId, list => { if (attributeKeys != null) list.RemoveAll(x => attributeKeys.Contains(x.GetKey())); }, h => h.OnDeleteChannelAttributesResult);
        }

        public int ClearChannelAttributes(string channelId, ChannelAttributeOptions options, ref long requestId)
        {
            return ChannelAttributeOp(channelId, options, ref requestId, list => list.Clear(), h => h.OnClearChannelAttributesResult);
        }

        public int GetChannelAttributes(string channelId, ref long requestId)
        {
            return GetChannelAttributesByKeys(channelId, null, ref requestId);
        }

        public int GetChannelAttributesByKeys(string channelId, string[] attributeKeys, ref long requestId)
        {
            if (!loggedIn) return (int)ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_USER_NOT_LOGGED_IN;
            if (string.IsNullOrEmpty(channelId)) return (int)ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_INVALID_ARGUMENT;
            RtmChannelAttribute[] attrs;
            lock (RtmServer.Lock)
            {
                attrs = RtmServer.ChannelAttributes.TryGetValue(channelId, out var list)
                    ? list.Where(a => attributeKeys == null || attributeKeys.Contains(a.GetKey())).Select(a => a.Copy()).ToArray()
                    : new RtmChannelAttribute[0];
            }
            long req = requestId;
            Post(h => h.OnGetChannelAttributesResult?.Invoke(h.GetId(), req, attrs, attrs.Length, ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_OK));
            return 0;
        }

        // ---- channels and calls ----

        public RtmChannel CreateChannel(string channelId, RtmChannelEventHandler eventHandler)
        {
            if (disposed || string.IsNullOrEmpty(channelId)) return null;
            return new RtmChannel(this, channelId, eventHandler);
        }

        public RtmCallManager GetRtmCallManager(RtmCallEventHandler eventHandler)
        {
            if (disposed) return null;
            if (callManager == null) callManager = new RtmCallManager(this, eventHandler);
            else callManager.SetHandler(eventHandler);
            return callManager;
        }
    }

    /// <summary>A channel seen from one client; messages reach the other members that joined in process.</summary>
    public class RtmChannel : IDisposable
    {
        private readonly string channelId;
        private RtmChannelEventHandler handler;
        private bool joined;
        internal readonly RtmClient Client;

        internal RtmChannel(RtmClient client, string channelId, RtmChannelEventHandler handler)
        {
            Client = client;
            this.channelId = channelId;
            this.handler = handler;
        }

        internal void Post(Action<RtmChannelEventHandler> call)
        {
            AgoraCallbackQueue.Post(() =>
            {
                var h = handler;
                if (h != null) call(h);
            });
        }

        public string GetId() { return channelId; }

        public int Join()
        {
            if (!Client.LoggedIn) return (int)JOIN_CHANNEL_ERR.JOIN_CHANNEL_ERR_USER_NOT_LOGGED_IN;
            if (joined)
            {
                Post(h => h.OnJoinFailure?.Invoke(h.GetId(), JOIN_CHANNEL_ERR.JOIN_CHANNEL_ERR_ALREADY_JOINED));
                return 0;
            }
            List<RtmChannel> others;
            int count;
            lock (RtmServer.Lock)
            {
                if (!RtmServer.Channels.TryGetValue(channelId, out var list)) RtmServer.Channels[channelId] = list = new List<RtmChannel>();
                others = new List<RtmChannel>(list);
                list.Add(this);
                count = list.Count;
            }
            joined = true;
            var me = new RtmChannelMember(Client.UserId, channelId);
            Post(h =>
            {
                h.OnJoinSuccess?.Invoke(h.GetId());
                h.OnMemberCountUpdated?.Invoke(h.GetId(), count);
            });
            foreach (var o in others)
            {
                o.Post(h =>
                {
                    h.OnMemberJoined?.Invoke(h.GetId(), me);
                    h.OnMemberCountUpdated?.Invoke(h.GetId(), count);
                });
            }
            return 0;
        }

        public int Leave()
        {
            if (!joined)
            {
                Post(h => h.OnLeave?.Invoke(h.GetId(), LEAVE_CHANNEL_ERR.LEAVE_CHANNEL_ERR_NOT_IN_CHANNEL));
                return (int)LEAVE_CHANNEL_ERR.LEAVE_CHANNEL_ERR_NOT_IN_CHANNEL;
            }
            LeaveQuietly();
            Post(h => h.OnLeave?.Invoke(h.GetId(), LEAVE_CHANNEL_ERR.LEAVE_CHANNEL_ERR_OK));
            return 0;
        }

        private void LeaveQuietly()
        {
            List<RtmChannel> others;
            lock (RtmServer.Lock)
            {
                if (RtmServer.Channels.TryGetValue(channelId, out var list)) list.Remove(this);
                others = RtmServer.Channels.TryGetValue(channelId, out list) ? new List<RtmChannel>(list) : new List<RtmChannel>();
            }
            joined = false;
            var me = new RtmChannelMember(Client.UserId, channelId);
            int count = others.Count;
            foreach (var o in others)
            {
                o.Post(h =>
                {
                    h.OnMemberLeft?.Invoke(h.GetId(), me);
                    h.OnMemberCountUpdated?.Invoke(h.GetId(), count);
                });
            }
        }

        public int SendMessage(IMessage message) { return SendMessage(message, new SendMessageOptions()); }

        /// <summary>Delivers to every other member of the channel (the sender gets no copy).</summary>
        public int SendMessage(IMessage message, SendMessageOptions options)
        {
            if (!Client.LoggedIn) return (int)CHANNEL_MESSAGE_ERR_CODE.CHANNEL_MESSAGE_ERR_USER_NOT_LOGGED_IN;
            if (message == null) return (int)CHANNEL_MESSAGE_ERR_CODE.CHANNEL_MESSAGE_ERR_INVALID_MESSAGE;
            long id = message.GetMessageId();
            if (!joined)
            {
                Post(h => h.OnSendMessageResult?.Invoke(h.GetId(), id, CHANNEL_MESSAGE_ERR_CODE.CHANNEL_MESSAGE_ERR_FAILURE));
                return 0;
            }
            string from = Client.UserId;
            foreach (var o in RtmServer.Members(channelId))
            {
                if (o == this) continue;
                var copy = (message as TextMessage)?.CopyForDelivery() ?? new TextMessage(message.GetText());
                o.Post(h => h.OnMessageReceived?.Invoke(h.GetId(), from, copy));
            }
            Post(h => h.OnSendMessageResult?.Invoke(h.GetId(), id, CHANNEL_MESSAGE_ERR_CODE.CHANNEL_MESSAGE_ERR_OK));
            return 0;
        }

        public int GetMembers()
        {
            if (!joined)
            {
                Post(h => h.OnGetMembers?.Invoke(h.GetId(), new RtmChannelMember[0], 0, GET_MEMBERS_ERR.GET_MEMBERS_ERR_NOT_IN_CHANNEL));
                return 0;
            }
            var members = RtmServer.Members(channelId).Select(c => new RtmChannelMember(c.Client.UserId, channelId)).ToArray();
            Post(h => h.OnGetMembers?.Invoke(h.GetId(), members, members.Length, GET_MEMBERS_ERR.GET_MEMBERS_ERR_OK));
            return 0;
        }

        public void Dispose()
        {
            if (joined) LeaveQuietly();
            handler = null;
        }
    }

    /// <summary>Call invitations between clients logged in here; an invitation to anyone else fails as offline.</summary>
    public class RtmCallManager : IDisposable
    {
        private readonly RtmClient client;
        private RtmCallEventHandler handler;

        internal RtmCallManager(RtmClient client, RtmCallEventHandler handler)
        {
            this.client = client;
            this.handler = handler;
        }

        internal void SetHandler(RtmCallEventHandler h) { handler = h; }

        private void Post(Action<RtmCallEventHandler> call)
        {
            AgoraCallbackQueue.Post(() =>
            {
                var h = handler;
                if (h != null) call(h);
            });
        }

        public LocalInvitation CreateLocalCallInvitation(string calleeId)
        {
            if (string.IsNullOrEmpty(calleeId)) return null;
            return new LocalInvitation(calleeId, this);
        }

        public int SendLocalInvitation(LocalInvitation invitation)
        {
            if (invitation == null) return -1;
            if (!client.LoggedIn)
            {
                invitation.state = LOCAL_INVITATION_STATE.LOCAL_INVITATION_STATE_FAILURE;
                Post(h => h.OnLocalInvitationFailure?.Invoke(invitation, LOCAL_INVITATION_ERR_CODE.LOCAL_INVITATION_ERR_NOT_LOGGEDIN));
                return 0;
            }
            invitation.state = LOCAL_INVITATION_STATE.LOCAL_INVITATION_STATE_SENT_TO_REMOTE;
            var peer = RtmServer.Online(invitation.GetCalleeId());
            var peerCalls = peer?.CallManager;
            if (peerCalls == null)
            {
                Post(h =>
                {
                    invitation.state = LOCAL_INVITATION_STATE.LOCAL_INVITATION_STATE_FAILURE;
                    h.OnLocalInvitationFailure?.Invoke(invitation, LOCAL_INVITATION_ERR_CODE.LOCAL_INVITATION_ERR_PEER_OFFLINE);
                });
                return 0;
            }
            var remote = new RemoteInvitation(client.UserId, invitation.GetContent(), invitation.GetChannelId(), invitation, peerCalls);
            remote.state = REMOTE_INVITATION_STATE.REMOTE_INVITATION_STATE_INVITATION_RECEIVED;
            invitation.remote = remote;
            peerCalls.Post(h => h.OnRemoteInvitationReceived?.Invoke(remote));
            Post(h =>
            {
                invitation.state = LOCAL_INVITATION_STATE.LOCAL_INVITATION_STATE_RECEIVED_BY_REMOTE;
                h.OnLocalInvitationReceivedByPeer?.Invoke(invitation);
            });
            return 0;
        }

        public int CancelLocalInvitation(LocalInvitation invitation)
        {
            if (invitation == null) return -1;
            invitation.state = LOCAL_INVITATION_STATE.LOCAL_INVITATION_STATE_CANCELED;
            var remote = invitation.remote;
            if (remote != null)
            {
                remote.state = REMOTE_INVITATION_STATE.REMOTE_INVITATION_STATE_CANCELED;
                remote.owner.Post(h => h.OnRemoteInvitationCanceled?.Invoke(remote));
            }
            Post(h => h.OnLocalInvitationCanceled?.Invoke(invitation));
            return 0;
        }

        public int AcceptRemoteInvitation(RemoteInvitation invitation)
        {
            if (invitation == null) return -1;
            if (invitation.state != REMOTE_INVITATION_STATE.REMOTE_INVITATION_STATE_INVITATION_RECEIVED)
            {
                Post(h => h.OnRemoteInvitationFailure?.Invoke(invitation, REMOTE_INVITATION_ERR_CODE.REMOTE_INVITATION_ERR_ACCEPT_FAILURE));
                return 0;
            }
            invitation.state = REMOTE_INVITATION_STATE.REMOTE_INVITATION_STATE_ACCEPTED;
            var local = invitation.local;
            if (local != null)
            {
                local.state = LOCAL_INVITATION_STATE.LOCAL_INVITATION_STATE_ACCEPTED_BY_REMOTE;
                local.SetResponseInternal(invitation.GetResponse());
                string response = invitation.GetResponse();
                local.owner.Post(h => h.OnLocalInvitationAccepted?.Invoke(local, response));
            }
            Post(h => h.OnRemoteInvitationAccepted?.Invoke(invitation));
            return 0;
        }

        public int RefuseRemoteInvitation(RemoteInvitation invitation)
        {
            if (invitation == null) return -1;
            invitation.state = REMOTE_INVITATION_STATE.REMOTE_INVITATION_STATE_REFUSED;
            var local = invitation.local;
            if (local != null)
            {
                local.state = LOCAL_INVITATION_STATE.LOCAL_INVITATION_STATE_REFUSED_BY_REMOTE;
                local.SetResponseInternal(invitation.GetResponse());
                string response = invitation.GetResponse();
                local.owner.Post(h => h.OnLocalInvitationRefused?.Invoke(local, response));
            }
            Post(h => h.OnRemoteInvitationRefused?.Invoke(invitation));
            return 0;
        }

        public void Dispose() { handler = null; }
    }
}
