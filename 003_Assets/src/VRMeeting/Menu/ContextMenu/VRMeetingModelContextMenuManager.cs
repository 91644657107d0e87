/*
 * Keeps one context-menu controller per model, keyed by the model's instance ID as a string, and
 * opens or closes it on each ToggleModelContextMenuEvent. Opening another model first closes the
 * menu that was opened last. A new controller comes either from a viewer-mode handshake over the
 * EventBus or from one of two prefabs, placed in front of the headset camera. Each open and close
 * is announced with an opened or closed event carrying the model.
 */
using UnityEngine;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.ContextMenu;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Gizmo3D;

namespace VRMeeting.Menu.ContextMenu
{
    public class VRMeetingModelContextMenuManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and never cleared; the last instance to awake is the one exposed.
        /// </summary>
        private static VRMeetingModelContextMenuManager instance = null;

        public static VRMeetingModelContextMenuManager Instance
        {
            get
            {
                return instance;
            }
        }

        [SerializeField]
        private GameObject contextMenuVvhPrefab;
        [SerializeField]
        private GameObject contextMenuVfbPrefab;

        /// <summary>
        /// The key is model.GetInstanceID().ToString(), so an ID of -1234 becomes "-1234".
        /// CloseContextMenu removes an entry before the controller finishes closing.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, IModelContextMenuController> controllerMap = new System.Collections.Generic.Dictionary<string, IModelContextMenuController>();
        /// <summary>
        /// Key of the menu opened last. It is empty when no menu is open, after a close and after
        /// any app-state exit.
        /// </summary>
        private string currentInstanceID = string.Empty;

        /// <summary>
        /// Written by OnViewerModeReturnAdvanceModelMenuEvent and taken once by
        /// GenerateModelContextMenuController right after it triggers the retrieve event. A
        /// controller is only picked up if it has been set by then.
        /// </summary>
        private IModelContextMenuController tempViewerMenuController = null;

