/*
 * Runs the local user's personal channel as its owner. Remote invitations arrive through
 * callHelper events and are kept per caller id until accepted, refused, failed or cancelled.
 * Accept and deny calls look them up there, and listeners are told of new, cancelled and failed
 * invitations. Five channel attributes are cached in a map and always published together as one
 * full set. On a successful join the set is filled from room and user data, and on destroy it is
 * reset to offline and zero counts.
 */
using agora_rtm;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.AgoraRtm
{
    public class SyncRTMUserOwnerHandler : SyncRTMUserInteractBase
    {
        /// <summary>
        /// Each name doubles as the published attribute key through ToString, e.g. MaxUsers becomes
        /// "MaxUsers".
        /// </summary>
        public enum OwnerChannelAttributes
        {
            Owner = 1,
            OwnerStatus = 2,
            MaxUsers = 3,
            CurUsers = 4,
            IsAtHome = 5
        }
        /// <summary>
        /// Pending invitations keyed by caller id, so each caller has at most one; a newer
        /// invitation from the same caller replaces the older.
        /// </summary>
        private Dictionary<string, RemoteInvitation> invitationMap;
        /// <summary>
        /// Holds every OwnerChannelAttributes key from initialisation on, starting as "", so
        /// SetAllAttributes can index each key without a missing-key exception.
        /// </summary>
        private Dictionary<OwnerChannelAttributes, string> channelAttributesMap;

        public EventHandler<InviteArgs> OnInvited;
        public EventHandler<string> OnInvitedFail;
        public EventHandler<string> OnInvitedCancel;

        /// <summary>
        /// The received handler indexes invitationMap without a null check, so the map is created
        /// here before any callback can run.
        /// </summary>
        protected override void Awake()
        {
            invitationMap = new Dictionary<string, RemoteInvitation>();
            InitChannelAttributesMap();
            base.Awake();
        }
        protected override void OnDestroy()
        {
            Debug.Log("SyncRTMUserOwnerHandler::OnDestroy");
            // SetAttribute publishes only while connected, so these reset values reach the channel
            // only if the connection is still up at destroy time.
            SetAttribute(OwnerChannelAttributes.OwnerStatus, ((int)OwnerStatus.Offline).ToString());
            SetAttribute(OwnerChannelAttributes.CurUsers, 0.ToString());
            SetAttribute(OwnerChannelAttributes.MaxUsers, 0.ToString());
            SetAttribute(OwnerChannelAttributes.IsAtHome, "false");

            // Repeats the unsubscription from UnInitInteral, so destroying without a prior UnInit
            // leaves no handler on callHelper; removing an already-removed handler has no effect.
            if (callHelper!= null)
            {
                callHelper.OnRemoteInvitationAccepted -= OnRemoteInvitationAcceptedHandler;
                callHelper.OnRemoteInvitationCanceled -= OnRemoteInvitationCanceledHandler;
                callHelper.OnRemoteInvitationFailure -= OnRemoteInvitationFailureHandler;
                callHelper.OnRemoteInvitationReceived -= OnRemoteInvitationReceivedHandler;
                callHelper.OnRemoteInvitationRefused -= OnRemoteInvitationRefusedHandler;
            }
            base.OnDestroy();
        }
        /// <summary>
        /// Idempotent: a second call keeps the existing values instead of resetting them to "".
        /// </summary>
        private void InitChannelAttributesMap()
        {
            if (channelAttributesMap != null)
            {
                return;
            }

            Debug.Log("SyncRTMUserOwnerHandler::InitChannelAttributesMap");
            channelAttributesMap = new Dictionary<OwnerChannelAttributes, string>();
            foreach (OwnerChannelAttributes tempEnum in Enum.GetValues(typeof(OwnerChannelAttributes)))
            {
                channelAttributesMap.Add(tempEnum, "");
            }
        }
        /// <summary>
        /// Subscriptions made here are undone in UnInitInteral; keeping the two lists identical
        /// stops an Init, UnInit, Init cycle from doubling callbacks.
        /// </summary>
        protected override void InitInteral()
        {
            base.InitInteral();
            callHelper.OnRemoteInvitationAccepted += OnRemoteInvitationAcceptedHandler;
            callHelper.OnRemoteInvitationCanceled += OnRemoteInvitationCanceledHandler;
            callHelper.OnRemoteInvitationFailure += OnRemoteInvitationFailureHandler;
            callHelper.OnRemoteInvitationReceived += OnRemoteInvitationReceivedHandler;
            callHelper.OnRemoteInvitationRefused += OnRemoteInvitationRefusedHandler;
        }
        protected override void UnInitInteral()
        {
            if (callHelper != null)
            {
                callHelper.OnRemoteInvitationAccepted -= OnRemoteInvitationAcceptedHandler;
                callHelper.OnRemoteInvitationCanceled -= OnRemoteInvitationCanceledHandler;
                callHelper.OnRemoteInvitationFailure -= OnRemoteInvitationFailureHandler;
                callHelper.OnRemoteInvitationReceived -= OnRemoteInvitationReceivedHandler;
                callHelper.OnRemoteInvitationRefused -= OnRemoteInvitationRefusedHandler;
            }
            base.UnInitInteral();
        }
        /// <summary>
        /// Updates the cache, and when connected republishes all five attributes, so one change
        /// always sends the full set. Before a connection the value just waits. A join then
        /// overwrites Owner, OwnerStatus, MaxUsers and CurUsers, so only a cached IsAtHome survives
        /// it.
        /// </summary>
        public void SetAttribute(OwnerChannelAttributes attributeEnum, string value)
        {
            Debug.Log(string.Format("SyncRTMUserOwnerHandler::SetAttribute {0}, {1}", attributeEnum, value));

            if (channelAttributesMap == null)
            {
                InitChannelAttributesMap();
            }
            channelAttributesMap[attributeEnum] = value;
            if (IsConnected())
            {
                SetAllAttributes();
            }
        }
        /// <summary>
        /// The array length must equal the number of enum members: a sixth member without a larger
        /// array throws IndexOutOfRangeException. Enum.GetValues yields members in ascending value
        /// order, Owner through IsAtHome.
        /// </summary>
        private void SetAllAttributes()
        {
            //这里只有5个元素
            RtmChannelAttribute[] rtmChannelAttributes = new RtmChannelAttribute[5];
            int index = 0;

            foreach (OwnerChannelAttributes tempEnum in Enum.GetValues(typeof(OwnerChannelAttributes)))
            {
                rtmChannelAttributes[index] = GenerateAttribute(tempEnum, this.channelAttributesMap[tempEnum]);
                index++;
            }
            SetChannelAttributes(rtmChannelAttributes);
        }
        /// <summary>
        /// The key is the enum name and the value the cached string, e.g. (MaxUsers, "8").
        /// </summary>
        private RtmChannelAttribute GenerateAttribute(OwnerChannelAttributes attributeEnum, string value)
        {
            return rtmCore.CreateChannelAttribute(attributeEnum.ToString(), value);
        }
        private void SetChannelAttributes(RtmChannelAttribute[] attributes)
        {
            rtmCore.SetChannelAttributes(channelCtrl.ChannelName, attributes, true);
        }

        /// <summary>
        /// The response text is attached to the stored invitation before accepting, so it travels
        /// with the acceptance. The entry stays in the map until the accepted callback removes it.
        /// </summary>
        public void AcceptInvite(string inviterId, string responseToInviter)
        {
            Debug.Log("SyncRTMUserOwnerHandler::AcceptInvite " + inviterId + ", " + responseToInviter);

            if (invitationMap.ContainsKey(inviterId))
            {
                invitationMap[inviterId].SetResponse(responseToInviter);
                callHelper.AcceptRemoteInvitation(invitationMap[inviterId]);
            }
            else
            {
                Debug.LogWarning("SyncRTMUserOwnerHandler::AcceptInvite " + inviterId + " not find");
            }
        }

        /// <summary>
        /// The reason is sent as its enum name. The entry is removed later by the refused callback,
        /// not here.
        /// </summary>
        public void DenyInvite(string inviteId, DenyResponse denyReason = DenyResponse.Refused)
        {
            Debug.Log(string.Format("SyncRTMUserOwnerHandler::DenyInvite {0} {1}", inviteId, denyReason));

            if (invitationMap.ContainsKey(inviteId))
            {
                invitationMap[inviteId].SetResponse(denyReason.ToString());
                callHelper.RefuseRemoteInvitation(invitationMap[inviteId]);
            }
            else
            {
                Debug.LogWarning("SyncRTMUserOwnerHandler::DenyInvite " + inviteId + " not find");
            }
        }

        /// <summary>
        /// Only on success: IsAtHome keeps its cached value, while the other four are rebuilt. For
        /// example, with three online attendees and a room maximum of 8, CurUsers is "4" and
        /// MaxUsers is "8". The full set is then published.
        /// </summary>
        protected override void OnJoineChannel(bool isSuccess, string err)
        {
            base.OnJoineChannel(isSuccess, err);

            if (isSuccess)
            {
                channelAttributesMap[OwnerChannelAttributes.Owner] = clientId;
                channelAttributesMap[OwnerChannelAttributes.OwnerStatus] = ((int)OwnerStatus.Online).ToString();
                channelAttributesMap[OwnerChannelAttributes.MaxUsers] = GetRoomMaxCapacity().ToString();
                channelAttributesMap[OwnerChannelAttributes.CurUsers] = GetRoomCurrentCapacity().ToString();
                SetAllAttributes();
            }
        }

        #region RemoteInvated Response
        /// <summary>
        /// Remove on a caller id that is not in the map just returns false, so duplicate or late
        /// callbacks do not throw.
        /// </summary>
        private void OnRemoteInvitationRefusedHandler(object sender, SyncRTMCallHelper.OnRemoteInvitationRefusedArgs nowArgs)
        {
            Debug.Log(string.Format("SyncRTMUserOwnerHandler::OnRemoteInvitationRefused channel:{0}, callee:{1}",
                nowArgs.RemoteInvitation.GetChannelId(), nowArgs.RemoteInvitation.GetCallerId()));
            invitationMap.Remove(nowArgs.RemoteInvitation.GetCallerId());
        }

        private void OnRemoteInvitationAcceptedHandler(object sender, SyncRTMCallHelper.OnRemoteInvitationAcceptedArgs args)
        {
            Debug.Log(string.Format("SyncRTMUserOwnerHandler::OnRemoteInvitationAccepted channel:{0}, callee:{1}",
                       args.RemoteInvitation.GetChannelId(), args.RemoteInvitation.GetCallerId()));
            invitationMap.Remove(args.RemoteInvitation.GetCallerId());
        }

        #endregion

        #region RemoteInvited
        /// <summary>
        /// The invitation is stored before OnInvited fires, so a listener may call AcceptInvite or
        /// DenyInvite straight from the event. A repeat from the same caller overwrites the entry
        /// instead of failing on Add.
        /// </summary>
        private void OnRemoteInvitationReceivedHandler(object sender, SyncRTMCallHelper.OnRemoteInvitationReceivedArgs nowArgs)
        {
            Debug.Log(string.Format("SyncRTMUserOwnerHandler::OnRemoteInvitationReceived channel:{0}, callee:{1}",
                nowArgs.RemoteInvitation.GetChannelId(), nowArgs.RemoteInvitation.GetCallerId()));

            string content = nowArgs.RemoteInvitation.GetContent();
            Debug.Log("SyncRTMUserOwnerHandler::OnRemoteInvitationReceived: content: " + content);

            if (invitationMap.ContainsKey(nowArgs.RemoteInvitation.GetCallerId()))
            {
                invitationMap[nowArgs.RemoteInvitation.GetCallerId()] = nowArgs.RemoteInvitation;
            }
            else
            {
                invitationMap.Add(nowArgs.RemoteInvitation.GetCallerId(), nowArgs.RemoteInvitation);
            }

            InviteArgs tempArgs = new InviteArgs();
            tempArgs.inviterId = nowArgs.RemoteInvitation.GetCallerId();
            tempArgs.content = content;
            OnInvited?.Invoke(this, tempArgs);
        }

        /// <summary>
        /// Drops the entry and passes only the caller id to listeners.
        /// </summary>
        private void OnRemoteInvitationFailureHandler(object sender, SyncRTMCallHelper.OnRemoteInvitationFailureArgs nowArgs)
        {
            Debug.Log(string.Format("SyncRTMUserOwnerHandler::OnRemoteInvitationFailure channel:{0}, callee:{1}",
                nowArgs.RemoteInvitation.GetChannelId(), nowArgs.RemoteInvitation.GetCallerId()));
            invitationMap.Remove(nowArgs.RemoteInvitation.GetCallerId());
            OnInvitedFail?.Invoke(this, nowArgs.RemoteInvitation.GetCallerId());
        }

        /// <summary>
        /// Same as the failure path, but raises OnInvitedCancel.
        /// </summary>
        private void OnRemoteInvitationCanceledHandler(object sender, SyncRTMCallHelper.OnRemoteInvitationCanceledArgs nowArgs)
        {
            Debug.Log(string.Format("SyncRTMUserOwnerHandler::OnRemoteInvitationCanceled channel:{0}, callee:{1}",
                nowArgs.RemoteInvitation.GetChannelId(), nowArgs.RemoteInvitation.GetCallerId()));
            invitationMap.Remove(nowArgs.RemoteInvitation.GetCallerId());
            OnInvitedCancel?.Invoke(this, nowArgs.RemoteInvitation.GetCallerId());
        }
        #endregion

        #region GetRoomParams
        /// <summary>
        /// Returns 0 when the data manager, session data or current room data is missing.
        /// </summary>
        private int GetRoomMaxCapacity()
        {
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
            }
            return 0;
        }

        /// <summary>
        /// One is added for the local user, e.g. AllOnlineUsers of length 3 gives 4. Without user
        /// data the result is 1.
        /// </summary>
        private int GetRoomCurrentCapacity()
        {
            //Myself and all online attendees
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null)
            {
                return VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;
            }
            return 1;
        }
        #endregion
        /// <summary>
        /// Payload of OnInvited: the caller id, which is the key AcceptInvite and DenyInvite
        /// expect, plus the invitation content.
        /// </summary>
        public class InviteArgs : EventArgs
        {
            public string inviterId;
            public string content;
        }
    }
}
