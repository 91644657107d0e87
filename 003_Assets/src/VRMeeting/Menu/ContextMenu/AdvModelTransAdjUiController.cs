/*
 * Drives a panel that edits one selected model's position, rotation and uniform scale, either by
 * typed values or by pressing a button and dragging the mouse sideways. An open-menu event on the
 * EventBus picks the model, fills the panel from its transform and, if a spectator camera is set,
 * moves that camera toward the model with a coroutine. Edits go straight onto the model's
 * transform and are then sent to the server through the model's ModelControl, with parts of the
 * panel disabled until the server replies. A drag begins on a button's press-down, which records
 * the model's starting values; Update moves the model each frame from the mouse offset; press-up
 * commits the final value. The selected model, its cached ModelControl and the drag fields are
 * shared by every handler, and controller-drag events on the bus keep the panel in step with the
 * model.
 */
using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.Dialog;
using VRMeeting.Events.ContextMenu;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.SpectatorCamera;
using VRMeeting.Gizmo3D;
using VRMeeting.TwoDUI;


namespace VRMeeting.Menu.ContextMenu
{
    /// <summary>
    /// Start registers callbacks on all seven drag buttons and OnDestroy clears them, with no null
    /// checks, so every button and the view must be assigned in the inspector. The spectator camera
    /// is the only optional reference.
    /// </summary>
    public class AdvModelTransAdjUiController : MonoBehaviour
    {
        /// <summary>
        /// Only UpdateDraggingAdjustment checks this for null; every other method calls it
        /// directly.
        /// </summary>
        [SerializeField] private AdvModelTransAdjUiView view;
        /// <summary>
        /// When left empty, opening the panel skips both the camera toggle event and the camera
        /// move.
        /// </summary>
        [SerializeField] private Transform spectatorCamera;
        /// <summary>
        /// Each drag button has a press-down handler that starts a drag and a press-up handler that
        /// commits it; the seven buttons cover three position axes, three rotation axes and one
        /// uniform scale.
        /// </summary>
        [SerializeField] private PressDownReleaseButton draggingAdjPosXBtn;
        [SerializeField] private PressDownReleaseButton draggingAdjPosYBtn;
        [SerializeField] private PressDownReleaseButton draggingAdjPosZBtn;
        [SerializeField] private PressDownReleaseButton draggingAdjRotXBtn;
        [SerializeField] private PressDownReleaseButton draggingAdjRotYBtn;
        [SerializeField] private PressDownReleaseButton draggingAdjRotZBtn;
        [SerializeField] private PressDownReleaseButton draggingAdjScaleBtn;
        /// <summary>
        /// Null means no model is selected, and most handlers then return early; it is cleared by
        /// OnDisable and OnCloseBtnClick.
        /// </summary>
        private GameObject curAdjustingModel;     // The model that is adjusting transform.
        /// <summary>
        /// Cache used only by SetupTransformValuesOfCurModel. Code that switches models sets it to
        /// null first so the cache is fetched again from the new model; the edit methods look the
        /// component up fresh each time instead of using this.
        /// </summary>
        private ModelControl curModelController;

        /// <summary>
        /// Kept so that MoveTransformToTarget can stop a camera move still in progress before
        /// starting another one.
        /// </summary>
        private Coroutine moveTransformCoroutine; // Move spectator camera coroutine.
        
        // Dragging Adjustment.
        private bool isDraggingAdjBtnPressDown; 
        /// <summary>
        /// Adjustment kind and axis of the drag in progress. Update reads them, and press-up reads
        /// the kind back, so they must stay unchanged between press-down and press-up.
        /// </summary>
        private DraggingAdjType draggingAdjType;
        private AxisType draggingAxisType;
        /// <summary>
        /// Most recent horizontal mouse position read during a drag. It is overwritten every frame.
        /// </summary>
        public  float tempCurMousePosX;
        /// <summary>
        /// Screen x of the mouse at press-down. The drag offset is always measured from this point,
        /// so it is never summed frame by frame.
        /// </summary>
        private float startDraggingMousePosX;
        /// <summary>
        /// Working vector written to the transform each frame. Press-down seeds it with the full
        /// original vector, so only the dragged axis changes and the other two keep their values.
        /// </summary>
        private Vector3 vecForUpdate = Vector3.zero;
        /// <summary>
        /// Snapshot of the transform at press-down. Every frame rebuilds the dragged value as
        /// snapshot plus offset, so a frame that is skipped or repeated causes no drift.
        /// </summary>
        private Vector3 modelOriginalPos;
        private Vector3 modelOriginalRot;
        private Vector3 modelOriginalScale;
        /// <summary>
        /// Moving the mouse 100 px to the right during a position drag adds 100 * 0.01 = 1 unit on
        /// the chosen axis.
        /// </summary>
        private const float ADJ_POS_MUL = 0.01f; // Ajdust position multiplier.
        /// <summary>
        /// Moving the mouse 200 px during a rotation drag turns the model 200 * 0.05 = 10 degrees.
        /// </summary>
        private const float ADJ_ROT_MUL = 0.05f; // Ajdust rotation multiplier.
        /// <summary>
        /// Moving the mouse 40 px during a scale drag adds 40 * 0.025 = 1 to every scale axis, so a
        /// scale of 1 becomes 2.
        /// </summary>
        private const float ADJ_SCALE_MUL = 0.025f; // Ajdust scale multiplier.
        
        #region Unity Mono Method.

