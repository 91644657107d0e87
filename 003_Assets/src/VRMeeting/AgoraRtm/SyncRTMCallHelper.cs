using agora_rtm;
using System;
using UnityEngine;

namespace VRMeeting.AgoraRtm
{
    // Call invitations over the RTM connection of SyncRTMCore: sends, cancels, accepts and refuses invitations,
    // and raises the answers of the peers as events.
    public class SyncRTMCallHelper : MonoBehaviour
    {
        /// <summary>
        /// Event arguments carry the SDK invitation object as received, plus the peer's response
        /// text or error code where the SDK gives one.
        /// </summary>
        public class OnLocalInvitationReceivedByPeerArgs : EventArgs
        {
            public LocalInvitation LocalInvitation;
            public OnLocalInvitationReceivedByPeerArgs(LocalInvitation localInvitation) { LocalInvitation = localInvitation; }
        }
        public class OnLocalInvitationCanceledArgs : EventArgs
        {
            public LocalInvitation LocalInvitation;
            public OnLocalInvitationCanceledArgs(LocalInvitation localInvitation) { LocalInvitation = localInvitation; }
        }
        public class OnLocalInvitationFailureArgs : EventArgs
        {
            public LocalInvitation LocalInvitation;
            public LOCAL_INVITATION_ERR_CODE ErrorCode;
            public OnLocalInvitationFailureArgs(LocalInvitation localInvitation, LOCAL_INVITATION_ERR_CODE errorCode) { LocalInvitation = localInvitation; ErrorCode = errorCode; }
        }
        public class LocalInvitationAcceptedArgs : EventArgs
        {
            public LocalInvitation LocalInvitation;
            public string Response;
            public LocalInvitationAcceptedArgs(LocalInvitation localInvitation, string response) { LocalInvitation = localInvitation; Response = response; }
        }
        public class OnLocalInvitationRefusedArgs : EventArgs
        {
            public LocalInvitation LocalInvitation;
            public string Response;
            public OnLocalInvitationRefusedArgs(LocalInvitation localInvitation, string response) { LocalInvitation = localInvitation; Response = response; }
        }
        public class OnRemoteInvitationRefusedArgs : EventArgs
        {
            public RemoteInvitation RemoteInvitation;
            public OnRemoteInvitationRefusedArgs(RemoteInvitation remoteInvitation) { RemoteInvitation = remoteInvitation; }
        }
        public class OnRemoteInvitationAcceptedArgs : EventArgs
        {
            public RemoteInvitation RemoteInvitation;
            public OnRemoteInvitationAcceptedArgs(RemoteInvitation remoteInvitation) { RemoteInvitation = remoteInvitation; }
        }
        public class OnRemoteInvitationReceivedArgs : EventArgs
        {
            public RemoteInvitation RemoteInvitation;
            public OnRemoteInvitationReceivedArgs(RemoteInvitation remoteInvitation) { RemoteInvitation = remoteInvitation; }
        }
        public class OnRemoteInvitationFailureArgs : EventArgs
        {
            public RemoteInvitation RemoteInvitation;
            public REMOTE_INVITATION_ERR_CODE ErrorCode;
            public OnRemoteInvitationFailureArgs(RemoteInvitation remoteInvitation, REMOTE_INVITATION_ERR_CODE errorCode) { RemoteInvitation = remoteInvitation; ErrorCode = errorCode; }
        }
        public class OnRemoteInvitationCanceledArgs : EventArgs
        {
            public RemoteInvitation RemoteInvitation;
            public OnRemoteInvitationCanceledArgs(RemoteInvitation remoteInvitation) { RemoteInvitation = remoteInvitation; }
        }

        /// <summary>
        /// Raised from the RTM call callbacks with this helper as sender. Nothing is raised for an
        /// event with no subscribers.
        /// </summary>
        public EventHandler<OnLocalInvitationReceivedByPeerArgs> OnLocalInvitationReceivedByPeer;
        public EventHandler<OnLocalInvitationCanceledArgs> OnLocalInvitationCanceled;
        public EventHandler<OnLocalInvitationFailureArgs> OnLocalInvitationFailure;
        public EventHandler<LocalInvitationAcceptedArgs> OnLocalInvitationAccepted;
        public EventHandler<OnLocalInvitationRefusedArgs> OnLocalInvitationRefused;
        public EventHandler<OnRemoteInvitationRefusedArgs> OnRemoteInvitationRefused;
        public EventHandler<OnRemoteInvitationAcceptedArgs> OnRemoteInvitationAccepted;
        public EventHandler<OnRemoteInvitationReceivedArgs> OnRemoteInvitationReceived;
        public EventHandler<OnRemoteInvitationFailureArgs> OnRemoteInvitationFailure;
        public EventHandler<OnRemoteInvitationCanceledArgs> OnRemoteInvitationCanceled;

        private RtmCallManager callManager;
        private RtmCallEventHandler callEventHandler;

