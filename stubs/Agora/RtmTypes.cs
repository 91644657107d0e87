// Stand-in for Agora RTM 1.x (agora_rtm): error codes, messages, attributes and the event handler classes.
using System;

namespace agora_rtm
{
    public enum CONNECTION_STATE { CONNECTION_STATE_DISCONNECTED = 1, CONNECTION_STATE_CONNECTING = 2, CONNECTION_STATE_CONNECTED = 3, CONNECTION_STATE_RECONNECTING = 4, CONNECTION_STATE_ABORTED = 5 }
    public enum CONNECTION_CHANGE_REASON { CONNECTION_CHANGE_REASON_LOGIN = 1, CONNECTION_CHANGE_REASON_LOGIN_SUCCESS = 2, CONNECTION_CHANGE_REASON_LOGIN_FAILURE = 3, CONNECTION_CHANGE_REASON_LOGIN_TIMEOUT = 4, CONNECTION_CHANGE_REASON_INTERRUPTED = 5, CONNECTION_CHANGE_REASON_LOGOUT = 6, CONNECTION_CHANGE_REASON_BANNED_BY_SERVER = 7, CONNECTION_CHANGE_REASON_REMOTE_LOGIN = 8 }
    public enum LOGIN_ERR_CODE { LOGIN_ERR_OK = 0, LOGIN_ERR_UNKNOWN = 1, LOGIN_ERR_REJECTED = 2, LOGIN_ERR_INVALID_ARGUMENT = 3, LOGIN_ERR_INVALID_APP_ID = 4, LOGIN_ERR_INVALID_TOKEN = 5, LOGIN_ERR_TOKEN_EXPIRED = 6, LOGIN_ERR_NOT_AUTHORIZED = 7, LOGIN_ERR_ALREADY_LOGGED_IN = 8, LOGIN_ERR_TIMEOUT = 9, LOGIN_ERR_TOO_OFTEN = 10, LOGIN_ERR_NOT_INITIALIZED = 101 }
    public enum LOGOUT_ERR_CODE { LOGOUT_ERR_OK = 0, LOGOUT_ERR_REJECTED = 1, LOGOUT_ERR_NOT_INITIALIZED = 101, LOGOUT_ERR_USER_NOT_LOGGED_IN = 102 }
    public enum ATTRIBUTE_OPERATION_ERR { ATTRIBUTE_OPERATION_ERR_OK = 0, ATTRIBUTE_OPERATION_ERR_NOT_READY = 1, ATTRIBUTE_OPERATION_ERR_INVALID_ARGUMENT = 2, ATTRIBUTE_OPERATION_ERR_SIZE_OVERFLOW = 3, ATTRIBUTE_OPERATION_ERR_TOO_OFTEN = 4, ATTRIBUTE_OPERATION_ERR_USER_NOT_FOUND = 5, ATTRIBUTE_OPERATION_ERR_TIMEOUT = 6, ATTRIBUTE_OPERATION_ERR_NOT_INITIALIZED = 101, ATTRIBUTE_OPERATION_ERR_USER_NOT_LOGGED_IN = 102 }
    public enum QUERY_PEERS_ONLINE_STATUS_ERR { QUERY_PEERS_ONLINE_STATUS_ERR_OK = 0, QUERY_PEERS_ONLINE_STATUS_ERR_FAILURE = 1, QUERY_PEERS_ONLINE_STATUS_ERR_INVALID_ARGUMENT = 2, QUERY_PEERS_ONLINE_STATUS_ERR_REJECTED = 3, QUERY_PEERS_ONLINE_STATUS_ERR_TIMEOUT = 4, QUERY_PEERS_ONLINE_STATUS_ERR_TOO_OFTEN = 5, QUERY_PEERS_ONLINE_STATUS_ERR_NOT_INITIALIZED = 101, QUERY_PEERS_ONLINE_STATUS_ERR_USER_NOT_LOGGED_IN = 102 }
    public enum PEER_ONLINE_STATE { PEER_ONLINE_STATE_ONLINE = 0, PEER_ONLINE_STATE_UNREACHABLE = 1, PEER_ONLINE_STATE_OFFLINE = 2 }
    public enum PEER_MESSAGE_ERR_CODE { PEER_MESSAGE_ERR_OK = 0, PEER_MESSAGE_ERR_FAILURE = 1, PEER_MESSAGE_ERR_SENT_TIMEOUT = 2, PEER_MESSAGE_ERR_PEER_UNREACHABLE = 3, PEER_MESSAGE_ERR_CACHED_BY_SERVER = 4, PEER_MESSAGE_ERR_TOO_OFTEN = 5, PEER_MESSAGE_ERR_INVALID_USERID = 6, PEER_MESSAGE_ERR_INVALID_MESSAGE = 7, PEER_MESSAGE_ERR_IMCOMPATIBLE_MESSAGE = 8, PEER_MESSAGE_ERR_NOT_INITIALIZED = 101, PEER_MESSAGE_ERR_USER_NOT_LOGGED_IN = 102 }
    public enum JOIN_CHANNEL_ERR { JOIN_CHANNEL_ERR_OK = 0, JOIN_CHANNEL_ERR_FAILURE = 1, JOIN_CHANNEL_ERR_REJECTED = 2, JOIN_CHANNEL_ERR_INVALID_ARGUMENT = 3, JOIN_CHANNEL_TIMEOUT = 4, JOIN_CHANNEL_ERR_EXCEED_LIMIT = 5, JOIN_CHANNEL_ERR_ALREADY_JOINED = 6, JOIN_CHANNEL_ERR_TOO_OFTEN = 7, JOIN_CHANNEL_ERR_JOIN_SAME_CHANNEL_TOO_OFTEN = 8, JOIN_CHANNEL_ERR_NOT_INITIALIZED = 101, JOIN_CHANNEL_ERR_USER_NOT_LOGGED_IN = 102 }
    public enum LEAVE_CHANNEL_ERR { LEAVE_CHANNEL_ERR_OK = 0, LEAVE_CHANNEL_ERR_FAILURE = 1, LEAVE_CHANNEL_ERR_REJECTED = 2, LEAVE_CHANNEL_ERR_NOT_IN_CHANNEL = 3, LEAVE_CHANNEL_ERR_NOT_INITIALIZED = 101, LEAVE_CHANNEL_ERR_USER_NOT_LOGGED_IN = 102 }
    public enum CHANNEL_MESSAGE_ERR_CODE { CHANNEL_MESSAGE_ERR_OK = 0, CHANNEL_MESSAGE_ERR_FAILURE = 1, CHANNEL_MESSAGE_ERR_SENT_TIMEOUT = 2, CHANNEL_MESSAGE_ERR_TOO_OFTEN = 3, CHANNEL_MESSAGE_ERR_INVALID_MESSAGE = 4, CHANNEL_MESSAGE_ERR_NOT_INITIALIZED = 101, CHANNEL_MESSAGE_ERR_USER_NOT_LOGGED_IN = 102 }
    public enum GET_MEMBERS_ERR { GET_MEMBERS_ERR_OK = 0, GET_MEMBERS_ERR_FAILURE = 1, GET_MEMBERS_ERR_REJECTED = 2, GET_MEMBERS_ERR_TIMEOUT = 3, GET_MEMBERS_ERR_TOO_OFTEN = 4, GET_MEMBERS_ERR_NOT_IN_CHANNEL = 5, GET_MEMBERS_ERR_NOT_INITIALIZED = 101, GET_MEMBERS_ERR_USER_NOT_LOGGED_IN = 102 }
    public enum LOCAL_INVITATION_STATE { LOCAL_INVITATION_STATE_IDLE = 0, LOCAL_INVITATION_STATE_SENT_TO_REMOTE = 1, LOCAL_INVITATION_STATE_RECEIVED_BY_REMOTE = 2, LOCAL_INVITATION_STATE_ACCEPTED_BY_REMOTE = 3, LOCAL_INVITATION_STATE_REFUSED_BY_REMOTE = 4, LOCAL_INVITATION_STATE_CANCELED = 5, LOCAL_INVITATION_STATE_FAILURE = 6 }
    public enum REMOTE_INVITATION_STATE { REMOTE_INVITATION_STATE_IDLE = 0, REMOTE_INVITATION_STATE_INVITATION_RECEIVED = 1, REMOTE_INVITATION_STATE_ACCEPT_SENT_TO_LOCAL = 2, REMOTE_INVITATION_STATE_REFUSED = 3, REMOTE_INVITATION_STATE_ACCEPTED = 4, REMOTE_INVITATION_STATE_CANCELED = 5, REMOTE_INVITATION_STATE_FAILURE = 6 }
    public enum LOCAL_INVITATION_ERR_CODE { LOCAL_INVITATION_ERR_OK = 0, LOCAL_INVITATION_ERR_PEER_OFFLINE = 1, LOCAL_INVITATION_ERR_PEER_NO_RESPONSE = 2, LOCAL_INVITATION_ERR_INVITATION_EXPIRE = 3, LOCAL_INVITATION_ERR_NOT_LOGGEDIN = 4 }
    public enum REMOTE_INVITATION_ERR_CODE { REMOTE_INVITATION_ERR_OK = 0, REMOTE_INVITATION_ERR_PEER_OFFLINE = 1, REMOTE_INVITATION_ERR_ACCEPT_FAILURE = 2, REMOTE_INVITATION_ERR_INVITATION_EXPIRE = 3 }
    public enum MESSAGE_TYPE { MESSAGE_TYPE_UNDEFINED = 0, MESSAGE_TYPE_TEXT = 1, MESSAGE_TYPE_RAW = 2 }

