/*
 * Keeps one MultiplayerAvatarPredictor per remote player, keyed by player id, and moves pose data
 * both ways through NetworkManager. Incoming MULTIPLAYER_SYNC_PLAYER_TRANSFORM messages are
 * unpacked in ReceivedNetworkMessageCallback and pushed into the matching predictor.
 * GetOtherPlayerPose later reads the predicted values back out. Outbound, a coroutine samples the
 * local rig, head and controllers from VRSystem and sends them unreliably to the other players, at
 * an interval that grows as the online user count grows. Poses for ids with no predictor are
 * dropped, so RegisterOtherPlayersAvatar must come first. SetLocalPlayerId must precede
 * StartLocalPlayerPoseTracker, because the id is captured when the coroutine begins, and
 * subclasses extend the sync through three virtual hooks for custom data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting;

namespace CommonComponent.Multiplayer

{
    public class MultiplayerAvatarManager : MonoBehaviour
    {
        /// <summary>
        /// Entries are added only by RegisterOtherPlayersAvatar. They are removed, after their
        /// scene objects are destroyed, by UnregisterOtherPlayersAvatar or
        /// ClearAllOtherPlayersAvatar.
        /// </summary>
        private Dictionary<string, MultiplayerAvatarPredictor> multiplayerAvatarPredictors = new Dictionary<string, MultiplayerAvatarPredictor>();

        /// <summary>
        /// Handle of the running send coroutine, kept so StopCoroutine can stop that exact
        /// instance; it is not reset to null after stopping.
        /// </summary>
        private IEnumerator getAndSendLocalPlayerPoseCoroutine = null;

        /// <summary>
        /// Stamped into outgoing sync messages, but read only once, when the send coroutine starts,
        /// so a later change does not reach a coroutine already running.
        /// </summary>
        protected string localPlayerId = null;
        /// <summary>
        /// Seconds between sends. UpdateMessageSendingInterval overwrites it at the start of every
        /// loop pass, so a value set in the Inspector has no lasting effect while the coroutine
        /// runs.
        /// </summary>
        public float sendLocalPlayerPoseInterval = 0.1f;

        /// <summary>
        /// Reused buffers filled by GetLocalPlayerPose; the same instances are handed out on every
        /// call, so a caller that keeps them sees them change on the next sample.
        /// </summary>
        protected TransformData myRigTransform = new TransformData();

        protected TransformData myHeadTransform = new TransformData();
        protected TransformData myRightHandTransform = new TransformData();
        protected TransformData myLeftHandTransform = new TransformData();

        /// <summary>
        /// Reused output buffers for GetOtherPlayerPose, shared by all remote players. The data
        /// returned for one player is overwritten by the next call for any player, so copy it
        /// before calling again.
        /// </summary>
        protected TransformData otherPlayerRigData = new TransformData();
        protected TransformData otherPlayerHeadData = new TransformData();
        protected TransformData otherPlayerLeftHandData = new TransformData();
        protected TransformData otherPlayerRightHandData = new TransformData();

        /// <summary>
        /// Stops the send coroutine if one was started; the handle is still set after
        /// StopLocalPlayerPoseTracker, so this may stop it a second time.
        /// </summary>
        private void OnDestroy()
        {
            if (getAndSendLocalPlayerPoseCoroutine != null)
            {
                StopCoroutine(getAndSendLocalPlayerPoseCoroutine);
            }
        }

        public void SetLocalPlayerId(string playerId)
        {
            localPlayerId = playerId;
        }

        /// <summary>
        /// If NetworkManager has no instance yet, nothing is subscribed and nothing retries, so
        /// call this after the network manager exists; StopListeningNetworkManagerEvent removes the
        /// same method group.
        /// </summary>
        public void StartListeningNetworkManagerEvent()
        {
            if (NetworkManager.instance != null)
            {
                NetworkManager.instance.StartListenOnReceivedMessageEvent(ReceivedNetworkMessageCallback);
            }
        }

        public void StopListeningNetworkManagerEvent()
        {
            if (NetworkManager.instance != null)
            {
                NetworkManager.instance.StopListenOnReceivedMessageEvent(ReceivedNetworkMessageCallback);
            }
        }

        /// <summary>
        /// A repeated id keeps the existing predictor and returns early, so that player's
        /// prediction state is not reset.
        /// </summary>
        public void RegisterOtherPlayersAvatar(string playerId)
        {
            Debug.Log("[MultiplayerAvatarManager][RegisterOtherPlayersAvatar] Register avatar of player " + playerId);
            MultiplayerAvatarPredictor predictor = new MultiplayerAvatarPredictor(playerId);
            if (multiplayerAvatarPredictors.ContainsKey(playerId))
            {
                Debug.Log("[MultiplayerAvatarManager][RegisterOtherPlayersAvatar] Already registered.");
                return;
            }
            multiplayerAvatarPredictors.Add(playerId, predictor);
        }

        /// <summary>
        /// Unknown ids are ignored; ClearObjects runs before Remove so the predictor's scene
        /// objects are destroyed while it is still reachable.
        /// </summary>
        public void UnregisterOtherPlayersAvatar(string playerId)
        {
            Debug.Log("[MultiplayerAvatarManager][UnregisterOtherPlayersAvatar] Unregister avatar of player " + playerId);
            if (multiplayerAvatarPredictors.ContainsKey(playerId))
            {
                multiplayerAvatarPredictors[playerId].ClearObjects();
                multiplayerAvatarPredictors.Remove(playerId);
            }
        }

        /// <summary>
        /// Hook for subclasses: the returned dictionary goes into every outgoing sync message as
        /// custom data. The base returns null.
        /// </summary>
        public virtual Dictionary<MultiplayerAvatarCustomDataKey, object> GetLocalPlayerCustomSyncData()
        {
            return null;
        }

        /// <summary>
        /// Hook called by UpdateOtherPlayersAvatarPose with the custom data received for a
        /// registered player, only when that data has at least one entry; the base ignores it.
        /// </summary>
        public virtual void SetOtherPlayerCustomSyncData(string playerId, Dictionary<MultiplayerAvatarCustomDataKey, object> customData)
        {
            ;
        }

        /// <summary>
        /// Applies one received pose to that player's predictor. Ids with no registered predictor
        /// are dropped silently, so poses that arrive before RegisterOtherPlayersAvatar are lost.
        /// Each part is optional: a null part leaves that part's predictor untouched.
        /// </summary>
        public void UpdateOtherPlayersAvatarPose(string playerId, TransformData rigData, TransformData headData, TransformData lHandData, TransformData rHandData, Dictionary<MultiplayerAvatarCustomDataKey, object> customData)
        {
            if (multiplayerAvatarPredictors.ContainsKey(playerId))
            {
                // The rig goes first because the head and hand setters turn world poses into poses
                // local to the received rig object. This order makes them relative to the rig just
                // received rather than the previous one.
                if (rigData != null)
                {
                    multiplayerAvatarPredictors[playerId].SetCurrentCameraRigPosition(rigData.position);
                    multiplayerAvatarPredictors[playerId].SetCurrentCameraRigRotation(rigData.rotation);
                    multiplayerAvatarPredictors[playerId].SetCurrentCameraRigScale(rigData.scale);
                }

                if (headData != null)
                {
                    multiplayerAvatarPredictors[playerId].SetCurrentHeadPosition(headData.position);
                    multiplayerAvatarPredictors[playerId].SetCurrentHeadRotation(headData.rotation);
                    multiplayerAvatarPredictors[playerId].SetCurrentHeadScale(headData.scale);
                }

                if (lHandData != null)
                {
                    multiplayerAvatarPredictors[playerId].SetCurrentLeftHandPosition(lHandData.position);
                    multiplayerAvatarPredictors[playerId].SetCurrentLeftHandRotation(lHandData.rotation);
                    multiplayerAvatarPredictors[playerId].SetCurrentLeftHandScale(lHandData.scale);
                }

                if (rHandData != null)
                {
                    multiplayerAvatarPredictors[playerId].SetCurrentRightHandPosition(rHandData.position);
                    multiplayerAvatarPredictors[playerId].SetCurrentRightHandRotation(rHandData.rotation);
                    multiplayerAvatarPredictors[playerId].SetCurrentRightHandScale(rHandData.scale);
                }

                if (customData != null && customData.Count > 0)
                {
                    SetOtherPlayerCustomSyncData(playerId, customData);
                }
            }
        }

        /// <summary>
        /// Returns false, with all four outputs null, for an unknown id or a null entry. Otherwise
        /// it returns true, even when every output is null because no part's predictor is valid
        /// yet. The out order is left hand before right hand, the reverse of GetLocalPlayerPose.
        /// </summary>
        public bool GetOtherPlayerPose(string playerId, out TransformData rigData, out TransformData headData, out TransformData lhandData, out TransformData rHandData)
        {
            MultiplayerAvatarPredictor predictor = null;

            rigData = null;
            headData = null;
            lhandData = null;
            rHandData = null;
            if (multiplayerAvatarPredictors.TryGetValue(playerId, out predictor))
            {
                if (predictor == null)
                {
                    return false;
                }

                // The rig is read first because the head and hand getters place their values under
                // the smoothed rig object, which this block moves. Reading them first would use
                // the previous rig pose.
                if (predictor.IsCameraRigPredictorValid())
                {
                    otherPlayerRigData.timestamp = predictor.GetCameraRigPredictorTimestamp();
                    otherPlayerRigData.position = predictor.GetCameraRigSmoothedPosition();
                    otherPlayerRigData.rotation = predictor.GetCameraRigSmoothedRotation();
                    otherPlayerRigData.scale = predictor.GetCameraRigSmoothedScale();
                    rigData = otherPlayerRigData;
                }

                if (predictor.IsHeadPredictorValid())
                {
                    otherPlayerHeadData.timestamp = predictor.GetHeadPredictorTimestamp();
                    otherPlayerHeadData.position = predictor.GetHeadSmoothedPosition();
                    otherPlayerHeadData.rotation = predictor.GetHeadSmoothedRotation();
                    otherPlayerHeadData.scale = predictor.GetHeadSmoothedScale();
                    headData = otherPlayerHeadData;
                }

                if (predictor.IsLeftHandPredictorValid())
                {
                    otherPlayerLeftHandData.timestamp = predictor.GetLeftHandPredictorTimestamp();
                    otherPlayerLeftHandData.position = predictor.GetLeftHandSmoothedPosition();
                    otherPlayerLeftHandData.rotation = predictor.GetLeftHandSmoothedRotation();
                    otherPlayerLeftHandData.scale = predictor.GetLeftHandSmoothedScale();
                    lhandData = otherPlayerLeftHandData;
                }

                if (predictor.IsRightHandPredictorValid())
                {
                    otherPlayerRightHandData.timestamp = predictor.GetRightHandPredictorTimestamp();
                    otherPlayerRightHandData.position = predictor.GetRightHandSmoothedPosition();
                    otherPlayerRightHandData.rotation = predictor.GetRightHandSmoothedRotation();
                    otherPlayerRightHandData.scale = predictor.GetRightHandSmoothedScale();
                    rHandData = otherPlayerRightHandData;
                }

                // Runs last, so a subclass may replace or null any of the four outputs built
                // above.
                GetOtherPlayerCustomSyncData(playerId, ref rigData, ref headData, ref lhandData, ref rHandData);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the predictors' source values instead of their current ones, for the rig
        /// position and the head only. A part whose predictor is not valid keeps its default (zero
        /// vector, identity rotation), so a true result does not guarantee real values.
        /// </summary>
        public bool GetOtherPlayerSourceDataPose(string playerId, out Vector3 rigPos, out Vector3 headPos, out Quaternion headRot)
        {
            MultiplayerAvatarPredictor predictor = null;

            rigPos = Vector3.zero;
            headPos = Vector3.zero;
            headRot = Quaternion.identity;
            if (multiplayerAvatarPredictors.TryGetValue(playerId, out predictor))
            {
                if (predictor == null)
                {
                    return false;
                }

                if (predictor.IsCameraRigPredictorValid())
                {
                    rigPos = predictor.GetCameraRigSourcePosition();
                }

                // The head source position is placed under the received rig object, which holds
                // the last received rig pose, not the value from the rig predictor.
                if (predictor.IsHeadPredictorValid())
                {
                    headPos = predictor.GetHeadSourcePosition();
                    headRot = predictor.GetHeadSourceRotation();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Entries are cleared after the loop because removing them inside the foreach would
        /// invalidate the enumerator.
        /// </summary>
        public void ClearAllOtherPlayersAvatar()
        {
            Debug.Log("[MultiplayerAvatarManager][ClearAllOtherPlayersAvatar]");
            foreach (KeyValuePair<string, MultiplayerAvatarPredictor> pair in multiplayerAvatarPredictors)
            {
                pair.Value.ClearObjects();
            }
            multiplayerAvatarPredictors.Clear();
        }

        /// <summary>
        /// Only sync-transform messages are handled. Each one is unpacked into a new message object
        /// and routed through UpdateOtherPlayersAvatarPose, so senders with no registered predictor
        /// are ignored.
        /// </summary>
        private void ReceivedNetworkMessageCallback(MessageInfo message)
        {
            if (message.messageId == (int)NetworkMessageId.MULTIPLAYER_SYNC_PLAYER_TRANSFORM)
            {
                MultiplayerSyncPlayerTransformMessage syncMsg = new MultiplayerSyncPlayerTransformMessage();
                syncMsg.UnPackBytesData(message.data);
                UpdateOtherPlayersAvatarPose(syncMsg.playerId, syncMsg.cameraRigTransformData, syncMsg.headTransformData, syncMsg.leftHandTransformData,
                                             syncMsg.rightHandTransformData, syncMsg.customTransformData);
            }
        }

        /// <summary>
        /// Returns false only when VRSystem has no instance. Otherwise it returns true, with each
        /// part null when its source object is missing or its controller is not ready. The out
        /// order is rig, head, right hand, left hand.
        /// </summary>
        protected virtual bool GetLocalPlayerPose(out TransformData rigTransform, out TransformData headTransform, out TransformData rhandTransform, out TransformData lHandTransform)
        {
            rigTransform = null;
            headTransform = null;
            rhandTransform = null;
            lHandTransform = null;

            if (VRSystem.instance == null)
            {
                return false;
            }

            if (VRSystem.instance.CameraRigRoot != null && VRSystem.instance.CameraRigRoot.gameObject != null)
            {
                myRigTransform.position = VRSystem.instance.CameraRigRoot.gameObject.transform.position;
                myRigTransform.rotation = VRSystem.instance.CameraRigRoot.gameObject.transform.rotation;
                // Scale is the local scale, while position and rotation are world values.
                myRigTransform.scale = VRSystem.instance.CameraRigRoot.gameObject.transform.localScale;
                rigTransform = myRigTransform;
            }

            if (VRSystem.instance.HmdManager != null && VRSystem.instance.HmdManager.CameraEyeObj != null)
            {
                myHeadTransform.position = VRSystem.instance.HmdManager.CameraEyeObj.transform.position;
                myHeadTransform.rotation = VRSystem.instance.HmdManager.CameraEyeObj.transform.rotation;
                myHeadTransform.scale = VRSystem.instance.HmdManager.CameraEyeObj.transform.localScale;
                headTransform = myHeadTransform;
            }

            if (VRSystem.instance.RightControllerManager != null && VRSystem.instance.RightControllerManager.IsReady())
            {
                myRightHandTransform.position = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                myRightHandTransform.rotation = VRSystem.instance.RightControllerManager.ControllerObj.transform.rotation;
                myRightHandTransform.scale = VRSystem.instance.RightControllerManager.ControllerObj.transform.localScale;
                rhandTransform = myRightHandTransform;
            }

            if (VRSystem.instance.LeftControllerManager != null && VRSystem.instance.LeftControllerManager.IsReady())
            {
                myLeftHandTransform.position = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                myLeftHandTransform.rotation = VRSystem.instance.LeftControllerManager.ControllerObj.transform.rotation;
                myLeftHandTransform.scale = VRSystem.instance.LeftControllerManager.ControllerObj.transform.localScale;
                lHandTransform = myLeftHandTransform;
            }

            return true;
        }

        /// <summary>
        /// Each call starts a new coroutine and replaces the stored handle, so
        /// StopLocalPlayerPoseTracker stops only the one started last; stop before starting again.
        /// </summary>
        public void StartLocalPlayerPoseTracker()
        {
            getAndSendLocalPlayerPoseCoroutine = GetAndSendLocalPlayerPose();
            StartCoroutine(getAndSendLocalPlayerPoseCoroutine);
        }

        public void StopLocalPlayerPoseTracker()
        {
            if (getAndSendLocalPlayerPoseCoroutine != null)
            {
                StopCoroutine(getAndSendLocalPlayerPoseCoroutine);
            }
        }

        /// <summary>
        /// For example, 50 online users give 0.125 s (8 sends a second) in VR mode and 0.25 s (4 a
        /// second) in non-VR mode; 120 users give 0.25 s and 0.5 s.
        /// </summary>
        private void UpdateMessageSendingInterval()
        {
            int userCount = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length;
            if (VRSystem.instance.IsNonVRMode)
            {
                if (userCount <= 40)
                {
                    sendLocalPlayerPoseInterval = 0.1f;
                }
                else if (userCount <= 100)
                {
                    sendLocalPlayerPoseInterval = 0.25f;
                }
                else
                {
                    sendLocalPlayerPoseInterval = 0.5f;
                }
            }
            else
            {
                if (userCount <= 40)
                {
                    sendLocalPlayerPoseInterval = 0.1f;
                }
                else if (userCount <= 60)
                {
                    sendLocalPlayerPoseInterval = 0.125f;
                }
                else if (userCount <= 80)
                {
                    sendLocalPlayerPoseInterval = 0.16666f;
                }
                else if (userCount <= 100)
                {
                    sendLocalPlayerPoseInterval = 0.2f;
                }
                else
                {
                    sendLocalPlayerPoseInterval = 0.25f;
                }
            }
        }

        /// <summary>
        /// The two message objects are built once and reused on every pass, with only their pose
        /// fields and data refreshed. Each pass recomputes the interval and then waits that long
        /// whether it sent or not.
        /// </summary>
        private IEnumerator GetAndSendLocalPlayerPose()
        {
            Debug.Log("[MultiplayerAvatarManager][GetAndSendLocalPlayerPose] Enter coroutine.");
            // The player id is bound here, when StartCoroutine first runs the body.
            MultiplayerSyncPlayerTransformMessage syncMsg = new MultiplayerSyncPlayerTransformMessage(localPlayerId);
            MessageInfo msg = new MessageInfo();
            msg.targets = NetworkTargets.OTHERS;
            msg.messageId = (int)NetworkMessageId.MULTIPLAYER_SYNC_PLAYER_TRANSFORM;

            while (true)
            {
                TransformData myOriginRigData = null;
                TransformData myOriginHeadData = null;
                TransformData myOriginRhandData = null;
                TransformData myOriginLhandData = null;

                UpdateMessageSendingInterval();
                // With at most one player in the game there is nobody to send to, so the pass only
                // waits.
                if (NetworkManager.instance.GetCurrentPlayerNumberInGame() <= 1)
                {
                    yield return new WaitForSeconds(sendLocalPlayerPoseInterval);
                }
                else if (!GetLocalPlayerPose(out myOriginRigData, out myOriginHeadData, out myOriginRhandData, out myOriginLhandData))
                {
                    yield return new WaitForSeconds(sendLocalPlayerPoseInterval);
                }
                else
                {
                    syncMsg.cameraRigTransformData = myOriginRigData;
                    syncMsg.headTransformData = myOriginHeadData;
                    // Right hand is the third out value of GetLocalPlayerPose and left hand the
                    // fourth, matched here to the message fields.
                    syncMsg.rightHandTransformData = myOriginRhandData;
                    syncMsg.leftHandTransformData = myOriginLhandData;
                    syncMsg.customTransformData = GetLocalPlayerCustomSyncData();
                    if (NetworkManager.instance != null)
                    {
                        msg.data = syncMsg.PackDataToBytes(null);
                        // Sent unreliably to the other players; nothing here resends a lost pose,
                        // and the next pass sends a newer one.
                        NetworkManager.instance.SendMessageUnreliable(msg, false);
                    }
                    yield return new WaitForSeconds(sendLocalPlayerPoseInterval);
                }
            }
        }

        /// <summary>
        /// Hook called at the end of GetOtherPlayerPose; a subclass may replace or clear any of the
        /// four outputs for the given player. The base leaves them as they are.
        /// </summary>
        protected virtual void GetOtherPlayerCustomSyncData(string playerId, ref TransformData rigData, ref TransformData headData, ref TransformData lHandData, ref TransformData rHandData)
        {
            ;
        }
    }
}