        /// <summary>
        /// True only after a core has returned a call manager, and false again after UnInit.
        /// </summary>
        public bool IsInited { get { return callManager != null; } }

        public void Init(SyncRTMCore core)
        {
            Debug.Log("SyncRTMCallHelper::Init");
            // A null core returns before UnInit, so an existing call manager stays in use.
            if (core == null)
            {
                Debug.LogError("SyncRTMCallHelper::Init no rtm core");
                return;
            }

            // Disposes any earlier call manager so that calling Init twice does not leave two
            // managers alive.
            UnInit();

            callEventHandler = new RtmCallEventHandler();
            // The lambdas read the event fields when a callback fires, so subscribers added after
            // Init are still called.
            callEventHandler.OnLocalInvitationReceivedByPeer = (invitation) => OnLocalInvitationReceivedByPeer?.Invoke(this, new OnLocalInvitationReceivedByPeerArgs(invitation));
            callEventHandler.OnLocalInvitationCanceled = (invitation) => OnLocalInvitationCanceled?.Invoke(this, new OnLocalInvitationCanceledArgs(invitation));
            callEventHandler.OnLocalInvitationFailure = (invitation, errorCode) => OnLocalInvitationFailure?.Invoke(this, new OnLocalInvitationFailureArgs(invitation, errorCode));
            callEventHandler.OnLocalInvitationAccepted = (invitation, response) => OnLocalInvitationAccepted?.Invoke(this, new LocalInvitationAcceptedArgs(invitation, response));
            callEventHandler.OnLocalInvitationRefused = (invitation, response) => OnLocalInvitationRefused?.Invoke(this, new OnLocalInvitationRefusedArgs(invitation, response));
            callEventHandler.OnRemoteInvitationRefused = (invitation) => OnRemoteInvitationRefused?.Invoke(this, new OnRemoteInvitationRefusedArgs(invitation));
            callEventHandler.OnRemoteInvitationAccepted = (invitation) => OnRemoteInvitationAccepted?.Invoke(this, new OnRemoteInvitationAcceptedArgs(invitation));
            callEventHandler.OnRemoteInvitationReceived = (invitation) => OnRemoteInvitationReceived?.Invoke(this, new OnRemoteInvitationReceivedArgs(invitation));
            callEventHandler.OnRemoteInvitationFailure = (invitation, errorCode) => OnRemoteInvitationFailure?.Invoke(this, new OnRemoteInvitationFailureArgs(invitation, errorCode));
            callEventHandler.OnRemoteInvitationCanceled = (invitation) => OnRemoteInvitationCanceled?.Invoke(this, new OnRemoteInvitationCanceledArgs(invitation));

            // The handler is fully wired before the manager is requested, so no early callback can
            // reach an empty handler.
            callManager = core.GetRtmCallManager(callEventHandler);
        }

        public void UnInit()
        {
            // The event handler is dropped even when no manager was created.
            if (callManager != null)
            {
                Debug.Log("SyncRTMCallHelper::UnInit");
                callManager.Dispose();
                callManager = null;
            }
            callEventHandler = null;
        }

        /// <summary>
        /// Returns null when not initialised; otherwise the SDK result is returned as is.
        /// </summary>
        public LocalInvitation CreateLocalCallInvitation(string calleeId)
        {
            if (callManager == null)
            {
                Debug.LogError("SyncRTMCallHelper::CreateLocalCallInvitation not inited");
                return null;
            }
            return callManager.CreateLocalCallInvitation(calleeId);
        }

        /// <summary>
        /// Returns -1 when not initialised or the invitation is null; otherwise the SDK return
        /// code.
        /// </summary>
        public int SendLocalInvitation(LocalInvitation invitation)
        {
            if (callManager == null || invitation == null)
            {
                Debug.LogError("SyncRTMCallHelper::SendLocalInvitation not inited or no invitation");
                return -1;
            }
            return callManager.SendLocalInvitation(invitation);
        }

        public int CancelLocalInvitation(LocalInvitation invitation)
        {
            if (callManager == null || invitation == null)
            {
                Debug.LogError("SyncRTMCallHelper::CancelLocalInvitation not inited or no invitation");
                return -1;
            }
            return callManager.CancelLocalInvitation(invitation);
        }

        public int AcceptRemoteInvitation(RemoteInvitation invitation)
        {
            if (callManager == null || invitation == null)
            {
                Debug.LogError("SyncRTMCallHelper::AcceptRemoteInvitation not inited or no invitation");
                return -1;
            }
            return callManager.AcceptRemoteInvitation(invitation);
        }

        public int RefuseRemoteInvitation(RemoteInvitation invitation)
        {
            if (callManager == null || invitation == null)
            {
                Debug.LogError("SyncRTMCallHelper::RefuseRemoteInvitation not inited or no invitation");
                return -1;
            }
            return callManager.RefuseRemoteInvitation(invitation);
        }

        /// <summary>
        /// The call manager is disposed together with this component.
        /// </summary>
        private void OnDestroy()
        {
            UnInit();
        }
    }
}
