using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.AvatarCollider;
using VRMeeting.Multiplayer;
using Newtonsoft.Json;

using CommonComponent;
using VRAvatar.AvatarCreator;

using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting
{
    /// <summary>
    /// Detects a raised-hand touch between the local avatar and another player, agrees on one
    /// effect size over the network, and shows the effect when the trigger message arrives.
    /// </summary>
    public class VRMeetingHighFiveManager : MonoBehaviour
    {
        public float effectDuration = 3;
        public float effectSizeThreshold;
        public int speedRecordSize;
        public GameObject effectSmallPrefab;
        public GameObject effectLargePrefab;

        /// <summary>
        /// Keeps a sliding window of per-frame velocities for the object it is attached to. After
        /// each Update it holds at most speedRecordSize samples, dropping the oldest first.
        /// </summary>
        public class SpeedRecorder : MonoBehaviour
        {
            private Vector3 prevPos;
            public int speedRecordSize;
            public List<Vector3> recordedSpeedValues = new List<Vector3>();
            /// <summary>
            /// Plain mean of the window. For example, samples (0,1,0), (0,2,0) and (0,3,0) give
            /// (0,2,0).
            /// </summary>
            public Vector3 avgSpeed {
                get{
                    Vector3 tmpAvgSpeed = Vector3.zero;
                    for (int i = 0; i < recordedSpeedValues.Count; i++)
                    {
                            tmpAvgSpeed += recordedSpeedValues[i];
                    }
                    return tmpAvgSpeed / recordedSpeedValues.Count;
                }
            }

            private void Start() {
                // Seeded here so the first Update measures movement from the start position, not
                // from the origin.
                prevPos = gameObject.transform.position;
            }
            private void Update() {
                var currentPos = gameObject.transform.position;
                // Units per second. For example, moving 0.02 along x in a 0.01 s frame gives
                // (2,0,0).
                var currentSpeed = (currentPos - prevPos) / Time.deltaTime;
                recordedSpeedValues.Add(currentSpeed);
                if (recordedSpeedValues.Count > speedRecordSize)
                {
                    recordedSpeedValues.RemoveAt(0);
                }
                prevPos = currentPos;
            }
        }

        VRMeetingHighFiveManager.SpeedRecorder speedRecorderL;
        VRMeetingHighFiveManager.SpeedRecorder speedRecorderR;

        void Awake()
        {
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnAvatarCreate);
            EventBus.StartListeningEvent<DestroyAvatarEvent>(OnAvatarDestroy);
            EventBus.StartListeningEvent<VRMeetingMultiplayerCheckHighFiveSpeedEvent>(OnReceiveCheckHighFiveSpeed);
            EventBus.StartListeningEvent<VRMeetingMultiplayerTriggerHighFiveEvent>(OnReceiveTriggerHighFive);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnAvatarCreate);
            EventBus.StopListeningEvent<DestroyAvatarEvent>(OnAvatarDestroy);
            EventBus.StopListeningEvent<VRMeetingMultiplayerCheckHighFiveSpeedEvent>(OnReceiveCheckHighFiveSpeed);
            EventBus.StopListeningEvent<VRMeetingMultiplayerTriggerHighFiveEvent>(OnReceiveTriggerHighFive);
        }

        private void OnAvatarCreate(CreateAvatarEvent avatarLoadedEvent)
        {
            // Only the local avatar gets collision handlers and speed recorders; the other
            // player's speed arrives inside the check message.
            if (avatarLoadedEvent.isLocal)
            {
                VRMeetingAvatar vrMeetingAvatar = VRMeetingAvatarManager.instance.SelfAvatar;
                AvatarBase vrAvatarAvatar = avatarLoadedEvent.avatar.GetComponent<AvatarBase>();
                // All four own-hand/other-hand pairs go to one handler, which works out the sides
                // from the collider types.
                vrMeetingAvatar.colliderManager.RegisterCollideEvent(AvatarColliderType.LeftHandCollider, AvatarColliderType.LeftHandCollider, OnCollideOthersHand);
                vrMeetingAvatar.colliderManager.RegisterCollideEvent(AvatarColliderType.LeftHandCollider, AvatarColliderType.RightHandCollider, OnCollideOthersHand);
                vrMeetingAvatar.colliderManager.RegisterCollideEvent(AvatarColliderType.RightHandCollider, AvatarColliderType.LeftHandCollider, OnCollideOthersHand);
                vrMeetingAvatar.colliderManager.RegisterCollideEvent(AvatarColliderType.RightHandCollider, AvatarColliderType.RightHandCollider, OnCollideOthersHand);
                speedRecorderL = vrAvatarAvatar.LeftHandBone.gameObject.AddComponent<SpeedRecorder>();
                speedRecorderR = vrAvatarAvatar.RightHandBone.gameObject.AddComponent<SpeedRecorder>();
                // Copied once at creation, so later changes to speedRecordSize do not reach
                // existing recorders.
                speedRecorderL.speedRecordSize = speedRecordSize;
                speedRecorderR.speedRecordSize = speedRecordSize;
            }
        }

        private void OnAvatarDestroy(DestroyAvatarEvent avatarLoadedEvent)
        {
            if (avatarLoadedEvent.isLocal)
            {
                VRMeetingAvatar vrAvatar = VRMeetingAvatarManager.instance.SelfAvatar;
                if (null != vrAvatar && null != vrAvatar.colliderManager)
                {
                    vrAvatar.colliderManager.UnregisterCollideEvent(AvatarColliderType.LeftHandCollider, AvatarColliderType.LeftHandCollider, OnCollideOthersHand);
                    vrAvatar.colliderManager.UnregisterCollideEvent(AvatarColliderType.LeftHandCollider, AvatarColliderType.RightHandCollider, OnCollideOthersHand);
                    vrAvatar.colliderManager.UnregisterCollideEvent(AvatarColliderType.RightHandCollider, AvatarColliderType.LeftHandCollider, OnCollideOthersHand);
                    vrAvatar.colliderManager.UnregisterCollideEvent(AvatarColliderType.RightHandCollider, AvatarColliderType.RightHandCollider, OnCollideOthersHand);
                }
                speedRecorderL = null;
                speedRecorderR = null;
            }
        }

        void OnCollideOthersHand(AvatarColliderType selfColliderType, string otherAvatarUserId, AvatarColliderType otherAvatarCollider, TouchState touchState)
        {
            // Only the first frame of contact counts, so a held touch triggers at most once.
            if(touchState != TouchState.TouchStart)
            {
                return;
            }

            var selfAvatar = VRMeetingAvatarManager.instance.SelfAvatar;
            VRMeetingHighFiveManager.SpeedRecorder speedRecorder = null;
            VRMeetingAvatar otherPlayerAvatar = null;
            bool isOtherHandRight = false;

            // Touches with an avatar not listed in OtherPlayersAvatars are ignored.
            if(!VRMeetingAvatarManager.instance.OtherPlayersAvatars.TryGetValue(otherAvatarUserId, out otherPlayerAvatar))
            {
                return;
            }
            // A hand counts only when it is raised to at least its owner's HMD height, and both
            // touching hands must pass.
            switch (otherAvatarCollider)
            {
                case AvatarColliderType.LeftHandCollider:
                    if(otherPlayerAvatar.leftController.position.y < otherPlayerAvatar.hmd.position.y)
                    {
                        return;
                    }
                    break;
                case AvatarColliderType.RightHandCollider:
                    if(otherPlayerAvatar.rightController.position.y < otherPlayerAvatar.hmd.position.y)
                    {
                        return;
                    }
                    isOtherHandRight = true;
                    break;
            }
            switch (selfColliderType)
            {
                case AvatarColliderType.LeftHandCollider:
                    if(selfAvatar.leftController.position.y < selfAvatar.hmd.position.y)
                    {
                        return;
                    }
                    speedRecorder = speedRecorderL;
                    // Haptics fire once both height checks pass and before the initiator check, so
                    // both players feel the touch.
                    VRSystem.instance.LeftControllerManager.HapticPulse(0.05f);
                    break;
                case AvatarColliderType.RightHandCollider:
                    if(selfAvatar.rightController.position.y < selfAvatar.hmd.position.y)
                    {
                        return;
                    }
                    speedRecorder = speedRecorderR;
                    VRSystem.instance.RightControllerManager.HapticPulse(0.05f);
                    break;
                default:
                    return;
            }

            //High five logic
            //Get the one with larger id as initiator (in case both players will trigger highfive event)
            if(VRMeetingDataManager.instance.UsersData.Me.Profile.Id.CompareTo(otherAvatarUserId) > 0)
            {
                // Both clients see the same touch. Only the client whose user id sorts after the
                // other's sends, so each touch yields one check message; equal ids send nothing.
                if(VRMeetingMultiplayerManager.instance != null)
                {
                    // isOtherHandRight tells the receiver which of its own hands was touched.
                    VRMeetingMultiplayerManager.instance.SendCheckHighFiveSpeedMessage(otherAvatarUserId, speedRecorder.avgSpeed, isOtherHandRight);
                }
                
            }
        }

        private void OnReceiveCheckHighFiveSpeed(VRMeetingMultiplayerCheckHighFiveSpeedEvent evt)
        {
            // Receiver side: compares the initiator's average hand velocity with that of its own
            // touched hand.
            var speedRecorder = evt.otherHandSide ? speedRecorderR : speedRecorderL;
            var speed1 = evt.initiatorAvgHandSpeed;
            var speed2 = speedRecorder.avgSpeed;
            // Relative velocity decides the size. For example, (0,0,2) against (0,0,-1.5) differs
            // by 3.5; with a threshold of 3 that gives 1, and anything at or below the threshold
            // gives 0.
            var exportedEffectSize = (speed1 - speed2).magnitude > effectSizeThreshold ? 1 : 0;

            if (VRMeetingMultiplayerManager.instance != null)
            {
                // The effect is placed at the receiving player's hand pose and addressed with the
                // initiator's id.
                VRMeetingMultiplayerManager.instance.SendTriggerHighFiveMessage(evt.senderPlayerId, speedRecorder.transform.position,
                speedRecorder.transform.rotation, exportedEffectSize);
            }
        }

        private void OnReceiveTriggerHighFive(VRMeetingMultiplayerTriggerHighFiveEvent evt)
        {
            // Sizes other than the two enum values show nothing.
            switch (evt.effectSize)
            {
                case (int)HighFiveEffectSizeType.Small:
                    StartCoroutine(ShowHighFiveEffect(effectSmallPrefab, evt.effectPos, evt.effectRot, evt.effectSize));
                    break;
                case (int)HighFiveEffectSizeType.Large:
                    StartCoroutine(ShowHighFiveEffect(effectLargePrefab, evt.effectPos, evt.effectRot, evt.effectSize));
                    break;
            }
        }

        IEnumerator ShowHighFiveEffect(GameObject prefab, Vector3 pos, Quaternion rot, int effectSize)
        {
            var go = GameObject.Instantiate(prefab, pos, rot);
            VRMeetingSfxAudioPlayer.PlayHighFiveClapSound.Invoke(go);
            // The clap plays for every size; any nonzero size gets the big sound.
            if(effectSize == 0)//HighFiveEffectSizeType.Small
            {
                VRMeetingSfxAudioPlayer.PlayHighFiveSmallSound.Invoke(go);
            }
            else
            {
                VRMeetingSfxAudioPlayer.PlayHighFiveBigSound.Invoke(go);
            }
            // Uses scaled game time. The instance is destroyed only if this component keeps
            // running the coroutine for the whole duration.
            yield return new WaitForSeconds(effectDuration);
            Destroy(go);
        }
    }//class VRMeetingHighFiveManager
}// namespace VRMeeting