    public class SendMessageOptions
    {
        public bool enableOfflineMessaging;
        public bool enableHistoricalMessaging;
    }

    public class ChannelAttributeOptions
    {
        public bool enableNotificationToChannelMembers;
    }

    public struct RtmAttribute
    {
        public string key;
        public string value;
    }

    public struct PeerOnlineStatus
    {
        public string peerId;
        public bool isOnline;
        public PEER_ONLINE_STATE onlineState;
    }

    public abstract class IMessage
    {
        public abstract long GetMessageId();
        public abstract MESSAGE_TYPE GetMessageType();
        public abstract void SetText(string text);
        public abstract string GetText();
        public abstract byte[] GetRawMessageData();
        public abstract long GetServerReceivedTs();
        public abstract bool IsOfflineMessage();
    }

    public class TextMessage : IMessage
    {
        private static long nextId;
        private readonly long id = System.Threading.Interlocked.Increment(ref nextId);
        private string text;
        private byte[] raw;
        private readonly MESSAGE_TYPE type;
        internal long serverTs;
        internal bool offline;

        public TextMessage(string text) { this.text = text; type = MESSAGE_TYPE.MESSAGE_TYPE_TEXT; }
        public TextMessage(byte[] rawData, string description) { raw = rawData; text = description; type = MESSAGE_TYPE.MESSAGE_TYPE_RAW; }

