/*
 * Shows and hides button callout hints on each VR controller when that controller is held close to
 * the headset. Start waits for VRSystem to be ready, subscribes to grab, model-visibility and
 * settings events, builds a fixed list of six hint displayers and initialises callout hints on
 * both controllers. Each frame, Update tests each hand against the settings toggle, hand tracking,
 * model visibility, EnableDefaultHint and distance to the head camera. On each change it shows or
 * destroys the hints and raises ControllerHintShowUpEvent or ControllerHintHideEvent, and while
 * shown it only updates them. Public methods let other code force or suppress the hint for one
 * ButtonId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Menu;
using UnityEngine;
using VRMeeting.Events.ControllerHint;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;
using VRMeeting.SavedData;

namespace VRMeeting
{
    /// <summary>
    /// The instance property caches the first component FindObjectOfType returns. Because Unity's
    /// null check treats a destroyed component as null, a destroyed cached instance makes the next
    /// access search the scene again.
    /// </summary>
    public class VRMeetingControllerHintManager : MonoBehaviour
    {
        // Variables
        private readonly float DistanceThreshold = 0.4f;
        /// <summary>
        /// Per-hand latches that make show and hide events fire only on transitions. Update writes
        /// them through the reference returned by IsShowingHintFlag.
        /// </summary>
        private bool isShowingLeftHint = false;
        private bool isShowingRightHint = false;

        // 控制器模型是否在显示。指Model或Tracking Light
        private bool isControllerModelShowingRight = true;
        /// <summary>
        /// Both flags start true, so hints can appear before any ControllerModelVisibilitySetEvent
        /// has arrived.
        /// </summary>
        private bool isControllerModelShowingLeft = true;

        public bool IsShowingLeftHint
        {
            get => isShowingLeftHint;
        }

        public bool IsShowingRightHint
        {
            get => isShowingRightHint;
        }

        /// <summary>
        /// Checked every frame, so clearing it destroys any shown hint on the next Update. Its
        /// value is also handed to each displayer on show and update.
        /// </summary>
        public bool EnableDefaultHint;
        /// <summary>
        /// When false, Start returns before subscribing or creating displayers, and Update does
        /// nothing.
        /// </summary>
        private bool enableDetection = true;

        // "开启控制器提示"设置
        private bool hintEnabledInSettings = true;

        /// <summary>
        /// Filled once in Start in a fixed order, and every show, update, destroy, grab and
        /// visibility pass walks it. Calls made before Start gets past its wait therefore find an
        /// empty list.
        /// </summary>
        private List<VRMeetingHintDisplayer> hintDisplayers = new List<VRMeetingHintDisplayer>();

        // Singleton Pattern
        private static VRMeetingControllerHintManager hintManager = null;
        public static VRMeetingControllerHintManager instance
        {
            get
            {
                if (hintManager == null)
                {
                    hintManager = FindObjectOfType(typeof(VRMeetingControllerHintManager)) as VRMeetingControllerHintManager;
                }

                return hintManager;
            }
        }

        /// <summary>
        /// Returns a reference to the field itself, so assigning through it changes the stored
        /// flag. Any hand value other than RIGHT maps to the left flag.
        /// </summary>
        private ref bool IsShowingHintFlag(Hand hand)
        {
            return ref (hand == Hand.RIGHT) ? ref isShowingRightHint : ref isShowingLeftHint;
        }

        // Function

        bool IsAvaliableDevice()
        {
            // Headset whitelist. For any other device, Update returns before detection, so no hint
            // is shown or hidden by distance.
            return VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Focus ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Hubble ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise15 ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Horus ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.VivePro ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.VivePro2 ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Vive ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Oculus ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.OculusQuest ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Index;
        }

        // UnityInvoke
        IEnumerator Start()
        {
            // Start is a coroutine so it can yield frame by frame until VRSystem reports ready
            // before touching controllers or saved data.
            if (!enableDetection)
            {
                yield break;
            }

            while (!VRSystem.instance.isReady)
            {
                yield return null;
            }

            // Only these three headsets pass true as the system-menu displayer's first constructor
            // argument.
            bool showOtherSystem = VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise ||
                VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise15 ||
                VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra;


            EventBus.StartListeningEvent<GrabMenuStartEvent>(OnGrabStart);
            EventBus.StartListeningEvent<GrabMenuEndEvent>(OnGrabEnd);

            EventBus.StartListeningEvent<ControllerModelVisibilitySetEvent>(OnControllerModelVisibilitySet);

            // This order is the order in which every later pass visits the displayers.
            hintDisplayers.Add(new VRMeetingAppMenuHintDisplayer());
            hintDisplayers.Add(new VRMeetingSystemMenuDisplayer(showOtherSystem, false));
            hintDisplayers.Add(new VRMeetingTouchPadPressedHintDisplayer());
            hintDisplayers.Add(new VRMeetingTouchPadTouchedHintDisplayer());
            hintDisplayers.Add(new VRMeetingTriggerPressedHintDisplayer());
            hintDisplayers.Add(new VRMeetingGripPressedHintDisplayer());

            // Both controllers get their callout hint set up here. DetectToShowButtonHint calls
            // InitButtonHint again each time a hand's hints turn on.
            InitButtonHint(VRSystem.instance.LeftControllerManager, Hand.LEFT);
            InitButtonHint(VRSystem.instance.RightControllerManager, Hand.RIGHT);

            PersonalSavedDataHandler psData = VRMeetingDataManager.instance.PersonalSavedData;
            // The callback refreshes the setting when a personal-data load completes, while the
            // read below takes whatever value is current now.
            psData.LoadDataCallback += OnLoadPersonalData;

            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            hintEnabledInSettings = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.controllerHint;
        }


        /// <summary>
        /// Runs the same removals whether or not Start got past its readiness wait, so a handler
        /// being removed may never have been added.
        /// </summary>
        private void OnDestroy()
        {
            EventBus.StopListeningEvent<GrabMenuStartEvent>(OnGrabStart);
            EventBus.StopListeningEvent<GrabMenuEndEvent>(OnGrabEnd);

            EventBus.StopListeningEvent<ControllerModelVisibilitySetEvent>(OnControllerModelVisibilitySet);

            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            PersonalSavedDataHandler psData = VRMeetingDataManager.instance.PersonalSavedData;
            psData.LoadDataCallback -= OnLoadPersonalData;
        }

        void Update()
        {
            if (!enableDetection)
            {
                return;
            }


            if (IsAvaliableDevice() == false)
            {
                return;
            }

            // Left is processed before right each frame, and each call gets that hand's own flag
            // by reference to record its transition.
            DetectToShowButtonHint(VRSystem.instance.LeftControllerManager, Hand.LEFT, ref IsShowingHintFlag(Hand.LEFT));
            DetectToShowButtonHint(VRSystem.instance.RightControllerManager, Hand.RIGHT, ref IsShowingHintFlag(Hand.RIGHT));
        }

        // 显示或隐藏按钮热区的提示UI
        void DetectToShowButtonHint(IControllerManager controllerManager, Hand hand, ref bool isShowingHint)
        {
            // A missing or unready controller, or no head camera, counts as not showable. A hint
            // already shown is destroyed and a hide event raised; otherwise nothing happens.
            if (null == controllerManager || null == controllerManager.ControllerObj || false == controllerManager.IsReady()
                || null == VRSystem.instance.HmdManager.CameraHeadObj)
            {
                if (isShowingHint)
                {
                    Debug.Log($"[VRMeetingControllerHintManager::DetectToShowButtonHint] HideHint:{hand.ToString()}");

                    DestroyButtonHint(controllerManager);
                    EventBus.TriggerEvent(new ControllerHintHideEvent(hand));
                    isShowingHint = false;
                }

                return;
            }

            // 启动时显示控制器模型后，提示显示较为正常。如果显示之前就显示了，提示位置会超前于模型出现，看起来较为突兀
            // 因此，需要判断控制器模型是否可见。

            bool isControllerModelShowing = hand == Hand.RIGHT ? isControllerModelShowingRight : isControllerModelShowingLeft;

            // With settings on, no hand tracking, the model visible and the controller 0.25 from
            // the head, the first frame inits, shows and raises ShowUp, and later frames only
            // update. Moving the controller to 0.45 destroys the hints and raises Hide once.
            if (EnableDefaultHint && isControllerModelShowing && ShouldShowButtonHint(controllerManager))
            {
                if (isShowingHint == false)
                {
                    Debug.Log($"[VRMeetingControllerHintManager::DetectToShowButtonHint] InitHint:{hand.ToString()}");
                    InitButtonHint(controllerManager, hand);
                    ShowButtonHint(controllerManager, hand);
                    EventBus.TriggerEvent(new ControllerHintShowUpEvent(hand));

                    isShowingHint = true;
                }
                else
                {
                    UpdateButtonHint(controllerManager, hand);
                }
            }
            else
            {
                if (isShowingHint)
                {
                    Debug.Log($"[VRMeetingControllerHintManager::DetectToShowButtonHint] HideHint:{hand.ToString()}");
                    DestroyButtonHint(controllerManager);
                    EventBus.TriggerEvent(new ControllerHintHideEvent(hand));

                    isShowingHint = false;
                }
            }
        }
        /// <summary>
        /// All three conditions must hold. The distance is between the world positions of the
        /// controller object and the head camera object and must be strictly below
        /// DistanceThreshold, so exactly 0.4 hides. The caller has already checked both objects for
        /// null.
        /// </summary>
        bool ShouldShowButtonHint(IControllerManager controllerManager)
        {
            return hintEnabledInSettings && !CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking &&
            Vector3.Distance(controllerManager.ControllerObj.transform.position,
                    VRSystem.instance.HmdManager.CameraHeadObj.transform.position) < DistanceThreshold;
        }

        void InitButtonHint(IControllerManager controllerManager, Hand hand)
        {
            // The type argument chooses the VrMeetingControllerHint component, and the bool tells
            // the manager whether this is the right-hand controller.
            controllerManager.InitControllerCalloutHint<VrMeetingControllerHint>(hand == Hand.RIGHT);
        }

        /// <summary>
        /// Update, show and destroy passes skip displayers whose ShouldDetect is false. A hint
        /// switched off through SetHintVisible or forced through ShowHideHintIgnoreDistance is
        /// therefore left alone by the distance logic.
        /// </summary>
        void UpdateButtonHint(IControllerManager controllerManager, Hand hand)
        {
            foreach (VRMeetingHintDisplayer hintDisplayer in hintDisplayers)
            {
                if (hintDisplayer.ShouldDetect)
                {
                    hintDisplayer.UpdateHint(controllerManager, hand, EnableDefaultHint);
                }
            }
        }

        void ShowButtonHint(IControllerManager controllerManager, Hand hand)
        {
            foreach (VRMeetingHintDisplayer hintDisplayer in hintDisplayers)
            {
                if (hintDisplayer.ShouldDetect)
                {
                    hintDisplayer.ShowButtonHint(controllerManager, hand, EnableDefaultHint);
                }
            }
        }

        /// <summary>
        /// Destruction takes no hand; each displayer works only from the controller manager it is
        /// given.
        /// </summary>
        void DestroyButtonHint(IControllerManager controllerManager)
        {
            foreach (VRMeetingHintDisplayer hintDisplayer in hintDisplayers)
            {
                if (hintDisplayer.ShouldDetect)
                {
                    hintDisplayer.DestroyCalloutHint(controllerManager);
                }
            }
        }

        /// <summary>
        /// Copies the grabbing hand's current shown flag into every displayer as isHintOn before
        /// letting it react. Nothing happens if MenuUtil returns no controller manager for that
        /// hand.
        /// </summary>
        void OnGrabStart(GrabMenuStartEvent eventArg)
        {
            bool isMenuHintShowing = IsShowingHintFlag(eventArg.hand);
            IControllerManager controllerManager = MenuUtil.GetControllerManagerOfHand(eventArg.hand);
            if (controllerManager != null && hintDisplayers != null)
            {
                for (int i = 0; i < hintDisplayers.Count; i++)
                {
                    if (hintDisplayers[i] != null)
                    {
                        hintDisplayers[i].isHintOn = isMenuHintShowing;
                        hintDisplayers[i].OnGrabStart(controllerManager, eventArg.hand);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors OnGrabStart but passes the controller manager to the displayers without checking
        /// it for null.
        /// </summary>
        void OnGrabEnd(GrabMenuEndEvent eventArg)
        {
            bool isMenuHintShowing = IsShowingHintFlag(eventArg.hand);
            IControllerManager controllerManager = MenuUtil.GetControllerManagerOfHand(eventArg.hand);
            foreach (var hintDisplayer in hintDisplayers)
            {
                hintDisplayer.isHintOn = isMenuHintShowing;
                hintDisplayer.OnGrabEnd(controllerManager, eventArg.hand);
            }
        }

        /// <summary>
        /// Every displayer matching the id is changed, not just the first, and both controllers'
        /// callout hints get the same visibility. Turning a hint off also drops it from the
        /// per-frame passes until it is turned back on.
        /// </summary>
        public void SetHintVisible(ButtonId id, bool isVisible)
        {
            if (hintDisplayers == null)
            {
                return;
            }

            for (int i = 0; i < hintDisplayers.Count; i++)
            {
                if (hintDisplayers[i].GetButtonId() == id)
                {
                    hintDisplayers[i].isHintOn = isVisible;
                    hintDisplayers[i].SetShouldDetect(isVisible);
                    VRSystem.instance.LeftControllerManager.CalloutHint.SetHintVisible(id, isVisible);
                    VRSystem.instance.RightControllerManager.CalloutHint.SetHintVisible(id, isVisible);
                }
            }
        }

        /// <summary>
        /// 设置提示可见性，无视距离触发
        /// </summary>
        public void ShowHideHintIgnoreDistance(ButtonId id, bool isVisible, bool shouldDetect = false)
        {
            if (hintDisplayers == null)
            {
                return;
            }

            // Acts only on the first displayer with a matching id, then returns. It shows or
            // destroys that hint on both hands at once, whatever the distance or other checks say.
            for (int i = 0; i < hintDisplayers.Count; i++)
            {
                if (hintDisplayers[i].GetButtonId() == id)
                {
                    hintDisplayers[i].isHintOn = isVisible;
                    hintDisplayers[i].SetShouldDetect(shouldDetect); // 避免锁死。下一帧仍以这两个变量为准，因此需要设置
                    // With the default shouldDetect of false, the displayer leaves the per-frame
                    // passes, so this forced state holds until detection is re-enabled.
                    if (isVisible)
                    {
                        hintDisplayers[i].ShowButtonHint(VRSystem.instance.LeftControllerManager, Hand.LEFT, EnableDefaultHint);
                        hintDisplayers[i].ShowButtonHint(VRSystem.instance.RightControllerManager, Hand.RIGHT, EnableDefaultHint);
                    }
                    else
                    {
                        hintDisplayers[i].DestroyCalloutHint(VRSystem.instance.LeftControllerManager);
                        hintDisplayers[i].DestroyCalloutHint(VRSystem.instance.RightControllerManager);
                    }
                    return;
                }
            }
        }


        private void OnControllerModelVisibilitySet(ControllerModelVisibilitySetEvent eventArg)
        {
            Debug.Log($"[VRMeetingControllerHintManager::OnControllerModelVisibilitySet] visibility change event, isRight: {eventArg.isRight}, visible: {eventArg.visible}");
            // 不是自己发出的切换可见性事件，并且该事件是隐藏物体的，忽略(自己发出的事件如果是隐藏物体，需要处理)
            if (eventArg.invokerTag == VRMeetingControllerModelManager.TAG && !eventArg.visible)
            {
                Debug.Log("[VRMeetingControllerHintManager::OnControllerModelVisibilitySet] event ignored, event is from VRMeetingControllerModelManager");
                return;
            }

            // Every other event, including show events from the model manager, sets the hand's
            // flag. A false flag makes that hand's next Update destroy its hints.
            if (eventArg.isRight)
            {
                isControllerModelShowingRight = eventArg.visible;
            }
            else
            {
                isControllerModelShowingLeft = eventArg.visible;
            }
        }

        private void OnPDSSettingsChangedEvent(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            // Only the ControllerHint item is handled. Its value is cast to bool, so a non-bool
            // value throws InvalidCastException, and the new setting takes effect on the next
            // Update.
            if (theEvent.settingItemId == SettingsItemId.ControllerHint)
            {
                bool newHintEnabled = (bool)theEvent.newSettingValue;
                hintEnabledInSettings = newHintEnabled;
                Debug.Log($"[VRMeetingControllerHintManager::OnPDSSettingsChangedEvent] ControllerHint changed:{hintEnabledInSettings.ToString()}");
            }
        }

        private void OnLoadPersonalData(bool success)
        {
            // Reads the current saved value whatever success reports, so after a failed load the
            // flag takes whatever CurrentData holds.
            hintEnabledInSettings = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.controllerHint;
        }


    }


}
