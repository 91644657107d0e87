/*
 * Throttles an avatar's inverse kinematics so it runs once every N frames, and smooths the frames
 * in between. SetAvatar must be called first; until then Update does nothing. After a five-second
 * delay, each Update measures hand-controller speed, the distance to the viewer's camera and
 * whether the avatar is behind the viewer, and picks N from these (only for remote avatars). It
 * then turns the IK execution-order component on only on frames where the frame count modulo N
 * equals this instance's phase slot. A static table shared by all instances counts how many
 * avatars use each phase of each N, so a new avatar takes the least-used phase and IK work is
 * spread across frames. After each solver update the bone pose is recorded, and every LateUpdate
 * writes it back, blended from the previously applied pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    public class AdaptiveIKFrequencyAdjuster : MonoBehaviour
    {
        /// <summary>
        /// Result of AnalyzeCurrentViewFrustumState; OutsideFrustum makes AutoAdjustIkFrequency
        /// skip the distance tiers.
        /// </summary>
        enum ViewFrustumState
        {
            InsideFrustum = 0,
            OutsideFrustum = 1,
        }

        /// <summary>
        /// Largest period, in frames, that gets phase counters in the shared table. Periods outside
        /// 2 to 100 are not counted and always get phase 0.
        /// </summary>
        public static readonly int SupportedMinFrequencyInFrameCount = 100;
        /// <summary>
        /// Static, so shared by every instance. Entry m holds one usage counter per phase of an
        /// m-frame period; for example, entry 4 has counters for phases 0 to 3. It is built once by
        /// InitBucket and changed only by AddToBucket and RemoveFromBucket.
        /// </summary>
        static List<List<int>> BucketDataList = null;

        // IK update frequency = Update frequency / ikFrequencyInFrameCount, example: 100 / 5 = 20 Hz
        [SerializeField] int ikFrequencyInFrameCount = 1;
        // Adaptively adjust the IK frequency according to the distance and controller speed
        [SerializeField] bool autoAdjust = true;
        /// <summary>
        /// Fraction of the remaining gap covered each LateUpdate when blending toward the recorded
        /// pose. With 0.5, the bones are 50%, 75% and 87.5% of the way there after one, two and
        /// three frames. A value of exactly 1 makes the blend a direct copy.
        /// </summary>
        [SerializeField] float lerpSpeed = 0.5f;
        /// <summary>
        /// Phase slot within the current period on which IK may run. RemoveFromBucket relies on it
        /// still naming the counter that AddToBucket incremented.
        /// </summary>
        [SerializeField] int executeBucketId;

        /// <summary>
        /// Stays null until SetAvatar is called, which keeps Update a no-op.
        /// </summary>
        VRAvatar.VRAvatarController avatarController;
        /// <summary>
        /// Enabled or disabled each frame by UpdateIkComponentState to let the IK run or hold it
        /// back.
        /// </summary>
        RootMotion.FinalIK.IKExecutionOrder executionOrder;

        Vector3 prevLeftControllerPosition;
        Vector3 prevRightControllerPosition;
        /// <summary>
        /// Last ten per-frame speed samples for each hand. The running totals below are kept beside
        /// them so the average needs no re-summing.
        /// </summary>
        Queue<float> leftControllerSpeedQueue = new Queue<float>();
        Queue<float> rightControllerSpeedQueue = new Queue<float>();
        float totalLeftControllerSpeed;
        float totalRightControllerSpeed;
        float distanceFromMe;
        float avgLeftControllerSpeed;
        float avgRightControllerSpeed;
        ViewFrustumState currentViewFrustumState;

        /// <summary>
        /// True on frames where IK is turned off; RecordBoneRotationAndPosition then keeps the last
        /// recorded pose instead of sampling a new one.
        /// </summary>
        bool ikDisabled;
        Transform hipboneTransform;
        Transform[] allBoneTransforms;
        /// <summary>
        /// Pose captured after the last IK solve, indexed like allBoneTransforms; LateUpdate blends
        /// toward it.
        /// </summary>
        Quaternion[] allBoneRotations;
        Vector3[] allBonePositions;
        Vector3 hipBonePosition;
        /// <summary>
        /// Pose actually applied in the previous LateUpdate, which is the starting point of each
        /// blend.
        /// </summary>
        Quaternion[] prevAllBoneRotations;
        Vector3[] prevAllBonePositions;
        Vector3 prevHipBonePosition;
        /// <summary>
        /// Camera from the 2D menu canvas in non-VR mode, found once and then cached. While it is
        /// null, the VR headset camera is treated as the viewer.
        /// </summary>
        Transform viewCameraTransform;

        int curFrame;
        /// <summary>
        /// Set five seconds after Awake by DelayAdaptive; auto-adjustment waits for it.
        /// </summary>
        bool delayTimerEnd;
        /// <summary>
        /// While any of these three flags is set, avatars behind the viewer keep a 3-frame period
        /// instead of 100.
        /// </summary>
        bool screenCaptureToolOpened;
        bool virtualWebcamOpened;
        bool spectatorCameraOpened;

        // For debug
        public int IkFrequencyInFrameCount
        {
            get => ikFrequencyInFrameCount;
            // The old period must be removed before the field changes, because RemoveFromBucket
            // uses the old period together with executeBucketId to find the counter to decrement.
            // AddToBucket then claims a phase for the new period.
            set
            {
                RemoveFromBucket(ikFrequencyInFrameCount);
                ikFrequencyInFrameCount = value;
                AddToBucket(ikFrequencyInFrameCount);
            }
        }

        // For debug
        public bool AutoAdjust
        {
            set => autoAdjust = value;
        }

        void Awake()
        {
            // InitBucket builds the shared table only for the first instance. Every instance then
            // claims a phase for its starting period.
            InitBucket();
            AddToBucket(ikFrequencyInFrameCount);

            StartCoroutine(DelayAdaptive());

            // Reads the current state of the capture tools here, because the events subscribed in
            // OnEnable only report later changes.
            virtualWebcamOpened = ConferenceCall.VRMeetingConferenceCallManager.instance.IsVirtualWebcamEnable;
            screenCaptureToolOpened = ScreenCapture.ScreenCaptureDevice.IsScreenCaptureToolOpened;
            spectatorCameraOpened = DebugFunctions.ScreenCapturer.IsSpectatorCameraEnabled;
        }

        void OnEnable()
        {
            // OnDisable removes these same five subscriptions, so the flags stop tracking changes
            // while the component is disabled.
            CommonComponent.EventBus.StartListeningEvent<Events.AvatarEvents.DebugAvatarIkFrequencyEvent>(OnDebugAvatarFrequency);

            CommonComponent.EventBus.StartListeningEvent<Events.ScreenCapture.CreateScreenCaptureToolEvent>(OnScreenCaptureToolOpened);
            CommonComponent.EventBus.StartListeningEvent<Events.ScreenCapture.DestroyScreenCaptureToolEvent>(OnScreenCaptureToolClosed);

            CommonComponent.EventBus.StartListeningEvent<Events.ConferenceCall.VirtualWebcamEnableEvent>(OnVirtualWebcamEnabledOrDisabled);

            CommonComponent.EventBus.StartListeningEvent<Events.UI.SpectatorCameraActiveEvent>(OnSpectatorCameraEnabledOrDisabled);
        }

        void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<Events.AvatarEvents.DebugAvatarIkFrequencyEvent>(OnDebugAvatarFrequency);

            CommonComponent.EventBus.StopListeningEvent<Events.ScreenCapture.CreateScreenCaptureToolEvent>(OnScreenCaptureToolOpened);
            CommonComponent.EventBus.StopListeningEvent<Events.ScreenCapture.DestroyScreenCaptureToolEvent>(OnScreenCaptureToolClosed);

            CommonComponent.EventBus.StopListeningEvent<Events.ConferenceCall.VirtualWebcamEnableEvent>(OnVirtualWebcamEnabledOrDisabled);

            CommonComponent.EventBus.StopListeningEvent<Events.UI.SpectatorCameraActiveEvent>(OnSpectatorCameraEnabledOrDisabled);
        }

        /// <summary>
        /// Builds 101 lists, for periods 0 to 100. Period m gets max(1, m) zeroed counters, so
        /// periods 0 and 1 each get one counter and period 100 gets 100.
        /// </summary>
        void InitBucket()
        {
            if (BucketDataList != null)
            {
                return;
            }

            Debug.Log($"[AdaptiveIKFrequencyAdjuster::InitBucket] Initialize bucket.");

            BucketDataList = new List<List<int>>();

            for (int m = 0; m <= SupportedMinFrequencyInFrameCount; m++)
            {
                List<int> subList = new List<int>();
                int subListSize = Mathf.Max(1, m);

                for (int n = 0; n < subListSize; n++)
                {
                    subList.Add(0);
                }

                BucketDataList.Add(subList);
            }
        }

        /// <summary>
        /// Keeps auto-adjustment off for five seconds after Awake by setting delayTimerEnd only
        /// when the wait ends.
        /// </summary>
        IEnumerator DelayAdaptive()
        {
            yield return new WaitForSeconds(5);
            delayTimerEnd = true;
        }

        private void OnSpectatorCameraEnabledOrDisabled(Events.UI.SpectatorCameraActiveEvent theEvent)
        {
            Debug.Log($"[AdaptiveIKFrequencyAdjuster::OnSpectatorCameraEnabledOrDisabled] enabled: {theEvent.isActive}");
            spectatorCameraOpened = theEvent.isActive;
        }

        private void OnVirtualWebcamEnabledOrDisabled(Events.ConferenceCall.VirtualWebcamEnableEvent theEvent)
        {
            Debug.Log($"[AdaptiveIKFrequencyAdjuster::OnVirtualWebcamEnabledOrDisabled] enabled: {theEvent.isEnable}");
            virtualWebcamOpened = theEvent.isEnable;
        }

        void OnScreenCaptureToolOpened(Events.ScreenCapture.CreateScreenCaptureToolEvent theEvent)
        {
            Debug.Log($"[AdaptiveIKFrequencyAdjuster::OnScreenCaptureToolOpened]");
            screenCaptureToolOpened = true;
        }

        void OnScreenCaptureToolClosed(Events.ScreenCapture.DestroyScreenCaptureToolEvent theEvent)
        {
            Debug.Log($"[AdaptiveIKFrequencyAdjuster::OnScreenCaptureToolClosed]");
            screenCaptureToolOpened = false;
        }

        /// <summary>
        /// The event can switch auto-adjustment on or off. When it is off, the requested period is
        /// clamped to 0 to 10: 25 becomes 10 and -3 becomes 0. A period of 0 stops IK on every
        /// frame in UpdateIkComponentState.
        /// </summary>
        void OnDebugAvatarFrequency(Events.AvatarEvents.DebugAvatarIkFrequencyEvent theEvent)
        {
            AutoAdjust = theEvent.enabledAutoFrequencyAdjust;
            if (!autoAdjust)
            {
                int value = theEvent.specifiedIkFrequency;
                value = Mathf.Max(0, Mathf.Min(value, 10));
                IkFrequencyInFrameCount = value;
            }
        }

        void Update()
        {
            if (avatarController == null)
            {
                return;
            }

            // The three analyses must run before AutoAdjustIkFrequency, which reads their results.
            // UpdateIkComponentState comes last so it applies the period chosen this frame, or the
            // manually set period when auto-adjust is off.
            if (autoAdjust && delayTimerEnd)
            {
                AnalyzeCurrentControllerSpeed();
                AnalyzeDistance();
                AnalyzeCurrentViewFrustumState();

                AutoAdjustIkFrequency();
            }

            UpdateIkComponentState();
        }

        void LateUpdate()
        {
            // Runs every frame, not only on IK frames, so the recorded pose is reapplied or
            // blended in between solves.
            LerpBoneRotationAndPosition();
        }

        void OnDestroy()
        {
            // Releases this instance's phase counter so later avatars do not see that phase as
            // occupied.
            RemoveFromBucket(ikFrequencyInFrameCount);
        }

        /// <summary>
        /// Maps view state, distance and hand speed to a period in frames. Behind the viewer the
        /// period is 100, or 3 while a capture tool, virtual webcam or spectator camera is on.
        /// Otherwise the pairs for fast and slow hands are: up to 5 m, 1 and 2; up to 10 m, 2 and
        /// 4; up to 15 m, 3 and 6; up to 20 m, 5 and 10; beyond that, 8 and 10. For example, 12 m
        /// away with both hands under 1 m/s gives 6. Every change goes through the property so the
        /// bucket counts stay consistent.
        /// </summary>
        void AutoAdjustIkFrequency()
        {
            if (avatarController.IsLocal)
            {
                // Do not change IK frequency if the avatar is for local player
                return;
            }

            if (currentViewFrustumState == ViewFrustumState.OutsideFrustum)
            {
                // Any of the three capture flags keeps a short 3-frame period. Otherwise the
                // avatar drops to 100, the longest period the table tracks.
                if (screenCaptureToolOpened || virtualWebcamOpened || spectatorCameraOpened)
                {
                    if (ikFrequencyInFrameCount != 3)
                    {
                        IkFrequencyInFrameCount = 3;
                    }

                    return;
                }

                if (ikFrequencyInFrameCount != 100)
                {
                    IkFrequencyInFrameCount = 100;
                }

                return;
            }

            // Animation is unperceivable when wrist's speed < 1 m/s
            float speedThreshold = 1;

            // Each tier includes its upper bound. A fast hand on either side halves the period
            // compared with slow hands, except beyond 20 m, where it is 8 instead of 10.
            if (distanceFromMe <= 5)
            {
                if (avgLeftControllerSpeed >= speedThreshold || avgRightControllerSpeed >= speedThreshold)
                {
                    if (ikFrequencyInFrameCount != 1)
                    {
                        IkFrequencyInFrameCount = 1;
                    }
                }
                else
                {
                    if (ikFrequencyInFrameCount != 2)
                    {
                        IkFrequencyInFrameCount = 2;
                    }
                }

                return;
            }

            if (distanceFromMe <= 10)
            {
                if (avgLeftControllerSpeed >= speedThreshold || avgRightControllerSpeed >= speedThreshold)
                {
                    if (ikFrequencyInFrameCount != 2)
                    {
                        IkFrequencyInFrameCount = 2;
                    }
                }
                else
                {
                    if (ikFrequencyInFrameCount != 4)
                    {
                        IkFrequencyInFrameCount = 4;
                    }
                }

                return;
            }

            if (distanceFromMe <= 15)
            {
                if (avgLeftControllerSpeed >= speedThreshold || avgRightControllerSpeed >= speedThreshold)
                {
                    if (ikFrequencyInFrameCount != 3)
                    {
                        IkFrequencyInFrameCount = 3;
                    }
                }
                else
                {
                    if (ikFrequencyInFrameCount != 6)
                    {
                        IkFrequencyInFrameCount = 6;
                    }
                }

                return;
            }

            if (distanceFromMe <= 20)
            {
                if (avgLeftControllerSpeed >= speedThreshold || avgRightControllerSpeed >= speedThreshold)
                {
                    if (ikFrequencyInFrameCount != 5)
                    {
                        IkFrequencyInFrameCount = 5;
                    }
                }
                else
                {
                    if (ikFrequencyInFrameCount != 10)
                    {
                        IkFrequencyInFrameCount = 10;
                    }
                }

                return;
            }

            // Beyond 20 m.
            if (avgLeftControllerSpeed >= speedThreshold || avgRightControllerSpeed >= speedThreshold)
            {
                if (ikFrequencyInFrameCount != 8)
                {
                    IkFrequencyInFrameCount = 8;
                }
            }
            else
            {
                if (ikFrequencyInFrameCount != 10)
                {
                    IkFrequencyInFrameCount = 10;
                }
            }
        }

        /// <summary>
        /// Claims the least-used phase for the period, increments its counter and stores it as this
        /// instance's phase. For example, if two avatars already at period 2 hold counts [1, 1], a
        /// third avatar finds phase 0 first, since ties keep the lowest index, and the counts
        /// become [2, 1]. Periods outside 2 to 100 touch no counter and run on phase 0.
        /// </summary>
        void AddToBucket(int freqInFrameCount)
        {
            if (freqInFrameCount > SupportedMinFrequencyInFrameCount || freqInFrameCount <= 1)
            {
                executeBucketId = 0;
                return;
            }

            int minNumBucket = FindMinElementNumBucket(freqInFrameCount);
            BucketDataList[freqInFrameCount][minNumBucket] += 1;
            executeBucketId = minNumBucket;
        }

        /// <summary>
        /// Undoes AddToBucket by decrementing the counter at executeBucketId. It must be called
        /// with the period that was added, before the period field changes. The phase is then reset
        /// to 0.
        /// </summary>
        void RemoveFromBucket(int freqInFrameCount)
        {
            if (freqInFrameCount > SupportedMinFrequencyInFrameCount || freqInFrameCount <= 1)
            {
                executeBucketId = 0;
                return;
            }

            BucketDataList[freqInFrameCount][executeBucketId] -= 1;
            executeBucketId = 0;
        }

        /// <summary>
        /// Linear scan returning the index of the smallest counter. Strict less-than means the
        /// first minimum wins, and the large starting value only needs to exceed any real count.
        /// </summary>
        int FindMinElementNumBucket(int freqInFrameCount)
        {
            if (freqInFrameCount > SupportedMinFrequencyInFrameCount || freqInFrameCount <= 1)
            {
                return 0;
            }

            int MIN = 99999999;
            int minNumBucket = 0;

            for (int i = 0; i < BucketDataList[freqInFrameCount].Count; i++)
            {
                if (BucketDataList[freqInFrameCount][i] < MIN)
                {
                    MIN = BucketDataList[freqInFrameCount][i];
                    minNumBucket = i;
                }
            }

            return minNumBucket;
        }

        /// <summary>
        /// Called from the solver's post-update hook set up in SetAvatar. It is skipped while IK is
        /// turned off, so the stored pose stays the one from the last real solve. On the first
        /// sample it resolves the hips and the bone list and allocates the pose arrays. Entries for
        /// null bones are left unchanged.
        /// </summary>
        void RecordBoneRotationAndPosition()
        {
            if (ikDisabled)
            {
                return;
            }

            if (hipboneTransform == null)
            {
                hipboneTransform = avatarController.Animator.GetBoneTransform(HumanBodyBones.Hips);
            }

            if (allBoneTransforms == null)
            {
                GetAllBoneTransforms();
            }

            if (allBoneRotations == null)
            {
                allBoneRotations = new Quaternion[allBoneTransforms.Length];
            }

            if (allBonePositions == null)
            {
                allBonePositions = new Vector3[allBoneTransforms.Length];
            }

            for (int i = 0; i < allBoneTransforms.Length; i++)
            {
                if (allBoneTransforms[i] != null)
                {
                    allBoneRotations[i] = allBoneTransforms[i].localRotation;
                    allBonePositions[i] = allBoneTransforms[i].localPosition;
                }
            }

            // Only the hips' local position is stored here, separately from the arrays;
            // LerpBoneRotationAndPosition blends it on its own.
            hipBonePosition = hipboneTransform.localPosition;
        }

        /// <summary>
        /// Builds the bone list once. It takes every entry of the IK references except the first,
        /// then appends whichever of the left eye, the right eye and the parents of the two hand
        /// references exist. For example, 20 references and all four extras give 19 + 4 = 23 slots,
        /// with the extras at indices 19 to 22 in that order. Callers still check each slot for
        /// null.
        /// </summary>
        void GetAllBoneTransforms()
        {
            if (allBoneTransforms == null)
            {
                Transform[] fullBoneTransforms = avatarController.VrAvatarIK.references.GetTransforms();
                Transform lefteye = avatarController.Animator.GetBoneTransform(HumanBodyBones.LeftEye);
                Transform righteye = avatarController.Animator.GetBoneTransform(HumanBodyBones.RightEye);
                Transform lefthand = avatarController.VrAvatarIK.references.leftHand.parent;
                Transform righthand = avatarController.VrAvatarIK.references.rightHand.parent;

                int extraBoneCount = 0;
                if (lefteye != null) extraBoneCount++;
                if (righteye != null) extraBoneCount++;
                if (lefthand != null) extraBoneCount++;
                if (righthand != null) extraBoneCount++;

                // The length drops by one for the skipped first reference and grows by one for
                // each extra bone found.
                allBoneTransforms = new Transform[fullBoneTransforms.Length + extraBoneCount - 1];
                for (int i = 1; i < fullBoneTransforms.Length; i++)
                {
                    allBoneTransforms[i - 1] = fullBoneTransforms[i];
                }

                int index = 0;
                if (lefteye != null)
                {
                    allBoneTransforms[fullBoneTransforms.Length - 1 + index] = lefteye;
                    index++;
                }
                if (righteye != null)
                {
                    allBoneTransforms[fullBoneTransforms.Length - 1 + index] = righteye;
                    index++;
                }

                if (lefthand != null)
                {
                    allBoneTransforms[fullBoneTransforms.Length - 1 + index] = lefthand;
                    index++;
                }
                if (righthand != null)
                {
                    allBoneTransforms[fullBoneTransforms.Length - 1 + index] = righthand;
                    index++;
                }
            }
        }

        /// <summary>
        /// Does nothing until the first pose is recorded, which also implies SetAvatar has run, or
        /// while the avatar is forced idle. With period 1 or lerpSpeed 1, the recorded pose is
        /// copied directly. Otherwise each bone moves lerpSpeed of the way from last frame's
        /// applied pose toward the recorded one. Both paths save the applied pose into the prev
        /// arrays, so the next blend starts from what was actually set.
        /// </summary>
        void LerpBoneRotationAndPosition()
        {
            if (allBoneRotations == null || avatarController.IsForceToIdle)
            {
                return;
            }

            if (hipboneTransform == null)
            {
                hipboneTransform = avatarController.Animator.GetBoneTransform(HumanBodyBones.Hips);
            }

            if (allBoneTransforms == null)
            {
                GetAllBoneTransforms();
            }

            if (prevAllBoneRotations == null)
            {
                prevAllBoneRotations = new Quaternion[allBoneRotations.Length];
            }

            if (prevAllBonePositions == null)
            {
                prevAllBonePositions = new Vector3[allBoneRotations.Length];
            }

            // With period 1 the IK runs every frame, so there are no gaps to smooth.
            if (lerpSpeed == 1f || ikFrequencyInFrameCount <= 1)
            {
                for (int i = 0; i < allBoneRotations.Length; i++)
                {
                    if (allBoneTransforms[i] != null)
                    {
                        allBoneTransforms[i].localRotation = allBoneRotations[i];
                        prevAllBoneRotations[i] = allBoneTransforms[i].localRotation;
                    }
                }

                for (int i = 0; i < allBonePositions.Length; i++)
                {
                    if (allBoneTransforms[i] != null)
                    {
                        allBoneTransforms[i].localPosition = allBonePositions[i];
                        prevAllBonePositions[i] = allBoneTransforms[i].localPosition;
                    }
                }

                hipboneTransform.localPosition = hipBonePosition;
                prevHipBonePosition = hipboneTransform.localPosition;
                return;
            }

            for (int i = 0; i < allBoneRotations.Length; i++)
            {
                if (allBoneTransforms[i] != null)
                {
                    allBoneTransforms[i].localRotation = Quaternion.Lerp(prevAllBoneRotations[i], allBoneRotations[i], lerpSpeed);
                    prevAllBoneRotations[i] = allBoneTransforms[i].localRotation;
                }
            }

            for (int i = 0; i < allBonePositions.Length; i++)
            {
                if (allBoneTransforms[i] != null)
                {
                    allBoneTransforms[i].localPosition = Vector3.Lerp(prevAllBonePositions[i], allBonePositions[i], lerpSpeed);
                    prevAllBonePositions[i] = allBoneTransforms[i].localPosition;
                }
            }

            hipboneTransform.localPosition = Vector3.Lerp(prevHipBonePosition, hipBonePosition, lerpSpeed);
            prevHipBonePosition = hipboneTransform.localPosition;
        }

        /// <summary>
        /// Stores the controller, takes its IK execution-order component and hips bone, and hooks
        /// pose recording onto a solver's post-update event. For the three listed eye-tracking
        /// types the full-body IK solver is hooked; otherwise the look-at solver is hooked. Either
        /// way, the pose is sampled right after that solver has updated.
        /// </summary>
        public void SetAvatar(VRAvatar.VRAvatarController avatarController)
        {
            this.avatarController = avatarController;

            executionOrder = avatarController.IkComponentExecutionOrder;
            hipboneTransform = avatarController.Animator.GetBoneTransform(HumanBodyBones.Hips);

            if (avatarController.EyeTrackingType == VRAvatar.EyeTrackingType.TobiiProEyeXSDK ||
                avatarController.EyeTrackingType == VRAvatar.EyeTrackingType.TobiiPro2XSDK ||
                avatarController.EyeTrackingType == VRAvatar.EyeTrackingType.GazeEyeFB)
            {
                avatarController.VrAvatarIK.solver.OnPostUpdate += () =>
                {
                    RecordBoneRotationAndPosition();
                };
            }
            else
            {
                avatarController.VrLookAtIK.solver.OnPostUpdate += () =>
                {
                    RecordBoneRotationAndPosition();
                };
            }
        }

        /// <summary>
        /// Turns IK on only on this instance's phase of its period. With period 4 and phase 2, it
        /// runs on frames 2, 6, 10 and so on, and stays off on the other three frames of every
        /// four. Period 1 gives frameCount % 1 == 0, which matches phase 0, so IK runs every frame.
        /// ikDisabled mirrors the decision so pose recording is skipped on off frames.
        /// </summary>
        void UpdateIkComponentState()
        {
            // Period 0 or a forced-idle avatar keeps IK off on every frame, before any modulo is
            // taken.
            if (ikFrequencyInFrameCount == 0 || avatarController.IsForceToIdle)
            {
                if (executionOrder.enabled)
                {
                    executionOrder.enabled = false;
                }

                ikDisabled = true;
                return;
            }

            curFrame = Time.frameCount % ikFrequencyInFrameCount;

            if (curFrame == executeBucketId)
            {
                if (!executionOrder.enabled)
                {
                    executionOrder.enabled = true;
                }

                ikDisabled = false;
            }
            else
            {
                if (executionOrder.enabled)
                {
                    executionOrder.enabled = false;
                }

                ikDisabled = true;
            }
        }

        /// <summary>
        /// Straight-line distance from this avatar's HMD origin to the viewer's camera: the cached
        /// 2D canvas camera in non-VR mode, otherwise the VR headset camera. The local avatar is
        /// given 0. In non-VR mode the canvas search repeats each frame until a camera is found.
        /// </summary>
        void AnalyzeDistance()
        {
            if (avatarController.IsLocal)
            {
                distanceFromMe = 0;
                return;
            }

            if (CommonComponent.VRSystem.instance.IsNonVRMode && viewCameraTransform == null)
            {
                NoneVR.UICanvas.OnlineRoomStateCanvasController canvas = VRMeeting2DMenuManager.instance.GetComponentInChildren<NoneVR.UICanvas.OnlineRoomStateCanvasController>();
                if (canvas != null && canvas.ViewCamera != null)
                {
                    viewCameraTransform = canvas.ViewCamera.transform;
                }
            }

            Vector3 position = avatarController.OriginHmd.position;
            Vector3 distance = viewCameraTransform == null ? CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position : viewCameraTransform.position;
            distanceFromMe = Vector3.Magnitude(position - distance);
        }

        /// <summary>
        /// Judges direction only, not the camera's field of view or distance. It compares the
        /// viewer's forward vector with the direction to the avatar's HMD. A dot product of -0.1 or
        /// less, meaning more than about 95.7 degrees from forward, counts as outside. An avatar
        /// directly to the side (dot 0) still counts as inside.
        /// </summary>
        void AnalyzeCurrentViewFrustumState()
        {
            if (avatarController.IsLocal)
            {
                currentViewFrustumState = ViewFrustumState.InsideFrustum;
                return;
            }

            if (CommonComponent.VRSystem.instance.IsNonVRMode && viewCameraTransform == null)
            {
                NoneVR.UICanvas.OnlineRoomStateCanvasController canvas = VRMeeting2DMenuManager.instance.GetComponentInChildren<NoneVR.UICanvas.OnlineRoomStateCanvasController>();
                if (canvas != null && canvas.ViewCamera != null)
                {
                    viewCameraTransform = canvas.ViewCamera.transform;
                }
            }

            Vector3 avatarHmdPosition = avatarController.OriginHmd.position, hmdPosition;
            hmdPosition = viewCameraTransform == null ? CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position : viewCameraTransform.position;
            Vector3 vectorHmdToAvatar = (avatarHmdPosition - hmdPosition).normalized;

            Vector3 HmdForward = viewCameraTransform == null ? CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.forward.normalized : viewCameraTransform.forward.normalized;

            if (Vector3.Dot(vectorHmdToAvatar, HmdForward) <= -0.1f)
            {
                currentViewFrustumState = ViewFrustumState.OutsideFrustum;
            }
            else
            {
                currentViewFrustumState = ViewFrustumState.InsideFrustum;
            }
        }

        /// <summary>
        /// The speed of each hand controller is its displacement since last frame divided by
        /// Time.deltaTime; 0.02 m in a 0.01 s frame gives 2 m/s. Samples enter a ten-sample sliding
        /// window: the newest is added to the total, and the oldest is subtracted once the queue
        /// holds more than ten. The average divides by the current count, which is at least one
        /// because a sample was just enqueued.
        /// </summary>
        void AnalyzeCurrentControllerSpeed()
        {
            Vector3 currLeftControllerPosition = avatarController.OriginLeftController.position;
            Vector3 currRightControllerPosition = avatarController.OriginRightController.position;

            float currLeftControllerSpeed = Vector3.Magnitude((currLeftControllerPosition - prevLeftControllerPosition)) / Time.deltaTime;
            float currRightControllerSpeed = Vector3.Magnitude((currRightControllerPosition - prevRightControllerPosition)) / Time.deltaTime;

            leftControllerSpeedQueue.Enqueue(currLeftControllerSpeed);
            rightControllerSpeedQueue.Enqueue(currRightControllerSpeed);

            totalLeftControllerSpeed += currLeftControllerSpeed;
            totalRightControllerSpeed += currRightControllerSpeed;

            if (leftControllerSpeedQueue.Count > 10)
            {
                float element = leftControllerSpeedQueue.Dequeue();
                totalLeftControllerSpeed -= element;
            }

            if (rightControllerSpeedQueue.Count > 10)
            {
                float element = rightControllerSpeedQueue.Dequeue();
                totalRightControllerSpeed -= element;
            }

            avgLeftControllerSpeed = totalLeftControllerSpeed / leftControllerSpeedQueue.Count;
            avgRightControllerSpeed = totalRightControllerSpeed / rightControllerSpeedQueue.Count;

            // Stored last so the next call measures displacement over exactly one frame.
            prevLeftControllerPosition = currLeftControllerPosition;
            prevRightControllerPosition = currRightControllerPosition;
        }
    }
}
