/*
 * Connects model-manipulation requests on the event bus to the ModelControl component on each
 * target object, and fits the VR pointers so they can work with those models. While enabled, it
 * handles reset, scale, world-space, gizmo-hide, snap, register, unregister and idle-lock events.
 * A reset or scale is followed by sending the object's new transform to the multiplayer sync
 * manager when one exists. Each frame, once at least one ModelControl is listed and the VR system
 * exists, it looks for the left and right controller pointers and hand-ray pointers. The first
 * time each one appears, it gets a reticle, an ObjectSelector and a LaserPointerControl.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.Gizmo3D;
using VRMeeting.Interaction;
using VRMeeting.Multiplayer;
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// Bus handlers only run while this component is enabled, and every model change is made
    /// through the ModelControl on the event's target object.
    /// </summary>
    public class ModelControlHelper : MonoBehaviour
    {
        public GameObject modelControlPrefab;

        /* for laser pointer */
        [SerializeField] GameObject laserPointerReticlePrefab;
        /// <summary>
        /// Cached pointers for the two controllers and the two tracked hands. Each stays null until
        /// Update finds it. Once set, it is compared by plain reference and never set up again, so
        /// this helper gives each pointer at most one reticle.
        /// </summary>
        ILaserPointer leftLaserPointer;
        ILaserPointer rightLaserPointer;
        IHandLaserPointer leftHandLaserPointer;
        IHandLaserPointer rightHandLaserPointer;

        void Start()
        {
        }

        /// <summary>
        /// Subscribes one handler per event type. OnDisable must remove the same handlers.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<RegisterGeneralModelInteractionEvent>(OnRegisterEvent);
            EventBus.StartListeningEvent<UnregisterGeneralModelInteractionEvent>(OnUnregisterEvent);
            EventBus.StartListeningEvent<ResetModelEvent>(OnResetEvent);
            EventBus.StartListeningEvent<ScaleModelEvent>(OnScaleModelEvent);
            EventBus.StartListeningEvent<SetWorldSpaceModeEvent>(OnSetWorldSpaceModeEvent);
            EventBus.StartListeningEvent<SetGizmoHiddenEvent>(OnSetGizmoHiddenEvent);
            EventBus.StartListeningEvent<SetSnapEnabledEvent>(OnSetSnapEnabledEvent);
            EventBus.StartListeningEvent<LockInteractionIdleTimerEvent>(OnIdleTimerLockEvent);
        }

        /// <summary>
        /// Mirrors OnEnable one for one, so a disabled helper stops acting on bus events.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<RegisterGeneralModelInteractionEvent>(OnRegisterEvent);
            EventBus.StopListeningEvent<UnregisterGeneralModelInteractionEvent>(OnUnregisterEvent);
            EventBus.StopListeningEvent<ResetModelEvent>(OnResetEvent);
            EventBus.StopListeningEvent<ScaleModelEvent>(OnScaleModelEvent);
            EventBus.StopListeningEvent<SetWorldSpaceModeEvent>(OnSetWorldSpaceModeEvent);
            EventBus.StopListeningEvent<SetGizmoHiddenEvent>(OnSetGizmoHiddenEvent);
            EventBus.StopListeningEvent<SetSnapEnabledEvent>(OnSetSnapEnabledEvent);
            EventBus.StopListeningEvent<LockInteractionIdleTimerEvent>(OnIdleTimerLockEvent);
        }

        /// <summary>
        /// Nothing is fitted until ModelControl.modelControls has at least one entry, so pointers
        /// are left alone in scenes without controllable models.
        /// </summary>
        void Update()
        {
            if ((0 < ModelControl.modelControls.Count) && (null != VRSystem.instance))
            {
                // A controller pointer is taken as soon as VRSystem reports a non-null Pointer for
                // that hand.
                if ((null == leftLaserPointer) && (null != VRSystem.instance.LeftControllerManager.Pointer))
                {
                    leftLaserPointer = VRSystem.instance.LeftControllerManager.Pointer;
                    SetupControllerManager(leftLaserPointer, Hand.LEFT);
                }
                if ((null == rightLaserPointer) && (null != VRSystem.instance.RightControllerManager.Pointer))
                {
                    rightLaserPointer = VRSystem.instance.RightControllerManager.Pointer;
                    SetupControllerManager(rightLaserPointer, Hand.RIGHT);
                }
                // A hand pointer also needs the hand to be detected and its laser pointer enabled.
                // The IHandLaserPointer is then read from the HandRayObj component.
                if ((null == leftHandLaserPointer) && HandTrackingSystem.instance.LeftHandManager.IsHandDetected && HandTrackingSystem.instance.LeftHandManager.IsLaserPointerEnabled)
                {
                    leftHandLaserPointer = HandTrackingSystem.instance.LeftHandManager.HandRayObj.GetComponent<IHandLaserPointer>();
                    SetupHandManager(leftHandLaserPointer, Hand.LEFT);
                }
                if ((null == rightHandLaserPointer) && HandTrackingSystem.instance.RightHandManager.IsHandDetected && HandTrackingSystem.instance.RightHandManager.IsLaserPointerEnabled)
                {
                    rightHandLaserPointer = HandTrackingSystem.instance.RightHandManager.HandRayObj.GetComponent<IHandLaserPointer>();
                    SetupHandManager(rightHandLaserPointer, Hand.RIGHT);
                }
            }
        }

        /// <summary>
        /// Fits a controller pointer in three steps: a reticle under its LaserPointer child, an
        /// ObjectSelector, then a LaserPointerControl wired to both renderers.
        /// </summary>
        void SetupControllerManager(ILaserPointer _pointer, Hand _hand)
        {
            // The pointer needs a direct child named LaserPointer. Transform.Find without a slash
            // only searches direct children, and a null result makes the .gameObject access throw.
            GameObject pointerObj = _pointer.transform.Find("LaserPointer").gameObject;

            // The reticle is parented under the LaserPointer child, so it moves with the pointer.
            // The prefab's root must carry LaserPointerReticle.
            LaserPointerReticle laserPointerReticle = Instantiate(laserPointerReticlePrefab, pointerObj.transform).GetComponent<LaserPointerReticle>();
            laserPointerReticle.hand = _hand;

            // Get-or-add reuses a selector already on the pointer. Initialize still runs every
            // time setup does.
            var selector = _pointer.gameObject.GetComponent<ObjectSelector>();
            if (null == selector)
            {
                selector = _pointer.gameObject.AddComponent<ObjectSelector>();
            }
            selector.handTransform = _pointer.transform;
            selector.Initialize(_hand);

            // The same get-or-add pattern, so an existing LaserPointerControl keeps any settings
            // not overwritten below.
            var laserPointerControl = _pointer.gameObject.GetComponent<LaserPointerControl>();
            if (null == laserPointerControl)
            {
                laserPointerControl = _pointer.gameObject.AddComponent<LaserPointerControl>();
            }
            laserPointerControl.HandTransform = _pointer.transform;
            // The search starts at the first child of LaserPointer, so that object needs at least
            // one child. Any Renderer type is accepted here.
            laserPointerControl.laserPointerRenderer = pointerObj.transform.GetChild(0).GetComponentInChildren<Renderer>();
            laserPointerControl.reticleRenderer = laserPointerReticle.gameObject.GetComponentInChildren<MeshRenderer>();
            laserPointerControl.hand = _hand;
        }

        /// <summary>
        /// Same steps as SetupControllerManager for a hand ray. The only difference is the renderer
        /// type required below.
        /// </summary>
        void SetupHandManager(IHandLaserPointer _pointer, Hand _hand)
        {
            GameObject pointerObj = _pointer.transform.Find("LaserPointer").gameObject;

            LaserPointerReticle laserPointerReticle = Instantiate(laserPointerReticlePrefab, pointerObj.transform).GetComponent<LaserPointerReticle>();
            laserPointerReticle.hand = _hand;

            var selector = _pointer.gameObject.GetComponent<ObjectSelector>();
            if (null == selector)
            {
                selector = _pointer.gameObject.AddComponent<ObjectSelector>();
            }
            selector.handTransform = _pointer.transform;
            selector.Initialize(_hand);

            var laserPointerControl = _pointer.gameObject.GetComponent<LaserPointerControl>();
            if (null == laserPointerControl)
            {
                laserPointerControl = _pointer.gameObject.AddComponent<LaserPointerControl>();
            }
            laserPointerControl.HandTransform = _pointer.transform;
            // Unlike the controller version, only a MeshRenderer under the first child is accepted
            // here.
            laserPointerControl.laserPointerRenderer = pointerObj.transform.GetChild(0).GetComponentInChildren<MeshRenderer>();
            laserPointerControl.reticleRenderer = laserPointerReticle.gameObject.GetComponentInChildren<MeshRenderer>();
            laserPointerControl.hand = _hand;
        }

        #region Custom Interaction
        /// <summary>
        /// Each handler passes its event's fields to a private method and discards the bool result,
        /// so a rejected event only shows up as a logged error.
        /// </summary>
        private void OnIdleTimerLockEvent(LockInteractionIdleTimerEvent lockEvent)
        {
            LockInteractionTimer(lockEvent.targetObject, lockEvent.lockTimer);
        }

        private void OnRegisterEvent(RegisterGeneralModelInteractionEvent registerEvent)
        {
            RegisterGeneralInteraction(registerEvent.targetObject, registerEvent.isOriginalModel, registerEvent.scaleFactor);
        }

        private void OnUnregisterEvent(UnregisterGeneralModelInteractionEvent unregisterEvent)
        {
            UnregisterGeneralInteraction(unregisterEvent.instanceId);
        }

        private void OnResetEvent(ResetModelEvent resetEvent)
        {
            Reset(resetEvent);
        }

        private void OnScaleModelEvent(ScaleModelEvent scaleModelEvent)
        {
            ScaleModel(scaleModelEvent);
        }

        private void OnSetWorldSpaceModeEvent(SetWorldSpaceModeEvent setWorldSpaceModeEvent)
        {
            SetWorldSpaceMode(setWorldSpaceModeEvent);
        }

        private void OnSetGizmoHiddenEvent(SetGizmoHiddenEvent setGizmoHiddenEvent)
        {
            SetGizmoHidden(setGizmoHiddenEvent);
        }

        private void OnSetSnapEnabledEvent(SetSnapEnabledEvent setSnapEnabledEvent)
        {
            SetSnapEnabled(setSnapEnabledEvent);
        }

        /// <summary>
        /// Returns false and logs when the target is null. Otherwise the target is expected to
        /// carry a ModelControl.
        /// </summary>
        private bool Reset(ResetModelEvent resetEvent)
        {
            var targetObject = resetEvent.targetObject;
            if (targetObject == null)
            {
                Debug.LogError($"[ModelControlHelper::Reset] targetObject is null, abort...");
                return false;
            }

            var modelControl = targetObject.GetComponent<ModelControl>();
            modelControl.ResetTransform();
            // Sent after ResetTransform so peers receive the restored position, rotation and
            // scale, keyed by the model's ObjectId.
            SendObjectTransform(targetObject.transform, modelControl.ObjectId);

            return true;
        }

        /// <summary>
        /// Same flow as Reset. The event's scale goes straight to SetScale, then the resulting
        /// transform is broadcast.
        /// </summary>
        private bool ScaleModel(ScaleModelEvent scaleModelEvent)
        {
            var targetObject = scaleModelEvent.targetObject;
            if (targetObject == null)
            {
                Debug.LogError($"[ModelControlHelper::ScaleModel] targetObject is null, abort...");
                return false;
            }

            var modelControl = targetObject.GetComponent<ModelControl>();
            modelControl.SetScale(scaleModelEvent.scale);
            SendObjectTransform(targetObject.transform, modelControl.ObjectId);

            return true;
        }

        /// <summary>
        /// Sends world position and rotation together with local scale. The id is objectId in
        /// decimal text, so 42 is sent as "42". With no sync manager instance the call does
        /// nothing, and the change stays local.
        /// </summary>
        private void SendObjectTransform(Transform objTransform, long objectId)
        {
            if (null != VRMeetingMultiplayerTransformSyncManager.instance)
            {
                VRMeetingMultiplayerTransformSyncManager.instance.SendObjectTransform(objectId.ToString(),
                    new TransformData(objTransform.position, objTransform.rotation, objTransform.localScale));
            }
        }

        /// <summary>
        /// Only sets the gizmo manager's world-space flag. Nothing is sent to the sync manager
        /// here.
        /// </summary>
        private bool SetWorldSpaceMode(SetWorldSpaceModeEvent setWorldSpaceModeEvent)
        {
            var targetObject = setWorldSpaceModeEvent.targetObject;
            if (targetObject == null)
            {
                Debug.LogError($"[ModelControlHelper::SetWorldSpaceMode] targetObject is null, abort...");
                return false;
            }

            var modelControl = targetObject.GetComponent<ModelControl>();
            modelControl.gizmoManager.isUseWorldSpace = setWorldSpaceModeEvent.worldSpace;

            return true;
        }

        /// <summary>
        /// Sets ModelControl.isHideGizmo from the event. There is no broadcast, as with the other
        /// flag setters.
        /// </summary>
        private bool SetGizmoHidden(SetGizmoHiddenEvent setGizmoHiddenEvent)
        {
            var targetObject = setGizmoHiddenEvent.targetObject;
            if (targetObject == null)
            {
                Debug.LogError($"[ModelControlHelper::SetGizmoHidden] targetObject is null, abort...");
                return false;
            }

            var modelControl = targetObject.GetComponent<ModelControl>();
            modelControl.isHideGizmo = setGizmoHiddenEvent.hidden;

            return true;
        }

        /// <summary>
        /// Copies the event's snapToGrid value into gizmoManager.isSpanToGrid for the target model.
        /// </summary>
        private bool SetSnapEnabled(SetSnapEnabledEvent setSnapEnabledEvent)
        {
            var targetObject = setSnapEnabledEvent.targetObject;
            if (targetObject == null)
            {
                Debug.LogError($"[ModelControlHelper::SetSnapEnabled] targetObject is null, abort...");
                return false;
            }

            var modelControl = targetObject.GetComponent<ModelControl>();
            modelControl.gizmoManager.isSpanToGrid = setSnapEnabledEvent.snapToGrid;

            return true;
        }

        /// <summary>
        /// Public path that sends the same TransformData shape as SendObjectTransform, but through
        /// the sync manager's UpdateObjectTransform with false as its last argument.
        /// </summary>
        public void UpdateObjectTransform(string _modelControlOwner, Transform _objTransform, long objectId)
        {
            if (null != VRMeetingMultiplayerTransformSyncManager.instance)
            {
                VRMeetingMultiplayerTransformSyncManager.instance.UpdateObjectTransform(objectId.ToString(),
                    new TransformData(_objTransform.position, _objTransform.rotation, _objTransform.localScale), false);
            }
        }

        /// <summary>
        /// Builds the id from the target's own instance ID, so the id check in the other overload
        /// passes on this path.
        /// </summary>
        bool RegisterGeneralInteraction(GameObject targetObject, bool isOriginalModel, float scaleFactor)
        {
            return RegisterGeneralInteraction(targetObject.GetInstanceID().ToString(),
                                              targetObject,
                                              isOriginalModel,
                                              scaleFactor); 
        }

        /// <summary>
        /// Rejects a null target, or an id that differs from the target's instance ID. For example,
        /// an object with instance ID -1234 needs the id "-1234".
        /// </summary>
        bool RegisterGeneralInteraction(string id, GameObject targetObject, bool isOriginalModel, float scaleFactor)
        {
            if (targetObject == null)
            {
                Debug.LogError($"[ModelControlHelper::RegisterMachine] targetObject is null, abort...");
                return false;
            }

            if (targetObject.GetInstanceID().ToString() != id)
            {
                Debug.LogError($"[ModelControlHelper::RegisterMachine] targetObject's id is not equal to input id, abort...");
                return false;
            }

            // The focus tag uses this helper's instance ID, not the target's, so every
            // registration raises the same tag.
            EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent("ModelControlHelper-" + gameObject.GetInstanceID().ToString()));

            return true;
        }

        /// <summary>
        /// Logs the id of an object found to be null, then passes that id to the string overload of
        /// UnregisterGeneralInteraction.
        /// </summary>
        private void OnTrackingObjectNullCallbackGeneral(string id)
        {
            Debug.LogFormat("[ModelControlHelper::OnTrackingObjectNullCallbackGeneral] id: {0} gameobject is null, unregister from manager...", id);
            UnregisterGeneralInteraction(id);
        }

        /// <summary>
        /// Rejects a null target. Otherwise it converts the object to its instance-ID string and
        /// defers to the string overload.
        /// </summary>
        bool UnregisterGeneralInteraction(GameObject targetObject)
        {
            if (targetObject == null)
            {
                Debug.LogError($"[ModelControlHelper::UnregisterGeneralInteraction] targetObject is null, abort...");
                return false;
            }

            return UnregisterGeneralInteraction(targetObject.GetInstanceID().ToString());
        }

        /// <summary>
        /// Returns true for any id, including one never registered.
        /// </summary>
        bool UnregisterGeneralInteraction(string id)
        {
            return true;
        }

        /// <summary>
        /// Validates the target, then only logs its instance-ID string and the requested lock flag.
        /// </summary>
        void LockInteractionTimer(GameObject targetObject, bool lockTimer)
        {
            if (targetObject == null)
            {
                Debug.LogError($"[ModelControlHelper::LockInteractionTimer] targetObject is null, abort...");
                return;
            }

            string id = targetObject.GetInstanceID().ToString();
            Debug.LogFormat("[ModelControlHelper::LockInteractionTimer] id: {0}, lockTimer: {1}", id, lockTimer);
        }
        #endregion
    }
}