        private void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            CommonComponent.EventBus.StartListeningEvent<ToggleModelContextMenuEvent>(OnToggleContextMenu);
            CommonComponent.EventBus.StartListeningEvent<OpenModelTransformMenuEvent>(OnOpenModelTransformMenu);
            CommonComponent.EventBus.StartListeningEvent<ViewerModeReturnAdvanceModelMenuEvent>(OnViewerModeReturnAdvanceModelMenuEvent);
            CommonComponent.EventBus.StartListeningEvent<ExitedAppStateEvent>(OnExitedAppState);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<ToggleModelContextMenuEvent>(OnToggleContextMenu);
            CommonComponent.EventBus.StopListeningEvent<OpenModelTransformMenuEvent>(OnOpenModelTransformMenu);
            CommonComponent.EventBus.StopListeningEvent<ViewerModeReturnAdvanceModelMenuEvent>(OnViewerModeReturnAdvanceModelMenuEvent);
            CommonComponent.EventBus.StopListeningEvent<ExitedAppStateEvent>(OnExitedAppState);
        }

        public bool IsContextMenuOpened(GameObject model)
        {
            // The model must not be null, because its instance ID is read directly.
            return controllerMap.ContainsKey(model.GetInstanceID().ToString());
        }

        public bool IsAnyContextMenuOpened()
        {
            return (controllerMap.Count > 0);
        }

        public int GetContextMenuCount()
        {
            return (controllerMap.Count);
        }

        /// <summary>
        /// The indexer throws if the key is missing, so callers check the map first. The entry is
        /// removed before Close runs, and currentInstanceID is cleared whichever menu was closed.
        /// </summary>
        private void CloseContextMenu(string instanceID)
        {
            IModelContextMenuController controller = controllerMap[instanceID];
            GameObject model = controller.Model;
            controllerMap.Remove(instanceID);
            // The controller's GameObject is destroyed inside the close callback, not immediately.
            controller.Close(() => { Destroy(controller.gameObject); });            
            currentInstanceID = string.Empty;
            CommonComponent.EventBus.TriggerEvent<ModelContextMenuClosedEvent>(new ModelContextMenuClosedEvent(model));
        }

        private void OnToggleContextMenu(ToggleModelContextMenuEvent theEvent)
        {
            bool alreadyOpened = IsContextMenuOpened(theEvent.model);
            // Example: the menu for A is open and current, and B is toggled, so A is closed here
            // and B opens below. Toggling B again then closes B.
            if (!alreadyOpened && IsAnyContextMenuOpened())
            {
                // When currentInstanceID is empty, for instance after a state exit, nothing is
                // closed here and the other entries stay in the map.
                if (!string.IsNullOrEmpty(currentInstanceID))
                {
                    if (controllerMap.ContainsKey(currentInstanceID))
                    {
                        CloseContextMenu(currentInstanceID);
                    }
                }
            }

            string instanceID = theEvent.model.GetInstanceID().ToString();
            // alreadyOpened was computed before the close above, so this branch is the toggle-off
            // case for this model.
            if (alreadyOpened)
            {
                CloseContextMenu(instanceID);
                return;
            }

            // Handle controller
            IModelContextMenuController modelView = null;
            // The prefab path in GenerateModelContextMenuController reads this component, so the
            // model must carry a ModelControl there.
            ModelControl model = theEvent.model.GetComponent<ModelControl>();
            modelView = GenerateModelContextMenuController(model);
            if (modelView == null)
            {
                Debug.LogError("[VRMeetingModelContextMenuManager][OnToggleContextMenu] Unexptected case.");
                return;
            }

            // The entry is added before the opened event fires, so listeners already see
            // IsContextMenuOpened as true.
            modelView.initialize(theEvent.model);
            controllerMap.Add(instanceID, modelView);

            currentInstanceID = instanceID;
            CommonComponent.EventBus.TriggerEvent<ModelContextMenuOpenedEvent>(new ModelContextMenuOpenedEvent(theEvent.model));
        }

        private void OnOpenModelTransformMenu(OpenModelTransformMenuEvent theEvent)
        {
        }

        private void OnViewerModeReturnAdvanceModelMenuEvent(ViewerModeReturnAdvanceModelMenuEvent theEvent)
        {
            tempViewerMenuController = theEvent.menuController;
        }

        private void OnExitedAppState(ExitedAppStateEvent theEvent)
        {
            currentInstanceID = string.Empty;

            // Only the state numbered 39 also empties the map. No controller is closed or
            // destroyed for those entries, and no closed event is sent.
            if (39 == theEvent.stateJustExited)
            {
                controllerMap.Clear();
            }
        }

        /// <summary>
        /// Returns null only when the chosen prefab has no IModelContextMenuController on its root.
        /// </summary>
        private IModelContextMenuController GenerateModelContextMenuController(ModelControl theModelController)
        {
            IModelContextMenuController retModelView = null;

            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                // The reply comes back through OnViewerModeReturnAdvanceModelMenuEvent into
                // tempViewerMenuController, which is checked right after the trigger.
                CommonComponent.EventBus.TriggerEvent(new ViewerModeRetrieveAdvanceModelMenuEvent());
                if (null != tempViewerMenuController)
                {
                    retModelView = tempViewerMenuController;
                    tempViewerMenuController = null;
                }
                else
                {
                    Debug.LogError("[VRMeetingPrivateTalkManager::GeneratePrivateTalkMenuController] Can't find viewer prefab");
                }
            }

            // The prefab path also runs in non-VR mode when no viewer controller came back.
            if (null == retModelView)
            {
                GameObject contextMenuPrefab = contextMenuVvhPrefab;
                // The Vfb prefab replaces the default Vvh prefab when the model asks for it.
                if (theModelController.UseVfbNewContextMenu())
                {
                    Debug.Log("[VRMeetingModelContextMenuManager][OnToggleContextMenu] use VfbPrefab");
                    contextMenuPrefab = contextMenuVfbPrefab;
                }
                GameObject contextMenu = Instantiate(contextMenuPrefab);

                Transform hmdEyesTransform = CommonComponent.VRSystem.instance.HmdManager.CameraEyeObj.transform;

                BoundingSphere bs = theModelController.GizmoBoundingSphere;
                Vector3 centerToPlayer = (bs.position - hmdEyesTransform.position);
                // Projecting onto the gaze direction keeps only the distance along the view,
                // ignoring sideways offset.
                centerToPlayer = Vector3.Project(centerToPlayer, hmdEyesTransform.forward);
                float distanceToPlayer = centerToPlayer.magnitude;
                float radiusToCenter = bs.radius;
                // Examples: distance 3 and radius 0.5 gives 1.0; distance 1.2 and radius 0.5 gives
                // 0.7; distance 0.4 and radius 0.5 (eye inside the sphere) gives 0.2. The board is
                // therefore never farther than 1 unit, and it stays short of the sphere's near
                // surface.
                float boardDist = 1.0f;
                if (distanceToPlayer < radiusToCenter)
                {
                    boardDist = 0.2f;
                }
                else if (distanceToPlayer - radiusToCenter < 1.0f)
                {
                    boardDist = distanceToPlayer - radiusToCenter;
                }

                // The board sits 0.25 units below eye height.
                Vector3 downVector = -Vector3.up * 0.25f;
                contextMenu.transform.position = hmdEyesTransform.position + (hmdEyesTransform.forward * boardDist) + downVector;
                // Looking at a point farther along the same gaze, with the same drop, makes the
                // board's forward axis equal the headset's horizontal-plane-independent forward.
                contextMenu.transform.LookAt(contextMenu.transform.position + hmdEyesTransform.forward * 2f + downVector);

                // The interface must sit on the prefab's root object; otherwise this returns null
                // and the caller logs an error.
                retModelView = contextMenu.GetComponent<IModelContextMenuController>();
            }

            return retModelView;
        }
    }
}
