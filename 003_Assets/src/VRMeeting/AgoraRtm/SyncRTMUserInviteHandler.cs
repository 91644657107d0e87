using agora_rtm;
using System;
using System.ComponentModel;
using UnityEngine;

namespace VRMeeting.AgoraRtm
{
    /// <summary>
    /// Joins a friend's personal channel, follows the owner attributes (owner id, status, capacity, at home)
    /// and sends the owner a call invitation to enter the room.
    /// </summary>
    public class SyncRTMUserInviteHandler : SyncRTMUserInteractBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public EventHandler<string> OnOwnerAccepted;
        public EventHandler<DenyResponse> OnOwnerCanceledOrFail;
        public EventHandler<string> OnOwnerLeft;

        private string ownerId = "";
        private OwnerStatus ownerStatus = OwnerStatus.Unknown;
        private bool isOwnerAtHome = false;
        private int maxUsers = 0;
        private int curUsers = 0;
        private LocalInvitation localInvitation;

        /// <summary>
        /// The property setters raise PropertyChanged only when the value really changes, so bound
        /// views see no repeated notifications.
        /// </summary>
        public string OwnerId
        {
            get { return ownerId; }
            private set
            {
                if (ownerId == value) return;
                ownerId = value;
                NotifyPropertyChanged("OwnerId");
            }
        }

        public OwnerStatus OwnerStatus
        {
            get { return ownerStatus; }
            private set
            {
                if (ownerStatus == value) return;
                ownerStatus = value;
                NotifyPropertyChanged("OwnerStatus");
            }
        }

        public bool IsOwnerAtHome
        {
            get { return isOwnerAtHome; }
            private set
            {
                if (isOwnerAtHome == value) return;
                isOwnerAtHome = value;
                NotifyPropertyChanged("IsOwnerAtHome");
            }
        }

        public int MaxUsers
        {
            get { return maxUsers; }
            private set
            {
                if (maxUsers == value) return;
                maxUsers = value;
                NotifyPropertyChanged("MaxUsers");
            }
        }

        public int CurUsers
        {
            get { return curUsers; }
            private set
            {
                if (curUsers == value) return;
                curUsers = value;
                NotifyPropertyChanged("CurUsers");
            }
        }

        public bool IsRTMconnect()
        {
            return IsConnected();
        }

        public void InvitePeer(string content)
        {
            Debug.Log("SyncRTMUserInviteHandler::InvitePeer " + SyncStringUtils.GetHideString(ownerId, 3));
            if (callHelper == null)
            {
                Debug.LogError("SyncRTMUserInviteHandler::InvitePeer callHelper is null");
                return;
            }
            if (string.IsNullOrEmpty(ownerId))
            {
                Debug.LogError("SyncRTMUserInviteHandler::InvitePeer owner id is empty");
                OnOwnerCanceledOrFail?.Invoke(this, DenyResponse.Failure);
                return;
            }

            // At most one invitation is outstanding. Replies to the replaced one are dropped by
            // IsMyInvitation.
            CancelInvite();
            LocalInvitation invitation = callHelper.CreateLocalCallInvitation(ownerId);
            if (invitation == null)
            {
                Debug.LogError("SyncRTMUserInviteHandler::InvitePeer create invitation failed");
                OnOwnerCanceledOrFail?.Invoke(this, DenyResponse.Failure);
                return;
            }
            invitation.SetChannelId(JoinedChannel);
            invitation.SetContent(content);
            // The invitation is stored before sending, so a reply raised during
            // SendLocalInvitation still matches it.
            localInvitation = invitation;
            callHelper.SendLocalInvitation(invitation);
        }

        public void CancelInvite()
        {
            if (localInvitation != null && callHelper != null)
            {
                Debug.Log("SyncRTMUserInviteHandler::CancelInvite");
                callHelper.CancelLocalInvitation(localInvitation);
            }
            // The reference is cleared even when callHelper is missing, so no stale invitation is
            // matched later.
            localInvitation = null;
        }

        protected override void InitInteral()
        {
            base.InitInteral();
            // callHelper is only fetched by the base setup, so the base must run first.
            if (callHelper != null)
            {
                callHelper.OnLocalInvitationAccepted += OnLocalInvitationAcceptedHandler;
                callHelper.OnLocalInvitationRefused += OnLocalInvitationRefusedHandler;
                callHelper.OnLocalInvitationFailure += OnLocalInvitationFailureHandler;
            }
        }

        protected override void UnInitInteral()
        {
            // The invitation is cancelled while callHelper is still attached. The fields below are
            // reset directly, so teardown raises no PropertyChanged.
            CancelInvite();
            if (callHelper != null)
            {
                callHelper.OnLocalInvitationAccepted -= OnLocalInvitationAcceptedHandler;
                callHelper.OnLocalInvitationRefused -= OnLocalInvitationRefusedHandler;
                callHelper.OnLocalInvitationFailure -= OnLocalInvitationFailureHandler;
            }
            base.UnInitInteral();
            ownerId = "";
            ownerStatus = OwnerStatus.Unknown;
            isOwnerAtHome = false;
            maxUsers = 0;
            curUsers = 0;
        }

