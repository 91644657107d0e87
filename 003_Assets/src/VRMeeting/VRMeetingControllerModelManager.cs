/*
 * Swaps the platform's own controller models for this app's ControllerModel prefabs, one per hand,
 * and keeps each model's display mode, dominant-hand flag, hand-tracking flag and battery level up
 * to date. Building the camera rig starts one setup coroutine per hand. It waits for a known
 * render type and a controller object, replaces any earlier model, records the render type and
 * starts a battery poll. Per-hand state lives in two ControllerModelStatus objects that the event
 * handlers, the mode-switch API and the destroy callback all share. A model destroyed from outside
 * resets that hand's state and schedules a fresh setup one second later.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using System.Collections;
using UnityEngine;
using VRMeeting.Events.ControllerModel;
using VRMeeting.Users;

namespace VRMeeting
{
    /// <summary>
    /// note:   singleton
    /// Handles how to manage the controller model
    /// </summary>
    public class VRMeetingControllerModelManager : MonoBehaviour
    {
        /// <summary>
        /// Laser pointer offsets for each controller family, as left/right pairs; only the Joystick
        /// and Quest pairs differ between hands, and then only in the sign of x.
        /// </summary>
        public static readonly Vector3 ViveLeftControllerLaserPointerOffset = new Vector3(0.0005f, 0.012f, -0.02f);
        public static readonly Vector3 ViveRightControllerLaserPointerOffset = new Vector3(0.0005f, 0.012f, -0.02f);

        public static readonly Vector3 JoystickLeftControllerLaserPointerOffset = new Vector3(-0.011f, 0.005f, -0.045f);
        public static readonly Vector3 JoystickRightControllerLaserPointerOffset = new Vector3(0.011f, 0.005f, -0.045f);

        public static readonly Vector3 FocusPlusLeftControllerLaserPointerOffset = new Vector3(0.001f, 0.007f, -0.02f);
        public static readonly Vector3 FocusPlusRightControllerLaserPointerOffset = new Vector3(0.001f, 0.007f, -0.02f);

        public static readonly Vector3 FocusFinchLeftControllerLaserPointerOffset = new Vector3(0.0015f, 0.008f, -0.033f);
        public static readonly Vector3 FocusFinchRightControllerLaserPointerOffset = new Vector3(0.0015f, 0.008f, -0.033f);

        public static readonly Vector3 QuestLeftControllerLaserPointerOffset = new Vector3(-0.011f, 0.0045f, -0.042f);
        public static readonly Vector3 QuestRightControllerLaserPointerOffset = new Vector3(0.011f, 0.0045f, -0.042f);

        public static readonly Vector3 PacLeftControllerLaserPointerOffset = new Vector3(0.0015f, 0.01f, 0.05f);
        public static readonly Vector3 PacRightControllerLaserPointerOffset = new Vector3(0.0015f, 0.01f, 0.05f);

        /// <summary>
        /// Seconds between battery reads once polling has begun; the first read happens 10 seconds
        /// after the model is created.
        /// </summary>
        private const float CONTROLLER_MODEL_BATTERY_STATUS_UPDATE_INTERVAL = 30.0f;

        public const bool ENABLE_NEW_MODEL = true;

        private static VRMeetingControllerModelManager _instance;
        /// <summary>
        /// Finds the component lazily with FindObjectOfType on first access and caches it; if none
        /// is active it logs an error and returns null, so callers get null rather than an
        /// exception.
        /// </summary>
        public static VRMeetingControllerModelManager instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType(typeof(VRMeetingControllerModelManager)) as VRMeetingControllerModelManager;
                    if (!_instance)
                    {
                        Debug.LogError("There need to be one active VRMeetingControllerModelManager script on a GameObject in your scene.");
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Also used as the invoker tag when this manager hides or shows the platform's controller
        /// model, so its own visibility events can be told apart from others.
        /// </summary>
        public static readonly string TAG = $"[{typeof(VRMeetingControllerModelManager)}]";

        /// <summary>
        /// Per-hand record: a bitmask of requested display modes, the live model and the handles of
        /// the setup and battery coroutines, so either can be stopped before a restart.
        /// </summary>
        private class ControllerModelStatus
        {
            /// <summary>
            /// One bit per ControllerModel.Mode value, set at position (int)mode; Hidden never gets
            /// a bit because visibility is handled separately by setting the model's mode.
            /// </summary>
            public int statusMask = 0;
            public ControllerModel controllerModel = null;
            public Coroutine coroutineSetupControllerModel = null;
            public Coroutine coroutineCheckControllerBatteryStatus = null;

            /// <summary>
            /// Returns -1 for Hidden as a sentinel, else a single bit; a mode whose int value is 3
            /// gives 1 &lt;&lt; 3 = 8.
            /// </summary>
            public static int GetControllerModelModeToMask(ControllerModel.Mode mode)
            {
                if (mode == ControllerModel.Mode.Hidden) 
                    return -1;

                return 1 << (int)mode;
            }

            /// <summary>
            /// Ors the bit in or masks it out; Hidden is rejected by the sentinel check and leaves
            /// the mask unchanged.
            /// </summary>
            public void SetMaskStatus(ControllerModel.Mode mode, bool isOn)
            {
                int maskValue = GetControllerModelModeToMask(mode);
                if (maskValue < 0)
                    return;

                if (isOn)
                    statusMask |= maskValue;
                else
                    statusMask &= ~maskValue;
            }

            /// <summary>
            /// Hidden always reports false because it has no bit.
            /// </summary>
            public bool IsModeOnInMask(ControllerModel.Mode mode)
            {
                int maskValue = GetControllerModelModeToMask(mode);
                if (maskValue < 0)
                    return false;

                return (statusMask & maskValue) > 0;
            }
        }
        
        /// <summary>
        /// Both records are created in Awake and never replaced, so the getters below can return
        /// them without a null check.
        /// </summary>
        private ControllerModelStatus contollerModelStatusL = null;
        private ControllerModelStatus contollerModelStatusR = null;

        /// <summary>
        /// Render types cached when a model is assigned; they stay NotDefined until the first setup
        /// for that hand finishes.
        /// </summary>
        VRControllerRenderModelType rightRenderModelType = VRControllerRenderModelType.NotDefined;
        VRControllerRenderModelType leftRenderModelType = VRControllerRenderModelType.NotDefined;

        #region Unity methods
        /// <summary>
        /// The status objects are built before subscribing, so a handler that fires right away
        /// never meets a null record.
        /// </summary>
        void Awake()
        {
            contollerModelStatusL = new ControllerModelStatus();
            contollerModelStatusR = new ControllerModelStatus();

            EventBus.StartListeningEvent<CameraRigBuiltEvent>(OnCameraRigBuilt);
            EventBus.StartListeningEvent<ControllerModelVisibilitySetEvent>(OnControllerManagerModelVisibilitySet);
            EventBus.StartListeningEvent<ControllerManagerInputFocusChangedEvent>(OnControllerManagerInputFocusChanged);
        }

        /// <summary>
        /// Unsubscribes the same three handlers added in Awake so the bus holds no reference to a
        /// destroyed component.
        /// </summary>
        void OnDestroy()
        {
            EventBus.StopListeningEvent<CameraRigBuiltEvent>(OnCameraRigBuilt);
            EventBus.StopListeningEvent<ControllerModelVisibilitySetEvent>(OnControllerManagerModelVisibilitySet);
            EventBus.StopListeningEvent<ControllerManagerInputFocusChangedEvent>(OnControllerManagerInputFocusChanged);
        }

        /// <summary>
        /// Runs every frame, so hand-tracking changes reach the models with at most a frame of
        /// delay.
        /// </summary>
        void Update()
        {
            UpdatehandTrackingStatus();
        }
        #endregion //Unity methods

        #region Public methods
        /// <summary>
        /// Update hand tracking status
        /// </summary>
        private void UpdatehandTrackingStatus()
        {
            // The same global flag is pushed to both hands; a hand with no model is skipped inside
            // the helper.
            bool isDetectedHandTracking = HandTrackingSystem.instance.IsDetectedHandTracking;
            UpdateDetectedHandTrackingState(true, isDetectedHandTracking);
            UpdateDetectedHandTrackingState(false, isDetectedHandTracking);
        }

        /// <summary>
        /// Get the render type of dominant hand
        /// </summary>
        public VRControllerRenderModelType GetDominantHandControllerRenderType()
        {
            // Asks the controller managers live instead of using the cached types; the left hand
            // is checked first, so if both report ready and dominant the left type wins, and
            // NotDefined comes back when neither qualifies.
            if (VRSystem.instance.LeftControllerManager.IsReady() && VRSystem.instance.LeftControllerManager.isDominantHand)
            {
                return VRSystem.instance.LeftControllerManager.GetRenderModelType();
            }
            else if (VRSystem.instance.RightControllerManager.IsReady() && VRSystem.instance.RightControllerManager.isDominantHand)
            {
                return VRSystem.instance.RightControllerManager.GetRenderModelType();
            }
            else
            {
                return VRControllerRenderModelType.NotDefined;
            }
        }

        /// <summary>
        /// Get render type of controller
        /// </summary>
        public VRControllerRenderModelType GetControllerRenderType(bool isRight)
        {
            // Returns the cached type from the last completed setup, which can differ from what
            // the controller manager reports now.
            if (!isRight)
                return leftRenderModelType;
            else 
                return rightRenderModelType;
        }

        /// <summary>
        /// Get controller model status
        /// </summary>
        private ControllerModelStatus GetControllerModelStatus(bool isRight)
        {
            // Any value other than true picks the left record.
            return isRight ? contollerModelStatusR : contollerModelStatusL;
        }

        /// <summary>
        /// Get controller model
        /// </summary>
        public ControllerModel GetUserControllerModel(bool isRight)
        {
            // Null until setup has assigned a model, and again after the model is destroyed and
            // its record reset.
            return GetControllerModelStatus(isRight).controllerModel;
        }
        #endregion //Public methods

        #region Private methods
        /// <summary>
        /// Event when camera rig is built
        /// </summary>
        private void OnCameraRigBuilt(CameraRigBuiltEvent cameraRigBuiltEvent)
        {
            //NOTE: Right hand -> Left hand setups, since leaving first hand setup with larger delay makes chances of being invisible in game view(with SRP)
            DoSetupControllerModel(true, 0.0f);
            // Both hands are set up with no delay; each DoSetupControllerModel call cancels that
            // hand's earlier setup coroutine, so a second rig build restarts the sequence.
            DoSetupControllerModel(false, 0.0f);
        }

        /// <summary>
        /// The app resume causes the controllers to reset, which resets the models. Re-setup the dominant hand.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            // Unity sends this on pause and resume; only resume (pause false) reapplies the
            // dominant-hand flags, because the reset controllers may have changed them.
            if (!pause)
                UpdateDominantHandModel();
        }

        /// <summary>
        /// Only copies the current dominant flag onto existing models; hands without a model are
        /// skipped.
        /// </summary>
        private void UpdateDominantHandModel()
        {
            SetupDominantHand(true);
            SetupDominantHand(false);
        }

        /// <summary>
        /// Handles requests to show or hide this app's model for one hand.
        /// </summary>
        private void OnControllerManagerModelVisibilitySet(ControllerModelVisibilitySetEvent evt)
        {
            Debug.Log($"{TAG} OnControllerManagerModelVisibilitySet : {evt.visible}, {evt.invokerTag}");

            // A hide request carrying this manager's own TAG is dropped, so hides this class
            // raises do not also hide the app's model; a show request with the same tag still goes
            // through.
            if (evt.invokerTag == TAG && !evt.visible)
                return;

            // When the app's model is to be shown, the platform's model for that hand is hidden
            // under TAG first so the two do not appear together.
            if (evt.visible)
            {
                if (evt.isRight)
                    VRSystem.instance.RightControllerManager.HideControllerModel(TAG);
                else
                    VRSystem.instance.LeftControllerManager.HideControllerModel(TAG);
            }

            Debug.Log($"{TAG} Set controller model visible: {evt.visible} {evt.isRight}");
            SetControllerModelVisible(evt.isRight, evt.visible);
        }

        /// <summary>
        /// Event handler for controller manager input focus status changes
        /// </summary>
        private void OnControllerManagerInputFocusChanged(ControllerManagerInputFocusChangedEvent evt)
        {
            // The empty invoker tag is passed to both managers when focus changes; on regaining
            // focus the dominant flags are refreshed because either hand may have switched.
            if (evt.inFocus)
            {
                VRSystem.instance.LeftControllerManager.ShowControllerModel("");
                VRSystem.instance.RightControllerManager.ShowControllerModel("");

                UpdateDominantHandModel();
            }
            else
            {
                VRSystem.instance.LeftControllerManager.HideControllerModel("");
                VRSystem.instance.RightControllerManager.HideControllerModel("");
            }
        }

        /// <summary>
        /// Keeps at most one setup coroutine per hand: a running one is stopped before the new one
        /// starts, so a rapid rig rebuild and a destroy-triggered restart cannot both instantiate a
        /// model.
        /// </summary>
        private void DoSetupControllerModel(bool isRight, float delay = 0.0f)
        {
            ControllerModelStatus controllerModelStatus = GetControllerModelStatus(isRight);

            if (controllerModelStatus.coroutineSetupControllerModel != null)
                StopCoroutine(controllerModelStatus.coroutineSetupControllerModel);
            controllerModelStatus.coroutineSetupControllerModel = StartCoroutine(SetupControllerModel(isRight, delay));
        }

        /// <summary>
        /// Inspector-assigned settings assets: headset-specific placement and the prefab table for
        /// the local user's controllers.
        /// </summary>
        [SerializeField] ControllerModelHeadSetSettings controllerModelHeadSetSettings;
        [SerializeField] ControllerModelSettings controllerModelSettings;
        /// <summary>
        /// Code to setup controller model
        /// </summary>
        private IEnumerator SetupControllerModel(bool isRight, float delay = 0.0f)
        {
            Debug.Log($"[VRMeetingControllerModelManager][SetupControllerModel] isRight:{isRight} ++");

            // Polls each frame until the VR system singleton exists, since the rig event can come
            // before it is ready.
            while (VRSystem.instance == null)
                yield return null;

            // Non-VR mode ends the coroutine with no model, so the hand keeps a null model and all
            // mode calls return false.
            if (VRSystem.instance.IsNonVRMode)
            {
                Debug.Log("[VRMeetingControllerModelManager] NonVRMode, skip controller creation");
                yield break;
            }

            // Only the destroy path passes a positive delay (1 second); the rig-build path starts
            // at once.
            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            IControllerManager controllerManager = isRight ? VRSystem.instance.RightControllerManager : VRSystem.instance.LeftControllerManager;
            // The controller may not know its type yet, so the type is re-read once per second,
            // reusing one WaitForSeconds, until it is anything other than NotDefined.
            WaitForSeconds wait = new WaitForSeconds(1f);
            VRControllerRenderModelType modelRenderType = controllerManager.GetRenderModelType();
            while (modelRenderType == VRControllerRenderModelType.NotDefined)
            {
                yield return wait;
                modelRenderType = controllerManager.GetRenderModelType();
            }
            Debug.Log($"[VRMeetingControllerModelManager][SetupControllerModel] model render type:{modelRenderType}");

            // A missing headset entry is only logged; setup goes on and the model is placed at the
            // controller origin with no rotation.
            ControllerModelHeadSetSettings.ControllerModelRenderTypeSettings controllerModelHeadSetControllerRenderTypeSettings = controllerModelHeadSetSettings.GetControllerModelHeadSetControllerRenderTypeSettings(VRSystem.instance.CurrentHeadSetDevice, modelRenderType);
            if (controllerModelHeadSetControllerRenderTypeSettings == null)
            {
                Debug.LogError("[VRMeetingControllerModelManager]: Can't find coresponding controller model head set settings, head set type: " + VRSystem.instance.CurrentHeadSetDevice);
            }

            // Unlike missing placement settings, a missing prefab aborts setup and leaves the
            // hand's existing model, if any, untouched.
            ControllerModel controllerPrefab = controllerModelSettings.GetControllerModelPrefab(modelRenderType, isRight);
            if (controllerPrefab == null)
            {
                Debug.LogError("[VRMeetingControllerModelManager]: Can't find coresponding controller model, render type: " + modelRenderType + ", right? " + isRight);
                yield break;
            }

            //Assign new model
            ControllerModelStatus cm = GetControllerModelStatus(isRight);
            if (controllerPrefab != null)
            {
                GameObject controllerObj = controllerManager.ControllerObj;
                
                // The controller GameObject can lag behind the render type, so this waits frame by
                // frame until it exists to serve as the parent.
                while (controllerObj == null)
                {
                    yield return null;
                    controllerObj = controllerManager.ControllerObj;
                }
               
                // The destroy listener is removed before the old model is destroyed so its
                // teardown does not re-enter OnControllerModelDestroy and schedule another setup;
                // its battery coroutine is stopped as well.
                ControllerModel oldModel = GetUserControllerModel(isRight);
                if (oldModel != null)
                {
                    oldModel.onDestroy.RemoveListener(OnControllerModelDestroy);
                    if (cm.coroutineCheckControllerBatteryStatus != null)
                        StopCoroutine(cm.coroutineCheckControllerBatteryStatus);
                    cm.coroutineCheckControllerBatteryStatus = null;
                    Destroy(oldModel.gameObject);
                }

                // Parented to the controller object so the model follows the tracked controller;
                // the local pose below is then applied through SetInitPosAndRot.
                ControllerModel newControllerModel = Instantiate(controllerPrefab, controllerObj.transform);

                Vector3 localPos = controllerModelHeadSetControllerRenderTypeSettings == null? Vector3.zero : controllerModelHeadSetControllerRenderTypeSettings.controllerModelLocalPosition;
                Quaternion localRot = controllerModelHeadSetControllerRenderTypeSettings == null ? Quaternion.identity : controllerModelHeadSetControllerRenderTypeSettings.controllerModelLocalRotation;
                newControllerModel.SetInitPosAndRot(localPos, localRot);

                newControllerModel.isRight = isRight;
                newControllerModel.controllerObj = controllerObj;
                // Start completion applies the dominant flag and hides the platform model;
                // destruction resets this hand and schedules a new setup.
                newControllerModel.onStartComplete.AddListener(OnControllerModelStartComplete);
                newControllerModel.onDestroy.AddListener(OnControllerModelDestroy);
                cm.controllerModel = newControllerModel;

                // Cached here so GetControllerRenderType reflects the type this model was built
                // from.
                if (isRight)
                    rightRenderModelType = modelRenderType;
                else
                    leftRenderModelType = modelRenderType;

                Debug.Log("[VRMeetingControllerModelManager]: ControllerModel Assigned: isRight:" + isRight);

                // Call when controller created.
                // NOTE: The dominant hand info was not received yet so that controller's dominant status is not set.
                EventBus.TriggerEvent(new OnControllerModelCreate(cm.controllerModel, modelRenderType, isRight));

                // A fresh battery poll is bound to this record; it ends on its own once the
                // record's model is null or destroyed.
                cm.coroutineCheckControllerBatteryStatus = StartCoroutine(UpdateControllerModelBatteryStatus(cm, isRight));
            }
            else
            {
                Debug.LogError("[VRMeetingControllerModelManager]: ControllerModelPrefab not found, render type: " + modelRenderType);
            }

            // Clearing the handle marks setup as finished, so a later DoSetupControllerModel has
            // nothing to stop.
            cm.coroutineSetupControllerModel = null;
            Debug.Log($"[VRMeetingControllerModelManager][SetupControllerModel] isRight:{isRight} --");
        }

        /// <summary>
        /// Writes the controller manager's battery reading onto the model: first after 10 seconds,
        /// then every 30 seconds.
        /// </summary>
        private IEnumerator UpdateControllerModelBatteryStatus(ControllerModelStatus cms, bool isRight)
        {
            IControllerManager controllerManager = isRight ? VRSystem.instance.RightControllerManager : VRSystem.instance.LeftControllerManager;

            WaitForSeconds wait = new WaitForSeconds(CONTROLLER_MODEL_BATTERY_STATUS_UPDATE_INTERVAL);
            yield return new WaitForSeconds(10.0f);
            // ControllerModel is a Unity component, so this check also turns false once the model
            // has been destroyed, not only after the record is cleared.
            while (cms.controllerModel != null)
            {
                cms.controllerModel.batteryLevel = controllerManager.GetBatteryStatus();
                yield return wait;
            }
        }

        /// <summary>
        /// Scans ControllerModel.modeArray from its last entry down to index 1 and returns the
        /// first mode whose bit is set, so later entries take priority; if mask has bits for
        /// modeArray[1] and modeArray[3], modeArray[3] is returned. Index 0 is never tested, and a
        /// mask with no matching bit yields Default.
        /// </summary>
        private ControllerModel.Mode GetTargetModeByMask(int mask)
        {
            var modeArray = ControllerModel.modeArray;
            for (int i= modeArray.Length-1; i > 0; i--)
            {
                if ((mask & (1 << (int)modeArray[i])) > 0)
                    return modeArray[i];
            }

            return ControllerModel.Mode.Default;
        }

        /// <summary>
        /// Records the mode request in the hand's mask and applies the winning mode; returns false
        /// only when the hand has no model, in which case the mask is left unchanged.
        /// </summary>
        public bool SwitchModelModeStatus(bool isRight, ControllerModel.Mode mode, bool isOn)
        {
            ControllerModelStatus controllerModelStatus = GetControllerModelStatus(isRight);

            ControllerModel controllerModel = controllerModelStatus.controllerModel;
            if (controllerModel == null)
                return false;

            controllerModelStatus.SetMaskStatus(mode, isOn);
            // A hidden model stays hidden when a mode is switched off, while switching any mode on
            // recomputes the mode and so makes the model visible again.
            if (controllerModel.mode != ControllerModel.Mode.Hidden || isOn)
              controllerModel.mode = GetTargetModeByMask(controllerModelStatus.statusMask);

            return true;
        }

        public bool IsControllerModelModeOnInMask(bool isRight, ControllerModel.Mode mode)
        {
            ControllerModelStatus controllerModelStatus = GetControllerModelStatus(isRight);
            // The record is never null after Awake, so this reduces to the mask check.
            if (controllerModelStatus == null)
                return false;

            return controllerModelStatus.IsModeOnInMask(mode);
        }
        /// <summary>
        /// set the visibility of controller model
        /// </summary>
        protected bool SetControllerModelVisible(bool isRight, bool visible)
        {
            // Visibility only changes the model's mode and never touches the mask, so hiding and
            // then showing brings back the same winning mode.
            ControllerModelStatus controllerModelStatus = GetControllerModelStatus(isRight);

            ControllerModel controllerModel = controllerModelStatus.controllerModel;
            Debug.Log($"{TAG} SetControllerModelVisible {isRight}, {visible}, {controllerModel != null}");
            if (controllerModel == null)
                return false;

            // Visible picks the highest-priority mode still set in the mask, or Default when none
            // is set.
            if (visible)
                controllerModel.mode = GetTargetModeByMask(controllerModelStatus.statusMask);
            else
                controllerModel.mode = ControllerModel.Mode.Hidden;

            return true;
        }

        public bool SwitchModelMode(ControllerModel.Mode mode, bool isOn)
        {
            // The non-short-circuit & makes both hands update even if the right one has no model;
            // the result is true only when both hands had a model.
            return (SwitchModelModeStatus(true, mode, isOn) & SwitchModelModeStatus(false, mode, isOn));
        }

        private void OnControllerModelStartComplete(bool isRight)
        {
            Debug.Log($"[VRMeetingControllerModelManager]: OnControllerModelStartComplete, isRight: {isRight}");
            // The dominant flag is applied once the model's start has completed, since it was not
            // yet known when the model was created.
            SetupDominantHand(isRight);

            //Now controller model is replaced by vrmeeting-local model, hide the original
            StartCoroutine(HideOriginalControllerModel(GetControllerModelStatus(isRight).controllerModel));
        }

        /// <summary>
        /// Copies the controller manager's dominant flag onto this hand's model; it does nothing
        /// when the hand has no model.
        /// </summary>
        private void SetupDominantHand(bool isRight)
        {
            IControllerManager controllerManager = isRight ? VRSystem.instance.RightControllerManager : VRSystem.instance.LeftControllerManager;
            ControllerModelStatus controllerModelStatus = GetControllerModelStatus(isRight);
            if (controllerModelStatus != null && controllerModelStatus.controllerModel != null)
            {
                Debug.Log($"{TAG} SetupDominantHand: right hand: {isRight} dominant: {controllerManager.isDominantHand}");
                controllerModelStatus.controllerModel.isDominantHand = controllerManager.isDominantHand;
            }
        }

        /// <summary>
        /// False when there is no model; otherwise it returns the model's onlyShowInDominantHand
        /// setting.
        /// </summary>
        public bool IsOnlyEnableWhenDominant(bool isRight)
        {
            ControllerModelStatus controllerModelStatus = GetControllerModelStatus(isRight);

            return controllerModelStatus != null && controllerModelStatus.controllerModel != null && controllerModelStatus.controllerModel.onlyShowInDominantHand;
        }

        /// <summary>
        /// Clears the mask as well as the model, so a rebuilt model starts with no modes requested;
        /// both coroutines are stopped and their handles cleared.
        /// </summary>
        private void ResetControllerModelStatus(ControllerModelStatus cm)
        {
            cm.statusMask = 0;
            cm.controllerModel = null;

            if (cm.coroutineSetupControllerModel != null)
                StopCoroutine(cm.coroutineSetupControllerModel);
            cm.coroutineSetupControllerModel = null;
            if (cm.coroutineCheckControllerBatteryStatus != null)
                StopCoroutine(cm.coroutineCheckControllerBatteryStatus);
            cm.coroutineCheckControllerBatteryStatus = null;
        }

        /// <summary>
        /// Reached only when a model is destroyed by something other than a setup replacement,
        /// because the replacement path removes this listener first.
        /// </summary>
        void OnControllerModelDestroy(bool isRight)
        {
            Debug.Log($"[VRMeetingControllerModelManager]: OnControllerModelDestroy, isRight: {isRight}");
            ControllerModelStatus cm = GetControllerModelStatus(isRight);

            // The event is raised before the reset so listeners still receive the model reference.
            EventBus.TriggerEvent(new OnControllerModelDestroy(cm.controllerModel, isRight));

            ResetControllerModelStatus(cm);

            // The one-second delay passes on to SetupControllerModel, which waits that long before
            // looking up the render type and prefab again.
            DoSetupControllerModel(isRight, 1.0f);
        }

        /// <summary>
        /// Calls HideControllerModel with TAG once a second until it reports success.
        /// </summary>
        private IEnumerator HideOriginalControllerModel(ControllerModel controllerModel)
        {
            Debug.Log($"[VRMeetingControllerModelManager]: HideOriginalControllerModel Start, isRight: {controllerModel.isRight}");
            IControllerManager controllerManager = controllerModel.isRight ? VRSystem.instance.RightControllerManager : VRSystem.instance.LeftControllerManager;
            WaitForSeconds wait = new WaitForSeconds(1.0f);
            while (!controllerManager.HideControllerModel(TAG))
            {
                yield return wait;
            }
            // After a successful hide it waits one more second and then calls ShowControllerModel
            // with the same tag.
            yield return wait;
            controllerManager.ShowControllerModel(TAG);
            Debug.Log($"[VRMeetingControllerModelManager]: HideOriginalControllerModel End, isRight: {controllerModel.isRight}");
        }

        /// <summary>
        /// Maps a headset to the controller type that ships with it, for cases where only the
        /// headset is known, such as other users; unlisted headsets give NotDefined.
        /// </summary>
        internal static VRControllerRenderModelType HeadSetToDefaultControllerRenderModelType(VRHeadSetDevice headSetDevice)
        {
            switch(headSetDevice)
            {
                case VRHeadSetDevice.Horus:
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.Eyra:
                case VRHeadSetDevice.Sunrise15:
                    return VRControllerRenderModelType.Horus;
                case VRHeadSetDevice.Index:
                    return VRControllerRenderModelType.Index;
                case VRHeadSetDevice.Oculus:
                    return VRControllerRenderModelType.Oculus;
                case VRHeadSetDevice.OculusQuest:
                    return VRControllerRenderModelType.OculusQuest;
                case VRHeadSetDevice.Vive:
                case VRHeadSetDevice.VivePro:
                case VRHeadSetDevice.VivePro2:
                    return VRControllerRenderModelType.Vive;
                case VRHeadSetDevice.Focus:
                    return VRControllerRenderModelType.Focus;
                case VRHeadSetDevice.Hubble:
                    return VRControllerRenderModelType.Phone;
                default:
                    return VRControllerRenderModelType.NotDefined;
            }
        }

        /// <summary>
        /// Create controller for gizmo in drawing mode
        /// </summary>
        public ControllerModel CreateSelfControllerModelInstance(bool isRight, ControllerModel.Mode mode = ControllerModel.Mode.Default)
        {
            // Uses the same prefab table as the local setup but builds an unparented copy that is
            // not stored in any status record and gets no listeners, so its lifetime is the
            // caller's responsibility.
            ControllerModel prefab = GetSelfControllderModelPrefab(isRight);
            if (prefab == null)
            {
                Debug.LogError("[VRMeetingControllerModelManager]: GetSelfControllerModelInstance can't find prefab, mode: " + mode + ", right?: " + isRight);
                return null;
            }

            ControllerModel newControllerModel = Instantiate(prefab);

            newControllerModel.mode = mode;
            Debug.Log("[VRMeetingControllerModelManager]: CreateSelfControllerModelInstance instance created, mode: " + mode + ", hand: " + isRight);
            return newControllerModel;
        }

        public ControllerModel GetSelfControllderModelPrefab(bool isRight)
        {
            IControllerManager controllerManager = isRight ? VRSystem.instance.RightControllerManager : VRSystem.instance.LeftControllerManager;
            // Reads the render type live from the controller manager instead of the cached value,
            // and returns null while it is still NotDefined.
            VRControllerRenderModelType modelRenderType = controllerManager.GetRenderModelType();
            if (modelRenderType == VRControllerRenderModelType.NotDefined)
            {
                Debug.LogError("[VRMeetingControllerModelManager]: GetSelfControllderModelPrefab: VRControllerRenderModelType.NotDefined, right?: " + isRight);
                return null;
            }

            ControllerModel controllerPrefab = controllerModelSettings.GetControllerModelPrefab(modelRenderType, isRight);
            if (controllerPrefab == null)
            {
                Debug.LogError("[VRMeetingControllerModelManager]: GetSelfControllderModelPrefab: Can't find coresponding controller model, render type: " + modelRenderType + ", right? " + isRight);
                return controllerPrefab;
            }

            Debug.Log("[VRMeetingControllerModelManager]: GetSelfControllderModelPrefab found, hand: " + isRight);
            return controllerPrefab;
        }

        /// <summary>
        /// A separate prefab table for remote users, so their models can differ from the local
        /// user's.
        /// </summary>
        [SerializeField] ControllerModelSettings controllerModelSettingsForOtherUsers;
        public ControllerModel GetOtherUserControllerModelPrefab(string userId, bool isRight)
        {
            // Only online users are looked up, and the lookup is by user id; an unknown id gives
            // null.
            User user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[VRMeetingControllerModelManager]: GetOtherUserControllerModelPrefab can't find user id: " + userId);
                return null;
            }
            VRHeadSetDevice headSetDevice = user.HeadSetDevice;
            // The remote controller type is inferred from the user's headset alone; a headset that
            // maps to NotDefined is still passed to the table lookup, and a miss there is only
            // logged before null is returned.
            VRControllerRenderModelType controllerRenderModelType = HeadSetToDefaultControllerRenderModelType(headSetDevice);
            ControllerModel controllerPrefab = controllerModelSettingsForOtherUsers.GetControllerModelPrefab(controllerRenderModelType, isRight);
            if (controllerPrefab == null)
            {
                Debug.LogError("[VRMeetingControllerModelManager]: GetOtherUserControllerModelPrefab can't find prefab, user id: " + userId + ", head set device: " + headSetDevice);
            }
            else
            {
                Debug.Log("[VRMeetingControllerModelManager]: GetOtherUserControllerModelPrefab found, user id: " + userId + ", hand: " + isRight + ", head set device: " + headSetDevice);
            }
            return controllerPrefab;
        }

        public ControllerModel GetOtherUserControllerModelInstance(string userId, bool isRight, ControllerModel.Mode mode = ControllerModel.Mode.Default)
        {
            ControllerModel prefab = GetOtherUserControllerModelPrefab(userId, isRight);
            if (prefab == null)
            {
                Debug.LogError("[VRMeetingControllerModelManager]: GetOtherUserControllerModelInstance can't find prefab, user id: " + userId + ", mode: " + mode);
                return null;
            }

            // Unparented and untracked by this manager, like the self instance; only its mode is
            // set before it is returned.
            ControllerModel newControllerModel = Instantiate(prefab);
            newControllerModel.mode = mode;
            Debug.Log("[VRMeetingControllerModelManager]: GetOtherUserControllerModelInstance: instance created for user: " + userId + ", hand: " + isRight + ", mode: " + mode);
            return newControllerModel;
        }

        private void UpdateDetectedHandTrackingState(bool isRight, bool detectedhandTracking)
        {
            ControllerModel controllerModel = GetControllerModelStatus(isRight).controllerModel;
            if (controllerModel == null)
                return;

            // Writes and logs only on a change, so this per-frame call logs only when tracking is
            // gained or lost.
            if (controllerModel.detectedHandTracking != detectedhandTracking)
            {
                Debug.Log($"UpdateDetectedHandTrackingState {isRight}, {detectedhandTracking}, {controllerModel != null}");
                controllerModel.detectedHandTracking = detectedhandTracking;
            }
        }

        /// <summary>
        /// Forwards a position to the hand's model and does nothing when that hand has no model.
        /// </summary>
        public void UpdateControllerModelPos(bool isRight, Vector3 pos)
        {
            ControllerModel controllerModel = GetControllerModelStatus(isRight).controllerModel;
            if (controllerModel == null)
                return;

            controllerModel.SetControllerPos(pos);
        }
        #endregion //Private methods
    }
}