        public override long GetMessageId() { return id; }
        public override MESSAGE_TYPE GetMessageType() { return type; }
        public override void SetText(string text) { this.text = text; }
        public override string GetText() { return text; }
        public override byte[] GetRawMessageData() { return raw; }
        public override long GetServerReceivedTs() { return serverTs; }
        public override bool IsOfflineMessage() { return offline; }

        internal TextMessage CopyForDelivery()
        {
            var m = type == MESSAGE_TYPE.MESSAGE_TYPE_RAW ? new TextMessage(raw, text) : new TextMessage(text);
            m.serverTs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return m;
        }
    }

    public class RtmChannelAttribute
    {
        private string key = "";
        private string value = "";
        internal string lastUpdateUserId = "";
        internal long lastUpdateTs;

        public int SetKey(string k) { key = k ?? ""; return 0; }
        public string GetKey() { return key; }
        public int SetValue(string v) { value = v ?? ""; return 0; }
        public string GetValue() { return value; }
        public string GetLastUpdateUserId() { return lastUpdateUserId; }
        public long GetLastUpdateTs() { return lastUpdateTs; }
        public void Release() { }

        internal RtmChannelAttribute Copy()
        {
            var a = new RtmChannelAttribute();
            a.key = key; a.value = value; a.lastUpdateUserId = lastUpdateUserId; a.lastUpdateTs = lastUpdateTs;
            return a;
        }
    }

    public class RtmChannelMember
    {
        private readonly string userId;
        private readonly string channelId;
        internal RtmChannelMember(string userId, string channelId) { this.userId = userId; this.channelId = channelId; }
        public string GetUserId() { return userId; }
        public string GetChannelId() { return channelId; }
    }

