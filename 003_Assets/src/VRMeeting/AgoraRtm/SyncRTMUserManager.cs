/*
 * Scene singleton that fronts three inspector-assigned handlers and delegates calls to them. The
 * invite handler is the single outgoing-invitation session aimed at another user's personal
 * channel. The owner channel handler runs the local user's own personal channel, where invitations
 * arrive and room attributes are published. The multiple-invite handler is initialised around that
 * same invite handler. Channel ids are derived from account ids by the static helpers at the end,
 * so callers can work with account ids only. Each Init must be paired with its UnInit before that
 * handler can be initialised again.
 */
using agora_rtm;
using CommonComponent;
using System;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.AgoraRtm
{
    public class SyncRTMUserManager : MonoBehaviour
    {
        /// <summary>
        /// Cached instance, filled by Awake or by the scene search in the instance getter.
        /// </summary>
        private static SyncRTMUserManager syncRtmUserMgr;
        /// <summary>
        /// Returns the cached instance, or searches the scene when it is empty, and logs an error
        /// and returns null when no active one exists. Because Awake overwrites the cache, the most
        /// recently awoken component wins.
        /// </summary>
        public static SyncRTMUserManager instance
        {
            get
            {
                if (!syncRtmUserMgr)
                {
                    
                    syncRtmUserMgr = FindObjectOfType(typeof(SyncRTMUserManager)) as SyncRTMUserManager;

                    if (!syncRtmUserMgr)
                    {
                        Debug.LogError("There need to be one active syncRtmUserMgr script on a GameObject in your scene.");
                    }
                }

                return syncRtmUserMgr;
            }
        }

        /// <summary>
        /// Assigned in the inspector; the methods below use these references and never create them.
        /// </summary>
        [SerializeField]
        private SyncRTMUserInviteHandler inviteHandler;
        [SerializeField]
        private SyncRTMUserOwnerHandler ownerChannelHandler;
        [SerializeField]
        private SyncRTMUserMultipleInviteHandler multipleInviteHandler;
        private void Awake()
        {
            Debug.Log("SyncRTMUserManager::Awake");
            syncRtmUserMgr = this;
        }

        #region Invite

        /// <summary>
        /// Adds each delegate to the matching invite-handler event. Adding null leaves an event
        /// unchanged, so the three optional callbacks may be omitted. Unsubscribing needs the same
        /// delegate instances passed to UnRegisterInviteCallback.
        /// </summary>
        public void RegisterInviteCallback(PropertyChangedEventHandler OnPropertyChangedCalback,
                                           EventHandler OnJoinChannelSuccess,
                                           EventHandler OnJoinChannelFail,
                                           EventHandler<string> OnAccepted,
                                           EventHandler<DenyResponse> OnCanceled,
                                           EventHandler OnConnected = null,
                                           EventHandler OnDisconnected = null,
                                           EventHandler<string> OnOwnerLeftChannel = null)
        {
            inviteHandler.PropertyChanged += OnPropertyChangedCalback;
            inviteHandler.OnJoinedChannelSuccess += OnJoinChannelSuccess;
            inviteHandler.OnJoinedChannelFail += OnJoinChannelFail;
            inviteHandler.OnOwnerAccepted += OnAccepted;
            inviteHandler.OnOwnerCanceledOrFail += OnCanceled;
            inviteHandler.OnConnectionConnected += OnConnected;
            inviteHandler.OnConnectionDisconnected += OnDisconnected;
            inviteHandler.OnOwnerLeft += OnOwnerLeftChannel;
        }

        /// <summary>
        /// Removes the delegates added by RegisterInviteCallback; removing null or a delegate that
        /// was never added has no effect.
        /// </summary>
        public void UnRegisterInviteCallback(PropertyChangedEventHandler OnPropertyChangedCalback,
                                             EventHandler OnJoinChannelSuccess,
                                             EventHandler OnJoinChannelFail,
                                             EventHandler<string> OnAccepted,
                                             EventHandler<DenyResponse> OnCanceled,
                                             EventHandler OnConnected = null,
                                           EventHandler OnDisconnected = null,
                                           EventHandler<string> OnOwnerLeftChannel = null)
        {
            inviteHandler.PropertyChanged -= OnPropertyChangedCalback;
            inviteHandler.OnJoinedChannelSuccess -= OnJoinChannelSuccess;
            inviteHandler.OnJoinedChannelFail -= OnJoinChannelFail;
            inviteHandler.OnOwnerAccepted -= OnAccepted;
            inviteHandler.OnOwnerCanceledOrFail -= OnCanceled;
            inviteHandler.OnConnectionConnected -= OnConnected;
            inviteHandler.OnConnectionDisconnected -= OnDisconnected;
            inviteHandler.OnOwnerLeft -= OnOwnerLeftChannel;
        }

        /// <summary>
        /// Converts the account id to that user's personal channel id (see
        /// GetUserChannelIdByAccoundId), then initialises the shared invite handler on it.
        /// </summary>
        public SyncRTMUserInviteHandler InitInviteHandlerByAccountId(string accountId)
        {
            Debug.Log("SyncRTMUserManager::InitInviteHandlerByAccountId");
            return InitInviteHandler(GetUserChannelIdByAccoundId(accountId));
        }

        /// <summary>
        /// There is only one invite handler, so this returns null when it is unassigned or already
        /// initialised. A second session needs UnInitInviteHandler first.
        /// </summary>
        public SyncRTMUserInviteHandler InitInviteHandler(string channelId)
        {
            if (inviteHandler == null)
            {
                Debug.LogError("SyncRTMUserManager::InitInviteHandler inviteHandler is null");
                return null;
            }
            if (inviteHandler.IsInited())
            {
                Debug.LogError("SyncRTMUserManager::InitInviteHandler inviteHandler is inited");
                return null;
            }

            inviteHandler.Init(channelId);
            return inviteHandler;
        }

        /// <summary>
        /// Normally given the handler returned by InitInviteHandler; a null argument throws.
        /// </summary>
        public void UnInitInviteHandler(SyncRTMUserInviteHandler nowInviteHandler)
        {
            Debug.Log("SyncRTMUserManager::UnInitInviteHandler");
            nowInviteHandler.UnInit();
        }

        #endregion

        #region OwnerChannel
        /// <summary>
        /// Same subscription pattern as RegisterInviteCallback, for the owner channel's invitation
        /// and channel-message events.
        /// </summary>
        public void RegisterOwnerChannelCallback(EventHandler<SyncRTMUserOwnerHandler.InviteArgs> onInvitedCallback,
                                                 EventHandler<string> onInvitedCancelCallback,
                                                 EventHandler<string> OnInvitedFailCallback,
                                                 EventHandler<SyncRTMChannelBaseCtrl.ChannelMessageEventArgs> OnReceiveChannelMessageCallback)
        {
            ownerChannelHandler.OnInvited += onInvitedCallback;
            ownerChannelHandler.OnInvitedCancel += onInvitedCancelCallback;
            ownerChannelHandler.OnInvitedFail += OnInvitedFailCallback;
            ownerChannelHandler.OnReceivedChannelMessage += OnReceiveChannelMessageCallback;
        }

        public void UnRegisterOwnerChannelCallback(EventHandler<SyncRTMUserOwnerHandler.InviteArgs> onInvitedCallback,
                                                   EventHandler<string> onInvitedCancelCallback,
                                                   EventHandler<string> onInvitedFailCallback,
                                                   EventHandler<SyncRTMChannelBaseCtrl.ChannelMessageEventArgs> OnReceiveChannelMessageCallback)
        {
            ownerChannelHandler.OnInvited -= onInvitedCallback;
            ownerChannelHandler.OnInvitedCancel -= onInvitedCancelCallback;
            ownerChannelHandler.OnInvitedFail -= onInvitedFailCallback;
            ownerChannelHandler.OnReceivedChannelMessage -= OnReceiveChannelMessageCallback;
        }

        /// <summary>
        /// Opens the local user's own personal channel. If SocialManager is missing, the id is an
        /// empty string and is still passed on.
        /// </summary>
        public void Init()
        {
            Debug.Log("SyncRTMUserManager::Init");
            string channelName = GetSelfUserChannelIdByAccoundId();
            Init(channelName);
        }

        /// <summary>
        /// Both guards log and return without changing anything. After Init, MaxUsers is written
        /// through SetAttribute, which only caches the value until the channel is connected.
        /// OnJoineChannel in the owner handler then recomputes MaxUsers on a successful join.
        /// </summary>
        public void Init(string id)
        {
            if (ownerChannelHandler == null)
            {
                Debug.LogError("SyncRTMUserManager::InitSelfChannelHandler selfChannelHandler is null");
                return;
            }
            if (ownerChannelHandler.IsInited())
            {
                Debug.LogError("SyncRTMUserManager::InitSelfChannelHandler selfChannelHandler is inited");
                return;
            }

            Debug.Log("SyncRTMUserManager::Init: "+ id);
            ownerChannelHandler.Init(id);
            Debug.Log($"SyncRTMUserManager::Init maxNumberCanJoin: {VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin}");
            ownerChannelHandler.SetAttribute(SyncRTMUserOwnerHandler.OwnerChannelAttributes.MaxUsers, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin.ToString());
        }

        /// <summary>
        /// A call on a handler that is not initialised only logs, so a second UnInit is a no-op.
        /// </summary>
        public void UnInit()
        {
            Debug.Log("SyncRTMUserManager::UnInit");
            if (!ownerChannelHandler.IsInited())
            {
                Debug.Log("SyncRTMUserManager::UnInit selfChannelHandler is not inited");
                return;
            }
            ownerChannelHandler.UnInit();
        }

        /// <summary>
        /// inviterId must match the caller id of a received invitation; otherwise the owner handler
        /// only logs a warning.
        /// </summary>
        public void AcceptInvite(string inviterId, string response)
        {
            ownerChannelHandler.AcceptInvite(inviterId, response);
        }

        /// <summary>
        /// The reason reaches the inviter as the enum name, e.g. "Refused".
        /// </summary>
        public void DenyInvite(string inviterId, DenyResponse denyReason = DenyResponse.Refused)
        {
            ownerChannelHandler.DenyInvite(inviterId, denyReason);
        }

        public void SetOwnerAttribute(SyncRTMUserOwnerHandler.OwnerChannelAttributes attributeEnum, string value)
        {
            ownerChannelHandler.SetAttribute(attributeEnum, value);
        }

        #endregion

        #region Utils

        /// <summary>
        /// Returns an empty string when SocialManager has no instance; otherwise it converts the
        /// logged-in account id.
        /// </summary>
        public static string GetSelfUserChannelIdByAccoundId()
        {
            if (CommonComponent.SocialManager.instance == null)
            {
                Debug.LogError("SyncRTMUserManager::GetSelfUserChannelIdByAccoundId -- socialManager is null return");
                return string.Empty;
            }
            return GetUserChannelIdByAccoundId(CommonComponent.SocialManager.instance.GetLoggedAccountId());
        }

        /// <summary>
        /// Strips every hyphen and appends a suffix, e.g. "ab-12-cd" becomes "ab12cd_personal". It
        /// returns empty when SocialManager is missing even though the conversion does not use it,
        /// and a null accoundId throws at Replace.
        /// </summary>
        public static string GetUserChannelIdByAccoundId(string accoundId)
        {
            if (CommonComponent.SocialManager.instance == null)
            {
                Debug.LogError("SyncRTMUserManager::GetUserChannelIdByAccoundId -- socialManager is null return");
                return string.Empty;
            }

            string result = accoundId.Replace("-", "") + "_personal";
            Debug.Log("SyncRTMUserManager::GetUserChannelIdByAccoundId -- " + SyncStringUtils.GetHideString(result,3));
            return result;
        }
        #endregion

        #region MultipleInvite

        /// <summary>
        /// Initialises the handler once, wrapping the shared invite handler; later calls return the
        /// same instance without re-initialising. Unlike InitInviteHandler, an already-initialised
        /// handler is returned rather than null.
        /// </summary>
        public SyncRTMUserMultipleInviteHandler InitMultipleInviteHandler()
        {
            if (multipleInviteHandler == null)
            {
                Debug.LogError("SyncRTMUserManager::InitMultipleInviteHandler multipleInviteHandler is null");
                return null;
            }
            if (!multipleInviteHandler.IsInit)
            {
                multipleInviteHandler.Init(inviteHandler);
            }
            return multipleInviteHandler;
        }

        #endregion
    }
}