        protected override void OnJoineChannel(bool isSuccess, string err)
        {
            base.OnJoineChannel(isSuccess, err);
            // Attributes are read once after a successful join. Later changes arrive through
            // OnChannelAttributesUpdated.
            if (isSuccess && rtmCore != null && channelCtrl != null)
            {
                rtmCore.GetChannelAttributes(channelCtrl.ChannelName, OnGetChannelAttributesResult);
            }
        }

        protected override void OnChannelAttributesUpdated(RtmChannelAttribute[] attributes)
        {
            ApplyAttributes(attributes);
        }

        protected override void OnChannelMemberLeft(object sender, string userId)
        {
            // Only the known owner counts. Before the Owner attribute arrives, no departure is
            // reported. OwnerId is kept after the owner leaves.
            if (!string.IsNullOrEmpty(ownerId) && userId == ownerId)
            {
                Debug.Log("SyncRTMUserInviteHandler::OnChannelMemberLeft owner left");
                OwnerStatus = OwnerStatus.Offline;
                OnOwnerLeft?.Invoke(this, userId);
            }
        }

        private void OnGetChannelAttributesResult(SyncRTMCore.GetChannelAttributesResultEventArgs args)
        {
            // On error nothing is applied and the previous values stay.
            if (args.ErrorCode != ATTRIBUTE_OPERATION_ERR.ATTRIBUTE_OPERATION_ERR_OK)
            {
                Debug.LogError("SyncRTMUserInviteHandler::OnGetChannelAttributesResult " + args.ErrorCode);
                return;
            }
            ApplyAttributes(args.Attributes);
        }

        private void ApplyAttributes(RtmChannelAttribute[] attributes)
        {
            if (attributes == null)
            {
                return;
            }

            // Unknown keys and null entries are skipped. A value that does not parse becomes the
            // default rather than keeping the old value.
            foreach (RtmChannelAttribute attribute in attributes)
            {
                if (attribute == null)
                {
                    continue;
                }
                string value = attribute.GetValue();
                int intValue;
                switch (attribute.GetKey())
                {
                    // Keys are the member names of OwnerChannelAttributes, so renaming a member
                    // changes the key read here.
                    case nameof(SyncRTMUserOwnerHandler.OwnerChannelAttributes.Owner):
                        OwnerId = value;
                        break;
                    case nameof(SyncRTMUserOwnerHandler.OwnerChannelAttributes.OwnerStatus):
                        // "2" becomes OwnerStatus 2 only if that member exists. "abc" or an
                        // undefined number becomes Unknown.
                        OwnerStatus = int.TryParse(value, out intValue) && Enum.IsDefined(typeof(OwnerStatus), intValue)
                            ? (OwnerStatus)intValue : OwnerStatus.Unknown;
                        break;
                    case nameof(SyncRTMUserOwnerHandler.OwnerChannelAttributes.MaxUsers):
                        // "8" gives 8, while "" or "eight" gives 0. This is the same decimal text
                        // that SyncRTMUserManager publishes.
                        MaxUsers = int.TryParse(value, out intValue) ? intValue : 0;
                        break;
                    case nameof(SyncRTMUserOwnerHandler.OwnerChannelAttributes.CurUsers):
                        CurUsers = int.TryParse(value, out intValue) ? intValue : 0;
                        break;
                    case nameof(SyncRTMUserOwnerHandler.OwnerChannelAttributes.IsAtHome):
                        bool atHome;
                        // "true" and "True" give true. "1", "yes" or an unparsable value give
                        // false.
                        IsOwnerAtHome = bool.TryParse(value, out atHome) && atHome;
                        break;
                }
            }
        }

        private bool IsMyInvitation(LocalInvitation invitation)
        {
            return invitation != null && localInvitation != null && invitation == localInvitation;
        }

        private void OnLocalInvitationAcceptedHandler(object sender, SyncRTMCallHelper.LocalInvitationAcceptedArgs args)
        {
            if (!IsMyInvitation(args.LocalInvitation))
            {
                return;
            }
            Debug.Log("SyncRTMUserInviteHandler::OnLocalInvitationAccepted");
            // The invitation is cleared before raising the event, so a listener may call
            // InvitePeer again without cancelling the accepted invitation or having its new one
            // wiped.
            localInvitation = null;
            OnOwnerAccepted?.Invoke(this, args.Response);
        }

        private void OnLocalInvitationRefusedHandler(object sender, SyncRTMCallHelper.OnLocalInvitationRefusedArgs args)
        {
            if (!IsMyInvitation(args.LocalInvitation))
            {
                return;
            }
            Debug.Log("SyncRTMUserInviteHandler::OnLocalInvitationRefused " + args.Response);
            localInvitation = null;
            DenyResponse response;
            // The reply text is parsed as a case-sensitive DenyResponse name: "Failure" gives
            // Failure. A numeric string parses as well, even one matching no member. Anything else
            // counts as Refused.
            if (!Enum.TryParse(args.Response, out response))
            {
                response = DenyResponse.Refused;
            }
            OnOwnerCanceledOrFail?.Invoke(this, response);
        }

        private void OnLocalInvitationFailureHandler(object sender, SyncRTMCallHelper.OnLocalInvitationFailureArgs args)
        {
            if (!IsMyInvitation(args.LocalInvitation))
            {
                return;
            }
            Debug.Log("SyncRTMUserInviteHandler::OnLocalInvitationFailure " + args.ErrorCode);
            localInvitation = null;
            OnOwnerCanceledOrFail?.Invoke(this, DenyResponse.Failure);
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