    public class LocalInvitation
    {
        private readonly string calleeId;
        private string content = "";
        private string channelId = "";
        private string response = "";
        internal LOCAL_INVITATION_STATE state;
        internal RtmCallManager owner;
        internal RemoteInvitation remote;

        internal LocalInvitation(string calleeId, RtmCallManager owner) { this.calleeId = calleeId; this.owner = owner; }

        public string GetCalleeId() { return calleeId; }
        public void SetContent(string c) { content = c ?? ""; }
        public string GetContent() { return content; }
        public void SetChannelId(string c) { channelId = c ?? ""; }
        public string GetChannelId() { return channelId; }
        public string GetResponse() { return response; }
        internal void SetResponseInternal(string r) { response = r ?? ""; }
        public LOCAL_INVITATION_STATE GetState() { return state; }
        public void Release() { }
    }

    public class RemoteInvitation
    {
        private readonly string callerId;
        private readonly string content;
        private readonly string channelId;
        private string response = "";
        internal REMOTE_INVITATION_STATE state;
        internal LocalInvitation local;
        internal RtmCallManager owner;

        internal RemoteInvitation(string callerId, string content, string channelId, LocalInvitation local, RtmCallManager owner)
        {
            this.callerId = callerId;
            this.content = content;
            this.channelId = channelId;
            this.local = local;
            this.owner = owner;
        }

        public string GetCallerId() { return callerId; }
        public string GetContent() { return content; }
        public string GetChannelId() { return channelId; }
        public void SetResponse(string r) { response = r ?? ""; }
        public string GetResponse() { return response; }
        public REMOTE_INVITATION_STATE GetState() { return state; }
        public void Release() { }
    }

    public class RtmClientEventHandler
    {
        private static int nextId;
        private readonly int id = System.Threading.Interlocked.Increment(ref nextId);
        public int GetId() { return id; }

        public delegate void OnLoginSuccessHandler(int id);
        public delegate void OnLoginFailureHandler(int id, LOGIN_ERR_CODE errorCode);
        public delegate void OnLogoutHandler(int id, LOGOUT_ERR_CODE errorCode);
        public delegate void OnConnectionStateChangedHandler(int id, CONNECTION_STATE state, CONNECTION_CHANGE_REASON reason);
        public delegate void OnSendMessageResultHandler(int id, long messageId, PEER_MESSAGE_ERR_CODE errorCode);
        public delegate void OnMessageReceivedFromPeerHandler(int id, string peerId, TextMessage message);
        public delegate void OnQueryPeersOnlineStatusResultHandler(int id, long requestId, PeerOnlineStatus[] peersStatus, int peerCount, QUERY_PEERS_ONLINE_STATUS_ERR errorCode);
        public delegate void OnAttributeResultHandler(int id, long requestId, ATTRIBUTE_OPERATION_ERR errorCode);
        public delegate void OnGetUserAttributesResultHandler(int id, long requestId, string userId, RtmAttribute[] attributes, int numberOfAttributes, ATTRIBUTE_OPERATION_ERR errorCode);
        public delegate void OnGetChannelAttributesResultHandler(int id, long requestId, RtmChannelAttribute[] attributes, int numberOfAttributes, ATTRIBUTE_OPERATION_ERR errorCode);

        public OnLoginSuccessHandler OnLoginSuccess;
        public OnLoginFailureHandler OnLoginFailure;
        public OnLogoutHandler OnLogout;
        public OnConnectionStateChangedHandler OnConnectionStateChanged;
        public OnSendMessageResultHandler OnSendMessageResult;
        public OnMessageReceivedFromPeerHandler OnMessageReceivedFromPeer;
        public OnQueryPeersOnlineStatusResultHandler OnQueryPeersOnlineStatusResult;
        public OnAttributeResultHandler OnSetLocalUserAttributesResult;
        public OnAttributeResultHandler OnAddOrUpdateLocalUserAttributesResult;
        public OnAttributeResultHandler OnDeleteLocalUserAttributesResult;
        public OnAttributeResultHandler OnClearLocalUserAttributesResult;
        public OnGetUserAttributesResultHandler OnGetUserAttributesResult;
        public OnAttributeResultHandler OnSetChannelAttributesResult;
        public OnAttributeResultHandler OnAddOrUpdateChannelAttributesResult;
        public OnAttributeResultHandler OnDeleteChannelAttributesResult;
        public OnAttributeResultHandler OnClearChannelAttributesResult;
        public OnGetChannelAttributesResultHandler OnGetChannelAttributesResult;
    }

