/*
 * Tracks a batch of outgoing call invitations, one entry per invitee account, from sending through
 * to a final result. InviteUsers records each invitation with a 30-unit expiry. It sends the
 * invitation at once when the account's owner id is already cached. Otherwise it queues the
 * account for DoGetAgoraUserIdCoroutine, which opens an invite handler on one invitee channel at a
 * time. When that handler raises an OwnerId change, OnPropertyChangedCalback caches the id and
 * sends the pending invitation. Call-helper events and the once-per-second expiry loop move
 * inviting entries to idle with a result and raise the matching callback, finding the account
 * through the channel id. Init must run before use, and Uninit cancels everything and detaches all
 * handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using agora_rtm;
using UnityEngine;
using VRMeeting.StringUtils;
using VRMeeting.TimeUtils;

namespace VRMeeting.AgoraRtm
{
    /// <summary>
    /// A Unity component, so both coroutines it starts run only while its GameObject is active and
    /// stop if the component is destroyed.
    /// </summary>
    public class SyncRTMUserMultipleInviteHandler : MonoBehaviour
    {
        /// <summary>
        /// Maps an invitee's channel id back to the account; call-helper events carry only the
        /// invitation's channel id, so this is how they locate the invitation entry.
        /// </summary>
        public Dictionary<string, string> channelIdAndAccountDictionary = new Dictionary<string, string>();
        /// <summary>
        /// One entry per invitee account; re-inviting the same account resets the existing object
        /// in place rather than replacing it.
        /// </summary>
        public Dictionary<string, InvitationData> invitationDataDictionary = new Dictionary<string, InvitationData>();
        public List<InvitationData> invitationDatas = new List<InvitationData>();
		/// <summary>
		/// Static, so cached owner ids are shared by every instance and survive Uninit; a later
		/// invite to a cached account skips the channel lookup entirely.
		/// </summary>
		public static Dictionary<string, string> accountAndAgoraUserIdDictionary = new Dictionary<string, string>();
		/// <summary>
		/// Accounts waiting for an owner-id lookup, consumed first-in first-out; the same account
		/// can be queued more than once.
		/// </summary>
		public Queue<string> getAgoraUserIdQueue = new Queue<string>();
		
        /// <summary>
        /// Added to the start timestamp in InviteUsers, in whatever unit
        /// TimeUtility.GetCurTimeStamp returns; for example, a start of 1000 gives an expiry of
        /// 1030.
        /// </summary>
        private const int expireTimePeriod = 30;
		
        private SyncRTMCallHelper callHelper;
		/// <summary>
		/// The invite handler currently opened on an invitee's channel; OnPropertyChangedCalback
		/// reads JoinedChannel, OwnerId and OwnerStatus from it, and ignores all events while it is
		/// null.
		/// </summary>
		private SyncRTMUserInviteHandler syncRTMUserInviteHandler;
		private bool isInit = false;
		/// <summary>
		/// True while one lookup is outstanding; the lookup coroutine will not open the next
		/// channel until OnPropertyChangedCalback clears this on an OwnerId change or an Offline
		/// owner status.
		/// </summary>
		private bool isGettingAgoraUserId = false;

		/// <summary>
		/// Non-null while a lookup coroutine is running, so enqueuers start a new one only when
		/// none is active; the coroutine nulls it when it exits.
		/// </summary>
		private IEnumerator getAgoraUserIdCoroutine;
        private IEnumerator checkInvitationExpiredCoroutine;
        private Action<string, InvitationData> onInviteationAccepted;
		private Action<string, InvitationData> onInviteationDeclined;
        private Action<string, InvitationData> onInviteationCancelled;
        private Action<string, InvitationData> onInviteationTimeout;
        private Action<System.Object, PropertyChangedEventArgs> OnPropertyChanged;
        public bool IsInit => isInit;

        /// <summary>
        /// Does nothing when the account has no entry or its entry is null.
        /// </summary>
        public void UpdateOwnerId(string inviteeAccount, string ownerId)
        {
            if (invitationDataDictionary.ContainsKey(inviteeAccount) && invitationDataDictionary[inviteeAccount] != null)
            {
				invitationDataDictionary[inviteeAccount].channelOwnerId = ownerId;
			}
        }

        /// <summary>
        /// Returns a new list, but the InvitationData objects in it are the live entries, so later
        /// state changes are visible through it.
        /// </summary>
        public List<InvitationData> GetInvitationDatas()
        {
            return invitationDataDictionary.Values.ToList();
        }

        /// <summary>
        /// Init registers this object's handlers with SyncRTMUserManager and, when a call helper
        /// exists, with its five invitation events, then starts the expiry loop. The passed handler
        /// becomes the current one, which OnPropertyChangedCalback needs to be non-null. A second
        /// call before Uninit is ignored.
        /// </summary>
        public void Init(SyncRTMUserInviteHandler inInviteHandler)
        {
            if (isInit)
            {
                Debug.Log($"[SyncRTMUserMultipleInviteHandler][Init] Already init.");
                return;
            }
            syncRTMUserInviteHandler = inInviteHandler;
			// Cleared so a flag left from an earlier session cannot block queued lookups forever.
			isGettingAgoraUserId = false;
			SyncRTMUserManager.instance.RegisterInviteCallback(OnPropertyChangedCalback, OnJoinChannelSuccess, OnJoinChannelFail, OnRTMAccepted, OnRTMCanceled, OnConnectionConnected, OnConnectionDisconnected, OnOwnerLeftChannel);
			callHelper = SyncRTMManager.instance.GetCallHelper();
			if (callHelper != null)
			{
				callHelper.OnLocalInvitationAccepted += OnLocalInvitationAcceptedHandler;
				callHelper.OnLocalInvitationCanceled += OnLocalInvitationCanceledHandler;
				callHelper.OnLocalInvitationFailure += OnLocalInvitationFailureHandler;
				callHelper.OnLocalInvitationReceivedByPeer += OnLocalInvitationReceivedByPeerHandler;
				callHelper.OnLocalInvitationRefused += OnLocalInvitationRefusedHandler;
			}
            // Stops any previous expiry loop before starting a fresh one, so two loops never time
            // out the same entries.
            if (checkInvitationExpiredCoroutine != null)
            {
                StopCoroutine(checkInvitationExpiredCoroutine);
                checkInvitationExpiredCoroutine = null;
            }
            checkInvitationExpiredCoroutine = DoCheckInvitationExpiredCoroutine();
            StartCoroutine(checkInvitationExpiredCoroutine);

			isInit = true;
		}
		
        public void Uninit()
        {
            if (!isInit)
            {
                Debug.Log($"[SyncRTMUserMultipleInviteHandler][Uninit] Not init.");
                return;
            }

            // Cancelling has to come before the entries are cleared and before callHelper and the
            // callbacks are dropped. It needs the entries, the helper to withdraw sent
            // invitations, and the subscribers to receive the cancelled notifications.
            CancelAllInvite();
            RemoveAllInvitation();

            if (checkInvitationExpiredCoroutine != null)
            {
                StopCoroutine(checkInvitationExpiredCoroutine);
                checkInvitationExpiredCoroutine = null;
            }
			onInviteationAccepted = null;
            onInviteationDeclined = null;
            onInviteationCancelled = null;
            onInviteationTimeout = null;
			OnPropertyChanged = null;
			SyncRTMUserManager.instance.UnRegisterInviteCallback(OnPropertyChangedCalback, OnJoinChannelSuccess, OnJoinChannelFail, OnRTMAccepted, OnRTMCanceled, OnConnectionConnected, OnConnectionDisconnected, OnOwnerLeftChannel);
			if (callHelper != null)
			{
				callHelper.OnLocalInvitationAccepted -= OnLocalInvitationAcceptedHandler;
				callHelper.OnLocalInvitationCanceled -= OnLocalInvitationCanceledHandler;
				callHelper.OnLocalInvitationFailure -= OnLocalInvitationFailureHandler;
				callHelper.OnLocalInvitationReceivedByPeer -= OnLocalInvitationReceivedByPeerHandler;
				callHelper.OnLocalInvitationRefused -= OnLocalInvitationRefusedHandler;
			}
            callHelper = null;
            syncRTMUserInviteHandler = null;
			isInit = false;
		}
		
        /// <summary>
        /// Delegates are combined, so registering the same method twice makes it run twice and it
        /// needs two unregister calls.
        /// </summary>
        public void RegisterOnPropertyChanged(Action<System.Object, PropertyChangedEventArgs> onPropertyChanged)
        {
            OnPropertyChanged += onPropertyChanged;
        }
        public void UnRegisterOnPropertyChanged(Action<System.Object, PropertyChangedEventArgs> onPropertyChanged)
        {
            OnPropertyChanged -= onPropertyChanged;
        }
        /// <summary>
        /// Each of the four callbacks receives the invitee account and its live InvitationData
        /// entry.
        /// </summary>
        public void RegisterInviteCallback(Action<string, InvitationData> OnAccepted, Action<string, InvitationData> OnDeclined, Action<string, InvitationData> OnCancelled, Action<string, InvitationData> OnTimeout)
        {
            onInviteationAccepted += OnAccepted;
            onInviteationDeclined += OnDeclined;
            onInviteationCancelled += OnCancelled;
            onInviteationTimeout += OnTimeout;
        }

        public void UnregisterInviteCallback(Action<string, InvitationData> OnAccepted, Action<string, InvitationData> OnDeclined, Action<string, InvitationData> OnCancelled, Action<string, InvitationData> OnTimeout)
        {
            onInviteationAccepted -= OnAccepted;
            onInviteationDeclined -= OnDeclined;
            onInviteationCancelled -= OnCancelled;
            onInviteationTimeout -= OnTimeout;
        }

        /// <summary>
        /// For each request, InviteUsers cancels any pending invitation and then sends directly or
        /// queues a lookup. It then maps the channel and creates or resets the entry in the
        /// inviting state. For example, if account A has cached id X, InvitePeer(X, channel of A,
        /// content) is sent now. If account B is uncached, it is queued with a null localInvitation
        /// and sent later from OnPropertyChangedCalback. A null or empty list does nothing.
        /// </summary>
        public void InviteUsers(List<InvitationRequestData> users)
        {
            if (users == null || users.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < users.Count; i++)
            {
				Debug.Log($"[SyncRTMUserMultipleInviteHandler][InviteUsers] {SyncStringUtils.GetHideString(users[i].inviteeAccount, 3)}");
                // Withdrawing first means the cancelled callback fires for the old invitation
                // before its entry is reset to inviting below.
                CancelInvite(users[i].inviteeAccount);//cancel existed invitation before send new invitation
                LocalInvitation localInvitation = null;
                bool isSendInvitationDirectly = false;
                if (accountAndAgoraUserIdDictionary.ContainsKey(users[i].inviteeAccount))
                {
					Debug.Log($"[SyncRTMUserMultipleInviteHandler][InviteUsers] Already got agora user id. Send invitation directly.");
                    isSendInvitationDirectly = true;
                    localInvitation = InvitePeer(accountAndAgoraUserIdDictionary[users[i].inviteeAccount],
                            SyncRTMUserManager.GetUserChannelIdByAccoundId(users[i].inviteeAccount), users[i].invitationContent);
				}
				else
				{
					Debug.Log($"[SyncRTMUserMultipleInviteHandler][InviteUsers] Start to get agora user id.");
					// The entry is still created below with its expiry clock starting now, so time
					// spent on the lookup counts against the 30-unit window.
					getAgoraUserIdQueue.Enqueue(users[i].inviteeAccount);
					if(getAgoraUserIdCoroutine == null)
					{
						getAgoraUserIdCoroutine = DoGetAgoraUserIdCoroutine();
						StartCoroutine(getAgoraUserIdCoroutine);
					}
                }

                string channelId = SyncRTMUserManager.GetUserChannelIdByAccoundId(users[i].inviteeAccount);
                // Only the first account to claim a channel id keeps the mapping; a later account
                // resolving to the same channel is not recorded.
                if (!channelIdAndAccountDictionary.ContainsKey(channelId))
                {
                    channelIdAndAccountDictionary.Add(channelId, users[i].inviteeAccount);
                }

                if (invitationDataDictionary.ContainsKey(users[i].inviteeAccount))
                {
                    invitationDataDictionary[users[i].inviteeAccount].inviteeAccount = users[i].inviteeAccount;
                    invitationDataDictionary[users[i].inviteeAccount].channelId = channelId;
                    // When the id is not cached, channelOwnerId keeps its previous value (or the
                    // default on a new entry) until UpdateOwnerId fills it after the lookup.
                    if (isSendInvitationDirectly)
                    {
                        invitationDataDictionary[users[i].inviteeAccount].channelOwnerId = accountAndAgoraUserIdDictionary[users[i].inviteeAccount];
                    }
                    // Every re-invite restarts the expiry window and clears the previous result
                    // back to none.
                    invitationDataDictionary[users[i].inviteeAccount].startInviteTimestamp = TimeUtility.GetCurTimeStamp();
                    invitationDataDictionary[users[i].inviteeAccount].expireTimestamp = invitationDataDictionary[users[i].inviteeAccount].startInviteTimestamp + expireTimePeriod;
                    invitationDataDictionary[users[i].inviteeAccount].invitationState = InvitationData.InvitationState.inviting;
                    invitationDataDictionary[users[i].inviteeAccount].invitationResult = InvitationData.InvitationResult.none;
                    invitationDataDictionary[users[i].inviteeAccount].localInvitation = localInvitation;
                    invitationDataDictionary[users[i].inviteeAccount].invitationContent = users[i].invitationContent;
                }
                else
                {
                    InvitationData invitationData = new InvitationData();
                    invitationData.inviteeAccount = users[i].inviteeAccount;
                    invitationData.channelId = channelId;
                    if(isSendInvitationDirectly)
                    {
                        invitationData.channelOwnerId = accountAndAgoraUserIdDictionary[users[i].inviteeAccount];
                    }
                    invitationData.startInviteTimestamp = TimeUtility.GetCurTimeStamp();
                    invitationData.expireTimestamp = invitationData.startInviteTimestamp + expireTimePeriod;
                    invitationData.invitationState = InvitationData.InvitationState.inviting;
                    invitationData.invitationResult = InvitationData.InvitationResult.none;
                    invitationData.localInvitation = localInvitation;
                    invitationData.invitationContent = users[i].invitationContent;
                    invitationDataDictionary.Add(users[i].inviteeAccount, invitationData);
                }
			}
		}

        /// <summary>
        /// Acts only on an entry in the inviting state; entries that are idle or missing are left
        /// untouched and raise no callback. A remote cancel is sent only if an invitation object
        /// was created; while still waiting for a lookup there is none. If the account is still
        /// queued, the idle/cancelled pair set here makes OnPropertyChangedCalback skip sending
        /// later.
        /// </summary>
        public void CancelInvite(string inviteeAccount)
        {
            if (string.IsNullOrEmpty(inviteeAccount))
            {
                Debug.LogError($"[SyncRTMUserMultipleInviteHandler][CancelInvite] Null user.");
                return;
            }
            Debug.Log($"[SyncRTMUserMultipleInviteHandler][CancelInvite] Try to cancel invitation of user: {SyncStringUtils.GetHideString(inviteeAccount, 3)}");

            if (invitationDataDictionary.ContainsKey(inviteeAccount) && invitationDataDictionary[inviteeAccount] != null && invitationDataDictionary[inviteeAccount].invitationState == InvitationData.InvitationState.inviting)
            {
                if (invitationDataDictionary[inviteeAccount].localInvitation != null && callHelper != null)
                {
                    Debug.Log($"[SyncRTMUserMultipleInviteHandler][CancelInvite] Invitation of user: {SyncStringUtils.GetHideString(inviteeAccount, 3)} cancelled.");
                    callHelper.CancelLocalInvitation(invitationDataDictionary[inviteeAccount].localInvitation);
                }

                invitationDataDictionary[inviteeAccount].localInvitation = null;
                invitationDataDictionary[inviteeAccount].invitationState = InvitationData.InvitationState.idle;
                invitationDataDictionary[inviteeAccount].invitationResult = InvitationData.InvitationResult.cancelled;
                onInviteationCancelled?.Invoke(inviteeAccount, invitationDataDictionary[inviteeAccount]);
            }
        }

        /// <summary>
        /// Applies the same steps as CancelInvite to every inviting entry. It changes only the
        /// entries' fields, never the dictionary's keys.
        /// </summary>
        public void CancelAllInvite()
        {
            Debug.Log($"[SyncRTMUserMultipleInviteHandler][CancelAllInvite]");
            foreach (var kv in invitationDataDictionary)
            {
                if (kv.Value != null && kv.Value.invitationState == InvitationData.InvitationState.inviting)
                {
                    if (kv.Value.localInvitation != null && callHelper != null)
                    {
                        Debug.Log($"[SyncRTMUserMultipleInviteHandler][CancelInvite] Cancel local invitation.");
                        callHelper.CancelLocalInvitation(kv.Value.localInvitation);
                    }

                    kv.Value.localInvitation = null;
                    kv.Value.invitationState = InvitationData.InvitationState.idle;
                    kv.Value.invitationResult = InvitationData.InvitationResult.cancelled;
                    onInviteationCancelled?.Invoke(kv.Key, kv.Value);
                }
            }
        }

        /// <summary>
        /// Removes the entry without cancelling it or raising any callback. The channel mapping
        /// stays, so later events for that channel find no entry and change nothing.
        /// </summary>
        public void RemoveInvitation(string userAccount)
        {
            if (string.IsNullOrEmpty(userAccount))
            {
                Debug.LogError($"[SyncRTMUserMultipleInviteHandler][RemoveInvitation] Null user account.");
                return;
            }
            Debug.Log($"[SyncRTMUserMultipleInviteHandler][RemoveInvitation] User: {SyncStringUtils.GetHideString(userAccount, 3)}");

            if (invitationDataDictionary.ContainsKey(userAccount))
            {
                invitationDataDictionary.Remove(userAccount);
            }
        }

        /// <summary>
        /// Drops every entry without cancelling or notifying. Uninit calls CancelAllInvite first
        /// for that reason.
        /// </summary>
        public void RemoveAllInvitation()
        {
            Debug.Log($"[SyncRTMUserMultipleInviteHandler][RemoveAllInvitation]");
            invitationDataDictionary.Clear();
        }

		/// <summary>
		/// DoGetAgoraUserIdCoroutine serialises owner-id lookups. On each frame with no lookup
		/// outstanding, it releases the current invite handler and opens a new one on the next
		/// queued account's channel. The id then arrives asynchronously through
		/// OnPropertyChangedCalback. The loop exits as soon as the queue is empty, which can be
		/// while the last lookup is still pending.
		/// </summary>
		IEnumerator DoGetAgoraUserIdCoroutine()
		{
			Debug.Log($"[SyncRTMUserMultipleInviteHandler][DoGetAgoraUserIdCoroutine] Start coroutine.");
			while (getAgoraUserIdQueue.Count > 0)
			{
				// Yielding first lets InviteUsers finish enqueuing its whole batch, and the busy
				// flag is re-checked on every frame.
				yield return null;
                if (!isGettingAgoraUserId)
				{

					if (syncRTMUserInviteHandler != null)
					{
						Debug.Log($"[SyncRTMUserMultipleInviteHandler][DoGetAgoraUserIdCoroutine] UnInitInviteHandler");
						// Releases the previous handler, including the one passed to Init, so only
						// one invite handler is held at a time.
						SyncRTMUserManager.instance.UnInitInviteHandler(syncRTMUserInviteHandler);
						syncRTMUserInviteHandler = null;
					}
					string account = getAgoraUserIdQueue.Dequeue();
					// An empty account is skipped without setting the flag, so the next account is
					// tried on the following frame.
					if (!string.IsNullOrEmpty(account))
					{
						isGettingAgoraUserId = true;
						Debug.Log($"[SyncRTMUserMultipleInviteHandler][DoGetAgoraUserIdCoroutine] InitInviteHandler");
						syncRTMUserInviteHandler = SyncRTMUserManager.instance.InitInviteHandler(SyncRTMUserManager.GetUserChannelIdByAccoundId(account));
					}
				}
			}

			getAgoraUserIdCoroutine = null;
		}

        /// <summary>
        /// Once a second, DoCheckInvitationExpiredCoroutine times out every inviting entry past its
        /// expiry. It withdraws any sent invitation, marks the entry idle with noResponse, and
        /// raises the timeout callback. The loop never ends by itself; only Init or Uninit stop it.
        /// </summary>
        IEnumerator DoCheckInvitationExpiredCoroutine()
        {
            Debug.Log($"[SyncRTMUserMultipleInviteHandler][DoCheckInvitationExpiredCoroutine] Start coroutine.");
            while(true)
            {
                yield return new WaitForSeconds(1.0f);

                long curTime = TimeUtility.GetCurTimeStamp();
                foreach(var kv in invitationDataDictionary)
                {
                    // Strictly greater: with an expiry of 1030, the entry times out at the first
                    // check where the current time is 1031 or later.
                    if(kv.Value != null && curTime > kv.Value.expireTimestamp && kv.Value.invitationState == InvitationData.InvitationState.inviting)
                    {
                        if (kv.Value.localInvitation != null && callHelper != null)
                        {
                            Debug.Log($"[SyncRTMUserMultipleInviteHandler][CancelInvite] Cancel local invitation.");
                            callHelper.CancelLocalInvitation(kv.Value.localInvitation);
                        }

                        kv.Value.localInvitation = null;
                        kv.Value.invitationState = InvitationData.InvitationState.idle;
                        kv.Value.invitationResult = InvitationData.InvitationResult.noResponse;
                        onInviteationTimeout?.Invoke(kv.Key, kv.Value);
                    }
                }

            }
        }

		/// <summary>
		/// Returns null when there is no call helper or the invitation cannot be created. The
		/// caller stores that null, so the entry stays inviting until it times out. Channel and
		/// content are set before the invitation is sent.
		/// </summary>
		private LocalInvitation InvitePeer(string inOwnerId, string channelId, string inviteContent)
        {
            Debug.Log($"[SyncRTMUserMultipleInviteHandler][InvitePeer] {inOwnerId}");
            if (callHelper == null)
            {
                return null;
            }
            LocalInvitation localInvitation = callHelper.CreateLocalCallInvitation(inOwnerId);
            if (localInvitation == null)
            {
                return null;
            }

            localInvitation.SetChannelId(channelId);
            localInvitation.SetContent(inviteContent);
            callHelper.SendLocalInvitation(localInvitation);
            return localInvitation;
		}

		/// <summary>
		/// Every event is forwarded to subscribers first, but only while a current handler exists.
		/// An OwnerId change caches the id for the handler's channel and sends the pending
		/// invitation. An OwnerStatus change queues the account for another lookup unless its
		/// invitation was cancelled or timed out.
		/// </summary>
		private void OnPropertyChangedCalback(System.Object sender, PropertyChangedEventArgs evt)
		{
			Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnPropertyChangedCalback] {evt.PropertyName}");
			if (syncRTMUserInviteHandler == null)
			{
				Debug.LogError($"[SyncRTMUserMultipleInviteHandler][OnPropertyChangedCalback] syncRTMUserInviteHandler is null.");
				return;
			}

			if (OnPropertyChanged != null)
			{
				OnPropertyChanged(sender, evt);
			}

			// Property names are compared as exact strings.
			if (evt.PropertyName == "OwnerId")
			{
                // Cleared before the account check, so the lookup coroutine moves on even when the
                // channel cannot be mapped to an account.
                isGettingAgoraUserId = false;
				string account = "";
				if(channelIdAndAccountDictionary.ContainsKey(syncRTMUserInviteHandler.JoinedChannel))
				{
					account = channelIdAndAccountDictionary[syncRTMUserInviteHandler.JoinedChannel];
				}
				// When the channel maps to no account, nothing is cached or sent.
				if (string.IsNullOrEmpty(account))
				{
					Debug.LogError($"[SyncRTMUserMultipleInviteHandler][OnPropertyChangedCalback] Account id not found.");
					return;
				}
				Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnPropertyChangedCalback] Connect To friend {account} channel and get Updated ownerID : {syncRTMUserInviteHandler.OwnerId} ");
				UpdateOwnerId(account, syncRTMUserInviteHandler.OwnerId);

				// Overwrites any earlier cached id for the account, so a re-lookup replaces a
				// stale value.
				if (accountAndAgoraUserIdDictionary.ContainsKey(account))
				{
					accountAndAgoraUserIdDictionary[account] = syncRTMUserInviteHandler.OwnerId;
				}
				else
				{
					accountAndAgoraUserIdDictionary.Add(account, syncRTMUserInviteHandler.OwnerId);
				}

				// If the entry was removed, the id is still cached but no invitation is sent.
				if(invitationDataDictionary.ContainsKey(account) && invitationDataDictionary[account] != null)
				{
					// An idle entry that already has a result is finished, whether cancelled,
					// timed out, accepted, declined or failed, so nothing is sent.
					if (invitationDataDictionary[account].invitationState == InvitationData.InvitationState.idle && invitationDataDictionary[account].invitationResult != InvitationData.InvitationResult.none)
					{
						Debug.Log("[SyncRTMUserMultipleInviteHandler][OnPropertyChangedCalback] Invitation is finished. Do not invite peer.");
						return;
					}
				// Sent to the owner id just read, on the handler's joined channel. The expiry is
				// not reset, so only the time left from InviteUsers remains.
				LocalInvitation localInvitation = InvitePeer(syncRTMUserInviteHandler.OwnerId, syncRTMUserInviteHandler.JoinedChannel, invitationDataDictionary[account].invitationContent);
                    invitationDataDictionary[account].localInvitation = localInvitation;
                } 
			}
			else if (evt.PropertyName == "OwnerStatus")
			{
                Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnPropertyChangedCalback] Owner status: {syncRTMUserInviteHandler.OwnerStatus}");
                if (syncRTMUserInviteHandler.OwnerStatus == OwnerStatus.Offline)
				{
					Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnPropertyChangedCalback] Channel {syncRTMUserInviteHandler.JoinedChannel} owner is offline.");
					// Only Offline releases the busy flag; other statuses leave any outstanding
					// lookup blocking the queue.
					isGettingAgoraUserId = false;
				}

				if(channelIdAndAccountDictionary.ContainsKey(syncRTMUserInviteHandler.JoinedChannel))
				{
					string account = channelIdAndAccountDictionary[syncRTMUserInviteHandler.JoinedChannel];
					if (!invitationDataDictionary.ContainsKey(account))
					{
						return;
					}
                    // Only cancelled or timed-out entries are skipped. Every other case, including
                    // still inviting or already accepted, declined or failed, queues the account
                    // again.
                    if (invitationDataDictionary[account].invitationState == InvitationData.InvitationState.idle)
                    {
						if (invitationDataDictionary[account].invitationResult == InvitationData.InvitationResult.cancelled
							|| invitationDataDictionary[account].invitationResult == InvitationData.InvitationResult.noResponse)
                        {
							Debug.Log("[SyncRTMUserMultipleInviteHandler][OnPropertyChangedCalback] Invitation is cancelled or expired. Do not get agora user id again.");
							return;
						}
                    }

					// No duplicate check, so the account may be queued several times.
					getAgoraUserIdQueue.Enqueue(account);
					if (getAgoraUserIdCoroutine == null)
					{
						getAgoraUserIdCoroutine = DoGetAgoraUserIdCoroutine();
						StartCoroutine(getAgoraUserIdCoroutine);
					}
				}
			}
		}


		private void OnJoinChannelSuccess(System.Object sender, EventArgs args)
		{

		}

		private void OnJoinChannelFail(System.Object sender, EventArgs args)
		{

		}

		private void OnConnectionConnected(System.Object sender, EventArgs args)
		{

		}
		private void OnConnectionDisconnected(System.Object sender, EventArgs args)
		{

		}

		private void OnOwnerLeftChannel(System.Object sender, string args)
		{

		}

		private void OnRTMAccepted(System.Object sender, string content)
		{

		}

		private void OnRTMCanceled(System.Object sender, DenyResponse response)
		{

		}

		private void OnLocalInvitationReceivedByPeerHandler(System.Object sender, SyncRTMCallHelper.OnLocalInvitationReceivedByPeerArgs args)
		{
			// Only logs; it does not change state.
			Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnLocalInvitationReceivedByPeerHandler] channel:{args.LocalInvitation.GetChannelId()}, callee:{args.LocalInvitation.GetCalleeId()}");
		}

        private void OnLocalInvitationCanceledHandler(System.Object sender, SyncRTMCallHelper.OnLocalInvitationCanceledArgs args)
		{
			// Only logs; the entry was already set to cancelled by CancelInvite, CancelAllInvite
			// or the expiry loop.
			Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnLocalInvitationCanceledHandler] channel:{ args.LocalInvitation.GetChannelId()}, callee:{args.LocalInvitation.GetCalleeId()}");
        }

        //called when failed to send invitation to callee
        private void OnLocalInvitationFailureHandler(System.Object sender, SyncRTMCallHelper.OnLocalInvitationFailureArgs args)
		{
			Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnLocalInvitationFailureHandler] channel:{args.LocalInvitation.GetChannelId()}, callee:{args.LocalInvitation.GetCalleeId()} error:{args.ErrorCode}");
			string channelId = args.LocalInvitation.GetChannelId();
			if (channelIdAndAccountDictionary.ContainsKey(channelId))
			{
				string account = channelIdAndAccountDictionary[channelId];
				if(invitationDataDictionary.ContainsKey(account) && invitationDataDictionary[account] != null && invitationDataDictionary[account].invitationState == InvitationData.InvitationState.inviting)
                {
					Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnLocalInvitationFailureHandler] {account} declined invitation.");
					invitationDataDictionary[account].invitationState = InvitationData.InvitationState.idle;
					invitationDataDictionary[account].invitationResult = InvitationData.InvitationResult.failure;
					invitationDataDictionary[account].localInvitation = null;
					onInviteationDeclined?.Invoke(account, invitationDataDictionary[account]);
				}
			}
		}

		// called when callee accepted invitation.
		private void OnLocalInvitationAcceptedHandler(System.Object sender, SyncRTMCallHelper.LocalInvitationAcceptedArgs args)
		{
			Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnLocalInvitationAcceptedHandler] channel:{args.LocalInvitation.GetChannelId()}, callee:{args.LocalInvitation.GetCalleeId()}");
			string channelId = args.LocalInvitation.GetChannelId();
			if (channelIdAndAccountDictionary.ContainsKey(channelId))
			{
				string account = channelIdAndAccountDictionary[channelId];
				if (invitationDataDictionary.ContainsKey(account) && invitationDataDictionary[account] != null && invitationDataDictionary[account].invitationState == InvitationData.InvitationState.inviting)
				{
					Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnLocalInvitationAcceptedHandler] {account} accepted invitation.");
					invitationDataDictionary[account].invitationState = InvitationData.InvitationState.idle;
					invitationDataDictionary[account].invitationResult = InvitationData.InvitationResult.accepted;
					invitationDataDictionary[account].localInvitation = null;
					onInviteationAccepted?.Invoke(account, invitationDataDictionary[account]);
				}
			}
		}

		// called when callee refused invitation.
		private void OnLocalInvitationRefusedHandler(System.Object sender, SyncRTMCallHelper.OnLocalInvitationRefusedArgs args)
		{
			Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnLocalInvitationRefusedHandler] channel:{args.LocalInvitation.GetChannelId()}, callee:{args.LocalInvitation.GetCalleeId()}");
			RefuseResponseToEnum(args.Response);
            string channelId = args.LocalInvitation.GetChannelId();
            if (channelIdAndAccountDictionary.ContainsKey(channelId))
            {
                string account = channelIdAndAccountDictionary[channelId];
                if (invitationDataDictionary.ContainsKey(account) && invitationDataDictionary[account] != null && invitationDataDictionary[account].invitationState == InvitationData.InvitationState.inviting)
                {
                    Debug.Log($"[SyncRTMUserMultipleInviteHandler][OnLocalInvitationAcceptedHandler] {account} declined invitation.");
                    invitationDataDictionary[account].invitationState = InvitationData.InvitationState.idle;
                    invitationDataDictionary[account].invitationResult = InvitationData.InvitationResult.declined;
                    invitationDataDictionary[account].localInvitation = null;
                    onInviteationDeclined?.Invoke(account, invitationDataDictionary[account]);
                }
            }
		}
		
        /// <summary>
        /// Enum.TryParse assigns its out argument whatever the outcome: a member name or numeric
        /// string gives that value, and any other input, including null, gives the enum's default
        /// value.
        /// </summary>
        private DenyResponse RefuseResponseToEnum(string response)
		{
			DenyResponse responseEnum = DenyResponse.Refused;
			try
			{
				Enum.TryParse(response, out responseEnum);
			}

			catch (Exception e)
			{
				Debug.Log(e.ToString());
			}
			return responseEnum;
		}
	}
}