        /// <summary>
        /// Registers the button callbacks once for the life of the component. OnDestroy is the
        /// matching cleanup; OnEnable and OnDisable handle only the bus subscriptions.
        /// </summary>
        void Start()
        {
            draggingAdjPosXBtn.RegisterPressDown(OnDraggingAdjPosXBtnPressDown);
            draggingAdjPosYBtn.RegisterPressDown(OnDraggingAdjPosYBtnPressDown);
            draggingAdjPosZBtn.RegisterPressDown(OnDraggingAdjPosZBtnPressDown);
            
            draggingAdjPosXBtn.RegisterPressUp(OnDraggingAdjPosXBtnPressUp);
            draggingAdjPosYBtn.RegisterPressUp(OnDraggingAdjPosYBtnPressUp);
            draggingAdjPosZBtn.RegisterPressUp(OnDraggingAdjPosZBtnPressUp);

            draggingAdjRotXBtn.RegisterPressDown(OnDraggingAdjRotXBtnPressDown);
            draggingAdjRotYBtn.RegisterPressDown(OnDraggingAdjRotYBtnPressDown);
            draggingAdjRotZBtn.RegisterPressDown(OnDraggingAdjRotZBtnPressDown);

            draggingAdjRotXBtn.RegisterPressUp(OnDraggingAdjRotXBtnPressUp);
            draggingAdjRotYBtn.RegisterPressUp(OnDraggingAdjRotYBtnPressUp);
            draggingAdjRotZBtn.RegisterPressUp(OnDraggingAdjRotZBtnPressUp);

            draggingAdjScaleBtn.RegisterPressDown(OnDraggingAdjScaleBtnPressDown);
            draggingAdjScaleBtn.RegisterPressUp(OnDraggingAdjScaleBtnPressUp);
        }
        
        /// <summary>
        /// Subscribes to the bus only while enabled, so events sent while the object is inactive
        /// are lost and do not select or refresh a model.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<OpenModelTransformMenuEvent>(OnOpenModelTransformMenuEvent);
            EventBus.StartListeningEvent<ModelStartDraggingByControllerEvent>(OnModelStartDraggingByControllerEvent);
            EventBus.StartListeningEvent<ModelDraggingByControllerEvent>(OnModelDraggingByControllerEvent);
            EventBus.StartListeningEvent<ModelEndDraggingByControllerEvent>(OnModelEndDraggingByControllerEvent);
        }
        