    public class RtmChannelEventHandler
    {
        private static int nextId;
        private readonly int id = System.Threading.Interlocked.Increment(ref nextId);
        public int GetId() { return id; }

        public delegate void OnJoinSuccessHandler(int id);
        public delegate void OnJoinFailureHandler(int id, JOIN_CHANNEL_ERR errorCode);
        public delegate void OnLeaveHandler(int id, LEAVE_CHANNEL_ERR errorCode);
        public delegate void OnMessageReceivedHandler(int id, string userId, TextMessage message);
        public delegate void OnSendMessageResultHandler(int id, long messageId, CHANNEL_MESSAGE_ERR_CODE errorCode);
        public delegate void OnMemberJoinedHandler(int id, RtmChannelMember member);
        public delegate void OnMemberLeftHandler(int id, RtmChannelMember member);
        public delegate void OnGetMembersHandler(int id, RtmChannelMember[] members, int userCount, GET_MEMBERS_ERR errorCode);
        public delegate void OnAttributesUpdatedHandler(int id, RtmChannelAttribute[] attributesList, int numberOfAttributes);
        public delegate void OnMemberCountUpdatedHandler(int id, int memberCount);

        public OnJoinSuccessHandler OnJoinSuccess;
        public OnJoinFailureHandler OnJoinFailure;
        public OnLeaveHandler OnLeave;
        public OnMessageReceivedHandler OnMessageReceived;
        public OnSendMessageResultHandler OnSendMessageResult;
        public OnMemberJoinedHandler OnMemberJoined;
        public OnMemberLeftHandler OnMemberLeft;
        public OnGetMembersHandler OnGetMembers;
        public OnAttributesUpdatedHandler OnAttributesUpdated;
        public OnMemberCountUpdatedHandler OnMemberCountUpdated;
    }

    public class RtmCallEventHandler
    {
        private static int nextId;
        private readonly int id = System.Threading.Interlocked.Increment(ref nextId);
        public int GetId() { return id; }

        public delegate void OnLocalInvitationReceivedByPeerHandler(LocalInvitation localInvitation);
        public delegate void OnLocalInvitationCanceledHandler(LocalInvitation localInvitation);
        public delegate void OnLocalInvitationFailureHandler(LocalInvitation localInvitation, LOCAL_INVITATION_ERR_CODE errorCode);
        public delegate void OnLocalInvitationAcceptedHandler(LocalInvitation localInvitation, string response);
        public delegate void OnLocalInvitationRefusedHandler(LocalInvitation localInvitation, string response);
        public delegate void OnRemoteInvitationRefusedHandler(RemoteInvitation remoteInvitation);
        public delegate void OnRemoteInvitationAcceptedHandler(RemoteInvitation remoteInvitation);
        public delegate void OnRemoteInvitationReceivedHandler(RemoteInvitation remoteInvitation);
        public delegate void OnRemoteInvitationFailureHandler(RemoteInvitation remoteInvitation, REMOTE_INVITATION_ERR_CODE errorCode);
        public delegate void OnRemoteInvitationCanceledHandler(RemoteInvitation remoteInvitation);

        public OnLocalInvitationReceivedByPeerHandler OnLocalInvitationReceivedByPeer;
        public OnLocalInvitationCanceledHandler OnLocalInvitationCanceled;
        public OnLocalInvitationFailureHandler OnLocalInvitationFailure;
        public OnLocalInvitationAcceptedHandler OnLocalInvitationAccepted;
        public OnLocalInvitationRefusedHandler OnLocalInvitationRefused;
        public OnRemoteInvitationRefusedHandler OnRemoteInvitationRefused;
        public OnRemoteInvitationAcceptedHandler OnRemoteInvitationAccepted;
        public OnRemoteInvitationReceivedHandler OnRemoteInvitationReceived;
        public OnRemoteInvitationFailureHandler OnRemoteInvitationFailure;
        public OnRemoteInvitationCanceledHandler OnRemoteInvitationCanceled;
    }
}