        /// <summary>
        /// Unsubscribes with the same delegates OnEnable used, then forgets the model, so the panel
        /// stays empty until a new open event arrives after re-enabling.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<OpenModelTransformMenuEvent>(OnOpenModelTransformMenuEvent);
            EventBus.StopListeningEvent<ModelStartDraggingByControllerEvent>(OnModelStartDraggingByControllerEvent);
            EventBus.StopListeningEvent<ModelDraggingByControllerEvent>(OnModelDraggingByControllerEvent);
            EventBus.StopListeningEvent<ModelEndDraggingByControllerEvent>(OnModelEndDraggingByControllerEvent);
            curAdjustingModel = null;
            curModelController = null;
        }

        /// <summary>
        /// Removes the button callbacks so the buttons no longer call into this destroyed
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            draggingAdjPosXBtn.ClearPressDownCb();
            draggingAdjPosYBtn.ClearPressDownCb();
            draggingAdjPosZBtn.ClearPressDownCb();

            draggingAdjPosXBtn.ClearPressUpCb();
            draggingAdjPosYBtn.ClearPressUpCb();
            draggingAdjPosZBtn.ClearPressUpCb();

            draggingAdjRotXBtn.ClearPressDownCb();
            draggingAdjRotYBtn.ClearPressDownCb();
            draggingAdjRotZBtn.ClearPressDownCb();

            draggingAdjRotXBtn.ClearPressUpCb();
            draggingAdjRotYBtn.ClearPressUpCb();
            draggingAdjRotZBtn.ClearPressUpCb();

            draggingAdjScaleBtn.ClearPressDownCb();
            draggingAdjScaleBtn.ClearPressUpCb();
        }

        #endregion
        
        #region Listen event.
        
        /// <summary>
        /// Selects the model carried by the event and fills the panel from it. A null model still
        /// clears the cache and sets the selection to null, but no panel values are filled and the
        /// camera is not moved.
        /// </summary>
        private void OnOpenModelTransformMenuEvent(OpenModelTransformMenuEvent inEvent)
        {
            Debug.Log("[AdvModelTransAdjUiController][OnOpenModelTransformMenuEvent][Enter]");
            // While the panel is showing, the event is ignored completely and the model already
            // selected stays selected.
            if (view.IsUiShowing()) // Cannot close current transform adjustment panel. User need close panel first, then open again.
            {
                Debug.Log("[AdvModelTransAdjUiController][OnOpenModelTransformMenuEvent][Leave] UI is already showing, no need to show again");
                return;
            }

            // Cleared before the model is swapped so SetupTransformValuesOfCurModel fetches the
            // ModelControl belonging to the new model.
            curModelController = null;
            curAdjustingModel = inEvent.model;
            if (null != curAdjustingModel)
            {
                SetupTransformValuesOfCurModel();
                
                // Switch spectator camera to look into the model.
                if (null != spectatorCamera)
                {
                    // The toggle event goes out before the move starts, and the move lasts 0.5
                    // seconds.
                    EventBus.TriggerEvent(new ToggleOnOffSpectatorCameraEvent());
                    MoveTransformToTarget(spectatorCamera, curAdjustingModel.transform, 0.5f);
                }
            }

            Debug.Log("[AdvModelTransAdjUiController][OnOpenModelTransformMenuEvent][Leave]");
        }

        /// <summary>
        /// Requires curAdjustingModel to be non-null. It writes world position, world Euler angles
        /// and local scale to the text fields using the default float ToString, then takes the lock
        /// state, name and interactivity from the ModelControl if the model has one. When it has
        /// none, those three parts of the panel keep their previous values.
        /// </summary>
        private void SetupTransformValuesOfCurModel()
        {
            // Setup position, rotation, scale values.
            view.SetPositionText(curAdjustingModel.transform.position.x.ToString(), AxisType.X);
            view.SetPositionText(curAdjustingModel.transform.position.y.ToString(), AxisType.Y);
            view.SetPositionText(curAdjustingModel.transform.position.z.ToString(), AxisType.Z);

            view.SetRotationText(curAdjustingModel.transform.rotation.eulerAngles.x.ToString(), AxisType.X);
            view.SetRotationText(curAdjustingModel.transform.rotation.eulerAngles.y.ToString(), AxisType.Y);
            view.SetRotationText(curAdjustingModel.transform.rotation.eulerAngles.z.ToString(), AxisType.Z);

            view.SetScaleText(curAdjustingModel.transform.localScale.x.ToString(), AxisType.X);
            view.SetScaleText(curAdjustingModel.transform.localScale.y.ToString(), AxisType.Y);
            view.SetScaleText(curAdjustingModel.transform.localScale.z.ToString(), AxisType.Z);

            // Get model status.
            if (null == curModelController)
            {
                // Fetches the component only when the cache is empty, which is why the callers
                // that switch models clear the cache first.
                curModelController = curAdjustingModel.GetComponent<ModelControl>();
            }

            // When the model is locked, all controls except the lock toggle are disabled, so a
            // locked model can only be unlocked.
            if (null != curModelController)
            {
                view.SetLockToggle(curModelController.IsLocked);
                view.SetModelName(curModelController.modelName);
                view.EnableInteractionExcpLock(!curModelController.IsLocked);
            }
        }

        /// <summary>
        /// Moves the selection to another model when a controller starts dragging it. It does
        /// nothing when no model is selected yet, and nothing when the dragged model is the one
        /// already selected, because that case needs no switch.
        /// </summary>
        private void OnModelStartDraggingByControllerEvent(ModelStartDraggingByControllerEvent inEvent)
        {
            // Instance IDs are compared because the same model must count as equal even when the
            // event carries a different reference to it.
            if(null == inEvent || null == inEvent.model 
                               || null == curAdjustingModel
                               || inEvent.model.GetInstanceID() == curAdjustingModel.GetInstanceID())
            {
                return;
            }
            
            Debug.Log("[AdvModelTransAdjUiController][OnModelStartDraggingByControllerEvent] inEvent.model : " + inEvent.model.gameObject.GetInstanceID());
            // Clears the cache before the switch for the same reason as in the open handler.
            curModelController = null;
            curAdjustingModel = inEvent.model;
            SetupTransformValuesOfCurModel();
        }
        
        /// <summary>
        /// Refreshes the fields while a controller drags the selected model; drags of any other
        /// model are ignored.
        /// </summary>
        private void OnModelDraggingByControllerEvent(ModelDraggingByControllerEvent inEvent)
        {
            if(null == inEvent || null == inEvent.model || null == curAdjustingModel
                               || inEvent.model.GetInstanceID() != curAdjustingModel.GetInstanceID())
            {
                return;
            } 
            
            SetupTransformValuesOfCurModel();
        }
        
        /// <summary>
        /// Only logs; the end of a controller drag changes no state here.
        /// </summary>
        private void OnModelEndDraggingByControllerEvent(ModelEndDraggingByControllerEvent inEvent)
        {
            Debug.Log("[AdvModelTransAdjUiController][OnModelEndDraggingByControllerEvent]");
        }

        #endregion
        
        #region Button click event.

        /// <summary>
        /// Sets one world position axis from text and pushes the whole transform to the server.
        /// Text that does not parse as a float is logged and ignored, and the model stays where it
        /// was.
        /// </summary>
        private void UpdatePosition(string inStr, AxisType inAxisType)
        {
            if (null == curAdjustingModel)
            {
                Debug.LogError("[AdvModelTransAdjUiController][UpdatePosition] curAdjustingModel is null");
                return;
            }

            float tempResult = 0f;
            // float.TryParse follows the current culture, just as the float ToString calls that
            // fill the fields do, so values produced by this panel parse back.
            if (!float.TryParse(inStr, out tempResult))
            {
                Debug.LogError("[AdvModelTransAdjUiController][UpdatePosition] inStr is not a float");
                return;
            }
            
            // Starting from the current position keeps the other two axes as they are; only the
            // chosen axis is replaced. For example, (1, 2, 3) with Y set to "5" becomes (1, 5, 3).
            Vector3 newPosition = curAdjustingModel.transform.position;
            switch (inAxisType)
            {
                case AxisType.X:
                    newPosition.x = tempResult;
                    break;
                    
                case AxisType.Y:
                    newPosition.y = tempResult;
                    break;
                
                case AxisType.Z:
                    newPosition.z = tempResult;
                    break;
            }
            Debug.Log("[AdvModelTransAdjUiController][UpdatePosition] Update position from : " + curAdjustingModel.transform.position + ", to : " + newPosition);
            // The new position is set locally right away, before the server confirms it.
            curAdjustingModel.transform.position = newPosition;

            // Without a ModelControl the local move stands, but nothing is sent to the server.
            ModelControl tempModelControl = curAdjustingModel.GetComponent<ModelControl>();
            if (tempModelControl != null)
            {
                // Marks the model as in interaction and disables the panel (except the lock
                // toggle) until a server callback runs, so a second edit cannot start while this
                // one is pending.
                tempModelControl.StartModelInteraction();
                view.EnableInteractionExcpLock(false);
                tempModelControl.UpdateTransformToServer((inStr) => 
                    {
                        // The success and error callbacks do the same thing: re-enable the panel
                        // and end the interaction. On error, the local change is not undone.
                        view.EnableInteractionExcpLock(true);
                        tempModelControl.StopModelInteraction();
                    },
                    (inErr) =>
                    {
                        Debug.LogError("[AdvModelTransAdjUiController][UpdatePosition] Update position falied : " + inErr);
                        view.EnableInteractionExcpLock(true);
                        tempModelControl.StopModelInteraction();
                    });
            }
            else
            {
                Debug.Log("[AdvModelTransAdjUiController][UpdatePosition] tempModelControl is null");
            }
        }
        
        /// <summary>
        /// Sets one axis of world rotation through Euler angles, with the same parse checks and
        /// server round trip as UpdatePosition.
        /// </summary>
        private void UpdateRotation(string inStr, AxisType inAxisType)
        {
            if (null == curAdjustingModel)
            {
                Debug.LogError("[AdvModelTransAdjUiController][UpdateRotation] curAdjustingModel is null");
                return;
            }

            float tempResult = 0f;
            if (!float.TryParse(inStr, out tempResult))
            {
                Debug.LogError("[AdvModelTransAdjUiController][UpdateRotation] inStr is not a float");
                return;
            }
            
            // Unity reports eulerAngles in the 0 to 360 range, so a value typed as -90 is applied
            // correctly but shows up later as 270.
            Vector3 newEulerAngles = curAdjustingModel.transform.rotation.eulerAngles;
            switch (inAxisType)
            {
                case AxisType.X:
                    newEulerAngles.x = tempResult;
                    break;

                case AxisType.Y:
                    newEulerAngles.y = tempResult;
                    break;

                case AxisType.Z:
                    newEulerAngles.z = tempResult;
                    break;
            }
            Debug.Log("[AdvModelTransAdjUiController][UpdateRotation] Update rotation from : " + curAdjustingModel.transform.rotation.eulerAngles + ", to : " + newEulerAngles);
            // The rotation is rebuilt from all three angles, so the other two axes go through a
            // conversion to a quaternion and back.
            curAdjustingModel.transform.rotation = Quaternion.Euler(newEulerAngles);

            ModelControl tempModelControl = curAdjustingModel.GetComponent<ModelControl>();
            if (tempModelControl != null)
            {
                tempModelControl.StartModelInteraction();
                view.EnableInteractionExcpLock(false);
                tempModelControl.UpdateTransformToServer((inStr) => 
                    {
                        view.EnableInteractionExcpLock(true);
                        tempModelControl.StopModelInteraction();
                    },
                    (inErr) =>
                    {
                        Debug.LogError("[AdvModelTransAdjUiController][UpdateRotation] Update rotation falied : " + inErr);
                        view.EnableInteractionExcpLock(true);
                        tempModelControl.StopModelInteraction();
                    });
            }
            else
            {
                Debug.Log("[AdvModelTransAdjUiController][UpdateRotation] tempModelControl is null");
            }
        }
        
        /// <summary>
        /// Applies one parsed value to all three local scale axes, so scale is always uniform here.
        /// For example, "2" turns (1, 3, 1) into (2, 2, 2).
        /// </summary>
        private void UpdateScale(string inStr)
        {
            if (null == curAdjustingModel)
            {
                Debug.LogError("[AdvModelTransAdjUiController][UpdateScale] curAdjustingModel is null");
                return;
            }

            float tempResult = 0f;
            if (!float.TryParse(inStr, out tempResult))
            {
                Debug.LogError("[AdvModelTransAdjUiController][UpdateScale] inStr is not a float");
                return;
            }
            
            // Only the copy is taken from the current scale; all three components are then
            // overwritten, so the old values are not used.
            Vector3 newScale = curAdjustingModel.transform.localScale;
            newScale.x = tempResult;
            newScale.y = tempResult;
            newScale.z = tempResult;
            Debug.Log("[AdvModelTransAdjUiController][UpdateScale] Update scale from : " + curAdjustingModel.transform.localScale + ", to : " + newScale);
            curAdjustingModel.transform.localScale = newScale;

            ModelControl tempModelControl = curAdjustingModel.GetComponent<ModelControl>();
            if (tempModelControl != null)
            {
                tempModelControl.StartModelInteraction();
                view.EnableInteractionExcpLock(false);
                // Uses the same pattern as the position and rotation edits: the panel is disabled
                // until the server replies either way.
                tempModelControl.UpdateTransformToServer((inStr) => 
                    {
                        view.EnableInteractionExcpLock(true);
                        tempModelControl.StopModelInteraction();
                    },
                    (inErr) =>
                    {
                        Debug.LogError("[AdvModelTransAdjUiController][UpdateScale] Update scale falied : " + inErr);
                        view.EnableInteractionExcpLock(true);
                        tempModelControl.StopModelInteraction();
                    });
            }
            else
            {
                Debug.Log("[AdvModelTransAdjUiController][UpdateScale] tempModelControl is null");
            }
        }
        
        /// <summary>
        /// Sets the lock flag locally, shows it on the toggle, and sends it to the server along
        /// with the transform.
        /// </summary>
        private void UpdateLockStatus(bool inLock)
        {
            if (null == curAdjustingModel)
            {
                Debug.LogError("[AdvModelTransAdjUiController][UpdateLockStatus] curAdjustingModel is null");
                return;
            }

            ModelControl tempModelController = curAdjustingModel.GetComponent<ModelControl>();
            if (null == tempModelController)
            {
                Debug.LogError("[AdvModelTransAdjUiController][UpdateLockStatus] tempModelController is null");
                return;
            }
            
            // Assigned before the request is sent, so the request carries the new state; on error
            // the local flag keeps the new value.
            tempModelController.IsLocked = inLock;
            view.SetLockToggle(tempModelController.IsLocked);
            
            // Every control, the lock toggle included, is disabled while the request is in flight,
            // so the lock cannot be toggled twice at once.
            view.EnableInteractionExcpLock(false);
            view.EnableLockInteraction(false);
            // Both callbacks restore the same state: the lock toggle is enabled again, and the
            // other controls are enabled only when the model ended up unlocked.
            tempModelController.UpdateTransformToServer(inStr =>
                {
                    if(tempModelController.IsLocked)
                    {
                        view.EnableInteractionExcpLock(false);
                    }
                    else
                    {
                        view.EnableInteractionExcpLock(true);
                    }
                    view.EnableLockInteraction(true);
                },
                inErr =>
                {
                    Debug.LogError("[AdvModelTransAdjUiController][UpdateLockStatus] Update lock status falied : " + inErr);
                    if(tempModelController.IsLocked)
                    {
                        view.EnableInteractionExcpLock(false);
                    }
                    else
                    {
                        view.EnableInteractionExcpLock(true);
                    }
                    view.EnableLockInteraction(true);
                });
        }
        
        /// <summary>
        /// Passes the X position field's text to UpdatePosition; the five handlers after this one
        /// do the same for the other position and rotation fields.
        /// </summary>
        public void OnPositionXEndEdit(string inStr)
        {
            UpdatePosition(inStr, AxisType.X);
        }
        
        public void OnPositionYEndEdit(string inStr)
        {
            UpdatePosition(inStr, AxisType.Y);
        }
        
        public void OnPositionZEndEdit(string inStr)
        {
            UpdatePosition(inStr, AxisType.Z);
        }

        public void OnRotationXEndEdit(string inStr)
        {
            UpdateRotation(inStr, AxisType.X);
        }
        
        public void OnRotationYEndEdit(string inStr)
        {
            UpdateRotation(inStr, AxisType.Y);
        }
        
        public void OnRotationZEndEdit(string inStr)
        {
            UpdateRotation(inStr, AxisType.Z);
        }

        /// <summary>
        /// There is only one scale handler; its value is applied to every axis.
        /// </summary>
        public void OnScaleXEndEdit(string inStr)
        {
            UpdateScale(inStr);
        }

        /// <summary>
        /// Locks the model, which also leaves the transform controls disabled once the server
        /// replies.
        /// </summary>
        public void OnLockBtnClick()
        {
            UpdateLockStatus(true);
        }

        public void OnUnLockBtnClick()
        {
            UpdateLockStatus(false);
        }

        /// <summary>
        /// Sends a request to reset position, rotation and scale. The reset itself is done by
        /// whatever listens for ResetModelEvent, and the panel fields are not refreshed here.
        /// </summary>
        public void OnResetBtnClick()
        {
            // Reset model position.
            if (null == curAdjustingModel)
            {
                Debug.LogError("[AdvModelTransAdjUiController][OnResetBtnClick] curAdjustingModel is null");
                return;
            }

            ModelControl tempModelController = curAdjustingModel.GetComponent<ModelControl>();
            if (null == tempModelController)
            {
                Debug.LogError("[AdvModelTransAdjUiController][OnResetBtnClick] tempModelController is null");
                return;
            }
            
            // The event carries the owner of the model's ModelControl along with the model.
            EventBus.TriggerEvent(new ResetModelEvent(tempModelController.modelControlOwner, curAdjustingModel, resetPosition: true, resetRotation: true, resetScaling: true));
        }

        /// <summary>
        /// Hides the panel and asks for confirmation before removing the shared model; the choice
        /// then decides between removing the model and restoring the panel.
        /// </summary>
        public void OnDeleteBtnClick()
        {
            if (null == curAdjustingModel)
            {
                Debug.LogError("[AdvModelTransAdjUiController][OnDeleteBtnClick] curAdjustingModel is null");
                return;
            }

            ModelControl tempModelController = curAdjustingModel.GetComponent<ModelControl>();
            if (null == tempModelController)
            {
                Debug.LogError("[AdvModelTransAdjUiController][OnDeleteBtnClick] tempModelController is null");
                return;
            }
            
            // Toggles the spectator camera and hides the panel before the dialog opens, so the
            // dialog is not shown on top of the panel.
            EventBus.TriggerEvent(new ToggleOnOffSpectatorCameraEvent());
            view.ShowUiVisual(false);

            // The string keys name the dialog's title, message and buttons, and the model name is
            // passed twice as extra arguments.
            VRMeetingDialogManager.instance.OpenDialog(
                "Remove3DModelDialog",
                VRMeetingDialogManager.DialogPriority.Info,
                VRMeetingDialogManager.DialogType.AltatroConfirmCancel,
                "STRING_MessageMenu_Title_RemoveModel",
                "STRING_MessageMenu_Message_RemoveModel",
                "STRING_MessageMenu_Btn_Remove",
                "STRING_MessageMenu_Btn_Cancel",
                onConfirm: () =>
                {
                    // The component was captured before the dialog opened. Unity's null comparison
                    // also catches one that has been destroyed while the dialog was open.
                    if(null == tempModelController)
                    {
                        Debug.LogError("[AdvModelTransAdjUiController][OnDeleteBtnClick] tempModelController is null");
                        return;
                    }

                    if(null == ModelViewingDevice.instance)
                    {
                        Debug.LogError("[AdvModelTransAdjUiController][OnDeleteBtnClick] ModelViewingDevice.instance is null");
                        return;
                    }
                    
                    Debug.Log("[AdvModelTransAdjUiController][OnDeleteBtnClick] User click remove");
                    // Removal goes through the viewing device by object ID. The panel is not shown
                    // again on this path, and the camera toggle is not sent back.
                    ModelViewingDevice.instance.UnShareModel(tempModelController.ObjectId);
                },
                onCancel: () =>
                {
                    Debug.Log("[AdvModelTransAdjUiController][OnDeleteBtnClick] User click cancel");
                    // Cancel undoes both steps taken before the dialog: the camera is toggled back
                    // and the panel is shown again.
                    EventBus.TriggerEvent(new ToggleOnOffSpectatorCameraEvent());
                    view.ShowUiVisual(true);
                },
                isDestroyOnSceneChange: true,
                enableBackgroundDimmer: true,
                new []{tempModelController.modelName},
                VRMeetingDialogManager.DialogIconType.None,
                new []{tempModelController.modelName});
        }

        /// <summary>
        /// Toggles the spectator camera and forgets the model. The panel's visibility is not
        /// changed here, and the cached ModelControl is kept until the next open event clears it.
        /// </summary>
        public void OnCloseBtnClick()
        {
            EventBus.TriggerEvent(new ToggleOnOffSpectatorCameraEvent());
            curAdjustingModel = null;
        }

        #endregion

        #region Move Spectator Camera To Transform
        
        /// <summary>
        /// Starts a timed move of one transform toward a viewing point in front of another. Any
        /// move already running is stopped first, so two coroutines never write to the camera at
        /// the same time.
        /// </summary>
        public void MoveTransformToTarget(Transform inTargetTransform, Transform inDestinationTransform, float inDuration)
        {
            if (moveTransformCoroutine != null)
            {
                StopCoroutine(moveTransformCoroutine);
                moveTransformCoroutine = null;
            }
            
            moveTransformCoroutine = StartCoroutine(MoveTransformCoroutine(inTargetTransform, inDestinationTransform, inDuration));
        }

        /// <summary>
        /// Interpolates position and rotation linearly over duration seconds, then snaps to the
        /// exact end values. With a duration of 0 or less, the loop never runs and the snap happens
        /// at once.
        /// </summary>
        private IEnumerator MoveTransformCoroutine(Transform targetTransform, Transform destinationTransform, float duration)
        {
            Vector3 startPosition = targetTransform.position;
            // The viewing point is 5 units along the destination's forward direction, held at the
            // destination's height. For a model at (0, 1, 0) facing +Z, it is (0, 1, 5).
            Vector3 endPosition = destinationTransform.position + destinationTransform.forward * 5;
            endPosition.y = destinationTransform.position.y;

            Quaternion startRotation = targetTransform.rotation;
            // The end rotation looks from the viewing point back at the destination; in that
            // example the direction is (0, 0, -5), facing the model.
            Quaternion endRotation = Quaternion.LookRotation(destinationTransform.position - endPosition);

            float elapsedTime = 0;
            // Start and end values are taken once at the start, so a model that moves during the
            // half second is not followed.
            while (elapsedTime < duration)
            {
                // The fraction elapsed / duration stays below 1 inside the loop, so the snap after
                // the loop is what lands exactly on the end values.
                targetTransform.position = Vector3.Lerp(startPosition, endPosition, (elapsedTime / duration));
                targetTransform.rotation = Quaternion.Lerp(startRotation, endRotation, (elapsedTime / duration));
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            
            targetTransform.position = endPosition;
            targetTransform.rotation = endRotation;
        }

        #endregion
        
        #region Dragging position

        /// <summary>
        /// The position, rotation and scale button handlers only forward to StartOrStopDragging,
        /// passing press state, adjustment kind and axis.
        /// </summary>
        private void OnDraggingAdjPosXBtnPressDown(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, true, DraggingAdjType.Position, AxisType.X);
        }

        private void OnDraggingAdjPosYBtnPressDown(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, true, DraggingAdjType.Position, AxisType.Y);
        }

        private void OnDraggingAdjPosZBtnPressDown(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, true, DraggingAdjType.Position, AxisType.Z);
        }
        
        private void OnDraggingAdjPosXBtnPressUp(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, false, DraggingAdjType.Position, AxisType.X);
        }

        private void OnDraggingAdjPosYBtnPressUp(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, false, DraggingAdjType.Position, AxisType.Y);
        }

        private void OnDraggingAdjPosZBtnPressUp(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, false, DraggingAdjType.Position, AxisType.Z);
        }
        
        #endregion

        #region Dragging rotation

        private void OnDraggingAdjRotXBtnPressDown(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, true, DraggingAdjType.Rotation, AxisType.X);
        }

        private void OnDraggingAdjRotYBtnPressDown(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, true, DraggingAdjType.Rotation, AxisType.Y);
        }

        private void OnDraggingAdjRotZBtnPressDown(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, true, DraggingAdjType.Rotation, AxisType.Z);
        }
        
        private void OnDraggingAdjRotXBtnPressUp(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, false, DraggingAdjType.Rotation, AxisType.X);
        }

        private void OnDraggingAdjRotYBtnPressUp(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, false, DraggingAdjType.Rotation, AxisType.Y);
        }

        private void OnDraggingAdjRotZBtnPressUp(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, false, DraggingAdjType.Rotation, AxisType.Z);
        }
        #endregion

        #region Dragging scale

        /// <summary>
        /// Scale is uniform, so AxisType.X here only fills the parameter; the scale branches ignore
        /// the axis.
        /// </summary>
        private void OnDraggingAdjScaleBtnPressDown(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, true, DraggingAdjType.Scale, AxisType.X);
        }
        
        private void OnDraggingAdjScaleBtnPressUp(UnityEngine.EventSystems.PointerEventData inEvent)
        {
            StartOrStopDragging(inEvent, false, DraggingAdjType.Scale, AxisType.X);
        }

        #endregion

        /// <summary>
        /// Starts or commits a drag, and only for the left mouse button. A locked model or a model
        /// without a ModelControl is refused at both press-down and press-up.
        /// </summary>
        private void StartOrStopDragging(UnityEngine.EventSystems.PointerEventData inEvent, bool isStartDragging, DraggingAdjType inDraggingAdjType, AxisType inAxis)
        {
            Debug.Log("[AdvModelTransAdjUiController][StartOrStopDragging][Enter] isStartDragging : " + isStartDragging + ", inDraggingAdjType : " + inDraggingAdjType + ", inAxis : " + inAxis);
            // Other buttons are logged and ignored, and the drag state, axis included, is left
            // unchanged.
            if(inEvent.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)
            {
                ModelControl tempModelController = curAdjustingModel.GetComponent<ModelControl>();
                if (null == tempModelController)
                {
                    Debug.LogError("[AdvModelTransAdjUiController][StartOrStopDraggingPos] tempModelController is null");
                    return;
                }

                // The lock check also runs at press-up, so a model locked during a drag never gets
                // the commit or the final StopModelInteraction.
                if (tempModelController.IsLocked)
                {
                    Debug.LogError("[AdvModelTransAdjUiController][StartOrStopDraggingPos] Model is locked");
                    return;
                }
                
                if(isStartDragging)
                {
                    // Temporary save original transform value for recovering after dragging the model.
                    tempModelController.StartModelInteraction();
                    
                    // Setting this flag is what makes Update start moving the model on the next
                    // frame.
                    isDraggingAdjBtnPressDown = true;
                    draggingAdjType = inDraggingAdjType;
                    // The raw screen position of the mouse is used, not the pointer event, so the
                    // offset follows the mouse even after it leaves the button.
                    startDraggingMousePosX = Input.mousePosition.x;
                    
                    modelOriginalPos = curAdjustingModel.transform.position;
                    modelOriginalRot = curAdjustingModel.transform.rotation.eulerAngles;
                    modelOriginalScale = curAdjustingModel.transform.localScale;
                    
                    // Seeds the working vector from the snapshot that matches the adjustment kind,
                    // so the axes that are not dragged keep their current values.
                    if(draggingAdjType == DraggingAdjType.Position)
                    {
                        vecForUpdate = modelOriginalPos;
                    }
                    else if(draggingAdjType == DraggingAdjType.Rotation)
                    {
                        vecForUpdate = modelOriginalRot;
                    }
                    else if(draggingAdjType == DraggingAdjType.Scale)
                    {
                        vecForUpdate = modelOriginalScale;
                    }
                }
                else
                {
                    // Press-up uses the kind saved at press-down and the axis from this press-up.
                    // It commits by passing the model's current value as text to the matching
                    // Update method, which writes the same value back and sends the transform to
                    // the server.
                    if(draggingAdjType == DraggingAdjType.Position)
                    {
                        switch (inAxis)
                        {
                            case AxisType.X:
                                UpdatePosition(curAdjustingModel.transform.position.x.ToString(), AxisType.X);
                                break;
                                    
                            case AxisType.Y:
                                UpdatePosition(curAdjustingModel.transform.position.y.ToString(), AxisType.Y);
                                break;
                                    
                            case AxisType.Z:
                                UpdatePosition(curAdjustingModel.transform.position.z.ToString(), AxisType.Z);
                                break;
                        }
                    }
                    else if(draggingAdjType == DraggingAdjType.Rotation)
                    {
                        switch (inAxis)
                        {
                            case AxisType.X:
                                UpdateRotation(curAdjustingModel.transform.rotation.eulerAngles.x.ToString(), AxisType.X);
                                break;
                                    
                            case AxisType.Y:
                                UpdateRotation(curAdjustingModel.transform.rotation.eulerAngles.y.ToString(), AxisType.Y);
                                break;
                                    
                            case AxisType.Z:
                                UpdateRotation(curAdjustingModel.transform.rotation.eulerAngles.z.ToString(), AxisType.Z);
                                break;
                        }
                    }
                    else if(draggingAdjType == DraggingAdjType.Scale)
                    {
                        // One value stands for all three scale axes; a drag changes them by the
                        // same amount, so X is enough when they started out equal.
                        UpdateScale(curAdjustingModel.transform.localScale.x.ToString());
                    }
                    
                    // Ends the interaction begun at press-down. The commit started its own
                    // interaction, which its server callback ends.
                    tempModelController.StopModelInteraction();
                    
                    isDraggingAdjBtnPressDown = false;
                }
                // Set for both start and stop; at start this is the axis Update reads for the
                // whole drag.
                draggingAxisType = inAxis;
            }
            else
            {
                Debug.LogError("[AdvModelTransAdjUiController][StartOrStopDragging] User didn't press mouse left button");
            }
            Debug.Log("[AdvModelTransAdjUiController][StartOrStopDragging][Leave]");
        }

        /// <summary>
        /// Applies the drag every frame, but only while a drag button is held and a model is
        /// selected.
        /// </summary>
        private void Update()
        {
            if (!isDraggingAdjBtnPressDown || null == curAdjustingModel)
                return;
            
            UpdateDraggingAdjustment();
        }

        /// <summary>
        /// Rebuilds the dragged value from the press-down snapshot and the horizontal mouse offset,
        /// writes it to the model, and updates the matching fields. Only the mouse's x movement
        /// counts, on any axis.
        /// </summary>
        private void UpdateDraggingAdjustment()
        {
            if (draggingAdjType == DraggingAdjType.Position)
            {
                tempCurMousePosX = Input.mousePosition.x;
                switch(draggingAxisType)
                {
                    case AxisType.X:
                        // Example: starting at x = 2 and moving the mouse 150 px left gives 2 +
                        // (-150) * 0.01 = 0.5.
                        vecForUpdate.x = modelOriginalPos.x + (tempCurMousePosX - startDraggingMousePosX) * ADJ_POS_MUL;
                        break;
                        
                    case AxisType.Y:
                        vecForUpdate.y = modelOriginalPos.y + (tempCurMousePosX - startDraggingMousePosX) * ADJ_POS_MUL;
                        break;
                        
                    case AxisType.Z:
                        vecForUpdate.z = modelOriginalPos.z + (tempCurMousePosX - startDraggingMousePosX) * ADJ_POS_MUL;
                        break;
                }
                // Writes the full working vector; its other axes still hold the values seeded at
                // press-down.
                curAdjustingModel.transform.position = vecForUpdate;

                if (null != view)
                {
                    view.SetPositionText(curAdjustingModel.transform.position.x.ToString(), AxisType.X);
                    view.SetPositionText(curAdjustingModel.transform.position.y.ToString(), AxisType.Y);
                    view.SetPositionText(curAdjustingModel.transform.position.z.ToString(), AxisType.Z);
                }
            }
            else if (draggingAdjType == DraggingAdjType.Rotation)
            {
                tempCurMousePosX = Input.mousePosition.x;
                switch(draggingAxisType)
                {
                    case AxisType.X:
                        vecForUpdate.x = modelOriginalRot.x + (tempCurMousePosX - startDraggingMousePosX) * ADJ_ROT_MUL;
                        break;
                        
                    case AxisType.Y:
                        vecForUpdate.y = modelOriginalRot.y + (tempCurMousePosX - startDraggingMousePosX) * ADJ_ROT_MUL;
                        break;
                        
                    case AxisType.Z:
                        vecForUpdate.z = modelOriginalRot.z + (tempCurMousePosX - startDraggingMousePosX) * ADJ_ROT_MUL;
                        break;
                }
                
                // The angles are written as local Euler angles, built from the world Euler angles
                // recorded at press-down.
                curAdjustingModel.transform.localEulerAngles = vecForUpdate;

                if (null != view)
                {
                    // The fields show world Euler angles normalized to 0 to 360, so dragging an
                    // angle from 350 up to 370 shows 10.
                    view.SetRotationText(curAdjustingModel.transform.rotation.eulerAngles.x.ToString(), AxisType.X);
                    view.SetRotationText(curAdjustingModel.transform.rotation.eulerAngles.y.ToString(), AxisType.Y);
                    view.SetRotationText(curAdjustingModel.transform.rotation.eulerAngles.z.ToString(), AxisType.Z);
                }
            }
            else if (draggingAdjType == DraggingAdjType.Scale)
            {
                tempCurMousePosX = Input.mousePosition.x;
                // Each axis gets the same offset added to its own original value. Nothing clamps
                // the result, so moving 80 px left from a scale of 1 gives 1 - 2 = -1.
                vecForUpdate.x = modelOriginalScale.x + (tempCurMousePosX - startDraggingMousePosX) * ADJ_SCALE_MUL;
                vecForUpdate.y = modelOriginalScale.y + (tempCurMousePosX - startDraggingMousePosX) * ADJ_SCALE_MUL;
                vecForUpdate.z = modelOriginalScale.z + (tempCurMousePosX - startDraggingMousePosX) * ADJ_SCALE_MUL;
                curAdjustingModel.transform.localScale = vecForUpdate;

                if (null != view)
                {
                    // Only the X field is refreshed, since scale is edited as a single value.
                    view.SetScaleText(curAdjustingModel.transform.localScale.x.ToString(), AxisType.X);
                }
            }
        }
    }
}
